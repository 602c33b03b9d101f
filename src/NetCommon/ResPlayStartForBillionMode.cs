namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Http 방식 빌리언 스테이지 플레이.
	/// 게임 시작 모드 메세지 리스폰스
	/// </summary>
	public class ResPlayStartForBillionMode : ResBase
	{
		
		public int Stamina;
		public int RefreshRemainTime;
		public int MissionID;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Each key is optional; a missing key leaves the previous value, which is 0 on a new
			// instance.
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("Stamina")) 
			{
				Stamina = ((int)(_dic["Stamina"]));
			}
			if (_dic.ContainsKey("RefreshRemainTime")) 
			{
				RefreshRemainTime = ((int)(_dic["RefreshRemainTime"]));
			}
			if (_dic.ContainsKey("MissionID")) 
			{
				MissionID = ((int)(_dic["MissionID"]));
			}
		}
	}
}
