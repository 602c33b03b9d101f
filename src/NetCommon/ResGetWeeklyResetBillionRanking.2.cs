/*
 * Reads LastWeekMissionID and the UserRabTimeInfo list of RabTimeData entries from a reply after
 * the base ReadData. Each is set only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResGetWeeklyResetBillionRanking: ResBase
	{
		public int LastWeekMissionID;
		public RabTimeData[] UserRabTimeInfo;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("LastWeekMissionID") == true)
			{
				// This is an unboxing cast, so the value must be a boxed int, and a boxed long
				// throws InvalidCastException.
				LastWeekMissionID = (int)_dic["LastWeekMissionID"];
			}

			if (_dic.ContainsKey("UserRabTimeInfo") == true)
			{
				List<RabTimeData> tmp_list = new List<RabTimeData>();

				List<object> result_list = _dic["UserRabTimeInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					RabTimeData obj = new RabTimeData();
					obj.ReadData(temp_value);

					tmp_list.Add(obj);
				}
				UserRabTimeInfo = tmp_list.ToArray();
			}
		}
	}
}
