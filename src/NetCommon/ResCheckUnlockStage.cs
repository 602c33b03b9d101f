/*
 * Fills a stage-unlock result from a parsed packet dictionary. ResBase reads the same dictionary
 * first, then each field is copied only when its key is present, so a missing key leaves the field
 * at its current value (the type default on a new instance).
 */
namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// 잠긴 스테이지 강제 언락 성공여부 체크하기
	/// </summary>
	public class ResCheckUnlockStage : ResBase
	{
		
		public bool IsSuccessUnlock;
		public int UnlockInviteCount;
		public int UnlockRequestFriend;
		public int UnlockBuyItem;
		/// <summary>
		/// These are read with a string cast: a null value stays null, and any non-string value
		/// throws InvalidCastException.
		/// </summary>
		public string ResponseUID1;
		public string ResponseUID2;
		public string ResponseUID3;
		public int Stamina;
		public int MaxStamina;
		public int RefreshRemainTime;
		public int RemainUnlockSec;
		public int AdvertisingUnlockCnt;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("AdvertisingUnlockCnt")) 
			{
				// The (int) casts here unbox, so the stored object must be a boxed int; a long or
				// double in the dictionary throws, unlike the Convert.ToBoolean call used for
				// IsSuccessUnlock.
				AdvertisingUnlockCnt = ((int)(_dic["AdvertisingUnlockCnt"]));
			}
			if (_dic.ContainsKey("RemainUnlockSec")) 
			{
				RemainUnlockSec = ((int)(_dic["RemainUnlockSec"]));
			}
			if (_dic.ContainsKey("IsSuccessUnlock")) 
			{
				// Convert.ToBoolean also accepts numbers, so 1 becomes true and 0 becomes false.
				IsSuccessUnlock  = System.Convert.ToBoolean(_dic["IsSuccessUnlock"]);
			}
			if (_dic.ContainsKey("UnlockInviteCount")) 
			{
				UnlockInviteCount = ((int)(_dic["UnlockInviteCount"]));
			}
			if (_dic.ContainsKey("UnlockRequestFriend")) 
			{
				UnlockRequestFriend = ((int)(_dic["UnlockRequestFriend"]));
			}
			if (_dic.ContainsKey("UnlockBuyItem")) 
			{
				UnlockBuyItem = ((int)(_dic["UnlockBuyItem"]));
			}
			if (_dic.ContainsKey("ResponseUID1")) 
			{
				ResponseUID1 = ((string)(_dic["ResponseUID1"]));
			}
			if (_dic.ContainsKey("ResponseUID2")) 
			{
				ResponseUID2 = ((string)(_dic["ResponseUID2"]));
			}
			if (_dic.ContainsKey("ResponseUID3")) 
			{
				ResponseUID3 = ((string)(_dic["ResponseUID3"]));
			}
			if (_dic.ContainsKey("Stamina")) 
			{
				Stamina = ((int)(_dic["Stamina"]));
			}
			if (_dic.ContainsKey("MaxStamina")) 
			{
				MaxStamina = ((int)(_dic["MaxStamina"]));
			}
			if (_dic.ContainsKey("RefreshRemainTime")) 
			{
				RefreshRemainTime = ((int)(_dic["RefreshRemainTime"]));
			}
		}
	}
}
