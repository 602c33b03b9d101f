/*
 * Collects the UIDs of friends in ListFriendUIDS, plus a RefreshRemainTime taken from the list
 * entries rather than from the top level of the response.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 스테미너 쿨타임 정보를 받아옴
	/// </summary>
	public class ResSendStamina : ResBase
	{
		
		public int RefreshRemainTime;
		public string[] ToUIDList;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("ListFriendUIDS")) 
			{
				List<string> list = new List<string>();
				List<object> tempList = _dic["ListFriendUIDS"] as List<object>;
				for (int i = 0, cnt = tempList.Count; i < cnt; ++i)
				{
					Dictionary<string, object> tempDic = (Dictionary<string, object>)tempList[i];
					
					if(tempDic.ContainsKey("UID"))
					{
						string value = tempDic["UID"].ToString();
						// Reset for each UID entry, so the result is the last UID entry's value,
						// or -1 if that entry has none; entries without UID change nothing.
						RefreshRemainTime = -1;
						
						if(tempDic.ContainsKey("RefreshRemainTime"))
							RefreshRemainTime = (int)tempDic["RefreshRemainTime"];
						
						list.Add(value);
					}
				}
				ToUIDList = list.ToArray();
			}
		}
	}
}
