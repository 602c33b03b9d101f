/*
 * Parses an invite reply that holds two lists (rewards and inventory) and eight scalar fields:
 * stamina, a remaining-time counter, cash, two invite counts, social points, a friend UID and an
 * unlock flag. Each field is set only when its key is present, after the base ReadData, so a reply
 * that carries only some keys leaves the rest unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResInviteFriend: ResBase
	{
		public RewardData[] NotifyRewardInfo;
		public UserInvenData[] UserInventory;
		public int Stamina;
		public int RefreshRemainTime;
		public int Cash;

		public int TodayInviteCount;
		public int TotalInviteCount;
		public int SocialPoint;

		public string FriendUID;
		public bool IsUnlockToInviteFriend;


		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			// Entries become RewardData objects in list order. The whole array is replaced, so an
			// empty list gives an empty array.
			if (_dic.ContainsKey("NotifyRewardInfo") == true)
			{
				List<RewardData> temp_list = new List<RewardData>();

				List<object> result_list = _dic["NotifyRewardInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					RewardData obj = new RewardData();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				NotifyRewardInfo = temp_list.ToArray();
			}
			// Built the same way, with one UserInvenData per dictionary entry.
			if (_dic.ContainsKey("UserInventory") == true)
			{
				List<UserInvenData> temp_list = new List<UserInvenData>();

				List<object> result_list = _dic["UserInventory"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					UserInvenData obj = new UserInvenData();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				UserInventory = temp_list.ToArray();
			}
			if (_dic.ContainsKey("Stamina") == true)
			{
				Stamina = (int)_dic["Stamina"];
			}
			if (_dic.ContainsKey("RefreshRemainTime") == true)
			{
				RefreshRemainTime = (int)_dic["RefreshRemainTime"];
			}
			if (_dic.ContainsKey("Cash") == true)
			{
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("TodayInviteCount") == true)
			{
				TodayInviteCount = (int)_dic["TodayInviteCount"];
			}
			if (_dic.ContainsKey("TotalInviteCount") == true)
			{
				TotalInviteCount = (int)_dic["TotalInviteCount"];
			}
			if (_dic.ContainsKey("SocialPoint") == true)
			{
				SocialPoint = (int)_dic["SocialPoint"];
			}
			if (_dic.ContainsKey("FriendUID") == true)
			{
				FriendUID = (string)_dic["FriendUID"];
			}
			if (_dic.ContainsKey("IsUnlockToInviteFriend") == true)
			{
				// Convert.ToBoolean accepts a boxed bool, a number (nonzero gives true, so 1 is
				// true and 0 is false) or the strings "True" and "False". Any other string throws
				// FormatException.
				IsUnlockToInviteFriend = Convert.ToBoolean(_dic["IsUnlockToInviteFriend"]);
			}
		}
	}
}
