/*
 * Reads the cash total, the purchase token and the reward list from a reply dictionary after the
 * base ReadData, and sets each field only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon 
{
	public class ResBuyCashStep2: ResBase
	{

		public int Cash;
		public string PurchaseToken;
		public RewardData[] NotifyRewardInfo;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("Cash") == true) {
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("PurchaseToken") == true) {
				PurchaseToken = (string)_dic["PurchaseToken"];
			}
			
			if (_dic.ContainsKey("NotifyRewardInfo") == true)
			{
				List<RewardData> temp_list = new List<RewardData>();

				// The value must be a List<object> of Dictionary<string, object> entries. Each
				// entry becomes a RewardData, and an empty list gives an empty array.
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
