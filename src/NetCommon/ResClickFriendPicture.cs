/*
 * Reads a reply with a friend UID, two remaining-time counters, a star count and a stamina flag,
 * and sets each only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResClickFriendPicture: ResBase
	{
		public bool StaminaOnOff;
		public int RefreshRemainTime;
		public string FriendUID;
		public int RefreshChokingRemainTime;
		public int FriendGainStar;
		
		
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			// Only the key's presence is checked and its value is never read, so a present key
			// sets true even when the stored value is false.
			if (_dic.ContainsKey("StaminaOnOff") == true)
			{
				StaminaOnOff = true;
			}
			if (_dic.ContainsKey("RefreshRemainTime") == true)
			{
				RefreshRemainTime = (int)_dic["RefreshRemainTime"];
			}
			if (_dic.ContainsKey("FriendUID") == true)
			{
				FriendUID = (string)_dic["FriendUID"];
			}
			if (_dic.ContainsKey("RefreshChokingRemainTime") == true)
			{
				RefreshChokingRemainTime = (int)_dic["RefreshChokingRemainTime"];
			}
			if (_dic.ContainsKey("FriendGainStar") == true)
			{
				FriendGainStar = (int)_dic["FriendGainStar"];
			}
		}
	}
}
