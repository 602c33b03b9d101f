/*
 * Copies the purchase token and product ID strings from a reply dictionary after the base
 * ReadData, and a missing key leaves its field unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon { 
	public class ResBuyCashStep1: ResBase {
	
		public string PurchaseToken;
		public string ProductID;
		
		public override void ReadData(Dictionary<string, object> _dic) {
			base.ReadData(_dic);

			if (_dic.ContainsKey("PurchaseToken") == true) {
				PurchaseToken = (string)_dic["PurchaseToken"];
			}
			if (_dic.ContainsKey("ProductID") == true) {
				ProductID = (string)_dic["ProductID"];
			}
		}
	}
}
