/*
 * Reads the FriendsStaminaInfo list into a StaminaData array after the base ReadData, one element
 * per entry in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResGetFriendsStaminaChokingInfo: ResBase
	{
		public StaminaData[] FriendsStaminaInfo;
		
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("FriendsStaminaInfo") == true)
			{
				List<StaminaData> tmp_list = new List<StaminaData>();

				List<object> result_list = _dic["FriendsStaminaInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					StaminaData obj = new StaminaData();
					obj.ReadData(temp_value);

					tmp_list.Add(obj);
				}
				// The new array replaces any earlier one. An empty list gives an empty array,
				// while a missing key keeps the old value.
				FriendsStaminaInfo = tmp_list.ToArray();
			}
		}
	}
}
