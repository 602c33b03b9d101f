/*
 * Runs the pre-stage popup. Show fills the stage title and ready text, arms the prepare-items list
 * with OnItemActivated as its callback, and queues the panel. The item list starts playing only
 * after the drop animation ends. The start button checks stamina before registering the chosen
 * items and asking AreaManager to start the game, while the exit button and Escape both close the
 * panel and slide the out-game UI back.
 */
using UnityEngine;

public partial class OutGameUI {
	public class PanelPopupStart : UIPopupDropAniPanel {
		[SerializeField]	UILabel	labelStage;
		[SerializeField]	UILabel	labelText;
		[SerializeField] PrepareItems prepareItems;

		[SerializeField]	GameObject	btnStart;
		[SerializeField]	GameObject	btnExit;

		#region COMMON

		/// <summary>
		/// Set true by every Show and passed to ProcessStartGame; nothing in this class sets it
		/// false.
		/// </summary>
		bool	mIsNormalMode;

		#endregion

		void Awake() {
			this.mLayerValue = 64;

			UIEventListener.Get(this.btnStart).onClick = this.OnClick;
			UIEventListener.Get(this.btnExit).onClick = this.OnClick;
		}
		protected override void OnDropEnd() {
			base.OnDropEnd();
			prepareItems.Play();
		}
		
	//***********************************************************************************
	// EXTERN
	//***********************************************************************************
		public void Show( int stage_num ) {
			this.labelStage.text	= string.Format( Localization.Localize("Stage_Number"), stage_num );
			this.labelText.text		= Localization.Localize( "Popup_BillionReady_Text" );

			this.mIsNormalMode	= true;
			prepareItems.Activate( OnItemActivated, false );

			UIPopupPanelManager.Play( this );
		}

		public void UpdateData() {
			prepareItems.UpdateData();
		}

		public void Close() {
			OutGameUI.Instance.Slide( SlideType.ReadyEnd );

			this.Out();
		}
		

		void OnClick( GameObject clicked ) {
		if( clicked == this.btnExit ) {
			this.Close();
		}
		else
		if( clicked == this.btnStart ) {
			// Blocks the start only when there is no free pass and stamina is exactly zero; the
			// message's single button opens the shop.
			if( AccountManager.Instance.IsHaveFreePass == false && AccountManager.Instance.MainPlayer.stamina.Value == 0 ) {	// 43기획 : 스태미너 0일땐 실패
				PanelPopupMsg	popup	= GlobalUI.Instance.PopupMsg;
				popup.SetCallback( AreaManager.Instance.ProcessOpenShop, false );
                popup.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Not_Enough_Stamina_Title"), Localization.Localize("Popup_Msg_Not_Enough_Stamina"));

				AudioResources.Instance.Play( Defines.SEType.NoHeart );
				return;
			}

			prepareItems.RegisterSelectedItems();
			AreaManager.Instance.ProcessStartGame(this.mIsNormalMode);
		}
		}

        void OnItemActivated(int item_id)
        {
            CashItemData data = InfoManager.Instance.GetCashItem(item_id);
            if (data == null)
                return;

            // Replaces the ready text with the chosen item's description; an unknown id changes no
            // text and plays no sound.
            labelText.text = data.description;

			AudioResources.Instance.Play( Defines.SEType.CheckButton );
        }

        void FixedUpdate()
        {
            // Escape goes through OnClick as if exit were pressed, so it closes the same way.
            if (isKeydownEscape())
            {
                OnClick(btnExit);
            }
        }
	}
}
