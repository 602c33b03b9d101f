namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Response를 받으면 RabTime 갱신해주고,
	/// RabTime이 0이면 Rab 구매팝업 보내서 구매 처리
	/// </summary>
	public class ResPrepareBillionStage : ResBase
	{
		
		public RabTimeData[] UserRabTimeInfo;
		public int MissionID;
		public int RefreshResetRemainTime;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Base fields are read first; all three keys are optional.
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("UserRabTimeInfo")) 
			{
				List<RabTimeData> list = new List<RabTimeData>();
				List<object> tempList = _dic["UserRabTimeInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					RabTimeData value = new RabTimeData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				// An empty list gives a zero-length array; a missing key leaves the array null.
				UserRabTimeInfo = list.ToArray();
			}
			if (_dic.ContainsKey("MissionID")) 
			{
				MissionID = ((int)(_dic["MissionID"]));
			}
			if (_dic.ContainsKey("RefreshResetRemainTime")) 
			{
				RefreshResetRemainTime = ((int)(_dic["RefreshResetRemainTime"]));
			}
		}
	}
}
