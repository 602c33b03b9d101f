/*
 * Runs the shop popup, which has two tabs: a cash tab listing store products and a heart (stamina)
 * tab with buy, ask, Facebook-login and rewarded-video actions. The mode flag mIsCashMode drives
 * UpdateList, which toggles the two roots. In cash mode it fills the scroll list on a deferred
 * IvkActivate call, and OnChangeIndex binds each row to OnClickedBuy. Restoring an unfinished
 * purchase takes one of two routes. Stored PlayerPrefs entries are decrypted and resumed at step
 * 2. Otherwise a store inventory query returns through QueryInventoryCallback, and
 * ConsumeRemainProduct then feeds the returned products to the purchase flow one call at a time.
 * Rewarded videos report back through VideoShowComplete and the server reply in
 * OnResRewardAdvertising.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using PuzzleCommon;
using NetCommon;

using GalnevexMiniJSON;

using System;

public class PanelPopupShop : UIPopupDropAniPanel {

////////////////////////////////////////////////
	[SerializeField] private GameObject btnExit;
	[SerializeField] private GameObject btnQueryinventory;

	[SerializeField] private UICheckbox btnCash;
	[SerializeField] private UICheckbox btnHeart;
	[SerializeField] private GameObject objCashRoot;
	[SerializeField] private GameObject objHeartRoot;

	[SerializeField] private GameObject objHeartInfo;
	
	[SerializeField] private UIDraggablePanel2 scroll;
	
	[SerializeField] private GameObject btnAsk;
	[SerializeField] private GameObject btnBuyHeart;
	[SerializeField] private GameObject btnRequestFBFriend;
	[SerializeField] private GameObject btnShowVideoAds;

	[SerializeField] private UILabel labelHeartPrice;
	[SerializeField] private UILabel labelHeartUpgrade;
	
	[SerializeField] private UILabel m_labelHeartNum;
	[SerializeField] private UILabel m_labelRemainHeartTime;
	
	[SerializeField] private Transform[] transCash;
	[SerializeField] private Transform[] transHeart;

	[SerializeField] private GameObject objMaxHeart;
	
	[SerializeField] private GameObject objEventCash;
	[SerializeField] private GameObject objEventHeart;

	[SerializeField] private UISprite sprBuyHeartBtnBG;

	[SerializeField] private UILabel labelHeadTitle;

////////////////////////////////////////////////
	
	private bool mIsCashMode = false;
	/// <summary>
	/// Filled from InfoManager only in cash mode, by IvkActivate, and set to null by OnOut;
	/// OnChangeIndex reads it for every visible row.
	/// </summary>
	private List<CashData> mCashList;

    public bool ReservedCachMode { get; set; }

////////////////////////////////////////////////
///
	float m_stamina_timer = 1.0f;

    void Awake()
    {
        mLayerValue = 262144;

        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(btnQueryinventory).onClick = onClickQueryInventory;
        UIEventListener.Get(btnAsk).onClick = OnClick;
        UIEventListener.Get(btnBuyHeart).onClick = OnClick;
        UIEventListener.Get(btnRequestFBFriend).onClick = OnClick;
        UIEventListener.Get(btnShowVideoAds).onClick = OnClick;

        // The tab checkboxes share the common click handler; it only flips their checked states
        // and does not change mIsCashMode.
        UIEventListener.Get(btnCash.gameObject).onClick = OnClick;
        UIEventListener.Get(btnHeart.gameObject).onClick = OnClick;
    }


    void OnEnable()
    {
        // The video button stays enabled only while this player's stamina-ad count is below 3;
        // OnResRewardAdvertising re-applies the same rule after each reward.
        CommonDefine.SetButtonEnable(btnShowVideoAds, AccountManager.Instance.MainPlayer.iAdvertisingStaminaCnt.Value < 3);
        // Hooked only while the panel is enabled, so inventory results from onClickQueryInventory
        // reach this panel only while it is active; OnDisable clears the hook again.
        InAppListener.QueryInventorySucceededEventExtra = QueryInventoryCallback;
    }

    void OnDisable()
    {
        LoginManager.Instance.onLoginSuccess = null;
        InAppListener.QueryInventorySucceededEventExtra = null;
    }
    
    private List<string>    m_arrProducts = new List<string>();
	/// <summary>
	/// A null list is treated as a failed query. An empty list means nothing is left to restore, so
	/// input is re-enabled; onClickQueryInventory disabled it. A non-empty list replaces the
	/// pending queue and starts consuming it.
	/// </summary>
	void QueryInventoryCallback(List<string> arrProducts)
	{
        if (arrProducts == null)
        {
            GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Error_Title"), Localization.Localize("Network_Error"), null, null);
        }
        else if (arrProducts.Count == 0)
        {
            InputManager.Instance.Activate(true);
        }
        else
        {
            m_arrProducts = arrProducts;
            ConsumeRemainProduct();
        }
    }

    public static bool _isProductConsuming = false;
    /// <summary>
    /// Each call sends only the first pending product id to purchase step 1 and drops it from the
    /// queue. A call that finds the queue empty clears the static busy flag and shows the
    /// completion message. With two products, the first two calls send one each, and the third call
    /// reports that the work is done.
    /// </summary>
    public void ConsumeRemainProduct()
    {
        if (m_arrProducts.Count > 0)
        {
            _isProductConsuming = true;
            AreaManager.Instance.ProcessBuyCashStep1(m_arrProducts[0]);
            m_arrProducts.RemoveAt(0);
        }
        else
        {
            _isProductConsuming = false;
            GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("OK"),Localization.Localize("Msg_Request_Done"), null, null);
        }
    }

	public void VideoShowComplete()
	{
		
		// Input stays blocked until OnResRewardAdvertising answers and turns it back on.
		InputManager.Instance.Activate(false);
        Server.Instance.ReqRewardAdvertising((PuzzleCommon.eAdvertisingType.eAdvertisingType_Stamina), 0, OnResRewardAdvertising);

        // Only the first incomplete stage of the ShowVideoAD_2, _3, _5 chain gets a point per
        // video; each call also passes the stage that follows it.
        if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_2))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_2, 1, Defines.AchieveType.ShowVideoAD_3);
        else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_3))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_3, 1, Defines.AchieveType.ShowVideoAD_5);
        else if (!CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_5))
            CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_5, 1, Defines.AchieveType.None);
	}
	void VideoShowFailed()
	{
		PanelPopupMsg popupMessage = GlobalUI.Instance.PopupMsg;
		popupMessage.Clear();
		popupMessage.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("eError_AdError"));
	}
	
	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
		
		// The checkboxes are re-synced from the mode flag, since the tab clicks alone can leave
		// them out of step with it.
		btnCash.isChecked = mIsCashMode;
		btnHeart.isChecked = !mIsCashMode;

        PopupShopData heart_data = InfoManager.Instance.GetPopupShopData(2);
        if (heart_data != null)
        {
			labelHeartPrice.text = heart_data.item_price.ToString();
        }

        PopupShopData stamina_ad_data = InfoManager.Instance.GetPopupShopData(1);
        if (stamina_ad_data != null)
        {
            // The value inserted into the label is this fixed 3, not a field of stamina_ad_data;
            // the data only decides whether the label is written.
            int stamina_ad = 3;
            labelHeartUpgrade.text = Localization.instance.Get("Popup_BuyStamina_AD", stamina_ad);
        }
		AccountManager am = AccountManager.Instance;
		m_labelHeartNum.text = am.MainPlayer.stamina.Value.ToString();
		m_labelRemainHeartTime.text = "00:00";

		UpdateList();
	}

	void LateUpdate()
	{
		UpdateStaminaTime();
	}

	/// <summary>
	/// Throttled to one refresh per second. Below 5 stamina it shows the time left until
	/// endTimeRefreshStamina, using only its minutes and seconds parts; 125 seconds left gives
	/// "02:05". Once that time has passed, the labels are left unchanged. At 5 or more the timer
	/// reads "00:00".
	/// </summary>
	private void UpdateStaminaTime()
	{
		AccountManager am = AccountManager.Instance;
		m_stamina_timer += Time.deltaTime;
		if (m_stamina_timer >= 1.0f)
		{
			m_stamina_timer = 0.0f;
			int count = am.MainPlayer.stamina.Value;
			if (count < 5)
			{
				TimeSpan dt = am.MainPlayer.endTimeRefreshStamina - System.DateTime.Now;
				if (dt.TotalSeconds >= 0)
				{
					m_labelHeartNum.text = count.ToString();
					m_labelRemainHeartTime.text = string.Format("{0:00}:{1:00}", dt.Minutes, dt.Seconds);
				}
			}
			else
			{
				m_labelHeartNum.text = count.ToString();
				m_labelRemainHeartTime.text = "00:00";
			}
		}
	}
	
	protected override void OnOut()
	{
		// Each row's CashItem is cleared before the list is emptied. The list reference is dropped
		// and any pending IvkActivate is cancelled, so a deferred fill cannot run after the popup
		// closes.
		List<UIListItem> slots = scroll.List;
		for (int i = 0, cnt = slots.Count; i < cnt; i++)
			slots[i].Target.GetComponent<CashItem>().Clear();
		
		scroll.RemoveAll();
		mCashList = null;

		CancelInvoke("IvkActivate");

		base.OnOut();
	}

    /// <summary>
    /// The mode is forced before OnCashActivate or OnHeartActivate runs, so their "state changed"
    /// guard does not fire and UpdateList is not called from them here; OnIn calls it when the
    /// popup opens, and Show itself when the popup is already open.
    /// </summary>
    public void Show(int type)  // 0 = cash, 1 = heart
    {
        if (type == 0)
        {
            mIsCashMode = true;
            OnCashActivate(true);
        }
        else
        {
            mIsCashMode = false;
            OnHeartActivate(true);
        }

        btnCash.isChecked = mIsCashMode;
        btnHeart.isChecked = !mIsCashMode;

        // A closed popup is opened through the popup manager, and its OnIn runs UpdateList; an
        // open one is refreshed directly.
        if (!IsActivated())
            UIPopupPanelManager.PlayPopup(this);
        else
            UpdateList();

        // The heart tab cannot be clicked during the Play phase, and its background sprite
        // switches to the disabled look to match.
        btnHeart.collider.enabled = (PhaseManager.Instance.CurrentPhase != CommonDefine.Phase.Play);
        sprBuyHeartBtnBG.spriteName = (btnHeart.collider.enabled == false) ? "btnTab_RightDisable" : "btnTab_RightRed";
        sprBuyHeartBtnBG.MakePixelPerfect();
    }

	public void ShowCashShop()
	{
		Show(0);
	}


	private void SetEventInfo()
	{
	}
	

	public void UpdateList()
	{
		// Cancels an earlier deferred fill so repeated calls leave at most one IvkActivate
		// pending.
		CancelInvoke("IvkActivate");

		objCashRoot.SetActive(mIsCashMode);
		objHeartRoot.SetActive(!mIsCashMode);
        // Exactly one of the two social buttons is visible: Facebook login while logged out, and
        // ask-for-stamina once logged in.
        btnRequestFBFriend.SetActive(!FB.IsLoggedIn);
        btnAsk.SetActive(!btnRequestFBFriend.activeSelf);
		
		if (mIsCashMode)
		{
			// With a zero delay Unity still runs the call from its Invoke scheduling rather than
			// inside this call, so the scroll list is built after this method returns.
			Invoke("IvkActivate", 0f);
		}
		else
		{
			bool isMaxHeart = false;
			
            int curTotalHeart = AccountManager.Instance.MainPlayer.max_stamina.Value;

			// The max-heart marker is shown once the player's stamina capacity reaches the
			// configured limit; 10 against a limit of 10 shows it.
			if (curTotalHeart >= InfoManager.Instance.GetConfigIntValue("MAX_LIMIT_STAMINA_COUNT"))
				isMaxHeart = true;

			objMaxHeart.SetActive(isMaxHeart);
		}

		SetEventInfo();
		objEventCash.SetActive(EventGameManager.Instance.IsCashEventEnabled);
		objEventHeart.SetActive(EventGameManager.Instance.IsHeartEventEnabled);
	}
	
	private void IvkActivate()
	{
		mCashList = InfoManager.Instance.GetCashList();
		// The scroll is told the row count and calls OnChangeIndex to bind each row it displays.
		scroll.Init(mCashList.Count, OnChangeIndex);
	}
	
	private void OnCashActivate(bool state)
	{
		// Acts only on a real switch into cash mode. When the popup is already open, the cash
		// transforms are reset to zero position and identity rotation after the list refresh.
		if (state && !mIsCashMode)
		{
			mIsCashMode = !mIsCashMode;
			UpdateList();

			if (IsActivated())
			{
				int i = 0;
				int cnt = transCash.Length;
				for ( ; i < cnt; ++i)
				{
					transCash[i].localPosition = Vector3.zero;
					transCash[i].localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	private void OnHeartActivate(bool state)
	{
		// This is the heart-mode counterpart of OnCashActivate; it resets the transHeart
		// transforms instead.
		if (state && mIsCashMode)
		{
			mIsCashMode = !mIsCashMode;
			UpdateList();
			
			if (IsActivated())
			{
				int i = 0;
				int cnt = transHeart.Length;
				for ( ; i < cnt; ++i)
				{
					transHeart[i].localPosition = Vector3.zero;
					transHeart[i].localRotation = Quaternion.identity;
				}
			}
		}
	}

    public delegate void VoidCashDelegate(CashData data);
	
	private void OnChangeIndex(UIListItem item, int index)
	{
		// Rows the scroll creates beyond the data count are hidden rather than bound.
		if (mCashList.Count <= index)
		{
			item.Target.SetActive(false);
			return;
		}
		
		item.Target.SetActive(true);
		// Each row object is renamed to its data index.
		item.Target.name = index.ToString();
		
		CashItem cashItem = item.Target.GetComponent<CashItem>();
		
		if (cashItem != null)
		{
			cashItem.SetData(mCashList[index], OnClickedBuy);
		}
	}

    /// <summary>
    /// Input is re-enabled first on both paths. A reply carrying the seed already stored locally is
    /// ignored. On success the new stamina-ad count and message flag are applied, and the button
    /// rule is re-checked. On failure the received seed is stored before the error popup is shown.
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

            AccountManager.Instance.MainPlayer.iAdvertisingStaminaCnt.Value = res.AdvertisingStaminaCnt;
            AccountManager.Instance.MainPlayer.isHaveMessage = res.IsMessageOwn;
            CommonDefine.SetButtonEnable(btnShowVideoAds, AccountManager.Instance.MainPlayer.iAdvertisingStaminaCnt.Value < 3);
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

	private void OnClick(GameObject clicked)
	{
		if (clicked == btnExit)
		{
			Out();
		}
		else if (clicked == btnBuyHeart)
		{
			PanelPopupBuyStamina popup = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Buy_Stamina) as PanelPopupBuyStamina;
			popup.Show( PanelPopupBuyStamina.Type.BuyStamina );
		}
		else if (clicked == btnShowVideoAds)
		{
			// The completion callback is set before the offer request, so a finished video calls
			// back into this panel.
			FyberClientManager.Instance.onVideoComplete = VideoShowComplete;
			FyberClientManager.Instance.RequestBrandEngageOffers("USD", false);
        }
		else if (clicked == btnCash.gameObject)
		{
            btnCash.isChecked = true;
            btnHeart.isChecked = false;
		}
		else if (clicked == btnHeart.gameObject)
		{
            btnCash.isChecked = false;
            btnHeart.isChecked = true;
		}
        else if (clicked == btnAsk)
        {
            PanelPopupSend popup = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.SendStamina) as PanelPopupSend;
            popup.eUIMode = CurrentUIMode.eAskForStamina;
            popup.Show();
        }
		else if (clicked == btnRequestFBFriend)
		{
			LoginManager.Instance.isResetNeed = true;
			LoginManager.Instance.eCalledUIType = ETypeCalledUI.eTypeRequestKey;
			LoginManager.Instance.FacebookLogin();
		}
	}

	private void OnClickedBuy(CashData data)
	{
		// Products with no id cannot be bought, so the click is ignored.
		if (string.IsNullOrEmpty(data.product_id))
			return;
		
		int cnt = 0;
		
		int adding = 0;
		
		// During a cash event, the event bonus replaces the normal bonus when it is positive. With
		// count 100 and bonus 10: RewardType 1 with event1_count 20 gives 120, and no event gives
		// 110.
		if ( EventGameManager.Instance.IsCashEventEnabled )
		{
			EventGameManager.EventData evtData = EventGameManager.Instance.DataValues[PuzzleCommon.eEventType_Add.CashShopBonus];

            if (evtData.RewardType == 1)
                adding = data.event1_count;
            else
                adding = data.event2_count;
		}

		if (adding > 0)
			cnt = data.count + adding;
		else
			cnt = data.count + data.bonus_count;
		
		PanelPopupMsg popupMessage = GlobalUI.Instance.PopupMsg;
		// Purchase step 1 runs only if the player confirms the two-button message; the quantity
		// shown includes any bonus.
		popupMessage.SetCallback(AreaManager.Instance.ProcessBuyCashStep1 , data.product_id);
		popupMessage.Show(PanelPopupMsg.PopupMsgType.TwoButton, string.Format(Localization.Localize("Popup_Msg_BuyCash_Title"), Localization.Localize("Cash_Name")), string.Format(Localization.Localize("Popup_Msg_BuyCash_Confirm"), Localization.Localize("Cash_Name"), cnt));
    }

    private void onClickQueryInventory(GameObject go)
    {
        // Input stays blocked until QueryInventoryCallback, or the purchase flow it starts,
        // finishes.
        InputManager.Instance.Activate(false);

        // A saved entry holds an encrypted sku and receipt from an unfinished purchase; they are
        // decrypted and sent straight to purchase step 2.
        if (PlayerPrefs.HasKey("CggI_tXHmwoQAhAD"))
        {
            string sku = PuzzlePacketEncryptor.Decrypt(PlayerPrefs.GetString("CggI_tXHmwoQAhAD"));
            string receipt = PuzzlePacketEncryptor.Decrypt(PlayerPrefs.GetString("CggI_tXHmwoQAhAE"));

            AreaManager.Instance.ProcessBuyCashStep2(sku, receipt);
        }
        else
        {
            InAppManager.Instance.QueryInventory();
        }
    }

    void onLoginSuccessFB()
    {
        
    }

	private void FixedUpdate()
	{
		// The Escape key is handled the same way as the exit button.
		if (isKeydownEscape())
		{
			OnClick(btnExit);
		}
	}
}
