/*
 * Reads a reply with cash, stamina, a remaining-time counter, a message flag, the inventory list,
 * social points and a gift ID, each only when its key is present, after the base ReadData.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace NetCommon
{
	public class ResReceiveMessage: ResBase {
		public int Cash;
		public int Stamina;
		public int RefreshRemainTime;
		public bool isHaveMessage;
		public UserInvenData[] UserInventory;
		public int SocialPoint;
		public long GiftID;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("Cash") == true) {
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("Stamina") == true) {
				Stamina = (int)_dic["Stamina"];
			}
			if (_dic.ContainsKey("RefreshRemainTime") == true) {
				RefreshRemainTime = (int)_dic["RefreshRemainTime"];
			}
			// The key IsMessageOwn feeds isHaveMessage. The (bool) cast unboxes, so the value must
			// be a boxed bool, not 0 or 1.
			if (_dic.ContainsKey("IsMessageOwn") == true) {
				isHaveMessage = (bool)_dic["IsMessageOwn"];
			}
			if (_dic.ContainsKey("UserInventory") == true) {
				List<UserInvenData> tmp_list = new List<UserInvenData>();
				List<object> result_list = _dic["UserInventory"] as List<object>;
				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					UserInvenData obj = new UserInvenData();
					obj.ReadData(temp_value);

					tmp_list.Add(obj);
				}
				UserInventory = tmp_list.ToArray();
			}
			if (_dic.ContainsKey("SocialPoint") == true) {
				SocialPoint = (int)_dic["SocialPoint"];
			}
			
			if (_dic.ContainsKey("GiftID") == true)
			{
				// Convert.ToInt64 accepts the ID boxed as either an int or a long.
				GiftID = Convert.ToInt64(_dic["GiftID"]);
			}
		}
	}
}
