/*
 * Reads a gift ID, an unlock success flag and a stage number from a reply after the base ReadData,
 * each only when its key is present.
 */
using System;
using System.Collections.Generic;

namespace NetCommon 
{
	public class ResReceiveUnlockStageKey: ResBase
	{
		public long GiftID;
		public bool IsSuccessUnlock;
		public int StageNum;

		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("GiftID") == true)
			{
				GiftID = Convert.ToInt64(_dic["GiftID"]);
			}
			if (_dic.ContainsKey("IsSuccessUnlock") == true)
			{
				// Convert.ToBoolean also accepts numbers, where nonzero gives true.
				IsSuccessUnlock = Convert.ToBoolean(_dic["IsSuccessUnlock"]);
			}
			if (_dic.ContainsKey("StageNum") == true)
			{
				StageNum = (int)_dic["StageNum"];
			}
			
		}
	}
}
