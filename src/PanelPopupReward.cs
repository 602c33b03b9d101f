/*
 * Shows reward notices one at a time from a FIFO queue of NetCommon.RewardData. Show and
 * ReserveRewards fill the queue. IvkExecute or IvkWaitExe then dequeues one entry into
 * mActivatedData and asks UIPopupPanelManager to play the panel, and OnIn builds the icon and
 * message from that entry. Pressing OK or Escape closes the panel. OnOut then either schedules the
 * next queued entry or, once the queue is empty, fires the callback stored by the five-argument
 * Show with its two integers. Clear drops everything pending and closes the panel if it is
 * showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
public class PanelPopupReward : UIPopupDropAniPanel
{
	#region CONSTANTS
	public const string	HEART_ICON		= "IconHeart";
	public const string	CASH_ICON		= "IconCash";
	public const string	SOCIAL_ICON		= "IconSocialPoint";
	#endregion

	#region MEMBERS
	[SerializeField] private GameObject		btnOk;
	[SerializeField] private UISprite		sprIcon;
	[SerializeField] private UILabel		labelText;
	[SerializeField] private UILabel		labetTitle;

	/// <summary>
	/// Entry currently on screen and read by ApplyData. It is null after OnClick, and in that case
	/// ApplyData leaves the labels as they were.
	/// </summary>
	private NetCommon.RewardData		mActivatedData		= null;

	//--------------------------------------------------
	private Queue<NetCommon.RewardData>	queueData			= new Queue<NetCommon.RewardData>();

	//--------------------------------------------------
	private Defines.VoidArg2Delegate	mIntCallback		= null;
	/// <summary>
	/// Passed back unchanged as the two arguments of mIntCallback. ShowReserved resets both to zero
	/// along with the callback.
	/// </summary>
	private int							mData1				= 0;
	private int							mData2				= 0;
	#endregion

	//==================================================
	#region MONOBEHAVIOUR_METHODS
	//--------------------------------------------------
	private void Awake()
	{
		mLayerValue = 0x00080000;
	}

	//--------------------------------------------------
	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);

		// Attached on every open and detached again in OnOut.
		UIEventListener.Get(btnOk).onClick	= OnClick;

		ApplyData();
	}

	protected override void OnOut()
	{

		UIEventListener.Get(btnOk).onClick	= null;
		
		// While entries are still waiting, the callback is held back until the last one closes.
		// The next entry is started through Invoke with zero delay rather than directly, so it
		// runs only after this OnOut and base.OnOut have finished.
		if(queueData.Count > 0)
		{
			Invoke("IvkExecute", 0f);
		}
		else
		{
			if(mIntCallback != null)
				mIntCallback(mData1, mData2);
		}
		
		base.OnOut();

		// Restores the default title, because the social-point maximum case in ApplyData replaces
		// it.
		labetTitle.text = Localization.Localize("Popup_Reward_congratulation");
	}
	#endregion

	//==================================================
	#region COMMON_METHODS
	//--------------------------------------------------
	public void Clear()
	{
		queueData.Clear();

		// Cancelled so that a start already scheduled by ShowReserved or OnOut cannot open the
		// panel after new entries are queued.
		CancelInvoke("IvkExecute");
		CancelInvoke("IvkWaitExe");

		mIntCallback	= null;
		// A visible panel is closed at once with OutNow. An inactive one needs nothing further.
		if(gameObject.activeSelf)
		{
			OutNow();
		}
	}

	//--------------------------------------------------
	public void ReserveRewards(NetCommon.RewardData[] array)
	{
		// Queues entries for a later ShowReserved, skipping any whose ItemCount is zero or less.
		// For example, counts {3, 0, 5} queue two entries. If the queue is still empty afterwards,
		// Clear runs, which also drops the stored callback and closes a visible panel.
		if(array == null)
			return;

		for(int n=0, cnt=array.Length; n<cnt; n++)
		{
			if(array[n].ItemCount > 0)
			{
				queueData.Enqueue(array[n]);
			}
		}

		if(queueData.Count == 0)
		{
			Clear();
		}
	}

	//--------------------------------------------------
	public void ShowReserved(bool wait, float delay)
	{
		// With wait, the first entry is dequeued at once through IvkWaitExe. Otherwise IvkExecute
		// is scheduled after delay seconds, but only while the panel is hidden, since an open
		// panel picks up the queue itself in OnOut. Any callback from an earlier Show is
		// discarded.
		if(queueData.Count == 0)
			return;
		
		mIntCallback		= null;
		mData1				= 0;
		mData2				= 0;
		
		if(wait)
		{
			IvkWaitExe();
		}
		else
		{
			if(!gameObject.activeSelf)
				Invoke("IvkExecute", delay);
		}
	}
	//--------------------------------------------------
	public void Show(NetCommon.RewardData[] array, bool wait)
	{
		if(array == null)
			return;

		Show(array, wait, null, 0, 0);
	}
	//--------------------------------------------------
	public void Show(NetCommon.RewardData[] array, bool wait, Defines.VoidArg2Delegate callback, int data1, int data2)
	{
		// Unlike ReserveRewards, this queues every entry, including those with ItemCount zero. For
		// a social-point entry, ApplyData shows such an entry as the maximum notice. The callback
		// and its data replace any earlier ones and fire in OnOut only when the queue is empty.
		if(array == null)
			return;

		mIntCallback		= callback;
		mData1				= data1;
		mData2				= data2;

		for(int n=0, cnt=array.Length; n<cnt; n++)
		{
			queueData.Enqueue(array[n]);
		}

		if(wait)
		{
			IvkWaitExe();
		}
		else
		{
			// When the panel is already open, the new entries wait in the queue until OnOut starts
			// them.
			if(!gameObject.activeSelf)
				IvkExecute();
		}
	}

	//==================================================
	private void ApplyData()
	{
		if(mActivatedData == null)
			return;
		
		string		tempStr							= null;
		StringBuilder	stb							= new StringBuilder();
		// The first switch picks the icon and the amount sentence, tempStr, from the payment type.
		// Types not listed leave the icon unchanged and tempStr null.
		byte		type		= (byte)mActivatedData.PaymentType;
		switch((PuzzleCommon.ePaymentType)type)
		{
			case PuzzleCommon.ePaymentType.ePaymentType_SocialPoint:
				sprIcon.spriteName	= SOCIAL_ICON;
				sprIcon.MakePixelPerfect();
				// A social-point entry with ItemCount of zero or less changes the title and shows
				// only the maximum text. It then returns before any event prefix or suffix is
				// added.
				if(mActivatedData.ItemCount > 0)
				{
					tempStr		= string.Format(Localization.Localize("Popup_Reward_Get_SocialPoint"), mActivatedData.ItemCount, Localization.Localize("SocialPoint_Name"));
				}
				else
				{
					labetTitle.text	= Localization.Localize("Popup_Reward_TitleMax");
					tempStr		= Localization.Localize("SocialPoint_Max");
					stb.Append(tempStr);
					labelText.text = stb.ToString();
					return;
				}
				break;

			case PuzzleCommon.ePaymentType.ePaymentType_Stamina:
				sprIcon.spriteName	= HEART_ICON;
				sprIcon.MakePixelPerfect();
				tempStr		= string.Format(Localization.Localize("Popup_Reward_Get_Heart"),  mActivatedData.ItemCount);
				break;

			case PuzzleCommon.ePaymentType.ePaymentType_CashMoney:
				sprIcon.spriteName	= CASH_ICON;
				sprIcon.MakePixelPerfect();
				tempStr				= string.Format(Localization.Localize("Popup_Reward_Gain_Items"), Localization.Localize("Cash_Name"), mActivatedData.ItemCount);
				break;

			case PuzzleCommon.ePaymentType.ePaymentType_ExpendItem:
			{
				CashItemData	data = InfoManager.Instance.GetCashItem(mActivatedData.ItemID);
				// If InfoManager has no such item, tempStr stays null and the sprite keeps its
				// previous name, so only the event text and suffix appear.
				if(data != null)
				{
					string		str	= string.Format("item_icon_{0}", mActivatedData.ItemID);
					sprIcon.spriteName	= str;
					sprIcon.MakePixelPerfect();
					tempStr				= string.Format(Localization.Localize("Popup_Reward_Gain_Items"), Localization.Localize(data.name), mActivatedData.ItemCount);
				}
			}
				break;

			case PuzzleCommon.ePaymentType.ePaymentType_ExpendItemAll:
				sprIcon.spriteName	= "ranking_shin_happy";
				sprIcon.MakePixelPerfect();
				tempStr				= string.Format(Localization.Localize("Popup_Reward_Get_ItemsTotal"), mActivatedData.ItemCount);
				break;
		}

		// The second switch puts event-specific text before tempStr and sets preReward, which
		// chooses the closing word. 0 adds Get and 1 adds Gain, each with a leading space; 2 adds
		// Present without one.
		byte	temp;
		int		preReward	= 0;
		temp	= (byte)mActivatedData.EventType;
		switch((PuzzleCommon.eEventType)temp)
		{
			case PuzzleCommon.eEventType.eEventType_InviteFriend:
				preReward	= 1;
				stb.Append(Localization.Localize("Popup_Reward_Invite"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_InviteFriend_10:
				preReward	= 1;
				// Example: an InviteFriend_10 stamina reward of 5 produces Popup_Reward_Invite_Sum
				// formatted with 10, then Popup_Reward_Get_Heart formatted with 5, then a space
				// and Popup_Reward_Gain.
				stb.AppendFormat(Localization.Localize("Popup_Reward_Invite_Sum"), 10);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_InviteFriend_20:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Invite_Sum"), 20);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_InviteFriend_30:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Invite_Sum"), 30);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_InviteFriend_40:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Invite_Sum"), 40);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionHighRank_1:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_Ranking"), 1);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionHighRank_2:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_Ranking"), 2);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionHighRank_3:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_Ranking"), 3);
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;



			case PuzzleCommon.eEventType.eEventType_BillionNpc1OverTake:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_NPC"), Localization.Localize("NPC_NAME_1"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionNpc2OverTake:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_NPC"), Localization.Localize("NPC_NAME_2"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionNpc3OverTake:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_NPC"), Localization.Localize("NPC_NAME_3"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BillionNpc4OverTake:
				preReward	= 1;
				stb.AppendFormat(Localization.Localize("Popup_Reward_Event_NPC"), Localization.Localize("NPC_NAME_4"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_BoastToFriend:
				preReward	= 1;
				stb.Append(Localization.Localize("Popup_Reward_Boate"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_SendStamina:
				preReward	= 1;
				stb.Append(Localization.Localize("Popup_Reward_Send_Stamina"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_KoreaStageAllClear:
				preReward	= 0;
				stb.Append(Localization.Localize("Popup_Reward_Complete_Korea"));
				// Here tempStr only acts as a flag. The amount text is rebuilt from
				// Popup_Reward_Get_Items with the cash name, whatever the payment type was.
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.AppendFormat(Localization.Localize("Popup_Reward_Get_Items"), Localization.Localize("Cash_Name"), mActivatedData.ItemCount);
				}
				break;

			case PuzzleCommon.eEventType.eEventType_FirstPurchaseBonus:
				preReward	= 1;
				stb.Append(Localization.Localize("Popup_Reward_First_Buy"));
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;
			case PuzzleCommon.eEventType.eEventType_RewardTutorial:
				preReward	= 2;
				stb.Append(Localization.Localize("Popup_Reward_Tutorial"));
			if(!string.IsNullOrEmpty(tempStr))
			{
				stb.Append(tempStr);
			}
				break;
			default:
				// Event types not listed show just the amount sentence, followed by the Gain
				// suffix.
				preReward	= 1;
				if(!string.IsNullOrEmpty(tempStr))
				{
					stb.Append(tempStr);
				}
				break;
		}
		// The suffix is added only for positive counts. A zero count outside the social-point case
		// keeps its prefix and amount text but gets no suffix.
		if(mActivatedData.ItemCount > 0)
		{
			switch(preReward)
			{
				case 0:
					stb.AppendFormat(" {0}", Localization.Localize("Popup_Reward_Get"));
					break;
				case 1:
					stb.AppendFormat(" {0}", Localization.Localize("Popup_Reward_Gain"));
					break;
				case 2:
					stb.AppendFormat("{0}", Localization.Localize("Popup_Reward_Present"));
					break;
			}
		}
		labelText.text		= stb.ToString();
	}
	#endregion

	//==================================================
	#region EVENT_HANDLER
	//--------------------------------------------------
	private void IvkExecute()
	{
		if(queueData.Count == 0)
			return;
		
		// Both starters dequeue before playing, so OnIn sees the new entry. They differ only in
		// which UIPopupPanelManager call they use.
		mActivatedData	=  queueData.Dequeue();
		
		UIPopupPanelManager.PlayPopup(this);
	}
	//--------------------------------------------------
	private void IvkWaitExe()
	{
		if(queueData.Count == 0)
			return;
		
		mActivatedData	=  queueData.Dequeue();
		
		UIPopupPanelManager.Play(this);
	}
	//--------------------------------------------------
	private void OnClick(GameObject clicked)
	{
		// Cleared before Out. The next entry is set again by IvkExecute or IvkWaitExe.
		mActivatedData = null;
		Out();
	}
	#endregion

	//==================================================
	#region REDEFINE
	//--------------------------------------------------
	private void FixedUpdate()
	{
		// Escape is polled on every physics step and treated as an OK press.
		if(isKeydownEscape())
		{
			OnClick(btnOk);
		}
	}
	#endregion
}
