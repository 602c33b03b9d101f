/*
 * Shows one row of a stage ranking: rank, first word of a name, formatted score, an on/off coin
 * button sprite and a profile picture. Activate binds a real player, ActivateNPC binds an npc or
 * the guest player, and Clear resets and hides the row. Photos come from a per-file cache under
 * persistentDataPath/profile, or are downloaded and then written to that cache. A button click
 * opens the player detail for the stored uid, and a click on the Facebook window starts Facebook
 * login.
 */
using UnityEngine;
using System;
using System.IO;

public class RankingIcon : MonoBehaviour {
	private const string ON_SPRITE_NAME = "ranking_article_coin_button";
	private const string OFF_SPRITE_NAME = "ranking_article_coin_button_off";

    [SerializeField] private UILabel                    labelRanking;
    [SerializeField] private UILabel                    labelName;
    [SerializeField] private UILabel                    labelMoney;
    [SerializeField] private UISprite                   sprOnOff;
    [SerializeField] private GameObject					btnObj;
    [SerializeField] private UITexture                  texPhoto;
    [SerializeField] private GameObject                 FBobj;       //Facebook 연동 Window
    
    private string										mUID;
    private string                                      mProfileURL;
    
    
	/// <summary>
	/// Drops the uid and url so a pending download is ignored, removes the click handler and hides
	/// the row.
	/// </summary>
	public void Clear() {
        labelRanking.text = string.Empty;
        labelName.text = string.Empty;
        labelMoney.text = string.Empty;
        texPhoto.mainTexture = null;
        SetPhoto(null);
		mUID = string.Empty;
		mProfileURL = null;
		UIEventListener.Get( btnObj ).onClick = null;
		gameObject.SetActive(false);
	}

	public void Activate( int ranking, Defines.PlayerInfo info, int score, bool onoff )
	{
        // Facebook 연동 Window 초기화
        if (FBobj != null)
            FBobj.SetActive(false);             

        mUID = info.UID;

		// Only the text before the first space is shown, so "Ann Lee" shows "Ann". A name with no
		// space, or one that starts with a space (index 0), is shown whole.
		int index = info.name.IndexOf(" ");

		if(index > 0) {
			labelName.text = info.name.Substring(0, index);
		}
		else {
			labelName.text = info.name;
		}
				
        labelRanking.text = ranking.ToString();
		labelMoney.text = GlobalData.GetMoneyString(score);
        sprOnOff.spriteName = onoff ? ON_SPRITE_NAME : OFF_SPRITE_NAME;
        sprOnOff.MakePixelPerfect();

		if( onoff)
        	UIEventListener.Get( btnObj ).onClick = OnClick;
		else
			UIEventListener.Get( btnObj ).onClick = OnClick; //프로필 보기만 가능

        // setPhoto stores this url, so a download started for an earlier player is discarded when
        // it completes.
        if (!string.IsNullOrEmpty(info.photoURL))
        {
            setPhoto(info.photoURL);
        }
        else
        {
            mProfileURL = null;
            SetPhoto(null);
        }

		gameObject.SetActive(true);
	}


	public void ActivateNPC( int ranking, string npcUId, int score, bool onoff )
	{
		// Facebook 연동 Window 초기화
		if( FBobj != null )
		{
			// Guests see the Facebook window instead of the detail button, and other accounts see
			// the reverse.
			FBobj.SetActive( AccountManager.Instance.accountType == AccountManager.AccountType.eGuest );
			btnObj.SetActive( AccountManager.Instance.accountType != AccountManager.AccountType.eGuest );
		}
		
		mUID = npcUId;
		mProfileURL = null;

		labelRanking.text = ranking.ToString();

		string sName;

		// The main player's uid shows the localized guest name. Any other id uses the key
		// "NPC_CodeName_" followed by the id.
		if( string.Equals( npcUId, AccountManager.Instance.GetMainPlayerUID().ToString()))
		{
			sName = Localization.instance.Get("GUEST_NAME");
		}
		else
		{
			sName = Localization.instance.Get("NPC_CodeName_" +npcUId );
		}
		labelName.text = sName;

		labelMoney.text = GlobalData.GetMoneyString(score);
		sprOnOff.spriteName = onoff ? ON_SPRITE_NAME : OFF_SPRITE_NAME;
		sprOnOff.MakePixelPerfect();
		
		if( onoff )
			UIEventListener.Get( btnObj ).onClick = OnClick;


		// The Facebook window gets the same handler only while it is active, which happens only
		// for guests.
		if( FBobj != null &&  FBobj.activeSelf )
			UIEventListener.Get( FBobj ).onClick = OnClick;

		gameObject.SetActive(true);

		SetNPCPortrait( npcUId );
	}

	private void SetNPCPortrait( string NPCID )
	{
		// Portraits load from Resources at "Portrait/" plus the id. If none is found the photo
		// object is hidden.
		string path = "Portrait/" +NPCID;
		Texture2D tec = ( Resources.Load( path ) as Texture2D );
		texPhoto.mainTexture = tec;
		texPhoto.gameObject.SetActive( texPhoto.mainTexture != null );
	}

    private void setPhoto(string strProfileURL)
    {
        mProfileURL = strProfileURL;

        // A url without an http or https scheme leaves the photo as it was. The cache file is
        // named after the last url segment, so two urls ending in the same file name share one
        // cache entry.
        if (strProfileURL.Contains("http://") || strProfileURL.Contains("https://"))
        {
            //프로필 이미지를	캐쉬파일디렉토리에	저장되어	있는지	확인.
            string fileName = System.IO.Path.GetFileName(strProfileURL);

            string persistentPath = Application.persistentDataPath;
            string cashFilePath = persistentPath + "/profile/" + fileName;

            //캐쉬파일에 이미지가	저장되어	있는지	확인.
            if (System.IO.File.Exists(cashFilePath))
            {
                //저장한	이미지가	있으면	캐쉬파일에	저장한	이미지로	설정함.
                byte[] imageByte = System.IO.File.ReadAllBytes(cashFilePath);

                if (imageByte != null)
                {
                    // LoadImage replaces the 1x1 placeholder with the decoded image's size.
                    Texture2D imageTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    imageTex.LoadImage(imageByte);
                    imageTex.Apply();

                    texPhoto.mainTexture = imageTex;
                    texPhoto.gameObject.SetActive(true);
                }
            }
            else
            {
                //프로필	파일이 캐쉬파일에	저장되	있지	않은	경우
                WWWManager.Instance.LoadWWWAsync(strProfileURL, w => { if (strProfileURL == mProfileURL) OnProfileLoadComplete(w); });

            }
        }
    }

    private void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
    {
        // A failed download leaves the photo unchanged and writes nothing to the cache.
        if (!WWWManager.IsSuccessWWWObject(wwwObject))
        {
            return;
        }

        SetPhoto(wwwObject.Texture);
        saveProfileImageToLocal(mProfileURL, wwwObject.Texture);
    }

    public void saveProfileImageToLocal(string profileURL, Texture2D tex)
    {
        // Urls shorter than four characters are not cached.
        if (profileURL == null || profileURL.Length < 4)
        {//profileURL validate check
            return;
        }

        //프로필	이미지를 캐쉬디렉토리에	저장함.
        string fileName = Path.GetFileName(profileURL);

        string persistentPath = Application.persistentDataPath;
        string cashDirPath = persistentPath + "/profile/";
        string cashFilePath = cashDirPath + fileName;

        // Creates the profile folder on the first save. The png then overwrites any file with the
        // same name.
        DirectoryInfo di = new DirectoryInfo(cashDirPath);
        if (!di.Exists)
        {
            di.Create();
        }

        byte[] imageByte = tex.EncodeToPNG();

        File.WriteAllBytes(cashFilePath, imageByte);

        imageByte = null;
    }

    private void SetPhoto(Texture2D photo)
    {
        if (photo != null)
        {
            texPhoto.gameObject.SetActive(true);
            texPhoto.mainTexture = photo;
        }
        else
        {
            texPhoto.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Button clicks are ignored while the uid is empty. On the Facebook path the reset flag is set
	/// before login, and the calling UI type is set after the login call.
	/// </summary>
	private void OnClick( GameObject clicked )
	{
		if( clicked == btnObj ) 
		{
			if (string.IsNullOrEmpty(mUID))
				return;
			
			AreaManager.Instance.ProcessPlayerDetail( mUID );

		} 
		else if( FBobj != null && clicked == FBobj ) 
		{

			LoginManager.Instance.isResetNeed = true;
			LoginManager.Instance.FacebookLogin();
			LoginManager.Instance.eCalledUIType = ETypeCalledUI.eTypeReadyRank;
		}


	}
}
