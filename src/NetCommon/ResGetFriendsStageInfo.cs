/*
 * Reads the FriendInfo list after the base ReadData, building one SimpleFriendData per entry in
 * list order. A missing key leaves FriendInfo unchanged.
 */
using System.Collections.Generic;

namespace NetCommon 
{
	public class ResGetFriendsStageInfo: ResBase
	{
		public SimpleFriendData[] FriendInfo;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("FriendInfo") == true)
			{
				List<SimpleFriendData> tmp_list = new List<SimpleFriendData>();

				// Entries must be Dictionary<string, object>, because each is cast before it is
				// passed to SimpleFriendData.ReadData.
				List<object> result_list = _dic["FriendInfo"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					SimpleFriendData obj = new SimpleFriendData();
					obj.ReadData(temp_value);

					tmp_list.Add(obj);
				}
				FriendInfo = tmp_list.ToArray();
			}
		}
	}
}
