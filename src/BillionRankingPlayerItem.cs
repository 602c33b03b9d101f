/*
 * Fills one row of a lap-time ranking: the rank, the localized name, the lap time split into
 * seconds and hundredths, a background bar chosen by rank, and either an NPC portrait with a
 * reward count or the player's profile photo. Photos are read from a cache under
 * persistentDataPath/profile when a file with the URL's file name exists. Otherwise they are
 * downloaded through WWWManager and then written to that cache as PNG. mProfileURL holds the URL
 * the row currently expects, so downloads started for a previous player are dropped.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

public class BillionRankingPlayerItem : MonoBehaviour
{
    [SerializeField]
    private UILabel labelRanking;
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private UILabel labelSeconds;
    [SerializeField]
    private UILabel labelMiliSeconds;
    [SerializeField]
    private UITexture texPhoto;
    [SerializeField]
    private UISprite sprNPC;
    [SerializeField]
    private UISprite sprBG;
    [SerializeField]
    private GameObject objRewardRoot;
    [SerializeField]
    private UILabel labelRewardCount;

    private string mUID;
    /// <summary>
    /// Reset on every SetData and on Clear, so a late download no longer matches and is ignored.
    /// </summary>
    private string mProfileURL;

    public void SetData(int ranking, Defines.PlayerInfo data, float lap_time, BillionStageData billion_data)
    {
        labelRanking.text = ranking.ToString();
        labelName.text = Localization.Localize(data.name);
        mUID = data.UID;
        mProfileURL = null;

        // The default lap time marks a row with no recorded time, which shows dashes instead of
        // numbers.
        if (InfoManager.Instance.GetDefaultLapTime() == lap_time)
        {
            labelSeconds.text = "--";
            labelMiliSeconds.text = "--";
        }
        else
        {
            // Truncates rather than rounds: 12.347 shows "12" and "34"; D2 pads single digits, so
            // 7 hundredths shows "07".
            int sec = (int)lap_time;
            labelSeconds.text = sec.ToString();
            labelMiliSeconds.text = string.Format("{0:D2}", (int)((lap_time - (float)sec) * 100f));
        }

        // Ranks 1 to 3 get their own bar sprite; every other rank shares bar 4.
        switch (ranking)
        {
            case 1:
            case 2:
            case 3:
                {
                    sprBG.spriteName = string.Format("ranking_bar{0}", ranking);

                } break;
            default:
                {
                    sprBG.spriteName = string.Format("ranking_bar{0}", 4);

                } break;

        }

        sprBG.MakePixelPerfect();

        // An empty UID marks an NPC entry, which is then cast to NPCInfo for its index.
        if (string.IsNullOrEmpty(data.UID))
        {
            sprNPC.gameObject.SetActive(true);
            texPhoto.gameObject.SetActive(false);
            int tempReward = 0;

            //reward Setting
            if (billion_data != null)
            {
                // Indices 1 to 4 map to the four NPC rewards; any other index leaves the reward at
                // 0.
                switch (((Defines.NPCInfo)data).index)
                {
                    case 1: tempReward = billion_data.npc1_reward; break;
                    case 2: tempReward = billion_data.npc2_reward; break;
                    case 3: tempReward = billion_data.npc3_reward; break;
                    case 4: tempReward = billion_data.npc4_reward; break;

                }
                labelRewardCount.text = tempReward.ToString();
            }
            
            // The reward badge shows only when the main player's lap time is higher (slower) than
            // this NPC's and the reward is positive.
            if (AccountManager.Instance.MainPlayer.lapTime > lap_time && tempReward > 0)
            {
                objRewardRoot.SetActive(true);
            }
            else
            {
                objRewardRoot.SetActive(false);
            }

            sprNPC.spriteName = string.Format("ranking_character{0}", ((Defines.NPCInfo)data).index);
            sprNPC.MakePixelPerfect();
            SetPhoto(null);
        }
        else
        {
            sprNPC.gameObject.SetActive(false);
            objRewardRoot.SetActive(false);

            // With a URL the photo goes through setPhoto and the texture object is shown; without
            // one the photo stays hidden.
            if (!string.IsNullOrEmpty(data.photoURL))
            {
				mProfileURL = data.photoURL;
				setPhoto(mProfileURL);
                texPhoto.gameObject.SetActive(true);
            }
            else
            {
                SetPhoto(null);
                texPhoto.gameObject.SetActive(false);
            }
        }
    }

	private void setPhoto(string strProfileURL)
	{
		// Only http or https URLs are handled; anything else leaves the texture as it was.
		if(strProfileURL.Contains("http://") || strProfileURL.Contains("https://"))
		{
			string fileName = Path.GetFileName(strProfileURL);
			string path = Application.persistentDataPath;
			// The cache key is only the URL's file name, so ".../abc/pic.jpg" maps to
			// persistentDataPath/profile/pic.jpg.
			path = path + "/" + "profile" + "/" + fileName;
			if(File.Exists(path))
			{
				byte[] bytes = File.ReadAllBytes(path);
				if(bytes != null)
				{
					// A 1x1 texture is created; LoadImage resizes it to the decoded image.
					Texture2D texFile = new Texture2D(1, 1, TextureFormat.RGBA32, false);
					texFile.LoadImage(bytes);
					texFile.Apply();
					texPhoto.mainTexture = texFile;
				}
			}
			else
			{
				// The callback compares the URL it was started with against the current
				// mProfileURL, so a row reused for another player ignores the older result.
				WWWManager.Instance.LoadWWWAsync(strProfileURL, w => { if (strProfileURL == mProfileURL) OnProfileLoadComplete(w); } );
			}
		}
	}

	private void OnProfileLoadComplete( WWWManager.WWWObject wwwObject )
	{
		// A failed download leaves the photo unchanged and writes nothing to the cache.
		if( !WWWManager.IsSuccessWWWObject( wwwObject ) )
			return;
		
		texPhoto.mainTexture = wwwObject.Texture;
		texPhoto.gameObject.SetActive(true);

		// Only called while mProfileURL still matches the URL the download was started for.
		saveProfileImageToLocal(mProfileURL, wwwObject.Texture);
	}

	public void saveProfileImageToLocal(string profileURL, Texture2D tex)
	{
		// Null URLs and URLs shorter than 4 characters are skipped.
		if(profileURL == null || profileURL.Length < 4) return;
		
		string fileName = Path.GetFileName(profileURL);
		string path = Application.persistentDataPath;	
		string dir_path = path + "/" + "profile" + "/";
		string file_path = dir_path + fileName;
		DirectoryInfo di = new DirectoryInfo(dir_path);
		// Creates the profile directory on the first save.
		if(!di.Exists) di.Create();
		
		byte[] bytes = tex.EncodeToPNG();
		File.WriteAllBytes(file_path, bytes);
		bytes = null;
	}

    private void SetPhoto(Texture2D photo)
    {
        if (null != photo)
        {
            texPhoto.gameObject.SetActive(true);
            texPhoto.mainTexture = photo;
        }
        else
            texPhoto.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        texPhoto.mainTexture = null;
        SetPhoto(null);
        mUID = null;
		mProfileURL = null;
    }
}
