namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Http 방식 빌리언 스테이지 플레이.
	/// 게임 결과 모드 메세지 리스폰스
	/// </summary>
	public class ResPlayEndForBillionMode : ResBase
	{
		
		public RewardData[] NotifyRewardInfo;
		public int Cash;
		public int SocialPoint;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Base fields are read first. A missing reward key leaves NotifyRewardInfo null rather
			// than empty.
			base.ReadData(_dic);
			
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
				// An empty list still gives a zero-length array.
				NotifyRewardInfo = list.ToArray();
			}
			if (_dic.ContainsKey("Cash")) 
			{
				Cash = ((int)(_dic["Cash"]));
			}
			if (_dic.ContainsKey("SocialPoint")) 
			{
				SocialPoint = ((int)(_dic["SocialPoint"]));
			}
		}
	}
}
