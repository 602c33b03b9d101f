/*
 * Reads the pre-stage response: a friend list whose entries also push a Seed value into
 * AccountManager.Instance, and proxy-play results that are read only behind a chain of flags. The
 * nested FriendData parses each list entry without calling a base ReadData.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 스테이지 시작 전 패킷
	/// </summary>
	public class ResPrepareStage : ResBase
	{
		
		public FriendData[] FriendInfo;

		public int StageIDClearedByProxyPlay;
		public int GainedMoneyByProxyPlay;
		public int GainStarByProxyPlayCleared;
		public bool IsStageClearForFriend;
		public bool IsMessageHasHelpStage;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("FriendInfo")) 
			{
				List<FriendData> list = new List<FriendData>();
				List<object> tempList = _dic["FriendInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					FriendData value = new FriendData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				FriendInfo = list.ToArray();
			}
			if (_dic.ContainsKey("IsStageClearForFriend")) 
			{
				IsStageClearForFriend  = System.Convert.ToBoolean(_dic["IsStageClearForFriend"]);

				// IsMessageForResponsHelpStageOwn is looked at only when IsStageClearForFriend is
				// present, so without that key both flags and the three proxy values stay unset.
				if (_dic.ContainsKey("IsMessageForResponsHelpStageOwn"))
				{
					IsMessageHasHelpStage = System.Convert.ToBoolean (_dic ["IsMessageForResponsHelpStageOwn"]);
				}

				// Either flag opens this block. With IsStageClearForFriend false and the
				// help-message flag true, StageNum, GainMoney and GainStar are still read; these
				// use Convert.ToInt32, so numbers that are not boxed ints are accepted.
				if(IsStageClearForFriend || IsMessageHasHelpStage)
				{
					if (_dic.ContainsKey("StageNum")) 
					{
						StageIDClearedByProxyPlay = System.Convert.ToInt32 (_dic ["StageNum"]);
					}

					if (_dic.ContainsKey("GainMoney")) 
					{
						GainedMoneyByProxyPlay = System.Convert.ToInt32 (_dic ["GainMoney"]);
					}

					if (_dic.ContainsKey("GainStar")) 
					{
						GainStarByProxyPlayCleared = System.Convert.ToInt32 (_dic ["GainStar"]);									
					}
				}
			}
		}
		
		public class FriendData : BaseData
		{
			
			public string FriendUID;
			public int StageGold;
			public bool StaminaOnOff;
			
			/// <summary>
			/// 패킷 데이터 할당
			/// </summary>
			/// <param name='_dic'>
			/// Parsing된 Packet Data.
			/// </param>
			public override void ReadData(Dictionary<string, object> _dic)
			{
				if (_dic.ContainsKey("FriendUID")) 
				{
					FriendUID = ((string)(_dic["FriendUID"]));
				}
				if (_dic.ContainsKey("StageGold")) 
				{
					StageGold = ((int)(_dic["StageGold"]));
				}
				if (_dic.ContainsKey("StaminaOnOff")) 
				{
					StaminaOnOff  = System.Convert.ToBoolean(_dic["StaminaOnOff"]);
				}
				
				// Every friend entry carrying Seed overwrites the shared nSeedValue, so with seeds
				// 7 then 9 it ends as 9.
				if (_dic.ContainsKey("Seed")) 
				{
					int seed = ((int)(_dic["Seed"]));
					AccountManager.Instance.nSeedValue = seed;
					ReceivedSeedValue = seed;
				}
			}
		}
	}
}
