/*
 * Parses a purchase reply after the base ReadData: the cash and social point totals, the inventory
 * list, and the shop index and sub-index. Each is copied only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResBuyItem: ResBase
	{
		public int Cash;
		public int SocialPoint;
		public UserInvenData[] UserInventory;

		public int ShopIndex;
		public int ShopSubIndex;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("Cash") == true) {
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("SocialPoint") == true) {
				SocialPoint = (int)_dic["SocialPoint"];
			}
			if (_dic.ContainsKey("UserInventory") == true) {
				// Each element is converted by its own UserInvenData.ReadData in list order, and
				// the result replaces the whole UserInventory array. An empty list gives an empty
				// array.
				List<UserInvenData> temp_list = new List<UserInvenData>();

				List<object> result_list = _dic["UserInventory"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					UserInvenData obj = new UserInvenData();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				UserInventory = temp_list.ToArray();
			}
			
			if (_dic.ContainsKey("ShopIndex") == true)
			{
				ShopIndex = (int) _dic["ShopIndex"];
			}
			if (_dic.ContainsKey("ShopSubIndex") == true)
			{
				ShopSubIndex = (int) _dic["ShopSubIndex"];
			}
		}
	}
}
