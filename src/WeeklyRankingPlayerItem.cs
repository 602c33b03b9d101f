using UnityEngine;
using System.IO;
using LitJson;

public class WeeklyRankingPlayerItem : MonoBehaviour
{
    [SerializeField] private UILabel labelRanking = null;
    [SerializeField] private UILabel labelName = null;
    [SerializeField] private UILabel labelSeconds = null;
    [SerializeField] private UILabel labelMiliSeconds = null;
    [SerializeField] private UITexture texPhoto = null;
    [SerializeField] private UISprite sprNPC = null;
    [SerializeField] private UISprite sprBG = null;

    private string mUID;
    private string mProfileURL;

    /// <summary>
    /// Resets the row for reuse; setting mProfileURL to null also makes any pending download
    /// callback discard its result.
    /// </summary>
    public void Clear()
    {
        labelRanking.text = string.Empty;
        labelName.text = string.Empty;
        labelMiliSeconds.text = string.Empty;
        labelSeconds.text = string.Empty;
        texPhoto.mainTexture = null;
        SetPhoto(null);
        mUID = null;
        mProfileURL = null;
    }

    public void SetData(int ranking, Defines.PlayerInfo data, float lap_time)
    {
        CancelInvoke("IvkUpdateTime");

        labelRanking.text = ranking.ToString();
        labelName.text = data.name;
        mUID = data.UID;
        // Cleared before the photo branch so a download still running for the previous entry no
        // longer matches.
        mProfileURL = null;

        if (lap_time == InfoManager.Instance.GetDefaultLapTime())
        {
            labelSeconds.text = "--";
            labelMiliSeconds.text = "--";
        }
        else
        {
            // Truncates rather than rounds: 12.75 gives "12" and "75", and 3.0625 gives 6
            // hundredths, shown as "06" by the D2 format.
            int seconds = (int)lap_time;
            int milliSeconds = (int)((lap_time - seconds) * 100);
            labelSeconds.text = seconds.ToString();
            labelMiliSeconds.text = string.Format("{0:D2}", milliSeconds);
        }

        // Ranks 1 to 3 get their own bar; every other value, including zero or negative ranks,
        // uses ranking_bar4.
        switch (ranking)
        {
            case 1:
            case 2:
            case 3:
                sprBG.spriteName = string.Format("ranking_bar{0}", ranking);
                break;
            default:
                sprBG.spriteName = "ranking_bar4";
                break;
        }
        sprBG.MakePixelPerfect();

        // An empty UID marks an NPC entry, whose sprite is chosen by the index read after treating
        // data as Defines.NPCInfo.
        if (string.IsNullOrEmpty(data.UID))
        {
            sprNPC.gameObject.SetActive(true);
            texPhoto.gameObject.SetActive(false);

            sprNPC.spriteName = string.Format("ranking_character{0}", ((Defines.NPCInfo)data).index);
            sprNPC.MakePixelPerfect();
        }
        else
        {
            sprNPC.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(data.photoURL))
            {
                // The photo object is activated right away, before any download has finished.
                setPhoto(data.photoURL);
                texPhoto.gameObject.SetActive(true);
            }
            else
            {
                SetPhoto(null);
            }
        }
    }

    private void setPhoto(string strProfileURL)
    {
        mProfileURL = strProfileURL;
        if (strProfileURL.Contains("http://") == true || strProfileURL.Contains("https://") == true)
        {
            // The cache file is named only by the last path segment, so two addresses ending in
            // the same file name share one cached file.
            string fileName = Path.GetFileName(strProfileURL);
            string filePath = Application.persistentDataPath;
            filePath = filePath + "/profile/" + fileName;
            if (File.Exists(filePath) == true)
            {
                byte[] bytes = File.ReadAllBytes(filePath);
                if (bytes != null)
                {
                    // LoadImage replaces the 1x1 size with the decoded image's dimensions.
                    Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    texture.LoadImage(bytes);
                    texture.Apply();

                    texPhoto.mainTexture = texture;
                }
            }
            else
            {
                WWWManager.Instance.LoadWWWAsync(strProfileURL, (wwwObject) =>
                {
                    // Ignore a download that finishes after this item has moved to another entry.
                    if (strProfileURL == mProfileURL)
                        OnProfileLoadComplete(wwwObject);
                });
            }
        }
    }

    void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
    {
        // A failed download leaves the row as it is and writes nothing to the cache.
        if (!WWWManager.IsSuccessWWWObject(wwwObject))
            return;

        texPhoto.mainTexture = wwwObject.Texture;
        texPhoto.gameObject.SetActive(true);

        // mProfileURL was just confirmed by the callback to equal the requested address, so the
        // image is cached under that address's file name.
        saveProfileImageToLocal(mProfileURL, wwwObject.Texture);
    }

    public void saveProfileImageToLocal(string profileURL, Texture2D tex)
    {
        // Null or very short addresses are skipped before a file name is built from them.
        if (profileURL == null || profileURL.Length < 4)
        {
            return;
        }

        string fileName = Path.GetFileName(profileURL);
        string filePath = Application.persistentDataPath;
        filePath = filePath + "/profile/";
        string fileCompletePath = filePath + fileName;

        // Creates the profile folder on first save so WriteAllBytes does not fail on a missing
        // directory.
        DirectoryInfo info = new DirectoryInfo(filePath);
        if (info.Exists == false)
            info.Create();

        byte[] imgData = tex.EncodeToPNG();

        File.WriteAllBytes(fileCompletePath, imgData);
        imgData = null;
    }

    private void SetPhoto(Texture2D photo)
    {
        if (photo != null)
        {
            texPhoto.mainTexture = photo;
            texPhoto.gameObject.SetActive(true);
        }
        else
        {
            texPhoto.gameObject.SetActive(false);
        }
    }
}
