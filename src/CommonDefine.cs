/*
 * Collects app-wide constants and static helpers: message template ids and argument keys, store
 * identifiers, server error codes mapped to localized popup text, game phases, and thin wrappers
 * for NGUI buttons, Google Play Games, Google Analytics and camera fitting. Most helpers keep no
 * state. The exceptions are the lazily loaded ExternValue reader, the last parsed popupmessage
 * code and the ratio stored by SubmitScreenRatio. Several helpers do nothing when a precondition
 * fails, such as a null button or a Play Games session that is not signed in.
 */
using UnityEngine;
using System;

public class CommonDefine
{
	#region Define Cash Slide
	public const string	CashslideAppID = "YOUR_CASHSLIDE_APP_ID";

	#endregion

    #region Define Kakao API
    /// <summary>
    /// Message template ids are kept as strings, one for each kind of message the game sends.
    /// </summary>
    public const string TemplateStamina         = "1895"; //스태미나 선물하기
    public const string TemplateIDinviteI       = "1796"; //친구초대
	public const string TemplateIDStaminarequest= "1896"; //스태미나 요청하기
    public const string TemplateIDboast         = "1795"; //1000만 스테이지 완료시 자랑하기
    public const string TemplateIDmillionaireboast = "1794"; //억만장자 도갔을 경우 자랑하기
    public const string TemplateIDkey = "1793"; // 키 선물하기
    public const string TemplateIDkeyreques = "1792"; // 키선물 요청

    public const string Key_PurchaseToken           = "CggI_tXHmwoQAhAD";
    public const string Key_PurchaseReceipt         = "CggI_tXHmwoQAhAE";

    /// <summary>
    /// Argument names filled in when a message template is built.
    /// </summary>
    public const string KeyStamina              = "sender_nick";
    public const string KeyBoastStage           = "stage_number";
    public const string KeyBoastStageRanking    = "stage_rank";
    public const string KeyBoastmillionair      = "clear_time";

    public const string ImageKey = "/send_key.png";
    public const string ImageKeyReques = "/ask_key.png";
    public const string ImageBoast  = "/boast.png";

    //파티트랙전용 
    public const int partyTrackAppID = 0;
    public const string partyTrackAppKey = "YOUR_PARTYTRACK_APP_KEY";
	#endregion

	#region Define Security
	public const string AppID					= "glo.obsato.g100p.mj.AOS";
	public const string GoogleAppKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	public const string StoreTypeString			= "AOS";
	public const string PriceCurrentcy 			= "KRW";

	#endregion

	#region Define Test URL
	public const string TestUrl					= "http://Naver.co.kr";

	public const string StoreURL				= "market://details?id=glo.obsato.g100p.mj.AOS";

	#endregion

	public static string CurrentLanaguage = "Korean";
    private static string url_QBOX = string.Empty;

    /// <summary>
    /// The string is rebuilt on every read, so each access picks up the current player and device
    /// values. Each read also gets a new r from 0 to 999, because integer Random.Range excludes its
    /// upper bound. The same player uid fills both uid and puid.
    /// </summary>
    public static string GetUrlQbox
    {
        get
        {
            url_QBOX = string.Format("uid={0}&pfid={1}&puid={2}&gid={3}&ver={4}&mno={5}&market={6}&os={7}&r={8}"
                            , AccountManager.Instance.GetMainPlayerUID()
                            , "2"
                            , AccountManager.Instance.GetMainPlayerUID()
                            , "100puz.kakao"
                            , ClientVersion.Version
                            , SystemInfo.deviceModel
                            , "and"
                            , SystemInfo.operatingSystem
                            , UnityEngine.Random.Range(0, 1000));
            return url_QBOX;
        }
    }

	public static int _isReviewServer = 0;

    /// <summary>
    /// None marks a call made from outside. The other values follow the statistics and boast
    /// categories named in their comments.
    /// </summary>
    public enum KakaoMsgType
    {
        None		= -1,	// 외부 호출
        AskStamina	= 0,	// [기부금 통계 - 스태미나 요청하기]
        SendStamina = 1,	// [기부금 통계 - 스태미나 선물하기]
        Invite		= 2,	// [기부금 통계 - 친구 초대하기]
        Boast		= 3,	// [자랑하기] 스테이지 클리어
        MillionBoast = 4,	// [자랑하기] 억만장자 모드에서 완료
        AskKey		= 5,
        SendKey		= 6,
    }

	public static PopupMessage popupmessage;
	/// <summary>
	/// GetMessagePopup casts the parsed integer straight onto this enum, so a value not listed here
	/// still casts and falls through to the default text.
	/// </summary>
	public enum PopupMessage
	{
		None = -1,
		NotSupportedInGuestMode = 8,
		Success_Not_Verified = 10,
		
		MAINTENANCE = -9798, // 서버 정검 중입니다.

		KaServerError_Authorized	= -1000,
		Error						= -500,
		KaServerError_Invalid		= -400,
		InvalidToken				= -200,
		PermissionError				= -100,


		InvateTodayOver				= -32,
		InvateLimit					= -31,
		MessageBlock				= -17,
		MessageBlockApp				= -16,		//앱의 자체 알림
		UNSUPPORTED_DEVICE			= -14,		//사용자가 특정 디바이스(IOS)에서 카톡 수신 동의를 하지 않음.
		UnRegistered_User			= -13,
		Invalid_Request				= -12,
		DEACTIVATED					= -11,
		NOT_FOUND					= -10,
	}

	public static string GetMessagePopup(string error)
	{
		// Convert.ToInt32 throws on a non-numeric string and returns 0 for null. The parsed code
		// is also stored in the static popupmessage for later readers.
		popupmessage = (PopupMessage)System.Convert.ToInt32(error);
		string Popupmassage = string.Empty;

		switch (popupmessage)
		{
			case PopupMessage.DEACTIVATED:
				Popupmassage = Localization.Localize("eErrorCode_Failed_HaveUnRegistrationPenalty");
				break;

			case PopupMessage.InvateLimit:
				Popupmassage = Localization.Localize("Popup_InvateLimit_Data");
				break;

			case PopupMessage.InvateTodayOver:
				Popupmassage = Localization.Localize("Popup_InvateLimit_TodayQuarter");
				break;

			case PopupMessage.MAINTENANCE:
				Popupmassage = Localization.Localize("Popup_Server_under_maintenance");
				break;

			case PopupMessage.MessageBlock:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Block");
				break;

			// The app-level block code shows the same text as the user-level block code.
			case PopupMessage.MessageBlockApp:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Block");
				break;

			case PopupMessage.NOT_FOUND:
				Popupmassage = Localization.Localize("Popup_NOT_FOUND");
				break;

			case PopupMessage.Success_Not_Verified:
				Popupmassage = Localization.Localize("Popup_Success_Not_Verified");
				break;

			case PopupMessage.UNSUPPORTED_DEVICE:
				Popupmassage = Localization.Localize("Popup_KaKaoMessage_Invate_Block");
				break;

			// Both server error codes share one message.
			case PopupMessage.KaServerError_Authorized:
			case PopupMessage.KaServerError_Invalid:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_KaServerError");
				break;

			case PopupMessage.InvalidToken:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_InvalidToke");
				break;

			case PopupMessage.PermissionError:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Permission");
				break;

			case PopupMessage.UnRegistered_User:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Unregistered");
				break;

			case PopupMessage.Invalid_Request:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Invalid");
				break;

			// Covers every code without its own case, including None, Error and MAINTENANCE's
			// neighbours such as NotSupportedInGuestMode.
			default:
				Popupmassage = Localization.Localize("Popup_KakaoMessage_Error");
				break;

		}

		return Popupmassage;
	}


	#region GLOVAL GAME STEAT MANAGER

	public enum Phase
	{
		None = -1,
		Initialize,	
		Worldmap,
		Play,
		TempStageSelect,
	}

	#endregion

	#region AOS Data PATH

	/// <summary>
	/// temporaryCachePath is a per-app cache folder that the system may empty, so the bundle read
	/// from it can be absent.
	/// </summary>
	public static string dataPath
	{
		get
		{
			return Application.temporaryCachePath;
		}
	}
	#endregion

	#region BUTTON

	/// <summary>
	/// Handlers are added, not replaced, so calling this twice for one object registers the
	/// delegate twice.
	/// </summary>
	public static void AddClickEventListener(GameObject go, UIEventListener.VoidDelegate delegateFunction)
	{
		if (go != null)
		{
			UIEventListener.Get(go).onClick += delegateFunction;
		}
	}
	#endregion

	#region AOS Common Pack Data Bundle

	private static KeyTextReader m_externValue = null;

	/// <summary>
	/// Loaded on first access and then reused. If the bundle file cannot be opened, the field stays
	/// null, this getter returns null, and the next access tries again.
	/// </summary>
	public static KeyTextReader ExternValue
	{
		get
		{
			if (m_externValue == null)
			{
				AssetBundle bundle = AssetBundle.CreateFromFile(dataPath + "/commonData.ab");
				if (bundle != null)
				{
					TextAsset ta = new TextAsset();
					ta = bundle.Load("ExternValue.txt") as TextAsset;
					// Unload(false) releases the bundle but keeps the text asset already loaded
					// from it usable.
					bundle.Unload(false);

					m_externValue = new KeyTextReader(ta);
				}
			}

			return m_externValue;
		}
	}

	#endregion

	#region GOOGLE PLAY SERVICE

    /// <summary>
    /// Scores and achievements are dropped silently while not signed in; nothing is queued for
    /// later.
    /// </summary>
    public static void SendLeaderboardScore(int index , long point , bool isCurrency)
	{
		if(GooglePlayGame.Instance.Authenticated)
		{
			GooglePlayGame.Instance.SetLeaderboardScore(index , point, isCurrency);
		}
	}

	public static void SendAchievementPoint(Defines.AchieveType type , int addpoint, Defines.AchieveType nextStep = default(Defines.AchieveType))
	{
		if(GooglePlayGame.Instance.Authenticated)
		{
			GooglePlayGame.Instance.SetAchievementPoint(type, addpoint, nextStep);
		}
	}
	
	public static void SendAchievementComplete(Defines.AchieveType type)
	{
		if(GooglePlayGame.Instance.Authenticated)
		{
			GooglePlayGame.Instance.SetAchievementComplete(type);
		}
	}

	/// <summary>
	/// Unlike the senders above, this asks without checking sign-in first.
	/// </summary>
	public static bool isAchievementComplete(Defines.AchieveType type)
	{
		return GooglePlayGame.Instance.isAchievementComplete(type);
	}

	#endregion

	#region NGUI BUTTON

	public static void SetButtonEnable(GameObject but, bool isEnable)
	{
		if(but == null) { return; }
		
	  // A disabled button is shown by tinting every child sprite grey; enabling tints them back to
	  // white.
	  UISprite[]  spriteobj = but.GetComponentsInChildren<UISprite>();
		foreach (UISprite butnsprite in spriteobj)
		{
			butnsprite.color = (isEnable) ? Color.white : Color.gray;
		}

		// GetComponentInChildren searches the object itself first and then its children, returning
		// the first collider it finds.
		BoxCollider boxcol = but.GetComponentInChildren<BoxCollider>();
		if (boxcol != null)
		{
			boxcol.enabled = isEnable;
		}

		//자기 자신도 비활성화.
		BoxCollider selfBoxcol = but.GetComponent<BoxCollider>();
		if (selfBoxcol != null)
		{
			selfBoxcol.enabled = isEnable;
		}

	}

	#endregion

	#region GoogleAnalytics Event

	public static void SendGoogleAnalyticsEvent(string strCategory, string strAction)
	{
		// Each category gets an AOS_ prefix, so "Shop" becomes "AOS_Shop". Each event is
		// dispatched at once instead of batched.
		strCategory = "AOS_" + strCategory;
		GAEvent evt = new GAEvent(strCategory, strAction);
		GoogleAnalytics.Instance.Add(evt);
		GoogleAnalytics.Instance.Dispatch();
	}

	public static void SendGoogleAnalyticsEvent(string strCategory, string strAction, string strLabel)
	{
		strCategory = "AOS_" + strCategory;
		GAEvent evt = new GAEvent(strCategory, strAction, strLabel);
		GoogleAnalytics.Instance.Add(evt);
		GoogleAnalytics.Instance.Dispatch();
	}

	#endregion

	#region AOS scrren ratio

	static float target_screen_ratio = 1.5f;
	static float aspect_cameraratio = 1;

	/// <summary>
	/// Example with a 1080x1920 portrait screen: 1920/1080 ≈ 1.78 is above 1.5, so
	/// aspect_cameraratio ≈ 1.19. Cameras on the three GUI3D layers multiply their field of view by
	/// that factor, and every other camera gets orthographicSize set to that ratio. Screens at or
	/// below 1.5 leave every camera untouched.
	/// </summary>
	public static void SubmitScreenRatio(Camera[] cameras)
	{
		float screen_ratio = ( (float)Screen.height ) / Screen.width;
		if ( screen_ratio < target_screen_ratio ) { return; }

		aspect_cameraratio = screen_ratio / target_screen_ratio;
		
		foreach(Camera cam in cameras)
		{
			if(cam == null ) { continue; }

			// NameToLayer returns -1 for an unknown layer name, so a missing layer never matches
			// and that camera takes the orthographic branch.
			if(cam.gameObject.layer == LayerMask.NameToLayer("GUI3DBack") ||
			   cam.gameObject.layer == LayerMask.NameToLayer("GUI3DViewportBack") ||
			   cam.gameObject.layer == LayerMask.NameToLayer("GUI3DViewport"))
			{
				cam.fieldOfView *= aspect_cameraratio;
			}
			else
			{
				cam.orthographicSize = aspect_cameraratio;
			}
		}
	}

	#endregion
}
