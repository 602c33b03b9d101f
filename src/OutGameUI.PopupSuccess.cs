/*
 * Shows the stage-clear result. Show sets the stage label, the score, first-clear versus normal
 * score views and whether the Facebook boast button may appear, then queues the popup; after the
 * drop animation IvkAni reveals stars one at a time with particles and sounds. The next and exit
 * buttons (Escape acts as exit) close the panel and either open the rate popup or go through the
 * Facebook-login reminder to AreaManager's result process. After a proxy play they also message
 * the helped friend, then slide the UI by whether the stage advances. BoastComplete records the
 * time that gates the next boast post.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class OutGameUI {
    public class PanelPopupSuccess : UIPopupDropAniPanel
    {
        /// <summary>
        /// Seconds between one star appearing and the next; the first star comes 0.1 seconds after
        /// the drop ends.
        /// </summary>
        private const float ANI_DELAY = 0.6f;

		[SerializeField]	GameObject	btnNext;
        [SerializeField]    GameObject  btnExit;
        [SerializeField]    GameObject  btnFBPost;
		[SerializeField]	UILabel		labelStage;
		[SerializeField]	GameObject[] objStars;
        [SerializeField]    GameScore   gameScore;
		[SerializeField]	GameObject	objHeartBonus;
		[SerializeField]	GameObject	objNormalScore;
		[SerializeField]	GameObject[] particles;
		[SerializeField]	UISprite	m_sprContent;

        // 별 연출
        int targetGained;
        /// <summary>
        /// targetGained is the number of stars to reveal; gainedStep counts those already shown and
        /// indexes both objStars and particles.
        /// </summary>
        int gainedStep;
		int	mgainedMoney;
		int	playedStage;
		bool	mProceedStage;
		/// <summary>
		/// Passed to ExeResultProcess; only the exit path outside a proxy play sets it to 1, every
		/// other path leaves or sets 0.
		/// </summary>
		int resultType = 0;
		/// <summary>
		/// Copied from Show's isCleardByFriend; makes the exit button use result type 0 like a
		/// proxy play, and is reset once used.
		/// </summary>
		bool	misProxyPlayClearedPopup=false;

        void Awake()
        {
            this.mLayerValue = 2;
            UIEventListener.Get(this.btnNext).onClick = OnClick;
            UIEventListener.Get(this.btnExit).onClick = OnClick;
            UIEventListener.Get(this.btnFBPost).onClick = OnClick;

			// Awake runs once per component instance, so this analytics event is sent then rather
			// than on each Show.
			CommonDefine.SendGoogleAnalyticsEvent( "End", "Stage", "Success" );
            // BoastComplete is registered here as the callback FacebookManager calls after a boast
            // post.
            FacebookManager.Instance.sendBoastComplete = BoastComplete;
		}

		protected override void OnOut() {
			// Stops any pending star reveal and hides the particles so a closed popup doesn't keep
			// animating.
			CancelInvoke("IvkAni");
			for(int i=0, imax = particles.Length; i < imax; ++i )
				particles[i].SetActive( false );

            base.OnOut();
        }

		protected override void OnDropEnd() {
			Invoke("IvkAni", 0.1f );
			AudioResources.Instance.Play( Defines.SEType.Map_Clap );
		}
        
    //***********************************************************************************
    // Common Func
    //***********************************************************************************
		private void onOKFBLogin()
        {
            // Marks the login as coming from the result screen and routes both the user-data-found
            // cancel and LoginManager's outside delegate to onCancelFBLogin, so a cancelled login
            // still reaches the result process; input is switched off before the login starts.
            LoginManager.Instance.eCalledUIType = ETypeCalledUI.eTypeResultSuccess;
            LoginManager.Instance.isResetNeed = true;
            PanelPopupUserDataFound.onClickCancel = onCancelFBLogin;
            InputManager.Instance.Activate(false);

            LoginManager.Instance.outsideClassDelegate = onCancelFBLogin;

            LoginManager.Instance.FacebookLogin();
            Out();
        }

        private void onCancelFBLogin()
        {
            // Continues with this panel's layer value and the result type chosen by the clicked
            // button.
            AreaManager.Instance.ExeResultProcess(mLayerValue, resultType);
        }
        
    //***********************************************************************************
    // EXTERN
    //***********************************************************************************
		public void Show( int stage_num, int gained_star, int gained_money, bool is_first, bool is_proceed_stage, bool isCleardByFriend = false ) {
			misProxyPlayClearedPopup	= isCleardByFriend;
            if (m_sprContent != null)
            {
                m_sprContent.atlas = PhaseManager.Instance.GetCutinAtlas;
                m_sprContent.MakePixelPerfect();
            }

            objNormalScore.SetActive(!is_first);
            objHeartBonus.SetActive(is_first);

			bool	isPossiblePost	= false;
			// The boast button is allowed when no boast time is stored or at least Boasting_Limit
			// hours have passed; e.g. with a limit of 24 and a last boast 30 hours ago, 30 >= 24
			// so it may show.
			string lastTime = AccountManager.Instance.GetLastBoastTime();
            if (string.IsNullOrEmpty(lastTime) == false)
            {
                System.DateTime dateLast = System.DateTime.Parse(lastTime);
                System.TimeSpan current = System.DateTime.Now.Subtract(dateLast);
                double elapsedHour = current.TotalHours;

                int fLimitHour = int.Parse(CommonDefine.ExternValue.Get("Boasting_Limit"));
				if( elapsedHour >= fLimitHour )
					isPossiblePost	= true;
            }
            else
            {
				isPossiblePost	= true;
            }
			// It also shows only for Facebook accounts and never during a proxy play.
			btnFBPost.SetActive(isPossiblePost && AccountManager.Instance.accountType == AccountManager.AccountType.eFacebook && !AreaManager.Instance.IsProxyPlay);

			mProceedStage		= is_proceed_stage;
			this.labelStage.text	= string.Format( Localization.Localize("Stage_Number"), stage_num );
			this.targetGained		= gained_star;
			this.mgainedMoney		= gained_money;
			this.playedStage = stage_num;
			// Resets the reveal counter and hides every star so a reused panel starts empty.
			this.gainedStep = 0;

            for (int i = 0, imax = this.objStars.Length; i < imax; ++i)
                this.objStars[i].SetActive(false);

			this.gameScore.UpdateScore( 0, gained_money );

            if (!AreaManager.Instance.IsProxyPlay)
            {
                SetAchievementEvent();
            }

			UIPopupPanelManager.PlayPopup( this );
        }

        /// <summary>
        /// Counts the stages in the selected stage's area that have three or more stars and reports
        /// that count to the achievement type StageClearCount_Kid offset by the area id; e.g. area
        /// 2 reports to the enum value two past StageClearCount_Kid.
        /// </summary>
        void SetAchievementEvent()
        {
            int clearCount = 0;

            int areaID = AccountManager.Instance.SelectedStage.area_id;
            List<StageData> lStages = InfoManager.Instance.GetStages(areaID);

            foreach (StageData sData in lStages)
            {
                int starCount = AccountManager.Instance.GetGainedStar(sData.id, false);
                if (starCount >= 3)
                {
                    ++clearCount;
                }
            }

            CommonDefine.SendAchievementPoint((Defines.AchieveType)((int)Defines.AchieveType.StageClearCount_Kid + areaID),
                clearCount,
                Defines.AchieveType.None);
        }

        /// <summary>
        /// Shows the star and particle at gainedStep, plays a per-star sound for the first three
        /// steps, then reschedules itself after ANI_DELAY until targetGained stars are shown; e.g.
        /// targetGained 3 reveals at 0.1, 0.7 and 1.3 seconds after the drop ends. It always shows
        /// at least one star, and targetGained must not exceed the star or particle array length.
        /// </summary>
        private void IvkAni() {
			objStars[gainedStep].SetActive( true );
			particles[gainedStep].SetActive( true );

			switch( this.gainedStep ) {
			case 0:		AudioResources.Instance.Play( Defines.SEType.Map_Star_0 );	break;
			case 1:		AudioResources.Instance.Play( Defines.SEType.Map_Star_1 );	break;
			case 2:		AudioResources.Instance.Play( Defines.SEType.Map_Star_2 );	break;
			}
            ++gainedStep;
			
			if( this.gainedStep < this.targetGained ) {
                Invoke("IvkAni", ANI_DELAY);
            }
		}
		
		void OnClick( GameObject clicked ) {
			// The rate popup takes precedence: when showable it gets this layer value with 0 for
			// next or 1 for exit, and the Facebook reminder is skipped.
			PanelPopupRate	rate	= OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Rate) as PanelPopupRate;

			if( clicked == this.btnNext ) {
				this.Out();
				if( rate.IsShowable() == true ) {
					rate.Show( this.mLayerValue, 0 );
				}
				else {
                    resultType = 0;
                    ShowFBLoginPopup();
				}
				
				// After a proxy play the friend's message is handled whichever popup came next.
				if (AreaManager.Instance.IsProxyPlay)
				{
					onMsgCallback();
				}

				SlideType type = SlideType.ReadyEnd;
				// Success_Yes is used only when the stage advances; otherwise ReadyEnd.
				if( mProceedStage == true )
					type	= SlideType.Success_Yes;
				OutGameUI.Instance.Slide( type );
			}
			else
			if( clicked == this.btnExit ) {
				this.Out();
				if( rate.IsShowable() == true ) {
					rate.Show( this.mLayerValue, 1 );
				}
				else {
					// A proxy play, or a popup shown for a friend's clear, uses result type 0 like
					// the next button; a normal exit uses 1.
					if(AreaManager.Instance.IsProxyPlay || misProxyPlayClearedPopup)
					{
						misProxyPlayClearedPopup	= false;
						resultType = 0;
					}
					else
						resultType = 1;

                    ShowFBLoginPopup();
				}
				
				if (AreaManager.Instance.IsProxyPlay)
				{
					onMsgCallback();
				}

				SlideType type = SlideType.ReadyEnd;
				if( mProceedStage == true )
					type	= SlideType.Success_No;
				OutGameUI.Instance.Slide( type );
			}
			else if ( clicked == btnFBPost ) {
                // The post text is built from the played stage and the money string of the gained
                // money.
                string contents = Localization.instance.Get("FB_Record_Contents", playedStage, GlobalData.GetMoneyString(mgainedMoney));
				string title = Localization.instance.Get("FB_Record_Title2", playedStage);

                FacebookManager.Instance.PostFaceBook(contents, title, false);
            }
		}

        void ShowFBLoginPopup()
        {
            // The Facebook reminder appears once, only for guest accounts past the stage threshold;
            // every other case goes straight to the result process.
            if (playedStage >= AccountManager.Instance.nRemainStageToPopupFB &&
                    AccountManager.Instance.GetFBLoginPopupDisabled() == false &&
                    AccountManager.Instance.accountType == AccountManager.AccountType.eGuest)
            {
                // 이전에 팝업을 띄운적이 없는 유저. 리마인드팝업을 띄워준다.
                PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
                //GPGS인 경우, 예 버튼을 클릭하면 FB로그인 팝업을 띄운후 로그인을 시도한다. (GPGS 로그인 상태 유지)
                popup.SetCallback(onOKFBLogin);
                // Cancelling the reminder takes the same path as a user who has already seen it.
                popup.SetCancelCallback(onCancelFBLogin);
                popup.Show(PanelPopupMsg.PopupMsgType.TwoButton, Localization.Localize("Popup_Msg"), Localization.Localize("WhyNotLoginFB"));
                // The reminder is disabled right after showing, whichever button the user then
                // picks.
                AccountManager.Instance.SetDisableFBLoginPopup();
            }
            else
            {
                // 이전에 팝업을 띄운적이 있는 유저는, 다음 씬으로 넘어간다.
                onCancelFBLogin();
            }
        }

		void BoastComplete() {
            // Stores the current local time as a string; Show later parses it with DateTime.Parse
            // to gate the next post.
            string timeString = System.DateTime.Now.ToString();
            AccountManager.Instance.SetBoastTime(timeString);

            if (btnFBPost != null && btnFBPost.activeSelf)
                btnFBPost.SetActive(false);

			AreaManager.Instance.ProcessBoast();
		}

		/// <summary>
		/// Only a successful proxy play sends the friend a Facebook game message naming the player
		/// and the stage's visible index; the request message is removed in either case.
		/// </summary>
		void onMsgCallback()
		{
            if (AreaManager.Instance.IsProxyPlaySuccess)
            {
                int indexForMessage = InfoManager.Instance.GetStageVisibleIndex(AreaManager.Instance.selectedProxyStageID);
                string nick = AccountManager.Instance.MainPlayer.name;
                // Both callbacks are cleared again by onFBSuccess and onFBCancel, so each send
                // uses them once.
                FacebookManager.Instance.sendGamePlayMessageSuccess = onFBSuccess;
                FacebookManager.Instance.sendGamePlayMessageCancel = onFBCancel;

                FacebookManager.Instance.CallGameMessage(AreaManager.Instance.targetFriendUID, Localization.Localize("LocalPush_GameTitle"), 
                    Localization.instance.Get("Helpplay_Play_Clear_FB_Msg", nick, indexForMessage));
            }
            AccountManager.Instance.RemoveMessage(AreaManager.Instance.targetMessageIDForProxyPlay);
		}

        void onFBSuccess()
        {
            PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
            popup.Clear();
            popup.Show(PanelPopupMsg.PopupMsgType.OneButton, string.Empty, Localization.instance.Get("Msg_Request_Done"));
            
            FacebookManager.Instance.sendGamePlayMessageSuccess = null;
            FacebookManager.Instance.sendGamePlayMessageCancel = null;
        }

        void onFBCancel()
        {
            FacebookManager.Instance.sendGamePlayMessageSuccess = null;
            FacebookManager.Instance.sendGamePlayMessageCancel = null;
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
