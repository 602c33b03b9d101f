/*
 * Reads the social point total, a gift ID and the reward list from a reply after the base
 * ReadData.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace NetCommon
{
	public class ResFriendResponseToUnLock: ResBase
	{
		public int SocialPoint;
		public long GiftID;

		public RewardData[] NotifyRewardInfo;
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("SocialPoint") == true) {
				SocialPoint = (int)_dic["SocialPoint"];
			}

			if (_dic.ContainsKey("GiftID") == true)
			{
				// GiftID is a long, so it goes through Convert.ToInt64, which accepts a boxed int
				// or long. An unboxing (long) cast would reject a boxed int.
				GiftID = Convert.ToInt64(_dic["GiftID"]);
			}
			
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
		}
	}
}
