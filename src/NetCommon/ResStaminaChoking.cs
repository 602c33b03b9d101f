/*
 * Reads a stamina cooldown and a list of friend UIDs; the top-level RefreshRemainTime is read
 * first and can then be overwritten by list entries.
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 스테미너 보내기 쿨타임 정보를 받아옴
	/// </summary>
	public class ResStaminaChoking : ResBase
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
			
			if (_dic.ContainsKey("RefreshRemainTime")) 
			{
				RefreshRemainTime = ((int)(_dic["RefreshRemainTime"]));
			}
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
						
						list.Add(value);
					}
					
					// Checked even when UID is missing, so the last entry that has a time wins: a
					// top-level value of 300 with entries {UID a, 120} and {60} gives ToUIDList
					// [a] and a time of 60.
					if(tempDic.ContainsKey("RefreshRemainTime")) 
						RefreshRemainTime = ((int)(tempDic["RefreshRemainTime"]));
				}
				ToUIDList = list.ToArray();
			}
		}
	}
}
