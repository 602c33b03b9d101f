namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 이어하기 비용 계산을 위한 Socket 메세지
	/// </summary>
	public class ResPlayContinue : ResBase
	{
		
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
			// Base fields are read first; a missing Cash or SocialPoint key keeps 0 on a new
			// instance.
			base.ReadData(_dic);
			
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
