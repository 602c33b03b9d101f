/*
 * Fills a reply object from a decoded key/value dictionary. After the base ReadData runs, each
 * known key that is present overwrites its field, and a missing key leaves its field as it was.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace NetCommon
{
	public class ResBoastToFriend: ResBase	{
		public int SocialPoint;
		public RewardData[] NotifyRewardInfo;
		public byte BoastType;

		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("SocialPoint") == true) {
				SocialPoint = (int)_dic["SocialPoint"];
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
			
			if (_dic.ContainsKey("BoastType") == true)
			{
				// Convert.ToByte accepts any numeric boxed type, but it throws OverflowException
				// outside 0 to 255, for example for 300.
				BoastType = Convert.ToByte(_dic["BoastType"]);
			}
		}
	}
}
