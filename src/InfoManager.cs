/*
 * Loads the game's encrypted XML reference tables into keyed lookups, loads and saves the
 * per-level stage JSON, and answers lookups for the rest of the game through one persistent
 * singleton. Startup code collects the loader methods from GetLoadingFuncs and runs them in list
 * order. Each loader pulls cached bytes through LoadData, which decrypts and deserializes them,
 * and then fills its dictionary or list. Stage level data arrives separately: a read method
 * returns the raw "allStageData" list, and LoadStageJsonData or LoadStageJsonDataFromEditor turns
 * it into StageJsonData entries. WriteToJsonFile serializes the normal level table back out, and
 * Clear empties every table before a reload.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using GalnevexMiniJSON;

public class InfoManager : MonoBehaviour {

    #region 초기화
	private static InfoManager instance;
	/// <summary>
	/// Returns the existing component. It searches the scene first and creates a new GameObject
	/// named "InfoManager" with the component only when none exists, so callers never receive null.
	/// </summary>
	public static InfoManager Instance
	{
		get
		{
			if( instance == null)
			{
				instance = FindObjectOfType(typeof(InfoManager)) as InfoManager;

				if (instance == null)
				{
					GameObject obj = new GameObject("InfoManager");
					instance = obj.AddComponent<InfoManager>();
				}
			}
			return instance;
		}
    }

    private void Awake()
    {
        // Keeps the loaded tables alive across scene loads; without it the cached data would be
        // destroyed along with the first scene.
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    #region 데이터
    /// <summary>
    /// Raw key/value strings from the config table; the typed getters further down parse them again
    /// on every call.
    /// </summary>
    private Dictionary<string, string> dicConfigData = new Dictionary<string, string>();
    private Dictionary<int, EnemyData> dicEnemyData = new Dictionary<int, EnemyData>();
	private Dictionary<int, PieceData> dicPieceData = new Dictionary<int, PieceData>();
    private Dictionary<int, PieceUpgradeData> dicPieceUpgradeData = new Dictionary<int, PieceUpgradeData>();
    private Dictionary<int, RollData> dicRollData = new Dictionary<int, RollData>();
    private Dictionary<int, AreaData> dicAreaData = new Dictionary<int, AreaData>();
    /// <summary>
    /// Sorted by stage id, so the visible-index and stage-count methods below walk the stages in
    /// ascending id order.
    /// </summary>
    private SortedDictionary<int, StageData> dicStageData = new SortedDictionary<int, StageData>();
    private Dictionary<int, IconData> dicIconData = new Dictionary<int, IconData>();
    private Dictionary<int, CashItemData> dicCashItemData = new Dictionary<int, CashItemData>();
    private List<ItemShopData> listItemShopData = new List<ItemShopData>();
    private Dictionary<int, BillionStageData> dicBillionStageData = new Dictionary<int, BillionStageData>();
    private Dictionary<byte, PopupShopData> dicPopupShopData = new Dictionary<byte, PopupShopData>();
    private Dictionary<int, RewardData> dicRewardData = new Dictionary<int, RewardData>();
    private List<CashData> listCashData = new List<CashData>();
    /// <summary>
    /// Maps each kept product_id to its cost_dollor value, which GetCostWon reads.
    /// </summary>
    private Dictionary<string, int> dicCashData = new Dictionary<string, int>();
    /// <summary>
    /// Keyed by the (stage_id, step_id) pair; KeyValuePair equality compares both fields, so
    /// GetTutorialData must rebuild the same pair to find an entry.
    /// </summary>
    private Dictionary<KeyValuePair<int, int>, TutorialData> dicTutorialData = new Dictionary<KeyValuePair<int, int>, TutorialData>();
    private Dictionary<int, NPCFriendData> dicNPCFriendData = new Dictionary<int, NPCFriendData>();
    /// <summary>
    /// Normal-mode levels keyed by StageJsonData.level; dicBillionLevelData below holds the other
    /// mode's levels the same way.
    /// </summary>
    private Dictionary<int, StageJsonData> dicLevelData = new Dictionary<int, StageJsonData>();
    private Dictionary<int, StageJsonData> dicBillionLevelData = new Dictionary<int, StageJsonData>();
    /// <summary>
    /// WriteToJsonFile writes these into the "version" and "update" fields. Only
    /// ReadStageJsonDataWithNoneDecryption replaces them, so until it runs, "0.0.0" and null are
    /// written.
    /// </summary>
    private string m_strVersion = "0.0.0";
    private string m_strLastUpdateDate = null;
    /// <summary>
    /// Set once WriteToJsonFile has written both files, and exposed for polling through
    /// GetEndWriteFile; nothing in this class sets it back to false.
    /// </summary>
    private bool m_isEndWriteFile = false;
    /// <summary>
    /// Set by LoadStageJsonData after its last stage. Nothing here resets it, so a caller that
    /// reloads must clear it through isLoadLevelEnd.
    /// </summary>
    private bool m_isLoadLevelEnd = false;

    public bool isLoadLevelEnd
    {
        get { return m_isLoadLevelEnd; }
        set { m_isLoadLevelEnd = value; }
    }

    /// <summary>
    /// Hands out the live dictionary, not a copy; changes made by callers affect later lookups and
    /// WriteToJsonFile.
    /// </summary>
    public Dictionary<int, StageJsonData> GetLevelDataDic
    {
        get { return dicLevelData; }
    }

    public Dictionary<int, StageJsonData> GetBillionLevelDataDic
    {
        get { return dicBillionLevelData; }
    }
	#endregion

    #region 파일 쓰기
    public bool GetEndWriteFile()
    {
        return m_isEndWriteFile;
    }
	
	/// <summary>
	/// Appends the loaders in the order they must run. LoadNPCFriendData calls GetMaxStages, which
	/// needs both the config table and the stage table, so it has to stay after LoadConfigData and
	/// LoadStageInfos. Every loader uses Dictionary.Add or List.Add, so running the list a second
	/// time without Clear either throws on the first duplicate key or doubles list entries. The
	/// return value is always true.
	/// </summary>
	public bool GetLoadingFuncs(ref List<Defines.VoidDelegate> list)
	{
		// 설정 파일
		list.Add(LoadConfigData);

        // 몬스터
		list.Add(LoadEnemyInfos);

		// 주사위류
		list.Add(LoadPieceInfos);

		// 주사위 레벨업
		list.Add(LoadPieceUpgradeInfos);

		// 주사위 회피 데이터
		list.Add(LoadRollInfos);

		// 사운드
		list.Add(LoadSEInfos);

        // 게임 지역정보
        list.Add(LoadAreaInfos);

        // 게임 스테이지정보
        list.Add(LoadStageInfos);

        // 게임 아이콘정보
        list.Add(LoadIconInfos);

        // 캐쉬 아이템
        list.Add(LoadCashItemInfos);

        // 아이템 샵
        list.Add(LoadItemShopInfos);

        // 무한 생존 정보
        list.Add(LoadBillionStageInfos);

        // 팝업 샵 정보
        list.Add(LoadPopupShopInfos);

        // 보상 정보
        list.Add(LoadRewardInfos);
		
		// 캐쉬 정보
		list.Add(LoadCashInfos);

        // 튜토리얼 정보
        list.Add(LoadTutorialData);

        // NPCFriend 패치 정보
        list.Add(LoadNPCFriendData);
		
		return true;
	}

    /// <summary>
    /// Empties every table and the registered sound data so the loaders can run again. The version
    /// strings and the two completion flags are left as they are.
    /// </summary>
    public void Clear()
    {
        dicConfigData.Clear();
        dicEnemyData.Clear();
        dicPieceData.Clear();
        dicPieceUpgradeData.Clear();
        dicRollData.Clear();
        dicAreaData.Clear();
        dicStageData.Clear();
        dicIconData.Clear();
        dicCashItemData.Clear();
        listItemShopData.Clear();
        dicBillionStageData.Clear();
        dicPopupShopData.Clear();
        dicRewardData.Clear();
        listCashData.Clear();
        dicCashData.Clear();
        dicTutorialData.Clear();
        dicNPCFriendData.Clear();
        dicLevelData.Clear();
        dicBillionLevelData.Clear();
        if (AudioResources.Instance != null)
            AudioResources.Instance.Clear();
    }

    public void WriteToJsonFile(string path)
    {
        // 아직 Stage Json 로딩중인 경우에는 아래 행동을 하면 안된다.
        if (dicLevelData.Count == 0)
        {
            return;
        }

        // Builds one object with "version", "update" and an "allStageData" array filled by each
        // level's WriteJsonData. It writes that object as UTF-8 to path, then saves an encrypted
        // copy through TextEncrypt.
        Dictionary<string, object> base_dic = new Dictionary<string, object>();
        List<object> stage_list = new List<object>();

		foreach(KeyValuePair<int, StageJsonData> item in dicLevelData)
		{
		    Dictionary<string, object> json_data = new Dictionary<string, object>();
            item.Value.WriteJsonData(ref json_data);
		    stage_list.Add(json_data);
		}

        base_dic.Add("version", m_strVersion);
        base_dic.Add("update", m_strLastUpdateDate);
        base_dic.Add("allStageData", stage_list);

        string serialized = GalnevexMiniJSON.Json.Serialize(base_dic);
        // Removes every space character from the serialized text, including any spaces inside
        // string values, before either copy is written.
        serialized = serialized.Replace(" ", string.Empty);
	    File.WriteAllText(path, serialized, System.Text.Encoding.UTF8);

        // 셔플러에서 읽는 stage.json을 저장하기 위함
        string _fileDir = Path.GetDirectoryName(TextEncrypt.path);

        // The copy's name depends only on whether path contains "Stage". A path that does saves
        // "Stage.json"; any other path saves "weekly.json". Both go in the directory of
        // TextEncrypt.path.
        _fileDir += path.Contains("Stage") ? "/Stage.json" : "/weekly.json";

        TextEncrypt encrypt = new TextEncrypt();
        encrypt.SaveEncryptionFile(_fileDir, serialized);

        m_isEndWriteFile = true;
    }

    /// <summary>
    /// Looks up "&lt;name&gt;.xts" in ResourceManager's cache, decrypts it with Galnevex_Xts and
    /// deserializes the XML into T. A missing cache entry gives default(T), which is null for the
    /// table classes. Every loader returns early on that null and leaves its table empty.
    /// </summary>
    T LoadData<T>(string name)
	{
		byte[] decryptedData = ResourceManager.Instance.GetCacheData(string.Format("{0}.xts", name));
		if( decryptedData == null )
			return default(T);

		decryptedData = GalnevexCommon.Galnevex_Xts.Decrypt(decryptedData);

		XmlSerializer serializer = new XmlSerializer(typeof(T));
        MemoryStream memStream = new MemoryStream( decryptedData );

        XmlReaderSettings settings = new XmlReaderSettings();
        // With no XmlResolver, the reader does not fetch external DTDs or entities while parsing.
        settings.XmlResolver = null;
        XmlReader reader = XmlReader.Create(memStream, settings);

		return (T)serializer.Deserialize(reader);
	}

	void LoadConfigData()
	{
		ConfigInfos data = LoadData<ConfigInfos>("_RefGameConfig");

		if(data == null) return;

		int i, count;
		// A key repeated in the config table throws on Add, and the rows after it are not loaded.
		for(i = 0, count = data.list.Count; i < count; ++i)
		{
			ConfigData config_data = data.list[i];
            dicConfigData.Add(config_data.key, config_data.data);
		}
	}

	private void LoadEnemyInfos()
	{
		EnemyInfos infos = LoadData<EnemyInfos>("_RefEnemyData");
		if( infos == null )
			return;

		for(int i = 0; i < infos.list.Count; i++)
		{
			EnemyData data = infos.list[i];
            // The table stores the literal text "null" for an absent image, and it becomes an
            // empty string before the entry is stored; the piece, item and tutorial loaders below
            // apply the same rule to their text fields.
            if (data.default_shape_img == "null")
                data.default_shape_img = string.Empty;
            if (data.activated_shape_img == "null")
                data.activated_shape_img = string.Empty;
            if (data.other_shape_img == "null")
                data.other_shape_img = string.Empty;

            dicEnemyData.Add(data.id, data);
        }
	}

	void LoadPieceInfos()
	{
		PieceInfos infos = LoadData<PieceInfos>("_RefPieceData");

		if(infos == null) return;

		for(int i = 0; i < infos.list.Count; i++)
		{
			PieceData piece_data = infos.list[i];
            if (piece_data.bullet_up_img == "null")
                piece_data.bullet_up_img = string.Empty;
            if (piece_data.bullet_left_img == "null")
                piece_data.bullet_left_img = string.Empty;
            if (piece_data.bullet_right_img == "null")
                piece_data.bullet_right_img = string.Empty;
            if (piece_data.bullet_down_img == "null")
                piece_data.bullet_down_img = string.Empty;
            
            if (piece_data.line_bg == "null")
                piece_data.line_bg = string.Empty;
            if (piece_data.line_bubble == "null")
                piece_data.line_bubble = string.Empty;
            if (piece_data.line_top == "null")
                piece_data.line_top = string.Empty;
                
            // Keyed by the piece type rather than an id field, so GetPieceData takes that type.
            dicPieceData.Add(piece_data.type, piece_data);
		}
	}

    void LoadPieceUpgradeInfos()
    {
        PieceUpgradeInfos infos = LoadData<PieceUpgradeInfos>("_RefPieceUpgrade");

        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            PieceUpgradeData data = infos.list[i];
            // Upgrade rows are keyed by step, the value GetUpgradeData expects.
            dicPieceUpgradeData.Add(data.step, data);
        }
    }

    void LoadRollInfos()
    {
        RollInfos infos = LoadData<RollInfos>("_RefRollData");

        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            RollData data = infos.list[i];
            dicRollData.Add(data.id, data);
        }
    }

	void LoadSEInfos()
	{
		SEInfos infos = LoadData<SEInfos>("_RefSE");
		if( infos == null )
			return;

		// When no AudioResources exists, AudioManager.Instance.StopBGA() is called and the
		// instance is read again. If it is still null, no sound entries are registered.
		var AR = AudioResources.Instance;
		
		// 사운드 데이터 갱신
		if( AR == null )
		{
			// 씬에서 사운드 컴포넌트를 가진 객체를 찾지못할경우 아예 강제로 생성하여라
			AudioManager.Instance.StopBGA();
			AR = AudioResources.Instance;
			
			if( AR == null )
				return;
		}
		
		int k, kcount;
		// Sound rows are handed to AudioResources rather than kept here, which is why Clear also
		// clears AudioResources.
		for(k = 0, kcount = infos.list.Count; k < kcount; ++k)
			AR.RegisterData( infos.list[k] );
	}

    void LoadAreaInfos()
	{
        AreaInfos infos = LoadData<AreaInfos>("_RefArea");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
			AreaData data = infos.list[i];
            dicAreaData.Add(data.id, data);
        }
    }

    void LoadStageInfos()
    {
        StageInfos infos = LoadData<StageInfos>("_RefStage");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            StageData data = infos.list[i];
            // Goes into the SortedDictionary, so stages come back in ascending id order whatever
            // their order in the table.
            dicStageData.Add(data.id, data);
        }
    }

    void LoadIconInfos()
    {
        IconInfos infos = LoadData<IconInfos>("_RefIconData");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            IconData data = infos.list[i];
            dicIconData.Add(data.id, data);
        }
    }

    void LoadCashItemInfos()
    {
        CashItemInfos infos = LoadData<CashItemInfos>("_RefItem");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            CashItemData data = infos.list[i];
            if (data.use_description == "null")
                data.use_description = string.Empty;

            dicCashItemData.Add(data.id, data);
        }
    }

    void LoadItemShopInfos()
    {
        ItemShopInfos infos = LoadData<ItemShopInfos>("_RefItemShop");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            ItemShopData data = infos.list[i];
            // 구글 스토어
            if (data.store_type != 0)
                continue;

            // Only rows with store_type 0 reach the list, so GetItemShopData never finds the
            // skipped rows.
            listItemShopData.Add(data);
        }
    }

    void LoadBillionStageInfos()
    {
        BillionStageInfos infos = LoadData<BillionStageInfos>("_RefBillionStageData");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            BillionStageData data = infos.list[i];
            // Keyed by mission_id, the value GetBillionStageData takes.
            dicBillionStageData.Add(data.mission_id, data);
        }
    }

    void LoadPopupShopInfos()
    {
        PopupShopInfos infos = LoadData<PopupShopInfos>("_RefPopupShop");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            PopupShopData data = infos.list[i];
            // 구글 스토어
            if (data.store_type != 0)
                continue;

            // Keyed by popup_type; a second kept row with the same popup_type throws on Add.
            dicPopupShopData.Add(data.popup_type, data);
        }
    }

    void LoadRewardInfos()
    {
        RewardInfos infos = LoadData<RewardInfos>("_RefRewardItem");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            RewardData data = infos.list[i];
            // 구글 스토어
            if (data.store_type != 0)
                continue;

            // situation_type is cast to int for the key, so GetRewardData takes the plain int
            // value.
            dicRewardData.Add((int)data.situation_type, data);
        }
    }
	
	void LoadCashInfos()
	{
        CashInfos infos = LoadData<CashInfos>("_RefCashShop");
        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            CashData data = infos.list[i];
            // 구글 스토어
            if (data.store_type != 0)
                continue;

            listCashData.Add(data);
			// A product_id repeated among kept rows throws here after its row was already added to
			// listCashData.
			dicCashData.Add(data.product_id, data.cost_dollor);
        }
		
		// Orders the kept rows by ascending shop_index. List.Sort is not stable, so rows with
		// equal shop_index may come out in any order.
		listCashData.Sort((CashData left, CashData right) => { return left.shop_index.CompareTo(right.shop_index); });
	}

    void LoadTutorialData()
    {
        TutorialInfos infos = LoadData<TutorialInfos>("_RefTutorial");

        if (infos == null)
            return;

        for (int i = 0; i < infos.list.Count; i++)
        {
            TutorialData data = infos.list[i];
            if (data.piece_data == "null")
                data.piece_data = string.Empty;
            if (data.fixed_color_data == "null")
                data.fixed_color_data = string.Empty;
            if (data.tile_flow == "null")
                data.tile_flow = string.Empty;

            dicTutorialData.Add(new KeyValuePair<int, int>(data.stage_id, data.step_id), data);
        }
    }

    void LoadNPCFriendData()
    {
        NPCFriendInfos infos = LoadData<NPCFriendInfos>("_RefNPCData");

        if (infos == null)
            return;

        // Counts every stage up to MAX_AREA_ID, locked ones included; that count caps each NPC's
        // stage progress below.
        int max_stages = Instance.GetMaxStages(false);

        // AccountManager's NPC friend list is rebuilt from scratch here, so running this loader
        // again does not duplicate NPCs there. dicNPCFriendData still needs Clear first.
        AccountManager.Instance.listNPCFriends.Clear();

        for (int i = 0; i < infos.list.Count; i++)
        {
            NPCFriendData data = infos.list[i];

            DateTime curTime, targetTime;
            curTime = System.DateTime.Now;
            // sendStaminaTime is parsed with DateTime.Parse under the current culture; text it
            // cannot parse throws and stops the loader.
            targetTime = DateTime.Parse(data.sendStaminaTime);

            bool isAccessable = false;
            isAccessable = checkPossibleDateTimeMonthlyRepeat(curTime, targetTime);

            // Only NPCs whose monthly send time has not yet passed this month go into
            // dicNPCFriendData, with sendStaminaTime moved to the current month and stored back as
            // text. Every NPC, accessible or not, is still added to AccountManager's friend list
            // below.
            if (isAccessable)
            {
                targetTime = TrimTargetTimeForMonthlyRepeat(targetTime);
                data.sendStaminaTime = targetTime.ToString();
                dicNPCFriendData.Add(data.npc_id, data);
            }

            Defines.PlayerInfo friendData = new Defines.PlayerInfo();

            friendData.IsNPC = true;
            // Example: lastStageNum 120 with 100 stages gives prevStageNum 100.
            int lastStageNum = Mathf.Min(data.lastStageNum, max_stages);
            friendData.prevStageNum.Value = lastStageNum;
            friendData.UID = data.npc_id.ToString();
            friendData.staminaOnOff = true;
            friendData.isRegistered = true;
            // The display name comes from the localization key "NPC_CodeName_" followed by the npc
            // id.
            friendData.name = Localization.Localize("NPC_CodeName_" + friendData.UID);

            AccountManager.Instance.listNPCFriends.Add(friendData);
        }
    }

    public Dictionary<int, NPCFriendData> getNPCFiendData()
    {
        // Returns the live dictionary, not a copy.
        return dicNPCFriendData;
    }

    #endregion

    #region 푸쉬의 데이터 체크를 위한 함수들

    /// <summary>
    /// Moves a past month forward to the current month while keeping the day and time of day. For a
    /// target in month 11 two years back against current month 3, (2*12)+3-11 = 16 months are
    /// added, landing on month 3 of this year, so the second check does nothing. For a target in
    /// month 1 of this year against month 4, 3 months are added. A target in a later month or year
    /// is returned unchanged. AddMonths clamps the day, so day 31 moved into a 30-day month becomes
    /// 30.
    /// </summary>
    private DateTime TrimTargetTimeForMonthlyRepeat(DateTime time)
    {
        DateTime curTime = DateTime.Now;

        if (time.Year < curTime.Year)
        {
            time = time.AddMonths((curTime.Year - time.Year) * 12 + curTime.Month - time.Month);
        }
        if (time.Month < curTime.Month)
        {
            int differ = curTime.Month - time.Month;
            time = time.AddMonths(differ);
        }
        return time;
    }

    private DateTime TrimTargetTimeForMonthlyRepeat(string strTargetTime)
    {
        // Parses the text with DateTime.Parse under the current culture and then applies the same
        // trimming.
        DateTime targetTime = DateTime.Parse(strTargetTime);
        return TrimTargetTimeForMonthlyRepeat(targetTime);
    }

    /// <summary>
    /// Compares only the day of the month and the time of day, ignoring month and year, so the
    /// check repeats each month. A target day after today's day is accessible: day 20 against day
    /// 15 gives true, and day 10 against day 15 gives false. On the same day, a target time of day
    /// later than the current one is accessible.
    /// </summary>
    public bool checkPossibleDateTimeMonthlyRepeat(DateTime currentTime, DateTime targetTime)
    {
        bool isAccessable = false;

        if (targetTime.Day > currentTime.Day)
        {
            isAccessable = true;
        }
        else if (targetTime.Day == currentTime.Day)
        {
            if (targetTime.TimeOfDay > currentTime.TimeOfDay)
            {
                isAccessable = true;
            }
            else if (targetTime.TimeOfDay == currentTime.TimeOfDay)
            {
                if (targetTime.Minute > currentTime.Minute)
                {
                    isAccessable = true;
                }
                else if (targetTime.Minute == currentTime.Minute)
                {
                    if (targetTime.Second >= currentTime.Second)
                    {
                        isAccessable = true;
                    }
                }
            }
        }

        return isAccessable;
    }

    public bool checkPossibleDateTimeWeeklyRepeat(DateTime currentTime, DateTime targetTime)
    {
        bool isAccessable = false;

        return isAccessable;
    }


    #endregion

    #region 레벨 json 파일
    /// <summary>
    /// 암호화 된 json 파일을 읽기
    /// </summary>
    public List<object> ReadStageJsonData(string file_name)
    {
        // Opens "<file_name>.json" under CommonDefine.dataPath.
        string fileUri = Path.Combine(CommonDefine.dataPath, string.Format("{0}.json", file_name));
        FileStream fileStream = new FileStream(fileUri, FileMode.Open, FileAccess.Read);

        System.Security.Cryptography.DESCryptoServiceProvider cryptoProvider = new System.Security.Cryptography.DESCryptoServiceProvider();

        // The key and IV come from the config table, so LoadConfigData must have run first. DES
        // accepts only 8-byte keys and IVs, and the bytes come from Encoding.Default, so each
        // config text must encode to exactly 8 bytes in that encoding.
        string Key = Instance.GetConfigStringValue("Stage_EncryptKey");
        string IV = Instance.GetConfigStringValue("Stage_EncryptIV");

        cryptoProvider.Key = System.Text.Encoding.Default.GetBytes(Key);
        cryptoProvider.IV = System.Text.Encoding.Default.GetBytes(IV);

        System.Security.Cryptography.ICryptoTransform icrypto = cryptoProvider.CreateDecryptor();
        System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(fileStream, icrypto, System.Security.Cryptography.CryptoStreamMode.Read);

        // The decrypted bytes are read as UTF-16 little-endian text before JSON parsing.
        StreamReader streamReader = new StreamReader(cryptoStream, new System.Text.UnicodeEncoding());
        string json = streamReader.ReadToEnd();

        Dictionary<string, object> base_dic = Json.Deserialize(json) as Dictionary<string, object>;
        // Unlike ReadStageJsonDataWithNoneDecryption, this leaves m_strVersion and
        // m_strLastUpdateDate unchanged. The "as" cast returns null if "allStageData" is not a
        // JSON array.
        return base_dic["allStageData"] as List<object>;
    }

    /// <summary>
    /// 암호화 되지 않은 json 파일 읽기
    /// </summary>
    public List<object> ReadStageJsonDataWithNoneDecryption(string file_name)
    {
        // Here file_name is a full path opened as is, not combined with CommonDefine.dataPath, and
        // the file is read as UTF-16 text.
        FileStream fileStream = new FileStream(file_name, FileMode.Open, FileAccess.Read);
        StreamReader streamReader = new StreamReader(fileStream, new System.Text.UnicodeEncoding());
        string json = streamReader.ReadToEnd();

        Dictionary<string, object> base_dic = Json.Deserialize(json) as Dictionary<string, object>;

        // Keeps the file's version and update text so that a later WriteToJsonFile writes them
        // back unchanged.
        m_strVersion = (string)base_dic["version"];
        m_strLastUpdateDate = (string)base_dic["update"];

        return base_dic["allStageData"] as List<object>;
    }
    
    /// <summary>
    /// 매 프레임마다 레벨 데이터를 로딩
    /// </summary>
    public IEnumerator LoadStageJsonData(List<object> _list_stages, bool is_normal)
    {
        Dictionary<int, StageJsonData> _dic_target;
        // is_normal selects dicLevelData; false selects dicBillionLevelData.
        if (is_normal)
        {
            _dic_target = dicLevelData;
        }
        else
        {
            _dic_target = dicBillionLevelData;
        }

        int i = 0;
        int _max = _list_stages.Count;
        while (i < _max)
        {
            StageJsonData _new = new StageJsonData();
            _new.ReadData((Dictionary<string, object>)_list_stages[i]);
            _new.UpdateData();
            // Each entry is keyed by its own level field; a level repeated in the list throws on
            // Add and ends the coroutine.
            _dic_target.Add(_new.level, _new);

            // Yields after every stage, so a list of 300 stages takes 300 frames; callers wait for
            // isLoadLevelEnd instead of the call returning.
            yield return null;

            ++i;
        }
        
        // Set the same way for either target table.
        isLoadLevelEnd = true;
    }
    /// <summary>
    /// 에디터가 보여질 때 모든 데이터를 로딩
    /// </summary>
    public void LoadStageJsonDataFromEditor(List<object> _list_stages, bool is_normal)
    {
        // Loads every stage in one call. Unlike the coroutine, it skips UpdateData and does not
        // set isLoadLevelEnd.
        Dictionary<int, StageJsonData> _dic_target;
        if (is_normal)
        {
            _dic_target = dicLevelData;
        }
        else
        {
            _dic_target = dicBillionLevelData;
        }

        for (int i = 0, _max = _list_stages.Count; i < _max; ++i)
        {
            StageJsonData _new = new StageJsonData();
            _new.ReadData((Dictionary<string, object>)_list_stages[i]);
            _dic_target.Add(_new.level, _new);
        }
    }

    #endregion

    #region 인터페이스
    public EnemyData GetEnemyData(int index)
    {
        // A missing id gives null; the single-entry getters below follow the same pattern.
        if (!dicEnemyData.ContainsKey(index)) return null;

        return dicEnemyData[index];
    }

    public PieceData GetPieceData(int type)
    {
        if (!dicPieceData.ContainsKey(type)) return null;

        return dicPieceData[type];
    }

    public RollData GetRollData(int id)
    {
        if (!dicRollData.ContainsKey(id)) return null;

        return dicRollData[id];
    }

    public PieceUpgradeData GetUpgradeData(int upgrade)
    {
        if (!dicPieceUpgradeData.ContainsKey(upgrade)) return null;

        return dicPieceUpgradeData[upgrade];
    }

    public Dictionary<int, AreaData> GetAreaDataArray
    {
        get { return dicAreaData; }
    }

    public AreaData GetAreaData(int area_id)
    {
        if (!dicAreaData.ContainsKey(area_id)) return null;

        return dicAreaData[area_id];
    }

    public StageData GetStageData(int stage_id)
    {
        if (!dicStageData.ContainsKey(stage_id)) return null;

        return dicStageData[stage_id];
    }

    public int GetStageVisibleIndex(int stage_id)
    {
        // Counts the unlocked stages with a lower id and adds 1, giving a 1-based index among
        // unlocked stages. For ids 1 (unlocked), 2 (locked), 3 (unlocked) and 4, stage 4 gets 3. A
        // locked stage still gets an index this way, and an unknown id gives 0.
        if (!dicStageData.ContainsKey(stage_id)) return 0;

        int visible_index = 1;
        var enumer = dicStageData.GetEnumerator();
        while(enumer.MoveNext())
        {
            if (enumer.Current.Key == stage_id)
            {
                break;
            }
            else
            {
                if (dicStageData[enumer.Current.Key].is_locked == false)
                {
                    ++visible_index;
                }
            }
        }

        return visible_index;
    }

    public int GetStageIndex(int visible_index)
    {
        // Reverses GetStageVisibleIndex by returning the id of the n-th unlocked stage in id
        // order. With the ids above, visible index 2 gives id 3. An index of 0 or less, or one
        // past the last unlocked stage, gives 0.
        int temp_index = 1;
        var enumer = dicStageData.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (temp_index == visible_index && dicStageData[enumer.Current.Key].is_locked == false)
            {
                return enumer.Current.Key;
            }
            else
            {
                if (dicStageData[enumer.Current.Key].is_locked == false)
                {
                    ++temp_index;
                }
            }
        }

        return 0;
    }

    public List<StageData> GetStages(int area_id)
    {
        // Stages of one area in ascending id order; an area with no stages gives an empty list.
        List<StageData> temp = new List<StageData>();

        var enumer = dicStageData.GetEnumerator();
        while (enumer.MoveNext())
        {
            StageData data = dicStageData[enumer.Current.Key];
            if (data.area_id == area_id)
            {
                temp.Add(data);
            }
        }

        return temp;
    }

    public int GetMaxStages(bool is_only_visible)
    {
        // A missing MAX_AREA_ID reads as 0. The walk stops at the first stage whose area is above
        // that limit, so any later stages are not counted even if their area is within the limit.
        // With is_only_visible true, locked stages are skipped but do not end the walk.
        int max_area_id = GetConfigIntValue("MAX_AREA_ID");
        int temp = 0;
        var enumer = dicStageData.GetEnumerator();
        while (enumer.MoveNext())
        {
            StageData data = dicStageData[enumer.Current.Key];
            if (data.area_id > max_area_id) 
                break;

            if (is_only_visible && data.is_locked) 
                continue;

            temp++;
        }

        return temp;
    }

    public IconData GetIconData(int id)
    {
        if (!dicIconData.ContainsKey(id)) return null;

        return dicIconData[id];
    }

    public CashItemData GetCashItem(int id)
    {
        if (!dicCashItemData.ContainsKey(id)) return null;

        return dicCashItemData[id];
    }

    // use_timing values of the item table; Start1 marks the items chosen before a stage.
    public static class CashType
    {
        public const int Start1 = 1;
    }

    public List<CashItemData> GetCashItemData(int use_timing)
    {
        // Returns the items whose use_timing equals the argument, such as CashType.Start1, in
        // dictionary enumeration order.
        List<CashItemData> temp = new List<CashItemData>();
        var enumer = dicCashItemData.GetEnumerator();
        while (enumer.MoveNext())
        {
            CashItemData data = dicCashItemData[enumer.Current.Key];
            if (data.use_timing == use_timing)
            {
                temp.Add(data);
            }
        }

        return temp;
    }

    public BillionStageData GetBillionStageData(int mission_id)
    {
        if (!dicBillionStageData.ContainsKey(mission_id)) return null;

        return dicBillionStageData[mission_id];
    }

    public PopupShopData GetPopupShopData(byte popup_type)
    {
        if (!dicPopupShopData.ContainsKey(popup_type))
            return null;

        return dicPopupShopData[popup_type];
    }

    public RewardData GetRewardData(int type)
    {
        if (!dicRewardData.ContainsKey(type))
            return null;

        return dicRewardData[type];
    }

    public float GetDefaultLapTime()
    {
        int temp_value = GetConfigIntValue("DEFAULT_LAP_TIME");
        // The config stores hundredths of a second: 250 gives 2.5, and a missing key gives 0.
        return temp_value * 0.01f;
    }

    public List<CashData> GetCashList()
    {
        return listCashData;
    }

    public int GetCostWon(string key)
    {
        if (!dicCashData.ContainsKey(key))
            return 0;

        // Returns the cost_dollor of a store_type 0 product, or 0 for an unknown product id.
        return dicCashData[key];
    }

    public List<ItemShopData> GetItemShopData(int item_id)
    {
        // FindAll always returns a new list, which is empty when nothing matches.
        List<ItemShopData> temp_list = listItemShopData.FindAll(r => r.item_id == item_id);
        return temp_list;
    }

    public ItemShopData GetItemShopData(int shop_index, int shop_sub_index)
    {
        // Returns the first match in load order, or the default value when none matches.
        ItemShopData temp_data =
            listItemShopData.Find(r => r.shop_index == shop_index && r.shop_sub_index == shop_sub_index);
        return temp_data;
    }

    public TutorialData GetTutorialData(int stage_id, int step)
    {
        KeyValuePair<int, int> key = new KeyValuePair<int, int>(stage_id, step);
        if (!dicTutorialData.ContainsKey(key)) return null;

        return dicTutorialData[key];
    }

    // 구성파일에서 값 얻기
    public float GetConfigFloatValue(string key)
    {
        // A missing key gives 0. Present values are parsed with the current culture's number
        // format, and non-numeric text throws FormatException.
        if( !dicConfigData.ContainsKey( key ) )
            return 0;

        return (float)System.Convert.ToDouble( dicConfigData[key] );
    }

    public int GetConfigIntValue(string key)
    {
        if( !dicConfigData.ContainsKey( key ) )
            return 0;

        // Text that is not a whole number, such as "1.5", throws FormatException.
        return Convert.ToInt32( dicConfigData[key] );
    }

    public string GetConfigStringValue(string key)
    {
        // A missing key gives null rather than an empty string.
        if( !dicConfigData.ContainsKey( key ) )
            return null;

        return dicConfigData[key];
    }

    public StageJsonData GetLevelData(int stage_num)
    {
        if (!dicLevelData.ContainsKey(stage_num)) return null;

        return dicLevelData[stage_num];
    }

    public void SetLevelData(int stage_num, StageJsonData db)
    {
        // The indexer adds or replaces, so unlike the loaders it never throws on an existing
        // level.
        dicLevelData[stage_num] = db;
    }

    public StageJsonData GetBillionLevelData(int stage_num)
    {
        if (!dicBillionLevelData.ContainsKey(stage_num)) return null;

        return dicBillionLevelData[stage_num];
    }

    public int GetStageJsonCount()
    {
        // Counts the normal and the other mode's levels together.
        return (dicLevelData.Count + dicBillionLevelData.Count);
    }

    public void GetMaxTileCounts(out int horizontal, out int vertial)
    {
        // Scans only normal levels for the largest width and height; both outputs stay 0 when none
        // are loaded.
        horizontal = vertial = 0;

        var enumer = dicLevelData.GetEnumerator();
        while (enumer.MoveNext())
        {
            StageJsonData db = dicLevelData[enumer.Current.Key];
            horizontal = Mathf.Max(horizontal, db.horizontalNum);
            vertial = Mathf.Max(vertial, db.verticalNum);
        }
    }

    #endregion
}
