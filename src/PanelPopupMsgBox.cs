/*
 * Mailbox popup with a message tab and a gift tab that share one scrolling list. Entering starts
 * on the message tab and defers IvkActivate, which filters AccountManager's messages by tab type
 * into mListInfo, sets both counts and badges, and initialises the scroll with OnChangeIndex.
 * RefreshList repeats the filtering and count labels but only resizes the scroll. OnMsgActivate
 * and OnGiftActivate flip mIsMessageMode and rebuild. Row actions go to OnClickedSend, which
 * routes by event type: unlock requests are confirmed in the shared message popup before
 * executing, stamina requests from blocked players show a notice, proxy-play requests set
 * AreaManager state, and other types execute directly.
 */
using UnityEngine;

using System.Collections.Generic;

public class PanelPopupMsgBox : UIPopupDropAniPanel
{
	/// <summary>
	/// Holds only the current tab's messages, and a row index is used directly as an index here;
	/// FindAll replaces the list rather than refilling it.
	/// </summary>
	private List<Defines.MessageData>	mListInfo = new List<Defines.MessageData>();
	
	public delegate void VoidMsgDelegate( Defines.MessageData data );
	
	[SerializeField]
	private GameObject btnExit;

	[SerializeField]
	private UICheckbox btnMsg;

	[SerializeField]
	private UICheckbox btnGift;

	[SerializeField] 
	private UILabel labelMsgCount;
	[SerializeField] 
	private UILabel labelGiftCount;
	
	[SerializeField]
	private GameObject objMsgCount;

	[SerializeField]
	private GameObject objGiftCount;

	[SerializeField]
	private UIDraggablePanel2 scroll;

	[SerializeField]
	private UILabel labelTitle;
	
	[SerializeField]
	private UILabel labelTabMsg;
	
	[SerializeField]
	private UILabel labelTabGift;

	[SerializeField]
	private UILabel labelMaxMsg;
	
	[SerializeField]
	private UILabel labelDefault;
	
	[SerializeField]
	private GameObject objDefault;
	
	[SerializeField]
	private GameObject btnSendHeart;

	/// <summary>
	/// true selects the message tab, false the gift tab.
	/// </summary>
	private bool mIsMessageMode = false;
	
	private void Awake()
	{
		mLayerValue = 0x2000;
		
		labelTitle.text = Localization.Localize( "Popup_Msgbox_Title" );
		labelTabMsg.text = Localization.Localize( "Popup_Msgbox_Msg_Title" );
		labelTabGift.text = Localization.Localize( "Popup_Msgbox_Gift_Title" );
		labelDefault.text = Localization.Localize( "Popup_Msgbox_Default_Data" );
		// The maximum count comes from the config value MAX_MESSAGE_COUNT and is placed into the
		// localized format string.
		labelMaxMsg.text = string.Format ( Localization.Localize("Popup_Msgbox_Max_Message"),InfoManager.Instance.GetConfigIntValue("MAX_MESSAGE_COUNT") );

		UIEventListener.Get( btnExit ).onClick = OnClick;
		UIEventListener.Get( btnMsg.gameObject ).onClick = OnClick;
		UIEventListener.Get( btnGift.gameObject ).onClick = OnClick;
		UIEventListener.Get( btnSendHeart ).onClick = OnClick;
	}

	private void OnEnable()
	{
		//0. 우편함 활성화 이벤트
		CommonDefine.SendGoogleAnalyticsEvent( "Enter", "Mailbox" );
	}
	
	protected override void OnIn ( bool isFirstCall )
	{
		base.OnIn( isFirstCall );
		
		mIsMessageMode = true;

		btnMsg.isChecked = mIsMessageMode;
		btnGift.isChecked = ! mIsMessageMode;

		UpdateLists();

	}
	
	protected override void OnOut ()
	{

		List<UIListItem> list = this.scroll.List;
		int index = 0;
		int count = list.Count;
		while ( index < count )
		{
			list[ index ].Target.GetComponent<MsgboxMessageItem>().Clear();
			
			++index;
		}
		
		scroll.RemoveAll();
		mListInfo.Clear();

		// Cancels a rebuild that is still pending, so it cannot run against the list after it has
		// been emptied.
		CancelInvoke ( "IvkActivate" );
		base.OnOut ();
			
		m_objData = null;
	}
	
	public void Show ()
	{
		UIPopupPanelManager.PlayPopup( this );
	}
	
	private void UpdateLists ()
	{
		CancelInvoke ( "IvkActivate" );
		Invoke( "IvkActivate", 0f );
	}
	
	public void RefreshList()
	{
		mListInfo.Clear();
		List<Defines.MessageData> messageList = AccountManager.Instance.GetMessages();
		if(!mIsMessageMode)
		{
			mListInfo = messageList.FindAll(r => r.msg_tab_type == PuzzleCommon.eMessageTabType.eMessageTabType_Gift);
			// The other tab's count is the remainder; for example, 8 messages with 3 gifts gives
			// msgCount 5, so any message not of the gift type counts toward the message badge.
			int msgCount = messageList.Count - mListInfo.Count;
			labelGiftCount.text = mListInfo.Count.ToString();
			labelMsgCount.text = msgCount.ToString();
		}
		else
		{
			mListInfo = messageList.FindAll(r => r.msg_tab_type == PuzzleCommon.eMessageTabType.eMessageTabType_Message);
			int giftCount = messageList.Count - mListInfo.Count;
			labelMsgCount.text = mListInfo.Count.ToString();
			labelGiftCount.text = giftCount.ToString();			
		}
		objDefault.SetActive(mListInfo.Count == 0);
		scroll.RefreshList(mListInfo.Count);	
	}
	
	private void IvkActivate ()
	{
		List<Defines.MessageData> messageList = AccountManager.Instance.GetMessages();
		// These mode-based badge states are replaced below by whether each tab has any entries.
		objGiftCount.SetActive(!mIsMessageMode);
		objMsgCount.SetActive(mIsMessageMode);
		labelMaxMsg.gameObject.SetActive(mIsMessageMode);
		
		mListInfo.Clear();
		if(!mIsMessageMode)
		{
			mListInfo = messageList.FindAll(r => r.msg_tab_type == PuzzleCommon.eMessageTabType.eMessageTabType_Gift);
			int msgCount = messageList.Count - mListInfo.Count;
			labelGiftCount.text = mListInfo.Count.ToString();
			labelMsgCount.text = msgCount.ToString();
			objGiftCount.SetActive((mListInfo.Count > 0));
			objMsgCount.SetActive((msgCount > 0));
		}
		else
		{
			mListInfo = messageList.FindAll(r => r.msg_tab_type == PuzzleCommon.eMessageTabType.eMessageTabType_Message);
			int giftCount = messageList.Count - mListInfo.Count;
			labelMsgCount.text = mListInfo.Count.ToString();
			labelGiftCount.text = giftCount.ToString();
			objMsgCount.SetActive((mListInfo.Count > 0));
			objGiftCount.SetActive((giftCount > 0));
		}

		// The send-heart button is hidden for guest accounts.
		btnSendHeart.SetActive(AccountManager.Instance.accountType != AccountManager.AccountType.eGuest);
		objDefault.SetActive(mListInfo.Count == 0);
		// Rows are bound in OnChangeIndex against the mListInfo built above.
		scroll.Init( mListInfo.Count, OnChangeIndex );
	}
	
	void OnGiftActivate(bool state)
	{
		// Rebuilds only when the gift tab becomes checked while still in message mode, so a
		// repeated event or an uncheck does nothing.
		if(state && mIsMessageMode)
		{
			mIsMessageMode = !mIsMessageMode;
			UpdateLists();
		}
	}

	void OnMsgActivate(bool state)
	{
		// Rebuilds only when the message tab becomes checked while in gift mode.
		if(state && !mIsMessageMode)
		{
			mIsMessageMode = !mIsMessageMode;
			UpdateLists();
		}
	}
	
	private void OnChangeIndex ( UIListItem item, int index )
	{
		// Rows past the end of the list, such as index 4 with 4 entries, are hidden.
		if ( mListInfo.Count <= index )
		{
			item.Target.SetActive( false );
			return ;
		}
		
		item.Target.SetActive( true );
		item.Target.name = index.ToString();
		
		MsgboxMessageItem comp = item.Target.GetComponent<MsgboxMessageItem>();
		if ( comp != null )
		{
			comp.SetData( mListInfo[ index ], OnClickedSend );
		}
	}
	
	private void OnClickedSend( Defines.MessageData data )
	{
		// A message with gift_id 0 ends here with no action.
		if(data.gift_id == 0)
			return;
		
		if(data.event_type == PuzzleCommon.eEventType.eEventType_RequestUnLockStage)
		{
			SendKey(data);
			return ;
		} 
		else if( data.event_type == PuzzleCommon.eEventType.eEventType_RequestStaminaChoking )
		{
			if( AccountManager.Instance.IsBlockedPlayer ( data.uid ) )
			{
				PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
				popup.Clear();
				popup.Show( PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize( "Popup_KakaoMessage_Block_Title" ), Localization.Localize( "Popup_Boast_Block" ) );
			}
			else
			{
				AreaManager.Instance.ProcessExeMessage(data);
			}
			return;
		}
		else if(data.event_type == PuzzleCommon.eEventType.eEventType_RequestHelpStoryModeStage)
		{
			// Proxy-play state is set on AreaManager before ProcessProxyPlayForFriend is called
			// with the message.
			AreaManager.Instance.IsProxyPlay = true;
			AreaManager.Instance.targetFriendUID = data.uid;
			AreaManager.Instance.targetMessageIDForProxyPlay = (int)data.gift_id;
			AreaManager.Instance.ProcessProxyPlayForFriend(data);
			return;
		}
		AreaManager.Instance.ProcessExeMessage(data);
	}
	
	/// <summary>
	/// Message waiting for the unlock confirmation; it is read back as MessageData when executed,
	/// and cleared in OnOut.
	/// </summary>
	private System.Object	m_objData;

	public void SendKey( Defines.MessageData data )
	{

		m_objData = data;

		Defines.PlayerInfo playInfo = AccountManager.Instance.GetPlayerInfo( data.uid );
		// With no uid or an unknown player, the message executes at once without a confirmation
		// popup.
		if ( string.IsNullOrEmpty( data.uid ) || playInfo == null )
		{
			AreaManager.Instance.ProcessExeMessage( m_objData as Defines.MessageData );
			return ;
		}
		
		string name = playInfo.name;
		
		
		PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
		// The confirmation leads through OnSendKakaoMsg to OnKakaoCallback, which executes the
		// message stored in m_objData.
		popup.SetCallback( OnSendKakaoMsg, data.uid );
		popup.Show( PanelPopupMsg.PopupMsgType.TwoButton, Localization.Localize( "Popup_Msg" ), string.Format( Localization.Localize( "Popup_Msg_Send_KaKaoMessage" ), name ) );
	}

	void OnReplyFriendProxyPlayCompleteStage(string targetUID)
	{
		FacebookManager.Instance.CallFBSocialPoint(targetUID, Localization.Localize("LocalPush_GameTitle"), Localization.instance.Get("Helpplay_Ask_Clear_FB_Msg"));
	}
	
	private void OnSendKakaoMsg( string uid )
	{
		OnKakaoCallback();
	}

	private void OnKakaoCallback()
	{
		AreaManager.Instance.ProcessExeMessage( m_objData as Defines.MessageData );
	}


	private void OnClick ( GameObject clicked )
	{
		if ( clicked == btnExit )
		{
			Out();
		}
		else if ( clicked == btnMsg.gameObject )
		{
			
			// Only the checkbox states change here; mIsMessageMode is changed by OnMsgActivate and
			// OnGiftActivate.
			btnMsg.isChecked = true;
			btnGift.isChecked = false;
			
		}
		else if( clicked == btnGift.gameObject )
		{
			btnMsg.isChecked = false;
			btnGift.isChecked = true;
		}
		else if ( clicked == btnSendHeart )
		{
			AreaManager.Instance.ProcessDailySend();
		}
	}
	
	private void FixedUpdate()
	{
		// Escape is polled on each fixed step and acts like the exit button.
		if(isKeydownEscape() == true)
			OnClick(btnExit);
	}
}
