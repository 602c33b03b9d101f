/*
 * Reads a continent-move response into two arrays, friend summaries and stage records. After
 * ResBase reads the same dictionary, each array is built by calling ReadData on a fresh item for
 * every list entry.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Http 방식 map 스테이지 클리어.
	/// 대륙의 지도 업데이트를 위한 packet
	/// </summary>
	public class ResMoveContinent : ResBase
	{
		
		public SimpleFriendData[] FriendInfo;
		public UserStageData[] UserStageInfo;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			// A missing key leaves the array as it was (null on a new instance); an empty list
			// gives an empty array, and a value that is not a List<object> makes the Count call
			// throw.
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
		}
	}
}
