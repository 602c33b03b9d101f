// 0 = guest and 1 = Facebook, as the LoginType pref is saved.
public enum eLoginType
{
	eLoginType_Guest,
	eLoginType_Facebook,
}

// Version check error codes; 0 is no error.
public enum eVersionCheckErrorCode
{
	eVersionCheckErrorCode_Failed_LowClientVersion = 1,
	eVersionCheckErrorCode_Failed_ClosedServer,
	eVersionCheckErrorCode_Failed_Unknow,
}

/// <summary>
/// Sets of PanelOutGameUI.SlideParts bits (AreaName 1, Top 2, AreaMove 4, ShortcutMenu 8,
/// EventMenu 16, Bottom_Ranking 32) that OutGameUI slides in or out together. The ranking strip
/// (PopupReadyRank_Intro) is the ready popup's: Popup brings it in with the top bar, the map's
/// own sets leave it out.
/// </summary>
public enum OutGameLayerType
{
	Effect_Light = 1,
	Top = 2,
	Popup = 34,
	OutZoom_Popup = 2,
	OutZoom_TopMovArea = 6,
	OutZoom_LeftUI = 16,
	Ready = 29,
	Zoom_NoTopUI = 61,
	Default = 31,
	Main = 31,
	Normal = 31,
	OutGameObject = 63,
	Zoom_AllUI = 31,
}

// Which screen asked LoginManager for the Facebook login.
public enum ETypeCalledUI
{
	eTypeReadyRank,
	eTypeRequestKey,
	eTypeResultSuccess,
}

public enum PrefKeyType
{
	// As PanelPopupOption's comment gives it; TitleScene saves 1 for a Facebook login.
	Login_Local = 1,
}

public enum CurrentUIMode
{
	eSend,
	eAskForStamina,
	eAskForKey,
}

public enum TabType
{
	eFBFriendList,
	eGameFriendList,
}

public enum eBuffEventType
{
	eBuffEventType_GameMoney,
	eBuffEventType_Stamina,
}

public struct ContentCoord
{
	public float x;
	public float y;
}
