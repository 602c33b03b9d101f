/*
 * Keeps the signed-in player's account state in one Unity singleton that survives scene loads:
 * main player info, stage records, inventory, friends, messages, NPC ghost records, and cached
 * proxy-play and cross-promotion data. UpdatePlayerInfo fills most of this from a login response,
 * then applies friend, stage, event and reward data in that order, so it must run before friend or
 * stage queries are meaningful. Later calls from gameplay and server responses change one part at
 * a time. Small flags and timestamps go to PlayerPrefs, and a line-based file holds the login
 * type, device id and uids. Clear resets the per-account collections but leaves the NPC lists,
 * proxy-play and cross-promotion caches, area stars and textures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using PuzzleCommon;

public class AccountManager : MonoBehaviour
{
	/// <summary>
	/// Name of the line-based file under pathForDocFile: the first line holds the device id or
	/// login type, and the following lines hold uids in the layout used by WriteUID and ReadUID.
	/// </summary>
	private const string UID_FILE_NAME = "acc.dat";

	/// <summary>
	/// Set by Awake or lazily by Instance; UpdateStageRecord reads accountType through it rather
	/// than through this.
	/// </summary>
	static AccountManager instance = null;

	public enum AccountType : int
	{
		eGuest = 0,
		eFacebook
	};

	/// <summary>
	/// Selects the filter GetFriendUIDList applies; the meaning of its arg parameter depends on the
	/// chosen value.
	/// </summary>
	public enum FindFriendType : int
	{
		All = 0,
		StageFriend,
		AreaFriend,
		RegisterdFriend,
		WillInviteFriend,
	};

	Defines.TreasureChestInfo	treasurechest = new Defines.TreasureChestInfo();
	Defines.MainPlayerInfo		mainPlayer = new Defines.MainPlayerInfo();

	/// <summary>
	/// Defaults to DateTime.MinValue, so NeedToUpdateRecords reports true until
	/// UpdateRecordRefleshTime sets a real deadline.
	/// </summary>
	private DateTime			endTimeRefreshFriendRecords;

	/// <summary>
	/// Holds platform friends plus the NPC friends appended at login; isRegistered marks the ones
	/// the server returned in its friend info.
	/// </summary>
	public List<Defines.PlayerInfo> listFriends = new List<Defines.PlayerInfo>();
	public List<Defines.PlayerInfo> listNPCFriends = new List<Defines.PlayerInfo>();
	/// <summary>
	/// Parallel to listNPCRecords: an NPC with index n owns listNPCRecords[n - 1], which
	/// MakeNPCData guarantees by adding both in the same order.
	/// </summary>
	List<Defines.NPCInfo>		listNPCs = new List<Defines.NPCInfo>();
	public Dictionary<string, Texture2D> listFriendsTexture = new Dictionary<string, Texture2D>();
	public int nSeedValue;

	Defines.SelectedStageRecordData
								selectedStageData = new Defines.SelectedStageRecordData();

	/// <summary>
	/// Keyed by stage id; an entry exists only for stages the player has a score for.
	/// </summary>
	Dictionary<int, Defines.StageRecordData>
								dicMyStageRecord = new Dictionary<int, Defines.StageRecordData>();

	/// <summary>
	/// Keyed by item id; ConsumeItems removes an entry when its count reaches zero.
	/// </summary>
	Dictionary<int, Defines.ItemData>
								dicInventory = new Dictionary<int, Defines.ItemData>();

	/// <summary>
	/// Holds distinct item ids chosen before a stage; ReadyStartItem ignores repeats.
	/// </summary>
	List<int>					listSelectedStartItems = new List<int>();
	List<Defines.MessageData>	listMessages = new List<Defines.MessageData>();
	private List<Defines.RecordData>	listPlayerRecords = new List<Defines.RecordData>();
	List<Defines.RecordData>	listNPCRecords = new List<Defines.RecordData>();
	/// <summary>
	/// UpdateGainedStar only overwrites areas already present here, and nothing in this class adds
	/// new keys.
	/// </summary>
	public Dictionary<int, int> dicAreaGainedStar = new Dictionary<int, int>();

	/// <summary>
	/// Appended to at login and by UpdateProxyPlayRequestedFriendInfo; Clear does not empty it.
	/// </summary>
	private List<NetCommon.ProxyPlayRequestedFriendData>
								listProxyPlayFriendData = new List<NetCommon.ProxyPlayRequestedFriendData>();
	private List<NetCommon.CrossPromotionData>
								listCrossPromotionInfo = new List<NetCommon.CrossPromotionData>();

	private bool	m_isAccountChangeTerminated = false;
	public int		nEnableCountToRequstProxyPlay;
    public int      nRemainStageToPopupFB;
    public bool     isHelpMessageConfirmed;

	/// <summary>
	/// Both events start with an empty handler, so SetCash and SetSocialPoint can raise them
	/// without a null check.
	/// </summary>
	[field: HideInInspector]
	public static event Action onUpdateCash = () => { };
	[field: HideInInspector]
	public static event Action onUpdateSocialPoint = () => { };

	/// <summary>
	/// Uses the instance set in Awake if there is one; otherwise it searches the scene and, as a
	/// last resort, creates a new GameObject, whose Awake then runs and sets instance as well.
	/// </summary>
	public static AccountManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(AccountManager)) as AccountManager;

				if (instance == null)
				{
					GameObject _mgr = new GameObject("AccountManager");
					instance = _mgr.AddComponent<AccountManager>();
				}
			}
			return instance;
		}
	}

	public Defines.MainPlayerInfo MainPlayer { get { return mainPlayer; } }

	public Defines.TreasureChestInfo treasurechst { get { return treasurechest; } }

	public Defines.SelectedStageRecordData SelectedStage { get { return selectedStageData; } }

	public int TargetAreaID { get { return mainPlayer.targetAreaID; } }

	/// <summary>
	/// Returns the stage after the last cleared one, capped at the stage count: with prevStageNum
	/// 12 and 100 stages the result is 13, and with prevStageNum 100 it stays 100.
	/// </summary>
	public int TargetStageID
	{
		get
		{
			int nMaxStage = InfoManager.Instance.GetMaxStages(false);
			return Mathf.Min(nMaxStage, mainPlayer.prevStageNum.Value + 1);
		}
	}

	public bool IsHaveFreePass
	{
		get
		{
			return mainPlayer.free_pass_remain_time.Value > 0;
		}
	}

	public bool EasyMode { get; set; }

	/// <summary>
	/// Registers the singleton and keeps it across scene loads. It also sets app-wide frame rate,
	/// sleep and background behaviour. NPC data is built here so its localized names exist before
	/// any login.
	/// </summary>
	void Awake()
	{
		instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

		Application.targetFrameRate = 40;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Application.runInBackground = true;

		MakeNPCData();

		selectedStageData.Init();
		mainPlayer.Init();
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Builds four NPCs with indexes 1 to 4 and one record each in the same order, each record's
	/// stage_score set to its NPC index. Names are localized once, at Awake.
	/// </summary>
	void MakeNPCData()
	{
		// 유령1
		listNPCs.Add(new Defines.NPCInfo() { index = 1, name = Localization.Localize("NPC_NAME_1")});
		Defines.RecordData one = new Defines.RecordData();
		one.Init();
		one.stage_score.Value = 1;
		listNPCRecords.Add(one);

		// 유령2
		listNPCs.Add(new Defines.NPCInfo() { index = 2, name = Localization.Localize("NPC_NAME_2")});
		one = new Defines.RecordData();
		one.Init();
		one.stage_score.Value = 2;
		listNPCRecords.Add(one);

		// 유령3
		listNPCs.Add(new Defines.NPCInfo() { index = 3, name = Localization.Localize("NPC_NAME_3")});
		one = new Defines.RecordData();
		one.Init();
		one.stage_score.Value = 3;
		listNPCRecords.Add(one);

		// 유령4
		listNPCs.Add(new Defines.NPCInfo() { index = 4, name = Localization.Localize("NPC_NAME_4")});
		one = new Defines.RecordData();
		one.Init();
		one.stage_score.Value = 4;
		listNPCRecords.Add(one);
	}

	void ReadNPCData()
	{
	}

	/// <summary>
	/// Sets each NPC's lap time from the stage's four stored records scaled by 0.01, so a record1
	/// of 1234 becomes 12.34. If the stage has no data, the previous lap times stay. Each lookup
	/// goes through the NPC's index, so this relies on MakeNPCData having added four NPCs.
	/// </summary>
	public void UpdateNPCRecord(int mission_id)
	{
		BillionStageData data = InfoManager.Instance.GetBillionStageData(mission_id);
		if (data == null) return;

		listNPCRecords[listNPCs[0].index - 1].lap_time = data.record1 * 0.01f;
		listNPCRecords[listNPCs[1].index - 1].lap_time = data.record2 * 0.01f;
		listNPCRecords[listNPCs[2].index - 1].lap_time = data.record3 * 0.01f;
		listNPCRecords[listNPCs[3].index - 1].lap_time = data.record4 * 0.01f;
	}

	/// <summary>
	/// Resets the main player, stage selection, friends, records, inventory, selected items,
	/// messages and event state for an account change. NPC friends come back in at the next
	/// UpdatePlayerInfo.
	/// </summary>
	public void Clear()
	{
		mainPlayer.Clear();
		selectedStageData.Clear();
		listFriends.Clear();
		dicMyStageRecord.Clear();
		dicInventory.Clear();
		listSelectedStartItems.Clear();
		listMessages.Clear();
		listPlayerRecords.Clear();
		EventGameManager.Instance.Clear();
	}

	/// <summary>
	/// Returns the stored stars for a played stage. If check_next is set and the stage is the next
	/// playable one, it returns 0 (playable, no stars). Otherwise it returns -1. With prevStageNum
	/// 12, stage 13 gives 0 and stage 14 gives -1.
	/// </summary>
	public int GetGainedStar(int stage_id, bool check_next)
	{
		if (dicMyStageRecord.ContainsKey(stage_id))
		{
			return dicMyStageRecord[stage_id].gained_star.Value;
		}
		else if (check_next && TargetStageID == stage_id)
		{
			return 0;
		}

		return -1;
	}

	public Defines.ItemData GetItem(int item_id)
	{
		if (!dicInventory.ContainsKey(item_id))
			return null;

		return dicInventory[item_id];
	}

	// 스테이지 클리어 점수 업데이트
	// 스테이지에서 획득한 별, 금전은 MainPlayerInfo class에서 처리한다.
	public void UpdateStageScore(int stage_index, int gained_star, int gained_money)
	{
		// The first result for a stage is always stored. After that, both values are replaced only
		// when the new money is strictly higher, and the stars follow the money even if fewer: a
		// stored 500/3 stars becomes 600/2 stars.
		bool need_update = false;

		if (!dicMyStageRecord.ContainsKey(stage_index))
		{
			Defines.StageRecordData data = new Defines.StageRecordData();
			data.stage_id = stage_index;
			data.Init();
			dicMyStageRecord.Add(stage_index, data);
			need_update = true;
		}
		else
		{
			need_update = (dicMyStageRecord[stage_index].gained_money.Value < gained_money);
		}

		if (need_update)
		{
			dicMyStageRecord[stage_index].gained_star.Value = gained_star;
			dicMyStageRecord[stage_index].gained_money.Value = gained_money;
		}
	}
	/// <summary>
	/// Only moves progress forward. Replaying an older stage leaves prevStageNum and the target
	/// area unchanged.
	/// </summary>
	public void UpdateStageClearInfo(int stage_index)
	{
		if (mainPlayer.prevStageNum.Value >= stage_index)
			return;

		mainPlayer.prevStageNum.Value = stage_index;
		mainPlayer.targetAreaID = CalcTargetAreaID(stage_index);
	}

	/// <summary>
	/// Returns null unless the stage has both nonzero money and nonzero stars. Otherwise it builds
	/// a fresh record with the player's uid and the stage money as its score.
	/// </summary>
	public Defines.RecordData GetMyRecordData(int stage_id)
	{
		if (!dicMyStageRecord.ContainsKey(stage_id))
			return null;

		if (dicMyStageRecord[stage_id].gained_money.Value == 0)
			return null;
		if (dicMyStageRecord[stage_id].gained_star.Value == 0)
			return null;

		Defines.RecordData data = new Defines.RecordData();
		data.Init();
		data.uid = mainPlayer.UID;
		data.stage_score.Value = dicMyStageRecord[stage_id].gained_money.Value;

		return data;
	}

	public void UpdateMoney(int gained_money)
	{
		mainPlayer.money.Value += gained_money;
	}

	// 유료 이용권 
	public void SetFreePassTime(int remain_time)
	{
		mainPlayer.free_pass_remain_time.Value = remain_time;
	}

	// 잔여 골드 설정
	public void SetCash(int cash)
	{
		mainPlayer.cash.Value = cash;
		// Raised after the value is stored, so listeners read the new cash.
		onUpdateCash();
	}

	// Set Social Point
	public void SetSocialPoint(int point)
	{
		mainPlayer.social_point.Value = point;
		onUpdateSocialPoint();
	}

	/// <summary>
	/// Adding an id that is already selected does nothing, so each start item is consumed at most
	/// once per stage.
	/// </summary>
	public void ReadyStartItem(int item_id)
	{
		if (listSelectedStartItems.Contains(item_id))
			return;

		listSelectedStartItems.Add(item_id);
	}

	/// <summary>
	/// Returns the live list, not a copy, so callers' changes affect what ConsumeItems uses.
	/// </summary>
	public List<int> GetSelectedStartItems()
	{
		return listSelectedStartItems;
	}

	// 시작아이템 소모
	public void ConsumeItems()
	{
		if (listSelectedStartItems.Count == 0)
			return;

		// Takes one unit of each selected item. Ids not in the inventory are skipped, and an item
		// whose count drops to zero is removed from the dictionary.
		for (int i = 0, max = listSelectedStartItems.Count; i < max; ++i)
		{
			int item_id = listSelectedStartItems[i];

			if (!dicInventory.ContainsKey(item_id))
				continue;

			int remain_count = dicInventory[item_id].count.Value;
			--remain_count;

			if (remain_count == 0)
				dicInventory.Remove(item_id);
			else
				dicInventory[item_id].count.Value = remain_count;
		}

		// Empties the selection so the next stage starts with no items chosen.
		listSelectedStartItems.Clear();
	}

	/// <summary>
	/// These PlayerPrefs getters return a fixed default when the key is absent: null for the uid, 0
	/// for the pid and temp uid, and -1 for the login type.
	/// </summary>
	public string GetMainPlayerUID()
	{
		if (!PlayerPrefs.HasKey("LoginUID"))
			return null;

		return PlayerPrefs.GetString("LoginUID");
	}

	public int GetMainPlayerPID()
	{
		if (!PlayerPrefs.HasKey("LoginPID"))
			return 0;

		return PlayerPrefs.GetInt("LoginPID");
	}

	// Get the Temporary User UID
	public int GetTempUID()
	{
		if (!PlayerPrefs.HasKey("TempUID"))
			return 0;

		return PlayerPrefs.GetInt("TempUID");
	}

	public int GetMainPlayerLoginType()
	{
		if (!PlayerPrefs.HasKey("LoginType"))
			return -1;

		int loginType = PlayerPrefs.GetInt("LoginType");
		
		return loginType;
	}

	/// <summary>
	/// Checks the main player before the friend list; returns null when neither matches.
	/// </summary>
	public Defines.PlayerInfo GetPlayerInfo(string uid)
	{
		if (mainPlayer.UID == uid)
			return mainPlayer;

		return listFriends.Find(r => r.UID == uid);
	}

	/// <summary>
	/// Same lookup as GetPlayerInfo, but by hashed uid, which is the form WillInviteFriend returns.
	/// </summary>
	public Defines.PlayerInfo GetPlayerInfoInvate(string hasheduid)
	{
		if (mainPlayer.hashedUID == hasheduid)
			return mainPlayer;
		
		return listFriends.Find(r => r.hashedUID == hasheduid);
	}

	public bool GetAccountChangeTerminated()
	{
		return m_isAccountChangeTerminated;
	}

	public string GetLastBoastTime()
	{
		if (PlayerPrefs.HasKey("LastBoastTime"))
			return PlayerPrefs.GetString("LastBoastTime");

		return string.Empty;
	}

	public int GetLastMailUID()
	{
		if (PlayerPrefs.HasKey("LastMailUID"))
			return PlayerPrefs.GetInt("LastMailUID");

		return 0;
	}

	/// <summary>
	/// A player counts as blocked only when registered with staminaOnOff off. Null or unregistered
	/// players are never blocked.
	/// </summary>
	public bool IsBlockedPlayer(Defines.PlayerInfo player)
	{
		if (player == null || !player.isRegistered)
			return false;

		return !player.staminaOnOff;
	}

	public bool IsBlockedPlayer(string uid)
	{
		Defines.PlayerInfo player = GetPlayerInfo(uid);
		return IsBlockedPlayer(player);
	}

	public Defines.NPCInfo GetNPCInfo(int index)
	{
		return listNPCs.Find(r => r.index == index);
	}

	public void SaveMainPlayerUID(string uid)
	{
		PlayerPrefs.SetString("LoginUID", uid);
	}

	public void SaveMainPlayerPID(int pid)
	{
		PlayerPrefs.SetInt("LoginPID", pid);
	}

	public void SaveMainPlayerLoginType(int loginType)
	{
		PlayerPrefs.SetInt("LoginType", loginType);
	}

	// Set the Temporary User UID
	public void SetTempUID(int uid)
	{
		PlayerPrefs.SetInt("TempUID", uid);
	}

	public void SetBoastTime(string strTime)
	{
		PlayerPrefs.SetString("LastBoastTime", strTime);
	}

	public void RemoveBoastTime()
	{
		if (PlayerPrefs.HasKey("LastBoastTime"))
			PlayerPrefs.DeleteKey("LastBoastTime");
	}

	/// <summary>
	/// Only the boast time is cleared on an account change; the other PlayerPrefs keys in this
	/// class stay.
	/// </summary>
	public void DeletePrefsForAccountChange()
	{
		RemoveBoastTime();
	}

	public void SetAccountChangeTerminated(bool bTerminated)
	{
		m_isAccountChangeTerminated = bTerminated;		
	}

	public void SetLastMailUID(int uid)
	{
		PlayerPrefs.SetInt ("LastMailUID", uid);
	}

	/// <summary>
	/// Stores one time per NPC uid, under that uid with a fixed prefix; the matching getter returns
	/// an empty string if nothing is stored.
	/// </summary>
	public void SetNPCNextStaminaReqTime(string strUID, string strTime)
	{
		string key = "RequestNPC_" + strUID;
		PlayerPrefs.SetString(key, strTime);
	}

	public void SetNPCNextStaminaSendTime(string strUID, string strTime)
	{
		string key = "SendNPC_" + strUID;
		PlayerPrefs.SetString(key, strTime);
	}

	public string GetNPCNextStaminaReqTime(string strUID)
	{
		string temp = string.Empty;

		if (PlayerPrefs.HasKey("RequestNPC_" + strUID))
			temp = PlayerPrefs.GetString("RequestNPC_" + strUID);

		return temp;
	}

	public string GetNPCNextStaminaSendTime(string strUID)
	{
		string temp = string.Empty;
		
		if (PlayerPrefs.HasKey("SendNPC_" + strUID))
			temp = PlayerPrefs.GetString("SendNPC_" + strUID);
		
		return temp;
	}

	// 미리보기 기능의 다음 교차홍보 팝업 시간 저장, 로드, 삭제
	public void SetNextCrossPromotionPopupTime(string strTime)
	{
		string key = "CrossPromotionTime";
		PlayerPrefs.SetString(key, strTime);
	}

	public string GetNextCrossPromotionPopupTime()
	{
		string temp = string.Empty;
		
		if (PlayerPrefs.HasKey("CrossPromotionTime"))
			temp = PlayerPrefs.GetString("CrossPromotionTime");
		
		return temp;
	}

	public void RemoveCrossPromotionPopupTime()
	{
		if (PlayerPrefs.HasKey("CrossPromotionTime"))
			PlayerPrefs.DeleteKey("CrossPromotionTime");
	}

	// FB로그인버튼의 인게임 팝업을 비활성시킴, 확인, 삭제
	public void SetDisableFBLoginPopup()
	{
		// Stores the key only once. The stored value is never read: GetFBLoginPopupDisabled checks
		// only whether the key exists.
		if (!PlayerPrefs.HasKey("FBLoginPopup"))
		{
			PlayerPrefs.SetInt("FBLoginPopup", 1);
		}
	}

	public bool GetFBLoginPopupDisabled()
	{
		bool isSetCondition = true;		// 지정 명령인데 숫자를 사용하지 않기 위하여...
		return PlayerPrefs.HasKey("FBLoginPopup") == isSetCondition;
	}

	public void RemoveFBLoginPopupDisable()
	{
		if (PlayerPrefs.HasKey("FBLoginPopup"))
			PlayerPrefs.DeleteKey("FBLoginPopup");
	}

	// 홍보 번들 이름 세팅, 로드, 삭제
	public void SetPromotionBundleName(string strName)
	{
		PlayerPrefs.SetString("PromotionBundleName", strName);
	}

	public string GetPromotionBundleName()
	{
		if (PlayerPrefs.HasKey("PromotionBundleName"))
			return PlayerPrefs.GetString("PromotionBundleName");

		return string.Empty;
	}

	public void RemovePromotionBundleName()
	{
		if (PlayerPrefs.HasKey("PromotionBundleName"))
			PlayerPrefs.DeleteKey("PromotionBundleName");
	}

	public void RemovePlayerUID()
	{
		if (!PlayerPrefs.HasKey("LoginUID"))
			return;

		PlayerPrefs.DeleteKey("LoginUID");
	}

	/// <summary>
	/// When no friend matches, Find yields null and Remove leaves the list unchanged.
	/// </summary>
	public void RemoveFriendUID(string uid)
	{
		Defines.PlayerInfo friend = listFriends.Find(r => r.UID == uid);
		listFriends.Remove(friend);
	}

	/// <summary>
	/// Builds a list of ids for the chosen filter. Every filter except All skips unregistered
	/// friends, apart from WillInviteFriend, which selects only unregistered ones.
	/// </summary>
	public List<string> GetFriendUIDList(FindFriendType type, int arg = 0)
	{
		List<string> return_list = new List<string>();

		switch (type)
		{
		case FindFriendType.All:
			for (int i = 0, max = listFriends.Count; i < max; ++i)
			{
				return_list.Add(listFriends[i].UID);
			}
            break;
		// arg is a minimum cleared stage: with arg 10, a friend whose prevStageNum is 10 or more
		// is included.
		case FindFriendType.StageFriend:
			for (int i = 0, max = listFriends.Count; i < max; ++i)
			{
				if (!listFriends[i].isRegistered)
					continue;
				if (arg <= listFriends[i].prevStageNum.Value)
					return_list.Add(listFriends[i].UID);
			}
            break;
		// arg is an area id, matched against the area of each friend's next stage, capped at the
		// last stage the same way as TargetStageID.
		case FindFriendType.AreaFriend:
			int nTotalStageSpot = InfoManager.Instance.GetMaxStages(false);
			for (int i = 0, max = listFriends.Count; i < max; ++i)
			{
				if (!listFriends[i].isRegistered)
					continue;
				StageData stage = InfoManager.Instance.GetStageData(Mathf.Min(listFriends[i].prevStageNum.Value + 1, nTotalStageSpot));
				if (stage.area_id == arg)
					return_list.Add(listFriends[i].UID);
			}
            break;
		case FindFriendType.RegisterdFriend:
			for (int i = 0, max = listFriends.Count; i < max; ++i)
			{
				if (listFriends[i].isRegistered == true)
					return_list.Add(listFriends[i].UID);
			}
            break;
		// Selects unregistered friends missing from the Facebook app-installed list, and returns
		// their hashed uids instead of plain uids.
		case FindFriendType.WillInviteFriend:
			for (int i = 0, max = listFriends.Count; i < max; ++i)
			{
				if (listFriends[i].isRegistered == true)
					continue;

				if (FacebookManager.Instance.m_listAppInstalledFriendList.Find(r => r.userid == listFriends[i].UID).userid != null)
				  continue;

                return_list.Add(listFriends[i].hashedUID);
			}
		
                break;
		}

		return return_list;
	}

	/// <summary>
	/// Filters by the stored targetAreaID, unlike the AreaFriend filter, which works it out from
	/// prevStageNum.
	/// </summary>
	public List<Defines.PlayerInfo> GetFriendsInArea(int area_id)
	{
		return listFriends.FindAll(r => r.isRegistered && r.targetAreaID == area_id);
	}

	public List<Defines.MessageData> GetMessages()
	{
		return listMessages;
	}

	/// <summary>
	/// The returned list is new, but it holds the same RecordData objects, so changing an element
	/// changes the stored record.
	/// </summary>
	public List<Defines.RecordData> GetPlayerRecordsClone()
	{
		return new List<Defines.RecordData>(listPlayerRecords);
	}

	public List<Defines.RecordData> GetNPCRecords()
	{
		return listNPCRecords;
	}

	public void ClearPlayerRecords()
	{
		listPlayerRecords.Clear();
	}

	/// <summary>
	/// Returns the area of the stage after last_stage_id. When that stage has no data, as after the
	/// final stage, it returns the area of last_stage_id itself.
	/// </summary>
	int CalcTargetAreaID(int last_stage_id)
	{
		StageData data = InfoManager.Instance.GetStageData(last_stage_id + 1);
		if (data != null)
		{
			return data.area_id;
		}
		else
		{
			return InfoManager.Instance.GetStageData(last_stage_id).area_id;
		}
	}

	public bool IsMaxStamina()
	{
		return mainPlayer.stamina.Value >= mainPlayer.max_stamina.Value;
	}


	/// <summary>
	/// Sets isAllStageCleared once prevStageNum reaches the stage count; it must run after
	/// prevStageNum is updated.
	/// </summary>
	public void CalcMaxStage()
	{
		int tot_stage = InfoManager.Instance.GetMaxStages(false);
		mainPlayer.isAllStageCleared = mainPlayer.prevStageNum.Value >= tot_stage;
	}

	/// <summary>
	/// Copies the login response into the main player, then rebuilds friend, stage, event and
	/// reward state. The order matters: friends are marked unregistered and NPC friends added
	/// before UpdateFriendsInfo re-registers the ones the server returned.
	/// </summary>
	public void UpdatePlayerInfo(string uid, string name, string profileUrl, NetCommon.ResLoginUser data)
	{
		mainPlayer.GMTTime = data.GMTTime;

		mainPlayer.UID = uid;
		mainPlayer.UserPID = data.UserPID;
		mainPlayer.name = EmojiFilter.FilterEmoji(name);
		mainPlayer.token = data.Token;
		mainPlayer.photoURL = profileUrl;
		mainPlayer.IsCouponView = data.IsCouponView;
		mainPlayer.iAdvertisingStaminaCnt.Value = data.AdvertisingStaminaCnt;
		mainPlayer.iAdvertisingGamePlayCnt.Value = data.AdvertisingGamePlayCnt;

		mainPlayer.RemainUnlockSec = data.RemainUnlockSec;
		// Records the local time at login, so the remaining unlock seconds can later be measured
		// against the device clock.
		mainPlayer.RemainUnlockSecStartup = System.DateTime.Now;

		mainPlayer.prevStageNum.Value = data.LastStageNum;
		// A negative LastStageNum forces area 0, without looking up any stage data for it.
		mainPlayer.targetAreaID = data.LastStageNum < 0 ? 0 : CalcTargetAreaID(data.LastStageNum);
		// Needs prevStageNum from the line above to already be set.
		CalcMaxStage();
		mainPlayer.stamina.Value = data.Stamina;
		mainPlayer.max_stamina.Value = data.MaxStamina;
		mainPlayer.money.Value = data.GainMoney;
		mainPlayer.cash.Value = data.Cash;
		mainPlayer.social_point.Value = data.SocialPoint;
		mainPlayer.staminaOnOff = data.StaminaOnOff;
		mainPlayer.isRegistered = true;
		mainPlayer.isGetReviewReward = data.IsReviewReward;
		mainPlayer.isGetFacebookLike = data.IsFacebookLike;
		mainPlayer.today_LottoState = data.TodayLottoState;
		mainPlayer.isShowInvitingReward = data.IsInviteFriendReward;
		mainPlayer.freePassRewardCount = data.InviteRewardCount;
		mainPlayer.free_pass_remain_time.Value = data.FreePassRemainTime;
		OptionManager.Instance.SetAlarm(data.PushOnOff);

		mainPlayer.UpdateEventScrach(data.EventScrachState, data.EventScrachStage, data.EventScrachPaymentType,
		                             data.EventScrachRewardItemID, data.EventScrachRewardCount);
		mainPlayer.UpdateRefreshTime(data.RefreshRemainTime);

		mainPlayer.total_gained_star.Value = data.TotalGainStar;

		mainPlayer.isNeedUpdateWeeklyRanking = data.IsBillionWeeklyReset;
		mainPlayer.isHaveMessage = data.IsMessageOwn;
		mainPlayer.isPlayedBillion = data.IsTodayBillionPlay;

        // Items in the response replace existing entries with the same id. Entries the response
        // leaves out stay in the dictionary.
        if (data.UserInventory != null)
        {
            foreach (NetCommon.UserInvenData one in data.UserInventory)
            {
                Defines.ItemData id = new Defines.ItemData();
                id.Init();
                id.item_id.Value = one.ItemID;
                id.count.Value = one.ItemCount;

                if (dicInventory.ContainsKey(one.ItemID))
                    dicInventory.Remove(one.ItemID);

                dicInventory.Add(one.ItemID, id);
            }
        }

		// Resets registration so only friends present in data.FriendInfo are marked registered
		// again by UpdateFriendsInfo.
		for (int i = 0, max = listFriends.Count; i < max; ++i)
		{
			listFriends[i].isRegistered = false;
		}

		nEnableCountToRequstProxyPlay = data.HelpStageLimitCount;

		// 대신 플레이 요청의 검증에 사용할 캐시 리스트 등록
		if (data.ProxyPlayRequestedFriends != null)
		{
			foreach (NetCommon.ProxyPlayRequestedFriendData one in data.ProxyPlayRequestedFriends)
				listProxyPlayFriendData.Add(one);
		}

		// 교차홍보 정보 캐시 리스트 등록
		if (data.CrossPromoInfo != null)
		{
			foreach (NetCommon.CrossPromotionData one in data.CrossPromoInfo)
				listCrossPromotionInfo.Add(one);
		}

		// The NPC friends of the NPC table play beside the platform's friends.
		listFriends.RemoveAll(r => r.IsNPC);
		listFriends.AddRange(listNPCFriends);

		// UpdateFriendsInfo returns early when listFriends is empty, so with no platform friends
		// and no NPC friends no friend data is applied.
		UpdateFriendsInfo(data.FriendInfo);
		UpdateStageCompleteInfo(data.UserStageInfo);
		UpdateEventInfo(data.EventInfo);
		AreaManager.ReserveRewards(data.NotifyRewardInfo);

		// The profile picture is saved only when the download has no error. It goes under
		// persistentDataPath/profile/ with the file name taken from the URL, and the directory is
		// created if missing.
		if (!string.IsNullOrEmpty(profileUrl))
		{
			WWWManager.Instance.LoadWWWAsync(profileUrl, (WWWManager.WWWObject wwwObject) =>
			                                 {
				if (wwwObject.www.error == null)
				{
					string fileName = Path.GetFileName(profileUrl);
					string tempPrifilePath = Application.persistentDataPath;
					string directoryPath = tempPrifilePath + "/profile/";
					string filepath = directoryPath + fileName;
					DirectoryInfo createDirectory = new DirectoryInfo(directoryPath);
					if (!createDirectory.Exists)
					{
						createDirectory.Create();
					}
					// The downloaded texture is re-encoded as PNG whatever format the URL served.
					byte[] webpImage = wwwObject.www.texture.EncodeToPNG();
					File.WriteAllBytes(filepath, webpImage);
					webpImage = null;
				}
			});
		}
		GCMManager.Setup(Instance.MainPlayer.GMTTime);
	}

	public void UpdateEventScrach()
	{

	}

	/// <summary>
	/// For each uid, adds a request stamped with the current UTC time unless one for the same uid
	/// and stage is already cached; both branches add the same entry. The parameter hides the
	/// listFriends field inside this method.
	/// </summary>
	public void UpdateProxyPlayRequestedFriendInfo(List<string> listFriends, int stageID)
	{
		foreach (string uid in listFriends)
		{
			List<NetCommon.ProxyPlayRequestedFriendData> matchedDatas = listProxyPlayFriendData.FindAll(x => x.strUID == uid);
			if (matchedDatas.Count > 0)
			{
				List<NetCommon.ProxyPlayRequestedFriendData> sameStageData = matchedDatas.FindAll(x => x.stageID == stageID);
				if (sameStageData.Count == 0)
				{
					NetCommon.ProxyPlayRequestedFriendData one = new NetCommon.ProxyPlayRequestedFriendData();
					one.strUID = uid;
					one.requestedTime = System.DateTime.UtcNow;
					one.stageID = stageID;
					listProxyPlayFriendData.Add(one);
				}
			}
			else
			{
				NetCommon.ProxyPlayRequestedFriendData one = new NetCommon.ProxyPlayRequestedFriendData();
				one.strUID = uid;
				one.requestedTime = System.DateTime.UtcNow;
				one.stageID = stageID;
				listProxyPlayFriendData.Add(one);
			}
		}
	}

	public void UpdateProxyPlayRequestedTime()
	{
		foreach (NetCommon.ProxyPlayRequestedFriendData one in listProxyPlayFriendData)
		{
		}
	}

	/// <summary>
	/// A null array leaves the registered events unchanged.
	/// </summary>
	public void UpdateEventInfo(NetCommon.EventData[] array)
	{
		if (array == null)
			return;

		for (int i = 0, max = array.Length; i < max; ++i)
		{
			EventGameManager.Instance.RegisterEvent(array[i]);
		}
	}

	/// <summary>
	/// Only updates friends already in listFriends. Uids the server sends that are not there are
	/// skipped, so friend entries must be loaded before this runs.
	/// </summary>
	public void UpdateFriendsInfo(NetCommon.SimpleFriendData[] array)
	{
		//서버상에서 찾아오는 정보 배열이 null이거나 , Friends의 숫자가 없을 경우.
		if (array == null || listFriends.Count == 0)
			return;

		for (int i = 0, max = array.Length; i < max; ++i)
		{
			Defines.PlayerInfo player = listFriends.Find(r => r.UID == array[i].FriendUID);
			if (player == null)
				continue;

			player.prevStageNum.Value = array[i].LastStageNum;
			player.targetAreaID = CalcTargetAreaID(array[i].LastStageNum);
			player.staminaOnOff = array[i].StaminaOnOff;
			player.isRegistered = true;
		}
	}

	/// <summary>
	/// refreshtime is in seconds from now; 0 or less updates only the on/off flag and keeps the
	/// previous end time.
	/// </summary>
	public void UpdateFriendsStaminaInfo(string UID, int refreshtime, bool onoff)
	{
		if (string.IsNullOrEmpty(UID) || listFriends.Count == 0)
			return;

		Defines.PlayerInfo player = listFriends.Find(r => r.UID == UID );
		if(player != null)
		{
			player.staminaOnOff = onoff;
			if( refreshtime > 0 )
				player.endTimeSendStamina = DateTime.Now.AddSeconds(refreshtime);
		}
	}

	/// <summary>
	/// Same as UpdateFriendsStaminaInfo, but it sets the ask deadline instead of the send deadline.
	/// </summary>
	public void UpdateFriendsChokingInfo(string UID, int refreshtime, bool onoff)
	{
		if (string.IsNullOrEmpty(UID) || listFriends.Count == 0)
			return;
		
		Defines.PlayerInfo player = listFriends.Find(r => r.UID == UID );
		if(player != null)
		{
			player.staminaOnOff = onoff;
			if (refreshtime > 0)
				player.endTimeAskStamina = DateTime.Now.AddSeconds(refreshtime);
		}
	}

	/// <summary>
	/// The main player's lap time lives on mainPlayer. Other uids are inserted into or updated in
	/// listPlayerRecords.
	/// </summary>
	public void UpdateBillionRecord(string UID, float record)
	{
		if (UID == mainPlayer.UID)
		{
			mainPlayer.lapTime = record;
			return;
		}
		else
		{
			Defines.RecordData rd = listPlayerRecords.Find(r => r.uid == UID);
			if (rd == null)
			{
				listPlayerRecords.Add(new Defines.RecordData() { uid = UID, lap_time = record });
			}
			else
			{
				rd.lap_time = record;
			}
		}
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this returns when UID is empty, or when the friend
	/// list is empty and the account is Facebook. A guest with no friends still records scores.
	/// </summary>
	public void UpdateStageRecord(string UID, int score, bool onoff)
	{
		if( string.IsNullOrEmpty(UID) || listFriends.Count == 0 && instance.accountType == AccountType.eFacebook)
			return;

		Defines.PlayerInfo player = listFriends.Find(r => r.UID == UID );
		if( player != null )
		{
			player.staminaOnOff = onoff;
		}

		// The record is stored even when the uid is not a known friend; only the staminaOnOff
		// update needs a matching friend.
		Defines.RecordData rd = listPlayerRecords.Find(r => r.uid == UID);
		if (rd == null)
		{
			Defines.RecordData one = new Defines.RecordData() { uid = UID };
			one.stage_score.Value = score;
			listPlayerRecords.Add(one);
		}
		else
		{
			rd.stage_score.Value = score;
		}
	}

	// Clear한 스테이지의 데이터 등록
	public void UpdateStageCompleteInfo(NetCommon.UserStageData[] array)
	{
		// Unlike UpdateStageScore, server values overwrite the stored money and stars
		// unconditionally.
		if (array == null)
			return;

		for (int i = 0, max = array.Length; i < max; ++i)
		{
			int stage_num = array[i].StageNum;

			if (!dicMyStageRecord.ContainsKey(stage_num))
			{
				Defines.StageRecordData data = new Defines.StageRecordData();
				data.stage_id = stage_num;
				data.Init();
				dicMyStageRecord.Add(stage_num, data);
			}

			Defines.StageRecordData item = dicMyStageRecord[stage_num];
			item.gained_money.Value = array[i].StageGold;
			item.gained_star.Value = array[i].GainStar;
			item.visible_num = InfoManager.Instance.GetStageVisibleIndex(stage_num);
		}
	}

	/// <summary>
	/// Sets an absolute count, not a difference. A count of 0 keeps the entry, whereas ConsumeItems
	/// removes it.
	/// </summary>
	public void UpdateInventory(int id, int count)
	{
		if (!dicInventory.ContainsKey(id))
		{
			Defines.ItemData one = new Defines.ItemData();
			one.Init();
			one.item_id.Value = id;
			one.count.Value = count;

			dicInventory.Add(id, one);
		}
		else
		{
			dicInventory[id].count.Value = count;
		}
	}

	public void UpdateInventory(NetCommon.UserInvenData[] array)
	{
		if (array == null) return;

		for (int i = 0, max = array.Length; i < max; ++i)
		{
			NetCommon.UserInvenData one = array[i];
			UpdateInventory(one.ItemID, one.ItemCount);
		}
	}

	/// <summary>
	/// Only areas already in the dictionary are updated; an unknown areaID is ignored. Removing and
	/// then adding amounts to replacing the value.
	/// </summary>
	public void UpdateGainedStar(int areaID, int newTotalGainedStarInThisArea)
	{
		if ( dicAreaGainedStar.ContainsKey(areaID) )
		{
			dicAreaGainedStar.Remove(areaID);
			dicAreaGainedStar.Add(areaID, newTotalGainedStarInThisArea);
		}
	}

	public Defines.MessageData GetMessage(Int64 gift_id)
	{
		Defines.MessageData message = listMessages.Find(r => r.gift_id == gift_id);
		if (message == null)
			return null;

		return message;
	}

	/// <summary>
	/// Returns the sender uid of the removed message, or null if no message has that gift id. The
	/// message flag is refreshed from the remaining count.
	/// </summary>
	public string RemoveMessage(Int64 gift_id)
	{
		Defines.MessageData message = listMessages.Find(r => r.gift_id == gift_id);
		if (message == null)
			return null;

		string ret_uid = message.uid;
		
		listMessages.Remove(message);
		mainPlayer.isHaveMessage = listMessages.Count > 0;
		
		return ret_uid;
	}

	/// <summary>
	/// Replaces the whole list with the server's gifts. A null array leaves the current messages
	/// and flag unchanged.
	/// </summary>
	public void UpdateMessage(NetCommon.ResOpenMessages.GiftData[] array)
	{
		if (array == null)
			return;

		listMessages.Clear();

		for (int i = 0, max = array.Length; i < max; ++i)
		{
			NetCommon.ResOpenMessages.GiftData gift = array[i];
			Defines.MessageData data = new Defines.MessageData()
			{
				gift_id = gift.GiftID,
				item_id = gift.ItemID,
				item_count = gift.ItemCount,
				uid = gift.GiftSenderUID,
				msg_tab_type = (PuzzleCommon.eMessageTabType)(byte)gift.MessageTabType,
				event_type = (PuzzleCommon.eEventType)(byte)gift.EventType,
				expiration_type = (PuzzleCommon.eItemExpirationType)(byte)gift.ExpirationType,
				payment_type = (PuzzleCommon.ePaymentType)(byte)gift.PaymentType,
				comment = gift.ExtraComments,
			};
			if (data.expiration_type == PuzzleCommon.eItemExpirationType.eItemExpirationType_Limited)
			{
				// The server sends seconds remaining; these become a local deadline measured from
				// the moment of this call.
				data.expiration_time = DateTime.Now.AddSeconds(gift.ExpirationTime);
			}
			listMessages.Add(data);
		}

		mainPlayer.isHaveMessage = listMessages.Count > 0;
	}

	public void UpdateRecordRefleshTime()
	{
		// The interval comes from the RECORD_REFRESH_TIME config value, in seconds.
		int sec = InfoManager.Instance.GetConfigIntValue("RECORD_REFRESH_TIME");
		endTimeRefreshFriendRecords = DateTime.Now.AddSeconds(sec);
	}

	/// <summary>
	/// True once the deadline has passed, or before any deadline was set.
	/// </summary>
	public bool NeedToUpdateRecords()
	{
		if ((endTimeRefreshFriendRecords - DateTime.Now).TotalSeconds <= 0)
			return true;

		return false;
	}

	/// <summary>
	/// Returns 0 when the event stage has no data or is already cleared. Otherwise it returns RIGHT
	/// when area_id is past the event stage's area, LEFT when before it, and SELF when equal. With
	/// the event stage in area 3, asking for area 5 gives RIGHT.
	/// </summary>
	public int GetEventScratchDirection(int area_id)
	{
		int esStageID = mainPlayer.event_ScrachStage;
		StageData stage = InfoManager.Instance.GetStageData(esStageID);
		if (stage == null || mainPlayer.prevStageNum.Value >= esStageID)
			return 0;

		int flag = 0;
		if (area_id > stage.area_id)
			flag |= (int)Defines.eEventScratch.RIGHT;
		if (area_id < stage.area_id)
			flag |= (int)Defines.eEventScratch.LEFT;

		if (flag == 0)								// 이벤트당첨지역이고 아직 클리어하지 못한 경우
			flag |= (int)Defines.eEventScratch.SELF;

		return flag;
	}

	/// <summary>
	/// True under the same conditions in which GetEventScratchDirection returns SELF.
	/// </summary>
	public bool IsEvnetScratchArea(int area_id)
	{
		Defines.MainPlayerInfo player = MainPlayer;
		int esStageID = player.event_ScrachStage;
		StageData stage = InfoManager.Instance.GetStageData(esStageID);
		if (stage == null || mainPlayer.prevStageNum.Value >= esStageID)
			return false;

		if (area_id == stage.area_id)
			return true;

		return false;
	}

	/// <summary>
	/// Read by UpdateStageRecord to decide whether an empty friend list should block recording.
	/// </summary>
	public AccountType accountType { get; set; }

	public List<NetCommon.ProxyPlayRequestedFriendData>
								getProxyPlayReqFriendList { get { return listProxyPlayFriendData; } }

	public List<NetCommon.CrossPromotionData>
								getCrossPromotionList { get { return listCrossPromotionInfo; } }

	#region File IO
	
    /// <summary>
    /// Reads the existing lines before FileMode.Create truncates the file. If the file was missing,
    /// the result has just the type line.
    /// </summary>
    public void SetLoginType(int type)
    {
        string path = pathForDocFile(UID_FILE_NAME);
        string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];

        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                // The login type replaces the first line of the same file that WriteUID and
                // ReadUID use for the device id, so both layouts share that first line; the
                // lines after it stay.
                writer.WriteLine(type);
                for (int i = 1; i < lines.Length; ++i)
                    writer.WriteLine(lines[i]);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the file is missing or empty. Otherwise the first line goes through
    /// Convert.ToInt32, which throws FormatException for text that is not an integer.
    /// </summary>
    public int GetLoginType()
    {
        string path = pathForDocFile(UID_FILE_NAME);

        if (File.Exists(path))
        {
            string loginType = null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) 
            {
                using (StreamReader reader = new StreamReader(fs))
                {
                    loginType = reader.ReadLine();
                }
            }

            if (loginType == null)
                return 0;

            return Convert.ToInt32(loginType);
        }

        return 0;
    }

    /// <summary>
    /// Does nothing if the file does not exist. Kakao layout: device id, then uid. Other layout:
    /// device id, the previous second line, then uid. The first read picks up the old lines for the
    /// rewrite.
    /// </summary>
    public void WriteUID(bool is_kakao, string uid)
    {    
        string path = pathForDocFile(UID_FILE_NAME);
        if (!File.Exists(path))
            return;

        string fb_uid = null;
        string device_id = null;
        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            using (StreamReader reader = new StreamReader(fs))
            {
                device_id = reader.ReadLine();

                if(!is_kakao)
                    fb_uid = reader.ReadLine();
            }
        }

        using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                writer.WriteLine(device_id);

                if (is_kakao)
                {
                    writer.WriteLine(uid);
                }
                else
                { 
                    writer.WriteLine(fb_uid);
                    writer.WriteLine(uid);
                }
            }
        }
    }
    
    public string ReadUID(bool isKakao)
    {
        string path = pathForDocFile(UID_FILE_NAME);
        if (File.Exists(path))
        {
            string uid = null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader reader = new StreamReader(fs))
                {
                    reader.ReadLine(); // device_id

                    if (isKakao)
                    {
                        uid = reader.ReadLine();
                    }
                    else
                    {                        
                        reader.ReadLine(); // fb_uid
                        uid = reader.ReadLine();
                    }
                }
            }
            
            return uid;
        }
        
        return null;
    }

	/// <summary>
	/// On iOS the file goes in Documents beside the app bundle. The last five characters and then
	/// the last path segment are removed from dataPath, so ".../X.app/Data" becomes
	/// ".../Documents/acc.dat". Android uses persistentDataPath, and other platforms use dataPath.
	/// </summary>
	private string pathForDocFile(string filename)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
		{
			string path = Application.persistentDataPath;
			return string.Format("{0}/{1}", path, filename);
        }
        else
        {
			string path = Application.dataPath;
			return string.Format("{0}/{1}", path, filename);
		}
	}
	#endregion File IO
}
