/*
 * Response and record types that fill their public fields from a string-keyed dictionary parsed
 * from JSON. ResBase.Load deserializes the text with GalnevexMiniJSON and hands the dictionary to
 * the target's ReadData override; subclasses extend that override by calling base.ReadData first.
 * Every ReadData copies only the keys that are present, so absent keys leave fields at their
 * current values. Most overrides also copy a "Seed" value into ReceivedSeedValue and into the
 * shared AccountManager.Instance.nSeedValue, so the last object parsed with a seed sets the global
 * one.
 */
using System;
using System.Collections.Generic;

namespace NetCommon
{
/// <summary>
/// Root of all the data types. Its ReadData does nothing, and ReceivedSeedValue stays 0 unless an
/// override finds a "Seed" key.
/// </summary>
public class BaseData
{
    public int ReceivedSeedValue;

    public virtual void ReadData( Dictionary<string, object> _dic )
    { //상위 BaseData엔 별 일이 없음.
    }
}
#region Game
public class UserStageData : BaseData
{
    public int StageNum;
    public int StageGold;
    public int GainStar;

    /// <summary>
    /// Direct casts such as (int) succeed only when the boxed value is exactly an int. Any other
    /// boxed numeric type throws InvalidCastException, unlike the Convert calls used in EventData.
    /// </summary>
    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("StageNum") == true)
            StageNum = (int)_dic["StageNum"];
        if (_dic.ContainsKey("StageGold") == true)
            StageGold = (int)_dic["StageGold"];
        if (_dic.ContainsKey("GainStar") == true)
            GainStar = (int)_dic["GainStar"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if( _dic.ContainsKey("Seed") == true )
        {
            int nSeed = (int)_dic["Seed"];
            // The seed is written to the shared account state as well as to this object, so any
            // later parse that carries a seed overwrites it.
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

public class ProxyPlayRequestedFriendData : BaseData
{
    public string strUID;
    public DateTime requestedTime;
    public int stageID;

    /// <summary>
    /// Reads no seed. The UID goes through ToString, so either a number or a string works, and the
    /// request time is decoded as a DateTime binary value.
    /// </summary>
    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("FriendUID") == true)
        {
            strUID = _dic["FriendUID"].ToString();
            UnityEngine.Debug.LogWarning("strUID : " + strUID);
        }

        if (_dic.ContainsKey("HelpStageRequestTime") == true)
        {
            long binaryTime = Convert.ToInt64(_dic["HelpStageRequestTime"]);
            // FromBinary restores the encoded DateTimeKind. ToUniversalTime then leaves a Utc
            // value unchanged and converts a Local or Unspecified one from local time, so the
            // stored time is always UTC.
            requestedTime = DateTime.FromBinary(binaryTime);
            requestedTime = requestedTime.ToUniversalTime();
            UnityEngine.Debug.LogWarning("requestedTune : " + requestedTime);
        }

        if (_dic.ContainsKey("StageNum") == true)
        {
            stageID = (int)_dic["StageNum"];
            UnityEngine.Debug.LogWarning("stageID : " + stageID);
        }
    }
}

public class SimpleFriendData : BaseData
{
    public string FriendUID;
    public int LastStageNum;
    public bool StaminaOnOff;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("FriendUID") == true)
            FriendUID = (string)_dic["FriendUID"];
        if (_dic.ContainsKey("LastStageNum") == true)
            LastStageNum = (int)_dic["LastStageNum"];
        // The key's presence alone sets true: {"StaminaOnOff": false} still yields true, and only
        // a missing key leaves the field as it was (false on a new object).
        if (_dic.ContainsKey("StaminaOnOff") == true)
            StaminaOnOff = true;

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

public class RabTimeData : BaseData
{
    public string UID;
    public int RabTime;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("UID") == true)
            UID = (string)_dic["UID"];
        if (_dic.ContainsKey("RabTime") == true)
            RabTime = (int)_dic["RabTime"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

public class StaminaData : BaseData
{
    public string UID;
    public bool StaminaOnOff;
    public int RefreshRemainTime;   // 이건 서버에서 받아와도 아직은 큰 무리가 없을 거 같음. 최대값이 20*30=600여서 2바이트임.

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("UID") == true)
            UID = (string)_dic["UID"];
        // Same presence rule as SimpleFriendData: any value under this key sets true.
        if (_dic.ContainsKey("StaminaOnOff") == true)
            StaminaOnOff = true;
        if (_dic.ContainsKey("RefreshRemainTime") == true)
            RefreshRemainTime = (int)_dic["RefreshRemainTime"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

public class RewardData : BaseData
{
    public int EventType;
    public int RewardMethod;
    public int PaymentType; //뱃지 딸 때 써먹을것.
    public int ItemID;
    public int ItemCount;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("EventType") == true)
            EventType = (int)_dic["EventType"];
        if (_dic.ContainsKey("RewardMethod") == true)
            RewardMethod = (int)_dic["RewardMethod"];
        if (_dic.ContainsKey("PaymentType") == true)
            PaymentType = (int)_dic["PaymentType"];
        if (_dic.ContainsKey("ItemID") == true)
            ItemID = (int)_dic["ItemID"];
        if (_dic.ContainsKey("ItemCount") == true)
            ItemCount = (int)_dic["ItemCount"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

/// <summary>
/// Unlike the other records, numeric fields here go through Convert, so any boxed numeric type is
/// accepted. Convert.ToByte throws OverflowException outside 0 to 255, for example for an EventType
/// of 300.
/// </summary>
public class EventData : BaseData
{
    public byte EventType;
    public byte RewardType;
    public byte PaymentType;
    public int ItemID;
    public int ItemCount;
    public int BuffValue;
    public long StartTime;
    public long EndTime;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("EventType") == true)
            EventType = Convert.ToByte(_dic["EventType"]);
        if (_dic.ContainsKey("RewardType") == true)
            RewardType = Convert.ToByte(_dic["RewardType"]);
        if (_dic.ContainsKey("PaymentType") == true)
            PaymentType = Convert.ToByte(_dic["PaymentType"]);
        if (_dic.ContainsKey("ItemID") == true)
            ItemID = Convert.ToInt32(_dic["ItemID"]);
        if (_dic.ContainsKey("ItemCount") == true)
            ItemCount = Convert.ToInt32(_dic["ItemCount"]);
        if (_dic.ContainsKey("BuffValue") == true)
            BuffValue = (int)_dic["BuffValue"];

        // Start and end times must arrive as strings that hold a whole number. A numeric JSON
        // value fails the string cast, and a non-numeric string makes Convert.ToInt64 throw
        // FormatException.
        if (_dic.ContainsKey("StartTime") == true)
            StartTime = Convert.ToInt64((string)_dic["StartTime"]);
        if (_dic.ContainsKey("EndTime") == true)
            EndTime = Convert.ToInt64((string)_dic["EndTime"]);

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

/// <summary>
/// The JSON keys differ from the field names (PromoCode, PromoCheck, BannerImgURL,
/// BannerMarketLinkURL), and this record reads no seed.
/// </summary>
public class CrossPromotionData : BaseData
{
    public string PromotionCode;    // 3자리의 Text, 프로모션 Text
    public int Category;
    public string CategoryValue;
    public bool PromotionCheck;
    public string BannerImageURL;    // 256자로 우선 정의(추후 유니코드 처리시 UTF8 인코딩, 512byte)
    public string BannerMarketURL;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("PromoCode") == true)
            PromotionCode = (string)_dic["PromoCode"];
        if (_dic.ContainsKey("Category") == true)
            Category = (int)_dic["Category"];
        if (_dic.ContainsKey("CategoryValue") == true)
            CategoryValue = (string)_dic["CategoryValue"];
        // PromoCheck must be a boxed bool; a 0 or 1 throws InvalidCastException.
        if (_dic.ContainsKey("PromoCheck") == true)
            PromotionCheck = (bool)_dic["PromoCheck"];
        if (_dic.ContainsKey("BannerImgURL") == true)
            BannerImageURL = (string)_dic["BannerImgURL"];
        if (_dic.ContainsKey("BannerMarketLinkURL") == true)
            BannerMarketURL = (string)_dic["BannerMarketLinkURL"];
    }
}
#endregion

#region ShopInven
public class UserInvenData : BaseData
{
    public int ItemID;
    public int ItemCount;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        if (_dic.ContainsKey("ItemID") == true)
            ItemID = (int)_dic["ItemID"];
        if (_dic.ContainsKey("ItemCount") == true)
            ItemCount = (int)_dic["ItemCount"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}
#endregion

/// <summary>
/// Base for server responses. It adds the result message and the seed handling that derived
/// responses inherit through base.ReadData.
/// </summary>
public class ResBase : BaseData
{
	public string resultmessage;

    /// <summary>
    /// Returns the same instance it was given, so the caller picks the concrete response type, for
    /// example Load(new ResRegistration(), json). If the JSON root is not an object, the as cast
    /// yields null and ReadData throws NullReferenceException on its first ContainsKey.
    /// </summary>
    public static ResBase Load(ResBase _target, string _json)
    {
        Dictionary<string, object> _dic = GalnevexMiniJSON.Json.Deserialize(_json) as Dictionary<string, object>;
        _target.ReadData(_dic);

        return _target;
    }

    public override void ReadData(Dictionary<string, object> _dic)
    {
		if(_dic.ContainsKey("resultmessage") == true)
			resultmessage = (string)_dic["resultmessage"];

        // 시드 값을 확인하여 시드를 갱신해준다.
        if (_dic.ContainsKey("Seed") == true)
        {
            int nSeed = (int)_dic["Seed"];
            AccountManager.Instance.nSeedValue = nSeed;

            this.ReceivedSeedValue = nSeed;
        }
    }
}

/// <summary>
/// Besides the base fields, this response holds a login server URL, a resource version, a server
/// type, resource file URLs, a notice list, and closed-server begin and end times with a text, all
/// read from lowercase keys.
/// </summary>
public class ResVersionCheck : ResBase
{
	public string loginserverurl;
	public int resourceversion;
	public int servertype;
	public string[] arrresourcefileurl;
	public NoticeData[] ArrNoticeURL;

	//점검용
	public int closedserverbeginutctime;
	public int closedserverendutctime;
	public string closedservertext;

    /// <summary>
    /// One notice entry. Convert.ToBoolean accepts a bool, a number (nonzero is true) or the
    /// strings "True"/"False" in any case.
    /// </summary>
    public class NoticeData : BaseData
    {
        public string NoticeURL;
        public bool IsRequiredNotice;

        public override void ReadData(Dictionary<string, object> _dic)
        {
            if (_dic.ContainsKey("noticeurl") == true)
                NoticeURL = (string)_dic["noticeurl"];
            if (_dic.ContainsKey("isrequirednotice") == true)
                IsRequiredNotice = Convert.ToBoolean(_dic["isrequirednotice"]);
        }
    }   //NoticeData

    public override void ReadData(Dictionary<string, object> _dic)
    {
        // Runs first so that resultmessage and the seed are read before this type's own fields.
        base.ReadData(_dic);

		if(_dic.ContainsKey("loginserverurl") == true)
			loginserverurl = (string)_dic["loginserverurl"];

		if(_dic.ContainsKey("resourceversion") == true)
			resourceversion = (int)_dic["resourceversion"];

		if(_dic.ContainsKey("servertype") == true)
			servertype = (int)_dic["servertype"];

		if(_dic.ContainsKey("arrresourcefileurl") == true)
		{
			List<string> arrResourceFileURL = new List<string>();
			// The value must be a List<object> of strings; with as, any other type gives null and
			// the Count read throws. Example: ["a","b"] becomes a two-element array that replaces
			// any earlier one.
			List<object> objArrResourceFileURL = _dic["arrresourcefileurl"] as List<object>;

			int nArrResourceFileURLCnt = objArrResourceFileURL.Count;
			for(int i = 0; i<nArrResourceFileURLCnt; ++i)
			{
				arrResourceFileURL.Add((string)objArrResourceFileURL[i]);
			}

			arrresourcefileurl = arrResourceFileURL.ToArray();
		}

        if (_dic.ContainsKey("arrnoticeurl") == true)
        {
            List<NoticeData> NoticeURLList = new List<NoticeData>();
            List<object> objArrNotice = _dic["arrnoticeurl"] as List<object>;
            int nArrNoticeURLCnt = objArrNotice.Count;

            for (int i = 0; i < nArrNoticeURLCnt; ++i)
            {
                // Each element must itself be a JSON object. It is parsed into a fresh NoticeData,
                // and the server's order is kept.
                Dictionary<string, object> dicNoticeData = (Dictionary<string, object>)(objArrNotice[i]);
                NoticeData temp = new NoticeData();
                temp.ReadData(dicNoticeData);

                NoticeURLList.Add(temp);
            }

            ArrNoticeURL = NoticeURLList.ToArray();
        }

		if(_dic.ContainsKey("closedserverbeginutctime") == true)
			closedserverbeginutctime = (int)_dic["closedserverbeginutctime"];

		if(_dic.ContainsKey("closedserverendutctime") == true)
			closedserverendutctime = (int)_dic["closedserverendutctime"];

		if(_dic.ContainsKey("closedservertext") == true)
			closedservertext = (string)_dic["closedservertext"];

	}
}

public class ResRegistration : ResBase
{
	public string UID;

    public override void ReadData(Dictionary<string, object> _dic)
    {
        // Base first, so resultmessage and the seed are set before UID.
        base.ReadData(_dic);
		if(_dic.ContainsKey("UID") == true)
			UID = (string)_dic["UID"];
	}
}
}
