/*
 * Holds four purchase receipt strings read from a dictionary. Unlike the reply classes it derives
 * from BaseData, and after the base ReadData each string is copied only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class Resreceipt: BaseData
	{
		public string PurchaseData;
		public string AppID;
		public string ProductID;
		public string Signature;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("PurchaseData") == true)
			{
				PurchaseData = (string) _dic["PurchaseData"];
			}

			if (_dic.ContainsKey("AppID") == true)
			{
				AppID = (string) _dic["AppID"];
			}
			if (_dic.ContainsKey("ProductID") == true)
			{
				ProductID = (string) _dic["ProductID"];
			}
			if (_dic.ContainsKey("Signature") == true)
			{
				Signature = (string) _dic["Signature"];
			}
			
		}
	}
}
