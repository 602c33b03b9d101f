/*
 * Reads the FriendsUnlockRequestInfo list into StaminaData entries after the base ReadData, only
 * when the key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResGetFriendsUnlockRequestInfo: ResBase
	{
		public StaminaData[] FriendsUnlockRequestInfo;
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("FriendsUnlockRequestInfo") == true)
			{
				List<StaminaData> _thisList = new List<StaminaData>();

				// A value that is not a List<object> makes "as" return null, so the Count read
				// throws. Entries must also be dictionaries for the cast to succeed.
				List<object> result_list = _dic["FriendsUnlockRequestInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					StaminaData obj = new StaminaData();
					obj.ReadData(temp_value);

					_thisList.Add(obj);
				}
				FriendsUnlockRequestInfo = _thisList.ToArray();
			}
		}
	}
}
