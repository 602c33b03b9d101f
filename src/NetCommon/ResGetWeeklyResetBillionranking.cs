namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 빌리언 주간 랭킹 초기화 Response
	/// </summary>
	public class ResGetWeeklyResetBillionranking : ResBase
	{
		
		public RabTimeData[] UserRabTimeInfo;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Base fields are read first; a missing key leaves UserRabTimeInfo null, while an
			// empty list gives a zero-length array.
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
				UserRabTimeInfo = list.ToArray();
			}
		}
	}
}
