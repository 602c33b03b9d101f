/*
 * Shows a ranking popup with two modes: a friend ranking ordered by highest cleared stage, and an
 * event ranking ordered by fastest lap time. Show picks the mode from the mission id and loads the
 * stage data, then schedules IvkActivate through Invoke instead of calling it directly.
 * IvkActivate and RefreshList build mListInfo, record the main player's rank, fill the pinned
 * own-row item, and then remove the player so the scroll lists only the others. OnChangeIndex
 * fills each visible row and shifts its rank past the player's slot. OnOut clears the rows, the
 * data and any pending build.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelPopupRanking : UIPopupDropAniPanel
{
	[SerializeField] private UICheckbox btnNormal;
	[SerializeField] private UICheckbox btnEvent;
	[SerializeField] private UIDraggablePanel2 scroll;
	[SerializeField] private RankingPlayerItem itemMine;
	[SerializeField] private UILabel labelTitle;
	[SerializeField] private UILabel labelTabNormal;
	[SerializeField] private UILabel labelTabEvent;
	[SerializeField] private UILabel labelReward;
	[SerializeField] private GameObject btnExit;

	/// <summary>
	/// True shows the lap-time event ranking, false the friend stage ranking; Activate sets it from
	/// the mission id.
	/// </summary>
	private bool mIsEventRanking = true;
	/// <summary>
	/// The main player's 1-based position in the sorted list, taken before the player is removed;
	/// OnChangeIndex uses it to skip that rank for other rows.
	/// </summary>
	private int mMainRanking;
	/// <summary>
	/// Stage data for the shown mission, passed to every event row; it is reset to null in OnOut.
	/// </summary>
	private BillionStageData mActivatedBillionData = null;
	/// <summary>
	/// The rows bound to the scroll; after a build it never holds the main player's own record.
	/// </summary>
	private List<Defines.RecordData> mListInfo = new List<Defines.RecordData>();

	private void Awake()
	{
		mLayerValue = 1024;
		UIEventListener.Get(btnExit).onClick = OnClick;
		UIEventListener.Get(btnNormal.gameObject).onClick = OnClick;
		UIEventListener.Get(btnEvent.gameObject).onClick = OnClick;
	}

	private void Start()
	{
		labelTitle.text = Localization.Localize("Popup_Ranking_Title");
		labelTabNormal.text = Localization.Localize("Popup_Ranking_Normal_Title");
		labelTabEvent.text = Localization.Localize("Popup_Ranking_Event_Title");
		// The reward text is filled with the configured stamina amount.
		labelReward.text = string.Format(Localization.Localize("Popup_Ranking_Reward"), InfoManager.Instance.GetConfigIntValue("REWARD_SOCIAL_SEND_STAMINA"));
	}

	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
	}

	protected override void OnOut()
	{
		mActivatedBillionData = null;
		// Each row component is cleared before the rows are removed from the scroll.
		List<UIListItem> aItems = scroll.List;
		for (int i = 0, iLength = aItems.Count; i < iLength; ++i)
		{
			aItems[i].Target.GetComponent<RankingPlayerItem>().Clear();
		}
		scroll.RemoveAll();
		mListInfo.Clear();
		// Cancels a pending build so the list is not rebuilt after the popup closes.
		CancelInvoke("IvkActivate");

		base.OnOut();
	}

	/// <summary>
	/// Activate switches the mode and schedules the build; the popup is played only when
	/// IsActivated reports false, so calling Show while it is open just reloads the content.
	/// </summary>
	public void Show(int mission_id)
	{
		Activate(mission_id);

		if (!IsActivated())
			UIPopupPanelManager.PlayPopup(this);
	}

	private void UpdateList(int mission_id)
	{
		mActivatedBillionData = InfoManager.Instance.GetBillionStageData(mission_id);
		// NPC records are updated only when stage data exists for the mission.
		if (mActivatedBillionData != null)
		{
			AccountManager.Instance.UpdateNPCRecord(mission_id);
		}

		// Cancelling first means repeated calls leave only one build pending.
		CancelInvoke("IvkActivate");
		Invoke("IvkActivate", 0f);
	}

	/// <summary>
	/// Rebuilds the list exactly as IvkActivate does, but ends with scroll.RefreshList instead of
	/// scroll.Init and passes only the new row count.
	/// </summary>
	public void RefreshList(int mission_id)
	{
		mListInfo.Clear();
		List<string> aRankingUIDList = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);

		Defines.RecordData myData = null;
		if (mIsEventRanking == false)
		{
			// Each registered friend's prevStageNum becomes that friend's stage_score.
			for (int i = 0, iLength = aRankingUIDList.Count; i < iLength; ++i)
			{
				Defines.PlayerInfo tmpInfo = AccountManager.Instance.GetPlayerInfo(aRankingUIDList[i]);
				var record = new Defines.RecordData();
				record.uid = tmpInfo.UID;
				record.Init();
				record.stage_score.Value = tmpInfo.prevStageNum.Value;
				mListInfo.Add(record);
			}

			Defines.PlayerInfo info = AccountManager.Instance.MainPlayer;
			myData = new Defines.RecordData();
			myData.uid = info.UID;
			myData.Init();
			myData.stage_score.Value = info.prevStageNum.Value;
			mListInfo.Add(myData);
			// Sorts in descending order, so scores 12, 30, 25 become 30, 25, 12; List.Sort is not
			// stable, so tied entries may come out in any order, including the player's own entry.
			mListInfo.Sort(delegate (Defines.RecordData left, Defines.RecordData right)
				{
					return right.stage_score.Value.CompareTo(left.stage_score.Value);
				});
		}
		else
		{
			float fDefaultLapTime = InfoManager.Instance.GetDefaultLapTime();

			// 깬적 없는 스테이지 정보는 제외하고 서버에서 받아온 정보만 랭킹에 추가
			List<Defines.RecordData> aUserInfo = AccountManager.Instance.GetPlayerRecordsClone();
			for (int i = 0, iLength = aUserInfo.Count; i < iLength; ++i)
			{
				if (aUserInfo[i].lap_time == fDefaultLapTime)
					continue;

				mListInfo.Add(aUserInfo[i]);
			}

			// NPC records are added without the default-lap-time filter.
			mListInfo.AddRange(AccountManager.Instance.GetNPCRecords());

			// 본인 정보를 랭킹리스트에 추가
			Defines.MainPlayerInfo info = AccountManager.Instance.MainPlayer;
			myData = new Defines.RecordData();
			myData.uid = info.UID;
			myData.lap_time = info.lapTime;
			myData.Init();
			mListInfo.Add(myData);

			// 랭킹 정보를 정렬
			mListInfo.Sort(delegate (Defines.RecordData left, Defines.RecordData right)
				{
					// Sorts in ascending order, so the smallest lap time ranks first.
					return left.lap_time.CompareTo(right.lap_time);
				});
		}

		// 본인 순위
		mMainRanking = mListInfo.IndexOf(myData) + 1;

		// 모든 정보 갱신 후 본인 정보 갱신 
		UpdateMyInfo();

		// The player's record is removed only after IndexOf has given its rank; for example, index
		// 2 gives mMainRanking 3.
		mListInfo.Remove(myData);
		scroll.RefreshList(mListInfo.Count);
	}

	/// <summary>
	/// Fills the pinned own-row item from mMainRanking, so it must run after the rank is computed.
	/// </summary>
	public void UpdateMyInfo()
	{
		Defines.MainPlayerInfo info = AccountManager.Instance.MainPlayer;
		if (mIsEventRanking == false)
		{
			itemMine.SetMyData(mMainRanking, info, OnClickStaminaOnOff);
		}
		else
		{
			itemMine.SetMyLapData(mMainRanking, info, info.lapTime, OnClickStaminaOnOff);
		}
	}

	private void Activate(int mission_id)
	{
		// Mission id 0 selects the friend ranking, and any other id selects the event ranking.
		mIsEventRanking = mission_id == 0 ? false : true;
		btnNormal.isChecked = !mIsEventRanking;
		btnEvent.isChecked = mIsEventRanking;
		UpdateList(mission_id);
	}

	/// <summary>
	/// The list build run by Invoke; it ends with scroll.Init, which registers OnChangeIndex as the
	/// row callback.
	/// </summary>
	private void IvkActivate()
	{
		mListInfo.Clear();
		List<string> aRankingUIDList = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);

		Defines.RecordData myData = null;
		if (mIsEventRanking == false)
		{
			for (int i = 0, iLength = aRankingUIDList.Count; i < iLength; ++i)
			{
				Defines.PlayerInfo tmpInfo = AccountManager.Instance.GetPlayerInfo(aRankingUIDList[i]);
				var record = new Defines.RecordData();
				record.uid = tmpInfo.UID;
				record.Init();
				record.stage_score.Value = tmpInfo.prevStageNum.Value;
				mListInfo.Add(record);
			}

			Defines.PlayerInfo info = AccountManager.Instance.MainPlayer;
			myData = new Defines.RecordData();
			myData.uid = info.UID;
			myData.Init();
			myData.stage_score.Value = info.prevStageNum.Value;
			mListInfo.Add(myData);
			mListInfo.Sort(delegate (Defines.RecordData left, Defines.RecordData right)
				{
					return right.stage_score.Value.CompareTo(left.stage_score.Value);
				});
		}
		else
		{
			float fDefaultLapTime = InfoManager.Instance.GetDefaultLapTime();

			// 깬적 없는 스테이지 정보는 제외하고 서버에서 받아온 정보만 랭킹에 추가
			List<Defines.RecordData> aUserInfo = AccountManager.Instance.GetPlayerRecordsClone();
			for (int i = 0, iLength = aUserInfo.Count; i < iLength; ++i)
			{
				if (aUserInfo[i].lap_time == fDefaultLapTime)
					continue;

				mListInfo.Add(aUserInfo[i]);
			}

			mListInfo.AddRange(AccountManager.Instance.GetNPCRecords());

			// 본인 정보를 랭킹리스트에 추가
			Defines.MainPlayerInfo info = AccountManager.Instance.MainPlayer;
			myData = new Defines.RecordData();
			myData.uid = info.UID;
			myData.lap_time = info.lapTime;
			myData.Init();
			mListInfo.Add(myData);

			// 랭킹 정보를 정렬
			mListInfo.Sort(delegate (Defines.RecordData left, Defines.RecordData right)
				{
					return left.lap_time.CompareTo(right.lap_time);
				});
		}

		// 본인 순위
		mMainRanking = mListInfo.IndexOf(myData) + 1;

		// 모든 정보 갱신 후 본인 정보 갱신 
		UpdateMyInfo();

		mListInfo.Remove(myData);
		scroll.Init(mListInfo.Count, OnChangeIndex);
	}

	/// <summary>
	/// Acts only when switched on and only while the friend ranking is shown, passing false to
	/// ProcessRanking.
	/// </summary>
	private void OnEventActivate(bool state)
	{
		if (state == true)
		{
			if (mIsEventRanking == false)
			{
				AreaManager.Instance.ProcessRanking(false);
			}
		}
	}

	/// <summary>
	/// Acts only when switched on and only while the event ranking is shown, passing true to
	/// ProcessRanking.
	/// </summary>
	private void OnNormalActivate(bool state)
	{
		if (state == true)
		{
			if (mIsEventRanking == true)
			{
				AreaManager.Instance.ProcessRanking(true);
			}
		}
	}

	private void OnChangeIndex(UIListItem item, int index)
	{
		// An index past the data hides the row.
		if (mListInfo.Count <= index)
		{
			item.Target.SetActive(false);
			return;
		}

		item.Target.SetActive(true);
		item.Target.name = index.ToString();
		RankingPlayerItem myItem = item.Target.GetComponent<RankingPlayerItem>();

		if (myItem != null)
		{
			// Ranks at or after the player's slot move up by one. With mMainRanking 3, index 1
			// shows rank 2, and index 2 gives rank 3, which becomes 4.
			int rank = index + 1;
			if (mMainRanking <= rank)
			{
				rank++;
			}

			Defines.PlayerInfo info = null;

			if (mIsEventRanking == false)
			{
				info = AccountManager.Instance.GetPlayerInfo(mListInfo[index].uid);
				myItem.SetData(rank, info, OnClickedSend);
			}
			else
			{
				// A row with an empty uid is an NPC, looked up by its stage_score value.
				if (!string.IsNullOrEmpty(mListInfo[index].uid))
				{
					info = AccountManager.Instance.GetPlayerInfo(mListInfo[index].uid);
				}
				else
				{
					info = AccountManager.Instance.GetNPCInfo(mListInfo[index].stage_score.Value);
				}

				myItem.SetLapData(rank, info, mListInfo[index].lap_time, OnClickedSend, mActivatedBillionData);
			}
		}
	}

	/// <summary>
	/// Opens the stamina-send popup in send mode for the clicked row's uid.
	/// </summary>
	private void OnClickedSend(string uid)
	{
		PanelPopupSend send = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.SendStamina) as PanelPopupSend;
		send.eUIMode = CurrentUIMode.eSend;
		send.SendStaminaByFB(uid, string.Empty);
	}

	private void OnClickStaminaOnOff(string uid)
	{
		// Turning the setting off first asks for confirmation through a two-button message, whose
		// callback passes false; turning it on is applied directly.
		bool isOn = AccountManager.Instance.MainPlayer.staminaOnOff;
		if (isOn)
		{
			PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
			msg.SetCallback(AreaManager.Instance.ProcessStaminaOnOff, !isOn);
			msg.Show(PanelPopupMsg.PopupMsgType.TwoButton, Localization.Localize("Popup_Msg"), Localization.Localize("Popup_Msg_Warning_OnOff"));
		}
		else
		{
			AreaManager.Instance.ProcessStaminaOnOff(!isOn);
		}
	}

	/// <summary>
	/// Tab clicks only set the checkbox states here.
	/// </summary>
	private void OnClick(GameObject clicked)
	{
		if (clicked == btnExit)
		{
			Out();
		}
		else if (clicked == btnNormal.gameObject)
		{
			btnNormal.isChecked = true;
			btnEvent.isChecked = false;
		}
		else if (clicked == btnEvent.gameObject)
		{
			btnNormal.isChecked = false;
			btnEvent.isChecked = true;
		}
	}

	/// <summary>
	/// Pressing Escape acts like the exit button.
	/// </summary>
	private void FixedUpdate()
	{
		if (isKeydownEscape())
		{
			OnClick(btnExit);
		}
	}

}
