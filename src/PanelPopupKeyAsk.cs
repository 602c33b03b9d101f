/*
 * Shows a scrolling list of registered friends so the player can ask one of them for a key. On
 * entry, OnIn defers a rebuild to IvkActivate through Invoke. IvkActivate reloads mListInfo from
 * AccountManager and initialises the scroll with OnChangeIndex as the per-row binder, while
 * RefreshList repeats the load but only resizes the existing scroll. A row's ask button reaches
 * AskKey, which opens the shared two-button message popup carrying the friend's uid, and
 * confirming stores that uid in m_uid. OnOut clears each row item, empties the list and the
 * scroll, and resets m_uid.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Defines;

public class PanelPopupKeyAsk : UIPopupDropAniPanel
{
	[SerializeField]
	private GameObject btnExit;

	[SerializeField]
	private UIDraggablePanel2 scroll;

	/// <summary>
	/// Player info for each registered friend, in the order AccountManager returns their uids; a
	/// row index in the scroll is used directly as an index here.
	/// </summary>
	private List<Defines.PlayerInfo> mListInfo = new List<Defines.PlayerInfo>();

	/// <summary>
	/// Uid of the friend last confirmed in the ask popup; set by OnSendKakaoMsg, read by
	/// OnKakaoCallback, cleared in OnOut.
	/// </summary>
	private string m_uid;
	
	private void Awake()
	{
		mLayerValue = 0x200000;

		UIEventListener.Get(btnExit).onClick = OnClickExit;
	}

	protected override void OnIn ( bool isFirstCall )
	{
		base.OnIn ( isFirstCall );
		
		UpdateList();
	}

	protected override void OnOut ()
	{
		List<UIListItem> list = this.scroll.List;
		int index = 0;
		int count = list.Count;
		while ( index < count )
		{
			// Each row item is cleared before RemoveAll drops the rows from the scroll.
			list[ index ].Target.GetComponent<AskPlayerItem>().Clear();
			
			++index;
		}
		
		scroll.RemoveAll();
		mListInfo.Clear();
		scroll.ResetPos();
		base.OnOut ();
		
		m_uid = null;
	}
	
	public void Show ()
	{
		UIPopupPanelManager.PlayPopup( this );
	}
	
	private void UpdateList ()
	{
		// Cancelling first collapses repeated calls into one pending IvkActivate, and the zero
		// delay runs the rebuild outside OnIn.
		CancelInvoke ( "IvkActivate" );
		Invoke( "IvkActivate", 0f );
	}
	public void RefreshList()
	{
		mListInfo.Clear();
		List<string> friendList = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);

		for(int i= 0, iMax = friendList.Count; i<iMax; ++i)
		{
			mListInfo.Add(AccountManager.Instance.GetPlayerInfo (friendList[i]));
		}


		// Unlike IvkActivate, this only gives the existing scroll a new row count instead of
		// re-initialising it with a binder.
		scroll.RefreshList(mListInfo.Count);	
	}
	private void IvkActivate ()
	{
		mListInfo.Clear();
		List<string> friendList = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);

		for(int i= 0, iMax = friendList.Count; i<iMax; ++i)
		{
			mListInfo.Add(AccountManager.Instance.GetPlayerInfo (friendList[i]));
		}

		scroll.Init( mListInfo.Count, OnChangeIndex );
	}
	
	private void OnChangeIndex ( UIListItem item, int index )
	{
		item.Target.name = index.ToString();
		
		// The scroll can request more rows than there are friends (for example, index 5 with 5
		// entries), and those rows are hidden.
		if ( mListInfo.Count <= index )
		{
			item.Target.SetActive( false );
			return ;
		}
		
		item.Target.SetActive( true );
		
		AskPlayerItem comp = item.Target.GetComponent<AskPlayerItem>();
		if ( comp != null )
		{
			// OnClickedAsk is handed to the row, so its button leads back to AskKey with the row's
			// uid.
			comp.SetData( mListInfo[ index ], mListInfo[index].endTimeReqUnlockKey, OnClickedAsk, false );
		}
	}

	private void OnClickedAsk ( string uid )
	{
		AskKey ( uid );
	}
	
	public void AskKey ( string uid )
	{
		PlayerInfo playerInfo = AccountManager.Instance.GetPlayerInfo ( uid );
		// An empty uid, or a uid with no known player, ends here without showing a popup.
		if ( string.IsNullOrEmpty( uid ) || playerInfo == null )
		{
			return ;
		}
		
		string name = playerInfo.name;

		PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
		// The uid is stored as callback data, so OnSendKakaoMsg receives it when the popup's OK is
		// pressed.
		popup.SetCallback( OnSendKakaoMsg, uid );
		popup.Show( PanelPopupMsg.PopupMsgType.TwoButton, Localization.Localize( "Popup_Msg" ), string.Format( Localization.Localize( "Popup_Msg_Send_KaKaoMessage" ), name ) );
	}
	
	private void OnSendKakaoMsg ( string uid )
	{
		m_uid = uid;
	}

	private void OnKakaoCallback()
	{
		List<string> userList = new List<string>();
		userList.Add (m_uid);
		// Sends the unlock request for the currently selected stage, with the single stored friend
		// as the only recipient.
		AreaManager.Instance.ProcessReqUnlock( AreaManager.Instance.GetSelectStageIcon.StageID, userList );
	}
	
	private void OnClickExit( GameObject clicked )
	{
		Out ();
	}
	
	private void FixedUpdate()
	{
		// Escape is polled on each fixed step and acts like the exit button.
		if( isKeydownEscape() == true )
			OnClickExit(btnExit);
	}
}
