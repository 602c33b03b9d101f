/*
 * Reads two flags and three advertising counters from a reply after the base ReadData. Each field
 * changes only when its key is present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetCommon
{
	public class ResRewardAdvertising: ResBase
	{
		public bool IsMessageOwn;
		public bool IsSuccessUnlock;
		public int AdvertisingUnlockCnt;
		public int AdvertisingStaminaCnt;
		public int AdvertisingGamePlayCnt;
		
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);

			if (_dic.ContainsKey("IsMessageOwn") == true)
			{
				// These are unboxing casts, so flags must be boxed bools and counters boxed ints.
				// A flag sent as 1 throws InvalidCastException.
				IsMessageOwn = (bool)_dic["IsMessageOwn"];
			}
			if (_dic.ContainsKey("IsSuccessUnlock") == true)
			{
				IsSuccessUnlock = (bool)_dic["IsSuccessUnlock"];
			}
			if (_dic.ContainsKey("AdvertisingUnlockCnt") == true)
			{
				AdvertisingUnlockCnt = (int)_dic["AdvertisingUnlockCnt"];
			}
			if (_dic.ContainsKey("AdvertisingStaminaCnt") == true)
			{
				AdvertisingStaminaCnt = (int)_dic["AdvertisingStaminaCnt"];
			}
			if (_dic.ContainsKey("AdvertisingGamePlayCnt") == true)
			{
				AdvertisingGamePlayCnt = (int)_dic["AdvertisingGamePlayCnt"];
			}
		}
	}
}
