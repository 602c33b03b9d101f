namespace NetCommon
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Message를 통해 상점 구매 프로세스 진행하기
	/// 팝업 구매, 잠금 구매의 경우 ShopItemCode 값 없이
	/// 핑크, 골드 가격과 PopupID값만으로 진행.
	/// ItemID 값에 따라 특정 팝업에 따른 처리를 다르게 해야 함.
	/// </summary>
	public class ResBuyItemFromPopup : ResBase
	{
		
		public byte PopupType;
		public int Cash;
		public int SocialPoint;
		public int Stamina;
		public int MaxStamina;
		public int RefreshRemainTime;
		
		/// <summary>
		/// 패킷 데이터 할당
		/// </summary>
		/// <param name='_dic'>
		/// Parsing된 Packet Data.
		/// </param>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			// Base fields are read first. Each key is optional and keeps its default when absent.
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("PopupType")) 
			{
				// Convert.ToByte throws OverflowException when the value is outside 0 to 255.
				PopupType  = System.Convert.ToByte(_dic["PopupType"]);
			}
			if (_dic.ContainsKey("Cash")) 
			{
				Cash = ((int)(_dic["Cash"]));
			}
			if (_dic.ContainsKey("SocialPoint")) 
			{
				SocialPoint = ((int)(_dic["SocialPoint"]));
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
