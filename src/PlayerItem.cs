/*
 * Base player row that shows a name and a profile photo. SetData stores the identity fields and
 * loads the photo. For an http or https URL, it reads a PNG cached under
 * persistentDataPath/profile by file name, or else downloads the image through WWWManager and
 * caches the result. NPCs then get a portrait from Resources instead. The download callback
 * applies the image only if mProfileURL still equals the requested URL. Clear resets the stored
 * fields and hides the photo.
 */
using UnityEngine;

using WWWObject = WWWManager.WWWObject;
using UnityEngine.SceneManagement;

public class PlayerItem : MonoBehaviour
{
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private UITexture texPhoto;

    protected string mUID;
    protected string mHashedUID;
    protected string mName;

    private string mProfileURL;
	/// <summary>
	/// Set to true after a downloaded photo is applied.
	/// </summary>
	public bool m_isIndexChange = false;
    /// <summary>
    /// Read from WWWManager right after the download request is issued.
    /// </summary>
    protected string m_privatekey = null;	//프로필 사진 request에서 얻은 private key.

    public string UID
    {
        get { return mUID; }
    }
    public string HashedUID
    {
        get { return mHashedUID; }
    }
    public string Name
    {
        get { return mName; }
    }

	public virtual void SetTexPhoto(Texture2D tex)
	{
		if (texPhoto != null)
		{
			texPhoto.gameObject.SetActive (tex != null);
			texPhoto.mainTexture = tex;
		}
	}

    public void SetData(Defines.PlayerInfo data)
    {	//data: 플레이어 정보.
        if (data != null)
        {
            mUID = data.UID;

            // A name of exactly "Guest" is shown as the localized guest name; the raw name still
            // goes to mName.
            labelName.text = (data.name == "Guest") ? Localization.Localize("GUEST_NAME") : data.name;
            mHashedUID = data.hashedUID;
            mName = data.name;
            mProfileURL = data.photoURL;
            // A null or empty URL hides the photo.
            if (string.IsNullOrEmpty(data.photoURL) == false)
            {
                setPhoto(data.photoURL);
            }
            else
            {
                SetPhoto(null);
            }

            // Runs after the URL branch, so the NPC portrait replaces any photo set from a cached
            // file.
            if (data.IsNPC)
            {
                setNPCPhoto(mUID);
            }
            
            gameObject.SetActive(true);
        }
    }

    //Profile이 url을 참조형태로 변경되어 NPC이미지를 출력하도록 함.
    void setNPCPhoto(string NPCUID)
    {
        string path = "Portrait/" + NPCUID;
        // Loads "Portrait/" plus the UID from Resources; if nothing is found, the texture is null
        // but the photo object is still shown.
        Texture2D tex = Resources.Load(path) as Texture2D;

        texPhoto.mainTexture = tex;
        texPhoto.gameObject.SetActive(true);
    }
    void setPhoto(string strProfileURL)
    {

        if( (strProfileURL.Contains("http://") ) || (strProfileURL.Contains("https://") ) )
        {
            // The cache file is named after the URL's last path segment; for example, a URL ending
            // in /a/pic.jpg maps to profile/pic.jpg.
            string imageName = System.IO.Path.GetFileName(strProfileURL);
            string basePath = Application.persistentDataPath;
            string localPath = basePath + "/profile/" + imageName;

            if( System.IO.File.Exists(localPath) )
            {
                byte[] buf = System.IO.File.ReadAllBytes(localPath);
                if (buf != null)
                {
                    // LoadImage resizes the 1x1 placeholder to the size of the decoded image.
                    Texture2D Photo = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    Photo.LoadImage(buf);
                    Photo.Apply();
                    texPhoto.mainTexture = Photo;
                    texPhoto.gameObject.SetActive(true);
                }
            }
            else
            {
                // The lambda compares the captured URL with mProfileURL when the download
                // finishes, so a row that was reassigned or cleared drops the result.
                WWWManager.Instance.LoadWWWAsync(strProfileURL, w => { if (strProfileURL == mProfileURL) OnProfileLoadComplete(w); });
                // Read right after LoadWWWAsync so it refers to this request.
                m_privatekey = WWWManager.Instance.LastWWWPrivateKey;
            }
        }
    }
    void OnProfileLoadComplete(WWWObject wwwObject)
    {
        // A failed download leaves the current photo as it is and is not cached.
        if (WWWManager.IsSuccessWWWObject(wwwObject) == false)
        {
            return;
        }

        if (texPhoto == null)
        {
			return;
        }
		texPhoto.mainTexture = wwwObject.Texture;
        texPhoto.gameObject.SetActive( true );

		// Saves the image using mProfileURL, which still matches the requested URL here.
		saveProfileImageToLocal( mProfileURL, wwwObject.Texture );
		//라벨 갱신때문에 IndexChange활성화.
		m_isIndexChange = true;
    }

	public void saveProfileImageToLocal(string profileURL, Texture2D tex)
    {
        // A null URL, or one shorter than four characters, is not cached.
        if( profileURL == null || profileURL.Length < 4 )
        {
            return;
        }

        string imageName = System.IO.Path.GetFileName(profileURL);
        string basePath = Application.persistentDataPath;
        string profilePath = basePath + "/profile/";
        string localPath = profilePath + imageName;


        System.IO.DirectoryInfo profileDI = new System.IO.DirectoryInfo(profilePath);

        // Creates the profile folder on the first save.
        if (profileDI.Exists == false)
        {
            //저장 디렉토리가 없으면 생성합니다.
            profileDI.Create();
        }

        // Always stored as PNG, whatever the URL's extension; setPhoto decodes it with LoadImage.
        byte[] writeData = tex.EncodeToPNG();
        System.IO.File.WriteAllBytes(localPath, writeData);
        writeData = null;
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

	public virtual void Clear()
	{
        // Clear also sets mProfileURL to null, so any pending download callback discards its
        // result.
        texPhoto.mainTexture = null;
        SetPhoto(null);
		mUID = null;
		mHashedUID = null;
        mProfileURL = null;
        labelName.text = string.Empty;
	}
}
