/*
 * Reads the cash total and the reward list from a reply after the base ReadData.
 */
using System.Collections.Generic;

namespace NetCommon 
{
	public class ResDailyScratch: ResBase
	{
		public int Cash;
		public RewardData[] NotifyRewardInfo;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("Cash") == true) {
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("NotifyRewardInfo") == true)
			{
				List<RewardData> temp_list = new List<RewardData>();

				// The value must be a List<object> whose entries are Dictionary<string, object>.
				// Otherwise the Count read or the element cast throws.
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
