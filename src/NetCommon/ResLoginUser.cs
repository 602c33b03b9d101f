/*
 * Unpacks the login response into one object: scalar fields, arrays of nested records each built
 * by its own ReadData, and a per-area star table written straight into
 * AccountManager.Instance.dicAreaGainedStar instead of a field. Keys are read one at a time and
 * only when present, so missing keys leave fields untouched. Several keys differ from the field
 * they fill, such as ScratchState, UserID, HelpStageLimitCnt, RequestHelpFriendInfo and
 * CrossPromotionInfo. Because of that shared table, calling ReadData changes account-wide state as
 * well as this instance.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 유저 인증 Success Packet
	/// </summary>
	public class ResLoginUser : ResBase
	{
		
		public int LastStageNum;
		public int Stamina;
		public int MaxStamina;
		public int GainMoney;
		public int UserPID;
		public int Token;
		public int Cash;
		public bool IsBillionWeeklyReset;
		public int RefreshRemainTime;
		public bool StaminaOnOff;
		public bool PushOnOff;
		public int Level;
		public bool IsReviewReward;
		public bool IsFacebookLike;
		public int SocialPoint;
		/// <summary>
		/// The array fields stay null when their key is absent, so readers should not assume they
		/// are set.
		/// </summary>
		public UserInvenData[] UserInventory;
		public SimpleFriendData[] FriendInfo;
		public UserStageData[] UserStageInfo;
		public int TotalGainStar;
		public bool IsMessageOwn;
		public bool IsTodayBillionPlay;
		public bool IsCouponView;
		public int TodayLottoState;
		public int EventScrachRewardCount;
		public int EventScrachStage;
		public int EventScrachRewardItemID;
		/// <summary>
		/// Both of these byte fields are filled with Convert.ToByte, which throws OverflowException
		/// for numbers outside 0 to 255, such as 300.
		/// </summary>
		public byte EventScrachPaymentType;
		public byte EventScrachState;
		public RewardData[] NotifyRewardInfo;
		public EventData[] EventInfo;
		public bool IsInviteFriendReward;
		public int InviteRewardCount;
		public int FreePassRemainTime;
		public int RemainUnlockSec;
		public int AdvertisingStaminaCnt;
		public int AdvertisingGamePlayCnt;
		public int HelpStageLimitCount;
		public int GMTTime;
		public ProxyPlayRequestedFriendData[] ProxyPlayRequestedFriends;
		public CrossPromotionData[] CrossPromoInfo;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// The base class gets the same dictionary before any field here is read.
			base.ReadData(_dic);
			
			// The wire keys use the Scratch spelling while the fields use EventScrach; renaming
			// either side breaks the mapping.
			if (_dic.ContainsKey("ScratchState")) 
			{
				EventScrachState  = System.Convert.ToByte(_dic["ScratchState"]);
			}
			if (_dic.ContainsKey("ScratchStage")) 
			{
				EventScrachStage = ((int)(_dic["ScratchStage"]));
			}
			if (_dic.ContainsKey("ScratchPaymentType")) 
			{
				EventScrachPaymentType  = System.Convert.ToByte(_dic["ScratchPaymentType"]);
			}
			if (_dic.ContainsKey("ScratchRewardItemID")) 
			{
				EventScrachRewardItemID = ((int)(_dic["ScratchRewardItemID"]));
			}
			if (_dic.ContainsKey("ScratchRewardCount")) 
			{
				EventScrachRewardCount = ((int)(_dic["ScratchRewardCount"]));
			}
			if (_dic.ContainsKey("LastStageNum")) 
			{
				LastStageNum = ((int)(_dic["LastStageNum"]));
			}
			if (_dic.ContainsKey("Stamina")) 
			{
				Stamina = ((int)(_dic["Stamina"]));
			}
			if (_dic.ContainsKey("MaxStamina")) 
			{
				MaxStamina = ((int)(_dic["MaxStamina"]));
			}
			if (_dic.ContainsKey("GainMoney")) 
			{
				GainMoney = ((int)(_dic["GainMoney"]));
			}
			// The UserID key fills UserPID.
			if (_dic.ContainsKey("UserID")) 
			{
				UserPID = ((int)(_dic["UserID"]));
			}
			if (_dic.ContainsKey("Token")) 
			{
				Token = ((int)(_dic["Token"]));
			}
			if (_dic.ContainsKey("Cash")) 
			{
				Cash = ((int)(_dic["Cash"]));
			}
			// Boolean flags go through Convert.ToBoolean, which accepts bool, numbers (nonzero is
			// true) and the strings True and False, while integer fields need a boxed int.
			if (_dic.ContainsKey("IsBillionWeeklyReset")) 
			{
				IsBillionWeeklyReset  = System.Convert.ToBoolean(_dic["IsBillionWeeklyReset"]);
			}
			if (_dic.ContainsKey("RefreshRemainTime")) 
			{
				RefreshRemainTime = ((int)(_dic["RefreshRemainTime"]));
			}
			if (_dic.ContainsKey("StaminaOnOff")) 
			{
				StaminaOnOff  = System.Convert.ToBoolean(_dic["StaminaOnOff"]);
			}
			if (_dic.ContainsKey("PushOnOff")) 
			{
				PushOnOff  = System.Convert.ToBoolean(_dic["PushOnOff"]);
			}
			if (_dic.ContainsKey("Level")) 
			{
				Level = ((int)(_dic["Level"]));
			}
			if (_dic.ContainsKey("IsReviewReward")) 
			{
				IsReviewReward  = System.Convert.ToBoolean(_dic["IsReviewReward"]);
			}
			if (_dic.ContainsKey("IsFacebookLike")) 
			{
				IsFacebookLike  = System.Convert.ToBoolean(_dic["IsFacebookLike"]);
			}
			if (_dic.ContainsKey("IsInviteFriendReward")) 
			{
				IsInviteFriendReward  = System.Convert.ToBoolean(_dic["IsInviteFriendReward"]);
			}
			if (_dic.ContainsKey("IsCouponView")) 
			{
				IsCouponView  = System.Convert.ToBoolean(_dic["IsCouponView"]);
			}
			if (_dic.ContainsKey("SocialPoint")) 
			{
				SocialPoint = ((int)(_dic["SocialPoint"]));
			}
			if (_dic.ContainsKey("AdvertisingStaminaCnt")) 
			{
				AdvertisingStaminaCnt = ((int)(_dic["AdvertisingStaminaCnt"]));
			}
			if (_dic.ContainsKey("AdvertisingGamePlayCnt")) 
			{
				AdvertisingGamePlayCnt = ((int)(_dic["AdvertisingGamePlayCnt"]));
			}
			if (_dic.ContainsKey("RemainUnlockSec")) 
			{
				RemainUnlockSec = ((int)(_dic["RemainUnlockSec"]));
			}
			// Each array key expects a List<object> whose items are Dictionary<string, object>; a
			// value of another type makes tempList null and the Count call throws, and a
			// non-dictionary item fails the cast. An empty list yields an empty array, not null.
			if (_dic.ContainsKey("UserInventory")) 
			{
				List<UserInvenData> list = new List<UserInvenData>();
				List<object> tempList = _dic["UserInventory"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					UserInvenData value = new UserInvenData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				// The array is replaced wholesale, so items from an earlier read are not merged
				// into it.
				UserInventory = list.ToArray();
			}
			if (_dic.ContainsKey("FriendInfo")) 
			{
				List<SimpleFriendData> list = new List<SimpleFriendData>();
				List<object> tempList = _dic["FriendInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					SimpleFriendData value = new SimpleFriendData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				FriendInfo = list.ToArray();
			}
			if (_dic.ContainsKey("UserStageInfo")) 
			{
				List<UserStageData> list = new List<UserStageData>();
				List<object> tempList = _dic["UserStageInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					UserStageData value = new UserStageData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				UserStageInfo = list.ToArray();
			}
			if (_dic.ContainsKey("TotalGainStar")) 
			{
				TotalGainStar = ((int)(_dic["TotalGainStar"]));
			}
			if (_dic.ContainsKey("IsMessageOwn")) 
			{
				IsMessageOwn  = System.Convert.ToBoolean(_dic["IsMessageOwn"]);
			}
			if (_dic.ContainsKey("IsTodayBillionPlay")) 
			{
				IsTodayBillionPlay  = System.Convert.ToBoolean(_dic["IsTodayBillionPlay"]);
			}
			if (_dic.ContainsKey("TodayLottoState")) 
			{
				TodayLottoState = ((int)(_dic["TodayLottoState"]));
			}
			if (_dic.ContainsKey("InviteRewardCount")) 
			{
				InviteRewardCount = ((int)(_dic["InviteRewardCount"]));
			}
			if (_dic.ContainsKey("FreePassRemainTime")) 
			{
				FreePassRemainTime = ((int)(_dic["FreePassRemainTime"]));
			}
			if (_dic.ContainsKey("GMTTime")) 
			{
				GMTTime = ((int)(_dic["GMTTime"]));
			}
			if (_dic.ContainsKey("NotifyRewardInfo")) 
			{
				List<RewardData> list = new List<RewardData>();
				List<object> tempList = _dic["NotifyRewardInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					RewardData value = new RewardData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				NotifyRewardInfo = list.ToArray();
			}
			if (_dic.ContainsKey("EventInfo")) 
			{
				List<EventData> list = new List<EventData>();
				List<object> tempList = _dic["EventInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					EventData value = new EventData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				EventInfo = list.ToArray();
			}
			// Unlike the other lists, this one is not kept on the instance: it rebuilds the
			// area-to-star table held by AccountManager.Instance.
			if (_dic.ContainsKey("UserAreaInfo")) 
			{
				List<object> tempList = _dic["UserAreaInfo"] as List<object>;
				// A non-list value is skipped here, so the shared table keeps its previous
				// contents instead of being cleared.
				if(tempList != null)
				{
					// Cleared before refilling so areas missing from this response do not remain
					// from an earlier read.
					AccountManager.Instance.dicAreaGainedStar.Clear();
					for (int i = 0; i < tempList.Count; ++i)
					{
						Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
						
						// Entries without AreaID are skipped, and one with AreaID must also carry
						// GainStar as a boxed int. For [{AreaID:3, GainStar:12}, {GainStar:5}] the
						// table ends holding only 3 -> 12.
						if(tempDic.ContainsKey("AreaID"))
						{
							int key = (int)tempDic["AreaID"];
							int star = (int)tempDic["GainStar"];
							AccountManager.Instance.dicAreaGainedStar.Add(key,star);
						}
					}
				}
			}
			// The HelpStageLimitCnt key fills HelpStageLimitCount.
			if (_dic.ContainsKey("HelpStageLimitCnt")) 
			{
				HelpStageLimitCount = ((int)(_dic["HelpStageLimitCnt"]));
			}
			// RequestHelpFriendInfo fills ProxyPlayRequestedFriends; unlike the earlier arrays, a
			// non-list value is skipped and the field keeps its prior value.
			if (_dic.ContainsKey("RequestHelpFriendInfo")) 
			{
				List<object> tempList = _dic["RequestHelpFriendInfo"] as List<object>;
				if(tempList != null)
				{
					List<ProxyPlayRequestedFriendData> list = new List<ProxyPlayRequestedFriendData>();
					for (int i = 0; i < tempList.Count; ++i)
					{
						Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
						
						ProxyPlayRequestedFriendData value = new ProxyPlayRequestedFriendData();
						value.ReadData(tempDic);
						
						list.Add(value);
					}
					
					// Assigned only after the whole list is parsed, so a failing item leaves the
					// previous array in place.
					ProxyPlayRequestedFriends = list.ToArray();
				}
			}
			
			// The same guarded pattern is used for the CrossPromotionInfo key, which fills
			// CrossPromoInfo.
			if (_dic.ContainsKey("CrossPromotionInfo")) 
			{
				List<object> tempList = _dic["CrossPromotionInfo"] as List<object>;
				if(tempList != null)
				{
					List<CrossPromotionData> list = new List<CrossPromotionData>();
					for (int i = 0; i < tempList.Count; ++i)
					{
						Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
						
						CrossPromotionData value = new CrossPromotionData();
						value.ReadData(tempDic);
						
						list.Add(value);
					}
					
					CrossPromoInfo = list.ToArray();
				}
			}
		}
	}
}
