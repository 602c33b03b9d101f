/*
 * Reads the message box from a reply: each list entry becomes a GiftData filled by the nested
 * ReadData, and the results form UserMessageBox in list order. GiftData copies the item, sender,
 * tab, event, expiration, payment and comment fields. It also writes any Seed key to
 * AccountManager.Instance.nSeedValue, so a box with several seeded entries leaves the last one's
 * seed there.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace NetCommon
{
	public class ResOpenMessages: ResBase
	{
		public GiftData[] UserMessageBox;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("UserMessageBox") == true)
			{
				List<GiftData> tmp_list = new List<GiftData>();
				List<object> result_list = _dic["UserMessageBox"] as List<object>;
				for (int i = 0, max = result_list.Count; i < max; ++i)
				{
					Dictionary<string, object> temp_value = (Dictionary<string, object>)result_list[i];
					GiftData obj = new GiftData();
					obj.ReadData(temp_value);

					tmp_list.Add(obj);
				}
				UserMessageBox = tmp_list.ToArray();
			}
		}

		/// <summary>
		/// One message entry. It does not call base.ReadData, so only the keys below are read.
		/// </summary>
		public class GiftData: BaseData
		{
			public long GiftID;
			public int ItemID;
			public int ItemCount;
			public string GiftSenderUID;
			public int MessageTabType;
			public int EventType;
			public int ExpirationType;
			public int ExpirationTime;
			public int PaymentType;
			public string ExtraComments;

			public override void ReadData(Dictionary<string, object> _dic)
			{
				if (_dic.ContainsKey("GiftID") == true)
				{
					// Convert.ToInt64 lets GiftID arrive as a boxed int or long. The int fields
					// below use unboxing casts and need exactly a boxed int.
					GiftID = Convert.ToInt64(_dic["GiftID"]);
					
				}
				if (_dic.ContainsKey("ItemID") == true)
				{
					ItemID = (int)_dic["ItemID"];
				}
				if (_dic.ContainsKey("ItemCount") == true)
				{
					ItemCount = (int)_dic["ItemCount"];
				}
				if (_dic.ContainsKey("GiftSenderUID") == true)
				{
					GiftSenderUID = (string)_dic["GiftSenderUID"];
				}
				if (_dic.ContainsKey("MessageTabType") == true)
				{
					MessageTabType = (int)_dic["MessageTabType"];
				}
				if (_dic.ContainsKey("EventType") == true)
				{
					EventType = (int)_dic["EventType"];
				}
				if (_dic.ContainsKey("ExpirationType") == true)
				{
					ExpirationType = (int)_dic["ExpirationType"];
				}
				if (_dic.ContainsKey("ExpirationTime") == true)
				{
					ExpirationTime = (int)_dic["ExpirationTime"];
				}
				if (_dic.ContainsKey("PaymentType") == true)
				{
					PaymentType = (int)_dic["PaymentType"];
				}
				if (_dic.ContainsKey("ExtraComments") == true)
				{
					ExtraComments = (string)_dic["ExtraComments"];
				}
				if (_dic.ContainsKey("Seed") == true)
				{
					// This is shared state, and each seeded entry overwrites the previous seed.
					int _Seed = (int)_dic["Seed"];
					AccountManager.Instance.nSeedValue = _Seed;
				}
			}
		}
	}
}
