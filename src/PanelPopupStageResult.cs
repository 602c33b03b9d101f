/*
 * Runs the stage-failed popup. It lists the unmet goals and the continue cost, and offers two ways
 * on: a rewarded video that continues the stage, and a request for a Facebook friend to play the
 * stage on the player's behalf. SetData fills the rows and labels, and OnIn plays an animation
 * picked by the row count. While the popup is in, it also follows cash changes. OnEnable decides
 * from account state whether the video and friend-request buttons are enabled. A successful video
 * reward resumes play and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

using NetCommon;

using PuzzleCommon;

using GalnevexMiniJSON;

using System;

public class PanelPopupStageResult : UIPopupDropAniPanel
{
////////////////////////////////////////////////

////////////////////////////////////////////////
	private const string ICON_MONEY = "clearTarget_icon2";
    private const string ICON_BLUE_MASS = "clearTarget_icon3";
	private const string ICON_CONDITIONS = "clearTarget_icon4";
	/// <summary>
	/// Id of the popup shop entry whose price is shown as the continue cost.
	/// </summary>
	public const int CONTINUE_POPUPSHOP_ID = 3;
	
	public GameObject objAbort, objBuy;

	[SerializeField] private UILabel result;
	[SerializeField] private UILabel labelBtn;
    [SerializeField] private UILabel labelCost;
    [SerializeField] private UILabel labelShowVideoAds;
    
	[SerializeField] private Animation aniObj;

	[SerializeField] private GoalItem[] itemGoals;
	
	[SerializeField] private UILabel labelCash;

    [SerializeField] private GameObject btnShowVideoAds;
    [SerializeField] private GameObject btnRequestFriendProxyPlay;
	
	/// <summary>
	/// Number of goal rows SetData filled; IvkShow uses it to pick the animation variant.
	/// </summary>
	private int mTargetCount;

////////////////////////////////////////////////
///

    void Awake()
    {
        CommonDefine.AddClickEventListener(btnShowVideoAds, onClickShowVideoAds);
        CommonDefine.AddClickEventListener(btnRequestFriendProxyPlay, onClickProxyPlay);
    }

	void Start ()
	{
		mLayerValue = 2;
        result.text = Localization.Localize("Result_Text_Not_Enough");
		
		// Sends one analytics event recording the failed stage.
		CommonDefine.SendGoogleAnalyticsEvent("End", "Stage", "Failed");
	}

    void OnEnable()
    {
        // The friend-request button ends up enabled only when all of these hold: no proxy play is
        // running, the selected stage has no record, at least one friend has the app installed,
        // and the flag below is still true.
        bool isProxyPlayEnable = false;

        bool noRecord = (AccountManager.Instance.GetMyRecordData(AccountManager.Instance.SelectedStage.stage_id) == null);
        bool IsRequestForOneDayAlready = (AccountManager.Instance.getProxyPlayReqFriendList.FindAll(x=> x.stageID == AccountManager.Instance.SelectedStage.stage_id).Count > 0);    // 하루에 한번 제한.
        bool IsCurrentlyProxyPlaying = AreaManager.Instance.IsProxyPlay;
        bool CanRequestMorePerDay = AccountManager.Instance.nEnableCountToRequstProxyPlay > 0;

        if (noRecord)
        {
            isProxyPlayEnable = true;
        }

        // When some request for this stage is at least one UTC day old, the flag takes the
        // remaining daily request count check. When every request is under a day old, it keeps the
        // value set from noRecord.
        if (IsRequestForOneDayAlready)
        {
            List<ProxyPlayRequestedFriendData> list = AccountManager.Instance.getProxyPlayReqFriendList.FindAll(x => x.stageID == AccountManager.Instance.SelectedStage.stage_id);
            System.DateTime currentDT = System.DateTime.UtcNow;
            if (list.Count > 0)
            {
                foreach (var data in list)
                {
                    if (currentDT.Subtract(data.requestedTime).TotalDays >= 1)
                    {
                        isProxyPlayEnable = CanRequestMorePerDay;
                        break;
                    }
                }
            }
        }
        else  // 한번도 요청하지 않았음.
        {
            isProxyPlayEnable = CanRequestMorePerDay;
        }

        isProxyPlayEnable = (IsCurrentlyProxyPlaying == false) && isProxyPlayEnable && noRecord && (FacebookManager.Instance.m_listAppInstalledFriendList.Count > 0);

        CommonDefine.SetButtonEnable(btnRequestFriendProxyPlay, isProxyPlayEnable);

        // The video button is enabled only while the game-play ad count is below 3.
        CommonDefine.SetButtonEnable(btnShowVideoAds, AccountManager.Instance.MainPlayer.iAdvertisingGamePlayCnt.Value < 3);
    }

    void OnDisable()
    {

    }

	void VideoShowComplete()
	{
		// Input stays blocked until the reward reply arrives. The stage id is sent so the server
		// rewards a continue of this stage.
		InputManager.Instance.Activate(false);
        Server.Instance.ReqRewardAdvertising(PuzzleCommon.eAdvertisingType.eAdvertisingType_GamePlay, AccountManager.Instance.SelectedStage.stage_id, OnResRewardAdvertising);

        if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_2))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_2, 1, Defines.AchieveType.ShowVideoAD_3);
        else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_3))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_3, 1, Defines.AchieveType.ShowVideoAD_5);
        else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_5))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_5, 1, Defines.AchieveType.None);

	}

    private void VideoShowFailed()
    {
		PanelPopupMsg popupMessage = GlobalUI.Instance.PopupMsg;
		popupMessage.Clear();
        popupMessage.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("eError_AdError"));
    }

	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
		// The goal animation starts 0.3 seconds after the popup comes in.
		Invoke("IvkShow", 0.3f);
        // Subscribed here and unsubscribed in OnOut, so only an open popup follows cash changes.
        AccountManager.onUpdateCash += OnUpdateCash;
	}

    protected override void OnOut()
    {
        AccountManager.onUpdateCash -= OnUpdateCash;
        base.OnOut();
    }
	void IvkShow()
	{
		string ani_name = string.Format("PopupStageResult_{0}", mTargetCount);
		ActiveAnimation.Play(aniObj, ani_name, AnimationOrTween.Direction.Forward);
	}
	
	
	private void OnUpdateCash()
	{
		// Formatted with thousands separators, so 12345 shows as "12,345".
		labelCash.text = string.Format("{0:#,0}", AccountManager.Instance.MainPlayer.cash.Value);

	}

	public void SetData(int mass_count, int score, bool is_turn_type)
	{
		int i = 0;
		int cnt = itemGoals.Length;
		// All rows are cleared first so that rows left from a previous result do not show.
		for ( ; i < cnt; ++i)
		{
			itemGoals[i].Clear();
		}
		
        int masterCnt = 0;

		// A row is added for each unmet goal, in order: score, then blue mass, then conditions. A
		// positive score and a mass count of 2 give two rows, and the animation
		// PopupStageResult_2.
		if (score > 0)
		{
            string goalScore = GlobalData.GetMoneyString(score);
            itemGoals[masterCnt++].Activate(ICON_MONEY, string.Format(Localization.Localize("Result_Text_Money"), goalScore));
            itemGoals[masterCnt - 1].SortMiddle();
		}

        if (mass_count > 0)
        {
            itemGoals[masterCnt++].Activate(ICON_BLUE_MASS, string.Format(Localization.Localize("Result_Text_Mass"), mass_count));
            itemGoals[masterCnt - 1].SortMiddle();
        }

		if (StageGoalManager.Instance.IsNotEnoughCOD())
		{
			itemGoals[masterCnt++].Activate(ICON_CONDITIONS, Localization.Localize("Result_Text_Condition"));
            itemGoals[masterCnt - 1].SortMiddle();
		}

		mTargetCount = masterCnt;
        
		PopupShopData popData = InfoManager.Instance.GetPopupShopData(CONTINUE_POPUPSHOP_ID);
        
		if (popData != null)
		{
			labelCost.text = popData.item_price.ToString();
        }
		
		// The button and video labels show the configured continue turns in turn-based stages and
		// the continue time otherwise.
		if (is_turn_type)
		{
            labelBtn.text = string.Format(Localization.Localize("Ingame_Continue_Turn"), InfoManager.Instance.GetConfigIntValue("CONTINUE_TURN"));
			labelShowVideoAds.text = string.Format(Localization.Localize("AD_Add_Turn"), InfoManager.Instance.GetConfigIntValue("CONTINUE_TURN"));
		}
		else
		{
			labelBtn.text = string.Format(Localization.Localize("Ingame_Continue_Time"), InfoManager.Instance.GetConfigIntValue("CONTINUE_TIME"));
			labelShowVideoAds.text = string.Format(Localization.Localize("AD_Add_Sec"), InfoManager.Instance.GetConfigIntValue("CONTINUE_TIME"));
		}

		// Fills the cash label right away instead of waiting for a cash-change event.
		OnUpdateCash();
	}

    /// <summary>
    /// Input is re-enabled first. A reply whose seed equals the stored one is ignored. On success
    /// the new ad count and message flag are stored, the stage is set to continue, and the popup
    /// closes. On failure the received seed is saved and the error popup is shown.
    /// </summary>
    private void OnResRewardAdvertising(bool is_success, int error_code, string response_data)
    {
        InputManager.Instance.Activate(true);

        if (is_success)
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed = 0;

            ResRewardAdvertising res = (ResRewardAdvertising)ResRewardAdvertising.Load(new ResRewardAdvertising(), response_data);
            received_seed = res.ReceivedSeedValue;
            if (received_seed == seed)
            {
                return;
            }

            AccountManager.Instance.MainPlayer.iAdvertisingGamePlayCnt.Value = res.AdvertisingGamePlayCnt;
            AccountManager.Instance.MainPlayer.isHaveMessage = res.IsMessageOwn;
            CommonDefine.SetButtonEnable(btnShowVideoAds, AccountManager.Instance.MainPlayer.iAdvertisingGamePlayCnt.Value < 3);

			StageManager.Instance.SetGameContinuePlay();
            Out();
        }
        else
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed = 0;

            Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(response_data);
            received_seed = Convert.ToInt32(json["Seed"]);
            if (received_seed == seed)
            {
                return;
            }

            AccountManager.Instance.nSeedValue = received_seed;
            VideoShowFailed();
        }
    }


    private void onClickShowVideoAds(GameObject go)
    {
		FyberClientManager.Instance.onVideoComplete = VideoShowComplete;
		FyberClientManager.Instance.RequestBrandEngageOffers("USD", false);
    }

    private void onClickProxyPlay(GameObject go)
    {
        // The help panel opens only for a logged-in Facebook account; any other account starts a
        // Facebook login instead.
        if (FB.IsLoggedIn && AccountManager.Instance.accountType == AccountManager.AccountType.eFacebook)
        {
            PanelPopupHelpFriend panel = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.RequestProxyPlayHelpToFriend) as PanelPopupHelpFriend;
            panel.Show(AccountManager.Instance.SelectedStage.stage_id);
        }
        else
        {
            LoginManager.Instance.FacebookLogin();
            LoginManager.Instance.isResetNeed = true;
        }
    }

	void FixedUpdate()
	{
		if (isKeydownEscape())
		{
			// Escape is passed to the in-game UI as a click on the abort object.
			InGameUI.Instance.OnBtnClick(objAbort);
		}
	}
}
