namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 친구들에게 보낼 스타미나 채워줬는지 여부 알려주기.
	/// 보낼 거리가 몇개 남았는지 알려줌.
	/// </summary>
	public class ResGetFriendsStaminaInfo : ResBase
	{
		
		public StaminaData[] FriendsStaminaInfo;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Base fields are read first; a missing key leaves the array null, while an empty list
			// gives a zero-length array.
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("FriendsStaminaInfo")) 
			{
				List<StaminaData> list = new List<StaminaData>();
				// A non-list value makes tempList null, and reading Count then throws.
				List<object> tempList = _dic["FriendsStaminaInfo"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					StaminaData value = new StaminaData();
					value.ReadData(tempDic);
					
					list.Add(value);
				}
				FriendsStaminaInfo = list.ToArray();
			}
		}
	}
}
