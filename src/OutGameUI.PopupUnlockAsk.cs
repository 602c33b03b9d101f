/*
 * Runs the locked-stage popup, which offers several ways to unlock: paying cash, watching a video
 * ad, asking Facebook friends for keys, connecting Facebook first, or waiting out a countdown.
 * Show stores three helper uids and fills their slots, OnEnable picks which Facebook button
 * appears and whether the ad button is enabled, and LateUpdate refreshes the remaining-time labels
 * about once a second. When the countdown reaches zero or the server reports an ad-driven unlock,
 * the panel closes and the unlock result popup opens with the stored uids. Ad rewards go through
 * Server with a seed check, and the Facebook connect path ends in AreaManager.ProcessUnlock.
 */
using UnityEngine;

public partial class OutGameUI {
    public class PanelPopupUnlockAsk : UIPopupDropAniPanel {
        /// <summary>
        /// Config key whose integer value is formatted into the invite label.
        /// </summary>
        const string    COUNT_KEWORD    = "UNLOCK_FRIEND_COUNT";

        public enum SubPopup {
            Invite,
            KeyAsk,
        }
        [SerializeField]    GameObject      btnExit;
        [SerializeField]    GameObject      btnUnlockCash;
        [SerializeField]    GameObject      btnShowVideoAds;
        [SerializeField]    GameObject      btnUnlockAskKeys;
        [SerializeField]    GameObject      btnConnectFacebook;

        [SerializeField]    UILabel         labelNumCash;
        [SerializeField]    UILabel         m_labelTime1;
        [SerializeField]    UILabel         m_labelTime2;
        [SerializeField]    UILabel         m_labelTimeDays;
        [SerializeField]    UILabel         m_labelTimeHours;

        [SerializeField]    PlayerCheckItem[]  helpers;
        [SerializeField]    UILabel         labelInvite;

        /// <summary>
        /// Seconds since the last countdown refresh; OnEnable starts it at 1 so the first
        /// LateUpdate refreshes at once.
        /// </summary>
        float                               m_timerTick;
        /// <summary>
        /// Guards onLoginSuccessFB so a repeated success callback unlocks only once; reset on each
        /// enable.
        /// </summary>
        bool                                m_isReceiveLogin;
        /// <summary>
        /// Helper uids from Show, reused for the result popup; an ad reward can overwrite an empty
        /// one with Advertising.
        /// </summary>
        string[]                            m_uids      = new string[3];

        void Awake() {
			this.mLayerValue = 8;

            UIEventListener listener = null;
            listener = UIEventListener.Get(this.btnShowVideoAds);        listener.onClick = OnClick;
            listener = UIEventListener.Get(this.btnUnlockAskKeys);       listener.onClick = OnClick;

            listener = UIEventListener.Get(this.btnConnectFacebook);     listener.onClick = OnClick;
            listener = UIEventListener.Get(this.btnExit);                listener.onClick = OnClick;
            listener = UIEventListener.Get(this.btnUnlockCash);          listener.onClick = OnClick;
        }

        void OnEnable() {
            m_isReceiveLogin    = false;
			m_timerTick			= 1.0f;
            
            // 팝업 열기직전 페이스북 로그인이 안되어 있다면 '연결하기' 버튼을 표시
            this.btnConnectFacebook.SetActive(!FB.IsLoggedIn);
            // The ask-keys button shows exactly when the connect button is hidden, so only one of
            // the two appears.
            this.btnUnlockAskKeys.SetActive(!btnConnectFacebook.activeSelf);

			// The ad button is enabled only while the player's ad unlock count is zero.
			CommonDefine.SetButtonEnable( btnShowVideoAds, (AccountManager.Instance.MainPlayer.iAdvertisingUnlockCnt.Value == 0));
        }

		void OnDisable() {
			// Drops the login callbacks set by the connect button so a later login doesn't reach a
			// closed panel.
			FacebookManager.Instance.loginCancel = null;
			LoginManager.Instance.onLoginSuccess = null;
		}

		void VideoShowComplete() {
			// Input stays off until OnResRewardAdvertising switches it back on.
			InputManager.Instance.Activate( false );
			Server.Instance.ReqRewardAdvertising( PuzzleCommon.eAdvertisingType.eAdvertisingType_Unlock, AreaManager.Instance.GetSelectStageIcon.StageID, OnResRewardAdvertising );
			
            // Only the first incomplete tier among ShowVideoAD_2, _3 and _5 gets a point, each
            // naming the next tier as its follow-up.
            if (CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_2) == false)
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_2, 1, Defines.AchieveType.ShowVideoAD_3);
            }
            else if (CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_3) == false)
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_3, 1, Defines.AchieveType.ShowVideoAD_5);
            }
            else if (CommonDefine.isAchievementComplete(Defines.AchieveType.ShowVideoAD_5) == false)
            {
                CommonDefine.SendAchievementPoint(Defines.AchieveType.ShowVideoAD_5, 1, Defines.AchieveType.None);
            }
        }
        void VideoShowFailed() {
            PanelPopupMsg   popup       = GlobalUI.Instance.PopupMsg;
            popup.Clear();
            popup.Show( PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("eError_AdError") );
        }

        void LateUpdate() {
            UpdateRemainFreeKeyTime();
        }
        void UpdateRemainFreeKeyTime() {
            Defines.MainPlayerInfo      playerInfo  = AccountManager.Instance.MainPlayer;

			m_timerTick	+= Time.deltaTime;
            // Refreshes about once a second and only while time remains; the remaining seconds are
            // the stored total minus the time since RemainUnlockSecStartup, floored at 0.
            if (m_timerTick >= 1.0f && playerInfo.RemainUnlockSec > 0) {
				m_timerTick	= 0.0f;
                System.TimeSpan     timer   = System.DateTime.Now.Subtract(playerInfo.RemainUnlockSecStartup);
                int                 sec     = playerInfo.RemainUnlockSec - (int)timer.TotalSeconds;
                if (sec < 0) sec = 0;
                
                System.TimeSpan startTime       = System.TimeSpan.FromSeconds(sec);
                int             RemainDays      = startTime.Days;
                int             RemainHours     = startTime.Hours;
                int             RemainMinute    = startTime.Minutes;
                int             RemainSeconds   = startTime.Seconds;

                // Shows the two largest units: e.g. 90061 seconds is 1 day 1 hour, giving 01 and
                // 01 with day and hour labels; 3725 seconds gives 01 hours 02 minutes; 125 seconds
                // gives 02 minutes 05 seconds.
                if (RemainDays > 0) {
                    this.m_labelTime1.text      = RemainDays.ToString("D2");
                    this.m_labelTime2.text      = RemainHours.ToString("D2");
                    this.m_labelTimeDays.text   = Localization.Localize("Stage_Lock_Day");
                    this.m_labelTimeHours.text  = Localization.Localize("Stage_Lock_Hour");
                }
                else {
                    if (RemainHours > 0) {
                        this.m_labelTime1.text      = RemainHours.ToString("D2");
                        this.m_labelTime2.text      = RemainMinute.ToString("D2");
                        this.m_labelTimeDays.text   = Localization.Localize("Stage_Lock_Hour");
                        this.m_labelTimeHours.text  = Localization.Localize("Stage_Lock_Min");
                    }
                    else {
                        this.m_labelTime1.text      = RemainMinute.ToString("D2");
                        this.m_labelTime2.text      = RemainSeconds.ToString("D2");
                        this.m_labelTimeDays.text   = Localization.Localize("Stage_Lock_Min");
                        this.m_labelTimeHours.text  = Localization.Localize("Stage_Lock_Sec");
                    }
                }

                if (sec == 0) {
                    // Clearing the stored time also stops further refreshes before the result
                    // popup opens with the stored uids.
                    playerInfo.RemainUnlockSec    = 0;


                    Out();

                    PanelPopupUnlock    popup   = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Unlock_Result) as PanelPopupUnlock;
                    popup.Show(this.m_uids[0], this.m_uids[1], this.m_uids[2], false);
                }
            }
        }

        void OnGUI() {
        }
        //***********************************************************************************
        // OVERRIDE
        //***********************************************************************************
        protected override void OnIn(bool isFirstCall) {
            base.OnIn(isFirstCall);

            // The cash price comes from popup shop entry 0, the same entry the cash button checks.
            PopupShopData       popupData       = InfoManager.Instance.GetPopupShopData(0);
            this.labelNumCash.text      = popupData.item_price.ToString();
            this.labelInvite.text       = string.Format( Localization.Localize("Popup_Unlock_Invite"), InfoManager.Instance.GetConfigIntValue(COUNT_KEWORD) );
        }

        protected override void OnOut() {
            base.OnOut();
            for(int i = 0; i < this.helpers.Length-1; ++i) {
                this.helpers[i].Clear();
            }
        }
        //***********************************************************************************
        // EXTERN
        //***********************************************************************************
        public void Show(string uid1, string uid2, string uid3) {
            Defines.PlayerInfo  playerInfo  = null;
            
            this.m_uids[0]   = uid1;
            this.m_uids[1]   = uid2;
            this.m_uids[2]   = uid3;
            
            // Known uids show player info; other slots are cleared and, if the uid contains
            // Advertising, show portrait i+1, e.g. slot 0 gets ranking_character1.
            for (int i = 0; i < 3; ++i) {
                playerInfo  = AccountManager.Instance.GetPlayerInfo(this.m_uids[i]);
                if (playerInfo != null) {
                    helpers[i].Set(playerInfo);
                }
                else {
                    helpers[i].Clear();
                    if (this.m_uids[i] != null && this.m_uids[i].Contains("Advertising")) {
                        Texture2D   texture     = Resources.Load("Portrait/ranking_character" + (i+1)) as Texture2D;
                        helpers[i].SetTexPhoto(texture);
                    }
                }
            }

            UIPopupPanelManager.PlayPopup(this);
        }
        
        //***********************************************************************************
        // EVENT
        //***********************************************************************************
        void OnResRewardAdvertising(bool is_success, int error_code, string response_data) {
            // Input is re-enabled first, undoing VideoShowComplete switching it off, whatever the
            // result.
            InputManager.Instance.Activate( true );
            
            if ( is_success ) {
                
                // A response whose seed equals the stored seed is ignored.
                int         seed        = AccountManager.Instance.nSeedValue;
                int			seedValue;
                NetCommon.ResRewardAdvertising	responseCheck1	= (NetCommon.ResRewardAdvertising)NetCommon.ResBase.Load( new NetCommon.ResRewardAdvertising(), response_data );
                seedValue = responseCheck1.ReceivedSeedValue;
                if (seedValue == seed) {
                    return;
                }

                // The server's ad unlock count and message flag replace the local values, and the
                // ad button is enabled or disabled from the new count.
                AccountManager.Instance.MainPlayer.iAdvertisingUnlockCnt.Value      = responseCheck1.AdvertisingUnlockCnt;
                AccountManager.Instance.MainPlayer.isHaveMessage                    = responseCheck1.IsMessageOwn;
                

				CommonDefine.SetButtonEnable( btnShowVideoAds, (AccountManager.Instance.MainPlayer.iAdvertisingUnlockCnt.Value == 0));
				
                if (responseCheck1.IsSuccessUnlock) {
                    // When the server reports the unlock, the result popup opens with the stored
                    // uids before this panel closes.
                    PanelPopupUnlock    popup   = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Unlock_Result) as PanelPopupUnlock;
                    popup.Show(this.m_uids[0], this.m_uids[1], this.m_uids[2], false);
                    Out();
                }
                else {
				
					// Otherwise the first empty slot (null, "NULL" or empty string) becomes
					// Advertising and shows its portrait; only one slot changes per reward.
					for (int i = 0; i < 3; i++) {
						if (m_uids[i] == null || m_uids[i] == "NULL" || m_uids[i].Length < 1) {
							Texture2D   texture     = Resources.Load("Portrait/ranking_character" + (i+1)) as Texture2D;
		                    
							m_uids[i] = "Advertising";
							helpers[i].SetTexPhoto(texture);
							break;
						}
					}
                }
            }
            else {
                int         seed        = AccountManager.Instance.nSeedValue;
                int			seedValue;
                
                // On failure the seed comes from the raw JSON Seed field; a matching seed returns
                // silently, otherwise it is stored and the ad error message shows.
                System.Collections.Generic.Dictionary<string, object>	subResponse		= (System.Collections.Generic.Dictionary<string, object>)GalnevexMiniJSON.Json.Deserialize(response_data);
                seedValue = System.Convert.ToInt32(subResponse["Seed"]);
                if (seedValue == seed) {
                    return;
                }

	            AccountManager.Instance.nSeedValue = seedValue;
                
                VideoShowFailed();
            }
        }
        
		void OnClick( GameObject clicked ) {
            // Every click, exit included, clears AreaManager's loading-ready flag.
            AreaManager.Instance.IsLoadingReadyPanel = false;

            if (clicked == this.btnShowVideoAds) {	// 무료키 받기
                // VideoShowComplete runs once the video finishes; the offers request is sent with
                // USD.
                FyberClientManager.Instance.onVideoComplete = this.VideoShowComplete;
				FyberClientManager.Instance.RequestBrandEngageOffers( "USD", false );
            }
            else
            if ( clicked == this.btnUnlockAskKeys ) {
                AreaManager.Instance.ProcessFriendsUnlockReqInfo();  
            }
            else
            if (clicked == this.btnConnectFacebook) {
                // The login is marked as called from the key request; success goes to
                // onLoginSuccessFB, and cancel re-enables the input switched off here.
                LoginManager.Instance.isResetNeed           = true;
                LoginManager.Instance.eCalledUIType         = ETypeCalledUI.eTypeRequestKey;
                LoginManager.Instance.onLoginSuccess        = this.onLoginSuccessFB; 
                FacebookManager.Instance.loginCancel        = onLoginCancelFB; 
                InputManager.Instance.Activate(false);

				LoginManager.Instance.FacebookLogin();
            }
            //  캐쉬구입
            else if ( clicked == this.btnUnlockCash) {
                PopupShopData   popupShop   = InfoManager.Instance.GetPopupShopData(0);
                // Too little cash opens a message whose button opens the shop; a missing shop
                // entry skips the check and goes straight to the unlock.
                if (popupShop != null && popupShop.item_price > AccountManager.Instance.MainPlayer.cash.Value) { // 현재 캐쉬로 살 수 없으므
                    PanelPopupMsg   popup   = GlobalUI.Instance.PopupMsg;
                    popup.SetCallback(AreaManager.Instance.ProcessOpenShop, true);
                    popup.Show( PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"), 
                        string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name")));
                }
                else {
                    AreaManager.Instance.ProcessUnlockResult();

                    this.Out();
                }
            }
            else
            if( clicked == this.btnExit ) {
                Out();
				// Only exit slides the UI back; the other buttons leave the slide as it is.
				OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
            }
        }
        
        void onLoginCancelFB() {
        	InputManager.Instance.Activate( true );
        }

        void onLoginSuccessFB() {
            if (this.m_isReceiveLogin) {
                return;
            }
            this.m_isReceiveLogin   = true;

            Out();
            // The panel closes before AreaManager is asked to unlock.
            AreaManager.Instance.ProcessUnlock();
        }

        void FixedUpdate()
        {
            if (isKeydownEscape())
            {
                // Escape acts as the exit button.
                OnClick(btnExit);
            }
        }
    }
}
