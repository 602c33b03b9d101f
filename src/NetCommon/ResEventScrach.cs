/*
 * Reads an event scratch reply: the cash and social point totals, the scratch state, stage and
 * payment type, the reward item and count, and the inventory list. Wire keys start with "Scratch"
 * while the fields start with "EventScrach", so the key ScratchStage lands in EventScrachStage.
 * Each field is set only when its key is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResEventScrach: ResBase
	{
		public UserInvenData[] UserInventory;
		
		public byte EventScrachState;
		public byte EventScrachPaymentType;
		public int EventScrachStage;
		public int EventScrachRewardItemID;
		public int EventScrachRewardCount;

		public int Cash;
		public int SocialPoint;

		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("Cash") == true) {
				Cash = (int)_dic["Cash"];
			}
			if (_dic.ContainsKey("SocialPoint") == true) {
				SocialPoint = (int)_dic["SocialPoint"];
			}
			
			if (_dic.ContainsKey("ScratchState") == true)
			{
				// Convert.ToByte takes any numeric boxed type but throws OverflowException for
				// values outside 0 to 255, such as 256.
				EventScrachState = Convert.ToByte(_dic["ScratchState"]);
			}
			if (_dic.ContainsKey("ScratchStage") == true)
			{
				// Unlike the byte fields, this and the other int fields use an unboxing cast, so
				// they need exactly a boxed int.
				EventScrachStage = (int) _dic["ScratchStage"];
			}
			if (_dic.ContainsKey("ScratchPaymentType") == true)
			{
				EventScrachPaymentType = Convert.ToByte(_dic["ScratchPaymentType"]);
			}
			if (_dic.ContainsKey("ScratchRewardItemID") == true)
			{
				EventScrachRewardItemID = (int) _dic["ScratchRewardItemID"];
			}
			if (_dic.ContainsKey("ScratchRewardCount") == true)
			{
				EventScrachRewardCount = (int) _dic["ScratchRewardCount"];
			}
			if (_dic.ContainsKey("UserInventory") == true) {
				List<UserInvenData> temp_list = new List<UserInvenData>();

				List<object> result_list = _dic["UserInventory"] as List<object>;

				for (int i = 0, max = result_list.Count; i < max; ++i) {
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					UserInvenData obj = new UserInvenData();
					obj.ReadData(temp_value);

					temp_list.Add(obj);
				}
				UserInventory = temp_list.ToArray();
			}
		}
	}
}
