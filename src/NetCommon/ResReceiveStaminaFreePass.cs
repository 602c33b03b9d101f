/*
 * Reads a gift ID and the free-pass remaining time after the base ReadData. The ID goes through
 * Convert.ToInt64, so a boxed int or long both work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResReceiveStaminaFreePass: ResBase
	{
		public long GiftID;
		public int FreePassRemainTime;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("GiftID") == true)
			{
				GiftID = Convert.ToInt64(_dic["GiftID"]);
			}
			if (_dic.ContainsKey("FreePassRemainTime") == true)
			{
				FreePassRemainTime = (int)_dic["FreePassRemainTime"];
			}

		}
	}
}
