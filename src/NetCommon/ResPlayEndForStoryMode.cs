/*
 * Copies a story-mode play result from the parsed dictionary: player totals such as stamina, cash
 * and stars become scalars, and the reward and inventory lists are turned into arrays. Each key is
 * optional and read independently, so the order of the blocks does not matter and an absent key
 * leaves its field unchanged.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Http 방식 스테이지 플레이.
	/// 게임 결과 모드 메세지 리스폰스
	/// </summary>
	public class ResPlayEndForStoryMode : ResBase
	{
		
		public int Level;
		public int GainMoney;
		public bool IsStaminaRefresh;
		public int Stamina;
		public int RefreshRemainTime;
		public int Cash;
		public int SocialPoint;
		public int TotalGainStar;
		public int AreaGainMoney;

		/// <summary>
		/// Both arrays are assigned only after their whole list parses, so a bad entry leaves the
		/// earlier array in place.
		/// </summary>
		public RewardData[] NotifyRewardInfo;
		public UserInvenData[] UserInventory;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			// Integer fields are unboxed with (int) and need a boxed int in the dictionary; only
			// IsStaminaRefresh uses Convert and tolerates other types, with 1 read as true.
			if (_dic.ContainsKey("Level")) 
			{
				Level = ((int)(_dic["Level"]));
			}
			if (_dic.ContainsKey("GainMoney")) 
			{
				GainMoney = ((int)(_dic["GainMoney"]));
			}
			if (_dic.ContainsKey("IsStaminaRefresh")) 
			{
				IsStaminaRefresh  = System.Convert.ToBoolean(_dic["IsStaminaRefresh"]);
			}
			if (_dic.ContainsKey("Stamina")) 
			{
				Stamina = ((int)(_dic["Stamina"]));
			}
			if (_dic.ContainsKey("RefreshRemainTime")) 
			{
				RefreshRemainTime = ((int)(_dic["RefreshRemainTime"]));
			}
			if (_dic.ContainsKey("Cash")) 
			{
				Cash = ((int)(_dic["Cash"]));
			}
			if (_dic.ContainsKey("SocialPoint")) 
			{
				SocialPoint = ((int)(_dic["SocialPoint"]));
			}
			if (_dic.ContainsKey("TotalGainStar")) 
			{
				TotalGainStar = ((int)(_dic["TotalGainStar"]));
			}
			if (_dic.ContainsKey("AreaGainMoney")) 
			{
				AreaGainMoney = ((int)(_dic["AreaGainMoney"]));
			}
			// Each list item must be a Dictionary<string, object>; it is handed to a new
			// RewardData, whose ReadData picks out its own keys.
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
				UserInventory = list.ToArray();
			}
		}
	}
}
