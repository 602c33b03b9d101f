/*
 * Turns server response dictionaries into typed fields for three responses: a help-request friend
 * list with stamina data, a battle start with stamina data, and a push notification setting. Each
 * ReadData calls base.ReadData first, then copies only the keys that are present, so an absent key
 * leaves the field at its default.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace NetCommon
{
	/// <summary>
	/// 強者との戦い:フレンドをリクエストしてヘルプ依頼するレスポンスクラス
	/// </summary>
	public class ResFriendRequestHelpStoryMode : ResBase
	{
		public int stamina;						// スタミナ
		public int RefreshRemainTime;				// タイマー残り時間
		public List<string> listFriendUIDs = new List<string>();	// フレンドUIDリスト
		/// <summary>
		/// 強者との戦い:助太刀可能回数
		/// </summary>
		public int HelpStageLimitCount;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ResFriendRequestHelpStoryMode()
		{}
		/// <summary>
		/// 解析メソッド
		/// </summary>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			// Direct casts expect boxed ints; any other boxed type throws InvalidCastException.
			if (_dic.ContainsKey("Stamina")) 		stamina = (int)_dic["Stamina"];					// スタミナ
			if (_dic.ContainsKey("RefreshRemainTime")) 		RefreshRemainTime = (int)_dic["RefreshRemainTime"];				// 次のスタミナ回復までの時間(秒数)
			
			// フレンド情報取得
			if (_dic.ContainsKey("FriendInfo"))
			{
				List<object> _list = _dic["FriendInfo"] as List<object>;
				for (int i = 0, max = _list.Count; i < max; i++)
				{
					// Null entries are skipped, as are entries without a "UID" key.
					if(_list[i] != null)
					{
						Dictionary<string,object> _json = (Dictionary<string,object>)_list[i];
						if (_json.ContainsKey("UID"))
						{
							// ToString keeps the UID as text even when the JSON value is numeric;
							// UIDs are appended to the existing list, so a second ReadData call
							// adds to the earlier ones.
							listFriendUIDs.Add(_json["UID"].ToString());
						}
					}
				}
			}
			
			
			//強者との戦い:助太刀可能回数
			if (_dic.ContainsKey("HelpStageLimitCnt")) HelpStageLimitCount = (int)_dic["HelpStageLimitCnt"];

		}
		
	}
	
	/// <summary>
	/// 強者との戦い:バトル開始を伝えるレスポンスクラス
	/// </summary>
	public class ResPlayStartForHelpPlayMode : ResBase
	{
		public int Stamina;						// スタミナ
		public int RefreshRemainTime;				// タイマー残り時間
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ResPlayStartForHelpPlayMode()
		{}
		/// <summary>
		/// 解析メソッド
		/// </summary>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			if (_dic.ContainsKey("Stamina")) 				Stamina = (int)_dic["Stamina"];					// スタミナ
			if (_dic.ContainsKey("RefreshRemainTime")) 		RefreshRemainTime = (int)_dic["RefreshRemainTime"];				// 次のスタミナ回復までの時間(秒数)

		}
		
	}
	public class ResIsPushOnOff : ResBase
	{
		public bool isPushOnOff;						// プッシュ通知設定

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ResIsPushOnOff()
		{
		}
		/// <summary>
		/// 解析メソッド
		/// </summary>
		public override void ReadData(Dictionary<string, object> _dic)
		{
			base.ReadData(_dic);
			
			// If "PushOnOff" is missing, isPushOnOff keeps its earlier value, which is false on a
			// new instance.
			if (_dic.ContainsKey("PushOnOff")) 				isPushOnOff = (bool)_dic["PushOnOff"];			// プッシュ通知設定
			
		}
		
	}

}
