/*
 * Draws one row of a friend ranking, either by lap time (SetLapData) or by last stage reached
 * (SetData), with a rank-based background, name, photo and a stamina send button. A row without a
 * uid is an npc row: it shows a character sprite and, in lap mode, a reward amount. For real
 * players the row shows the send button, a disabled marker or a countdown, chosen by block state
 * and by the time until which sending is closed. A repeating invoke refreshes the countdown and
 * reopens the button when it reaches zero. Clicks pass the row's uid to the callback supplied with
 * the data.
 */
using UnityEngine;
using System;
using System.IO;

public class RankingPlayerItem : MonoBehaviour {
	[SerializeField] private UILabel						labelRanking;
    [SerializeField] private UILabel						labelStage;
    [SerializeField] private UILabel						labelName;
	[SerializeField] private UILabel						labelTime;
	[SerializeField] private GameObject                     btnSend;
    [SerializeField] private GameObject                     objSendDisable;
	[SerializeField] private GameObject						objTimeLeft;
	[SerializeField] private GameObject						objTimeRoot;
	[SerializeField] private UILabel						labelSeconds;
	[SerializeField] private UILabel						labelMiliSeconds;
    [SerializeField] private UISprite                       sprBG;

    [SerializeField] private UISprite sprNPC;
    [SerializeField] private UITexture texPhoto;

//랭킹매치 Start
	[SerializeField] private GameObject						objRewardRoot;
	[SerializeField] private UILabel						labelReward;
    private string											mUID;
    private DateTime										mEndTime;
    private Defines.VoidStringDelegate						mCallback;
    private string mStrProfileURL;

    /// <summary>
    /// The send handler is bound once here, and rebinding a row swaps only the callback it calls.
    /// </summary>
    void Awake() {
        if( btnSend != null )
            UIEventListener.Get( btnSend ).onClick = OnBtnClicked;
	}

	/// <summary>
	/// Cancels the countdown so a reused row stops updating, and drops the uid and callback so
	/// later clicks do nothing.
	/// </summary>
	public void Clear() {
        texPhoto.mainTexture = null;
        SetPhoto(null);
        labelRanking.text = string.Empty;
		labelName.text = string.Empty;
		labelStage.text = string.Empty;
		labelTime.text = string.Empty;
//랭킹매치 Start
		labelReward.text = string.Empty;
		
		if (btnSend != null) {
            btnSend.SetActive(false);
		}
		CancelInvoke("IvkUpdateTime");
        mUID = null;
        mCallback = null;
	}

    /// <summary>
    /// SetLapData ends by clearing the disabled marker's click handler, so this handler has to be
    /// added after that call.
    /// </summary>
    public void SetMyLapData(int ranking, Defines.PlayerInfo data, float lap_time, Defines.VoidStringDelegate callback)
    {
        SetLapData(ranking, data, lap_time, callback, null);

        if (objSendDisable != null)
            UIEventListener.Get(objSendDisable).onClick = OnBtnClicked;
    }

//랭킹매치 Start
    public void SetLapData(int ranking, Defines.PlayerInfo data, float lap_time, Defines.VoidStringDelegate callback, BillionStageData billion_data) {
		// Stops any countdown from a previous binding before UpdateBtnState may start a new one.
		CancelInvoke("IvkUpdateTime");

		mUID = data.UID;
        mCallback = callback;

		labelRanking.text = ranking.ToString();
		labelName.text = data.name;
        float defaultLapTime = InfoManager.Instance.GetDefaultLapTime();
		// A lap time exactly equal to the default lap time is shown as no recorded time.
		if( lap_time == defaultLapTime) {
			labelStage.text = Localization.Localize("Popup_Ranking_LapTime_Default");
		}
		else {
			labelStage.text = string.Format(Localization.Localize("Popup_Ranking_LapTime"), lap_time);
		}

		objTimeRoot.SetActive(true);
		// The stage text is set but hidden. Lap mode shows the seconds and hundredths labels
		// instead.
		labelStage.gameObject.SetActive(false);

        if (InfoManager.Instance.GetDefaultLapTime() == lap_time)
        {
            labelSeconds.text = "--";
            labelMiliSeconds.text = "--";
        }
        else
        {
            // Splits the time into whole seconds and truncated hundredths. 3.25 shows "3" and
            // "25", and 3.0625 gives 6, padded to "06" by D2.
            int nSec = (int)lap_time;
            labelSeconds.text = nSec.ToString();
            labelMiliSeconds.text = string.Format("{0:D2}", ((int)((lap_time - nSec) * 100f)));
        }

		// Ranks 1 to 3 get their own bar sprite, and every other rank, including 0, uses bar 4.
		switch(ranking) {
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

		// An empty uid marks an npc row. The data is then read as Defines.NPCInfo for its index,
		// so such rows must carry that type.
		if(string.IsNullOrEmpty(data.UID)) {
			if(btnSend != null) {
                btnSend.SetActive(false);
			}
			if(objSendDisable != null) {
				objSendDisable.SetActive(false);
			}
			if(objTimeLeft != null) {
				objTimeLeft.SetActive(false);
			}
            if (objRewardRoot != null)
            {
                // The reward marker shows only when the main player's lap time is larger than this
                // npc's.
                if (AccountManager.Instance.MainPlayer.lapTime > lap_time)
                {
                    objRewardRoot.SetActive(true);
                }
                else {
                    objRewardRoot.SetActive(false);
                }
            }

            if (sprNPC != null)
            {
                sprNPC.gameObject.SetActive(true);
                sprNPC.spriteName = string.Format("ranking_character{0}", (data as Defines.NPCInfo).index);
                sprNPC.MakePixelPerfect();
            }

            if (labelReward != null && billion_data != null)
            {
                int reward_money = 0;

                // Npc index 1 to 4 picks the matching reward from the stage data. Any other index
                // leaves 0, which hides the label.
                switch ((data as Defines.NPCInfo).index)
                {
                    case 1:
                        reward_money = billion_data.npc1_reward;
                        break;
                    case 2:
                        reward_money = billion_data.npc2_reward;
                        break;
                    case 3:
                        reward_money = billion_data.npc3_reward;
                        break;
                    case 4:
                        reward_money = billion_data.npc4_reward;
                        break;
                }
                
                if (reward_money > 0)
                {
                    labelReward.gameObject.SetActive(true);
                    labelReward.text = reward_money.ToString();                    
                }
                else
                {
                    labelReward.gameObject.SetActive(false);
                }
            }
            // Npc rows show no photo, and SetPhoto(null) also drops the stored url so any pending
            // download is ignored.
            SetPhoto(null);
		}
		else 
		{
            if (objRewardRoot != null)
            {
                objRewardRoot.SetActive(false);
            }

            if (sprNPC != null)
            {
                sprNPC.gameObject.SetActive(false);
            }

            // Real players get the send button state, and the countdown starts if sending is still
            // closed.
            this.UpdateBtnState(data);

            if (!string.IsNullOrEmpty(data.photoURL))
            {
                setPhoto(data.photoURL);
            }
            else
            {
                SetPhoto(null);
            }
		}

		if(objSendDisable != null) {
			UIEventListener.Get(objSendDisable).onClick = null;
		}
	}

    /// <summary>
    /// Stage-mode counterpart of SetMyLapData, with the same ordering need for the disabled marker
    /// handler.
    /// </summary>
    public void SetMyData(int ranking, Defines.PlayerInfo data, Defines.VoidStringDelegate callback)
    {
        SetData(ranking, data, callback);

        if (objSendDisable != null)
            UIEventListener.Get(objSendDisable).onClick = OnBtnClicked;
    }

    /// <summary>
    /// Stage mode hides the lap labels, the npc sprite and the reward, and shows the stage text
    /// instead.
    /// </summary>
    public void SetData(int ranking, Defines.PlayerInfo data, Defines.VoidStringDelegate callback) {
		CancelInvoke("IvkUpdateTime");
		
        mUID = data.UID;
        mCallback = callback;

        if (objRewardRoot != null)
        {
            objRewardRoot.SetActive(false);
        }

        if (sprNPC != null)
        {
            sprNPC.gameObject.SetActive(false);
        }
        
		objTimeRoot.SetActive(false);
        labelStage.gameObject.SetActive(true);
		
		// prevStageNum is read through .Value, so it must be set. When no stage data is found,
		// visible index 0 and area 0 are used, and the area lookup then runs for id 0.
		StageData stgData = InfoManager.Instance.GetStageData(data.prevStageNum.Value);
        int stageVisibleIndex = 0;
        int area_id = 0;
		if(stgData!=null) {
            stageVisibleIndex = InfoManager.Instance.GetStageVisibleIndex(stgData.id);
            area_id = stgData.area_id;            
		}
		labelRanking.text = ranking.ToString();
		labelName.text = data.name;
		labelStage.text = string.Format(Localization.Localize("Popup_Ranking_Stage"), stageVisibleIndex, Localization.Localize(InfoManager.Instance.GetAreaData(area_id).name));
		switch(ranking) {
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

        UpdateBtnState(data);

        if (objSendDisable != null) {
            UIEventListener.Get(objSendDisable).onClick = null;
        }

        if (!string.IsNullOrEmpty(data.photoURL))
        {
            setPhoto(data.photoURL);
        }
        else
        {
            SetPhoto(null);
        }

        gameObject.SetActive(true);
    }

    private void setPhoto(string strProfileURL)
    {
        mStrProfileURL = strProfileURL;
        // Urls without an http or https scheme leave the photo untouched. A cached file named
        // after the last url segment is used before any download.
        if (strProfileURL.Contains("http://") || strProfileURL.Contains("https://") )
        {
            //프로필	이미지를	캐쉬파일디렉토리에	저장되어	있는지	확인.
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
                WWWManager.Instance.LoadWWWAsync(strProfileURL, w => { if (strProfileURL == mStrProfileURL) OnProfileLoadComplete(w); });
            }
        }
    }

    private void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
    {
        if (!WWWManager.IsSuccessWWWObject(wwwObject))
        {
            return;
        }

        // mStrProfileURL matches the requested url here because the callback checked it, so it
        // serves as the cache key below.
        texPhoto.mainTexture = wwwObject.Texture;
        texPhoto.gameObject.SetActive(true);

        saveProfileImageToLocal(mStrProfileURL, wwwObject.Texture);
    }

    public void saveProfileImageToLocal(string profileURL, Texture2D tex)
    {
        if (profileURL == null || profileURL.Length < 4)
        {//profileURL validate check
            return;
        }

        //프로필	이미지를 캐쉬디렉토리에	저장함.
        string fileName = Path.GetFileName(profileURL);

        string persistentPath = Application.persistentDataPath;
        string cashDirPath = persistentPath + "/profile/";
        string cashFilePath = cashDirPath + fileName;

        DirectoryInfo di = new DirectoryInfo(cashDirPath);
        if (!di.Exists)
        {
            di.Create();
        }

        byte[] imageByte = tex.EncodeToPNG();

        File.WriteAllBytes(cashFilePath, imageByte);

        imageByte = null;
    }

    private void SetPhoto(Texture2D Photo)
    {
        if (Photo != null)
        {
            texPhoto.mainTexture = Photo;
            texPhoto.gameObject.SetActive(true);
        }
        else
        {
            // Clearing the url makes any download still in flight for this row drop its result.
            mStrProfileURL = null;
            texPhoto.gameObject.SetActive(false);
        }
    }

    private void UpdateBtnState(Defines.PlayerInfo data)
	{
        // Blocked players get the disabled marker, with no button and no countdown.
        if (AccountManager.Instance.IsBlockedPlayer(data))
        {
            btnSend.SetActive(false);
            if (objSendDisable != null)
            {
                objSendDisable.SetActive(true);
            }

            if (objTimeLeft != null)
            {
                objTimeLeft.SetActive(false);
            }
        }
        else if ((data.endTimeSendStamina - DateTime.Now).TotalSeconds > 0d)
        {
            //Send Stamin no available
            SwitchBtnState( false );
            
            mEndTime = data.endTimeSendStamina;
            // Runs at once and then every 0.05 s, about 20 label updates a second.
            InvokeRepeating("IvkUpdateTime", 0f, 0.05f);
        }
        else
        {
            //Send Stamin available
            SwitchBtnState(true);
        }
    }

    /// <summary>
    /// true shows the button and hides the countdown, and false does the opposite. The disabled
    /// marker is hidden in both cases.
    /// </summary>
    private void SwitchBtnState(bool visible_btn)
    {
        if (btnSend != null)
        {
            btnSend.SetActive(visible_btn);
        }

        if (objTimeLeft != null)
        {
            objTimeLeft.SetActive(!visible_btn);
        }

        if (objSendDisable != null)
        {
            objSendDisable.SetActive(false);
        }
    }

	private void IvkUpdateTime() {
        TimeSpan leftTime = mEndTime - DateTime.Now;
        // Under one minute the left time uses a bare "{0}" pattern. Otherwise it uses the
        // localized time pattern.
        string strOutput = (leftTime.TotalMinutes < 1) ? "{0}" : Localization.Localize("Popup_Msgbox_Time");
        labelTime.text = GlobalData.GetLeftTime(strOutput, leftTime, false, true);

        // When the time runs out the repeat stops and the button reappears, without checking block
        // state again.
        if (leftTime.TotalSeconds <= 0d) {
            CancelInvoke("IvkUpdateTime");
            SwitchBtnState(true);
        }
    }

    /// <summary>
    /// Sends the row's uid, which is empty for npc rows.
    /// </summary>
    private void OnBtnClicked(GameObject with) {
        if (this.mCallback != null) {
            this.mCallback(mUID);
        }
    }

	/// <summary>
	/// Hides the button, shows the disabled marker and opens a one-button popup with localized
	/// title and message.
	/// </summary>
	private void btnClicked(GameObject with )
	{
        btnSend.SetActive(false);

        if (objSendDisable != null)
        {
            objSendDisable.SetActive(true);
        }

        if (objTimeLeft != null)
        {
            objTimeLeft.SetActive(false);
        }

        PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
		popup.Clear();
		popup.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Popup_Msg_Alram_kakao"));
	}
}
