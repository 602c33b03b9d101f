/*
 * Parses a friend-invite reply into two arrays, each entry built by a nested class, plus today's
 * and the total invite counts. Both nested ReadData methods also write any Seed key into
 * AccountManager.Instance.nSeedValue, so parsing these lists changes that shared value as a side
 * effect. Entries are read in list order, FriendsInviteInfo before DBRegisterFriendsInfo, so the
 * last entry that carries Seed decides the final value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon 
{
	public class ResGetFriendsInviteInfo: ResBase
	{
		public InviteInfo[] FriendsInviteInfo;

		public RegisterInfo[] DBRegisterFriendsInfo;

		public int TodayInviteCount;
		public int TotalInviteCount;


		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("FriendsInviteInfo") == true)
			{
				List<InviteInfo> temp_list = new List<InviteInfo>();

				List<object> result_list = _dic["FriendsInviteInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					InviteInfo obj = new InviteInfo();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				FriendsInviteInfo = temp_list.ToArray();
			}

			if (_dic.ContainsKey("DBRegisterFriendsInfo") == true)
			{
				List<RegisterInfo> temp_list = new List<RegisterInfo>();

				List<object> result_list = _dic["DBRegisterFriendsInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					RegisterInfo obj = new RegisterInfo();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				DBRegisterFriendsInfo = temp_list.ToArray();
			}

			if (_dic.ContainsKey("TodayInviteCount") == true)
			{
				TodayInviteCount = (int)_dic["TodayInviteCount"];
			}
			if (_dic.ContainsKey("TotalInviteCount") == true)
			{
				TotalInviteCount = (int)_dic["TotalInviteCount"];
			}


		}

		/// <summary>
		/// One invite entry with a friend UID and a remaining-time counter. Unlike the outer class,
		/// it does not call base.ReadData.
		/// </summary>
		public class InviteInfo: BaseData
		{
			public string FriendUID;
			public int RefreshInviteRemainTime;

			public override void ReadData(Dictionary<string, object> _dic)
			{
				if (_dic.ContainsKey("FriendUID") == true)
				{
					FriendUID = (string) _dic["FriendUID"];
				}
				if (_dic.ContainsKey("RefreshInviteRemainTime") == true)
				{
					RefreshInviteRemainTime = (int) _dic["RefreshInviteRemainTime"];
				}

				if (_dic.ContainsKey("Seed") == true)
				{
					// This is an unboxing cast, so Seed must be a boxed int. With entries whose
					// Seed is 5 and then 9, nSeedValue ends as 9.
					int _Seed = (int) _dic["Seed"];
					AccountManager.Instance.nSeedValue = _Seed;
				}
			}
		}

		/// <summary>
		/// A register entry that holds only a friend UID. It also overwrites the shared seed when
		/// Seed is present.
		/// </summary>
		public class RegisterInfo: BaseData
		{
			public string FriendUID;

			public override void ReadData(Dictionary<string, object> _dic)
			{
				if (_dic.ContainsKey("FriendUID") == true)
				{
					FriendUID = (string) _dic["FriendUID"];
				}
				
				if (_dic.ContainsKey("Seed") == true)
				{
					int _Seed = (int) _dic["Seed"];
					AccountManager.Instance.nSeedValue = _Seed;
				}
			}
		}
	}
}
