/*
 * Reads the friend UID and a remaining-time counter from a reply after the base ReadData, and a
 * missing key leaves its field unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon 
{
	public class ResFriendRequestToUnlock: ResBase
	{
		public string FriendUID;
		public int RefreshRemainTime;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("FriendUID") == true)
			{
				FriendUID = (string)_dic["FriendUID"];
			}
			if (_dic.ContainsKey("RefreshRemainTime") == true)
			{
				RefreshRemainTime = (int)_dic["RefreshRemainTime"];
			}			
		}
	}
}
