/*
 * Reads only a gift ID from a reply after the base ReadData, converting a boxed int or long to
 * long.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace NetCommon
{
	public class ResResponseChoking: ResBase {
		public long GiftID;

		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("GiftID") == true) {
				GiftID = Convert.ToInt64(_dic["GiftID"]);
			}
		}
	}
}
