/*
 * Shows a cross-promotion banner popup driven by three static fields that callers set before it
 * opens. Start downloads the banner image, shows it, and saves a PNG copy under
 * persistentDataPath/profile. Each time the popup is enabled, it stores a next-show time one day
 * ahead. The connect button blocks input and reports the click to the server; on success it
 * records the app ID and opens the promotion URL, otherwise it shows the error code, and in both
 * cases input returns and the popup closes.
 */
using System.Collections.Generic;
using GalnevexMiniJSON;
using System;
using UnityEngine;

public class PanelPopupPromotion : UIPopupDropAniPanel
{
	#region property

	[SerializeField] private GameObject		m_btnExit;
	[SerializeField] private GameObject		m_btnConnect;

	[SerializeField] UITexture m_tex;

	public static string _PromotionURL = string.Empty;
	public static string _BannerImageURL = string.Empty;
	public static string _AppID = string.Empty;

	#endregion

	#region 초기설정
	void Awake()
	{
		mLayerValue = 134217734;
		CommonDefine.AddClickEventListener(m_btnExit,			new UIEventListener.VoidDelegate(onClickExit));
		CommonDefine.AddClickEventListener(m_btnConnect,		new UIEventListener.VoidDelegate(onClickConnection));
	}

	void Start()
	{
		// _BannerImageURL must be set before Start runs.
		WWWManager.Instance.LoadWWWAsync(_BannerImageURL, OnProfileLoadComplete);
	}

	private void OnProfileLoadComplete(WWWManager.WWWObject wwwObject)
	{
		if(!WWWManager.IsSuccessWWWObject(wwwObject))
			return;

		// A failed download returns earlier, so the texture only becomes visible after a
		// successful load.
		if(m_tex != null)
		{
			m_tex.mainTexture = wwwObject.Texture;
			m_tex.gameObject.SetActive(true);
		}

		saveProfileImageToLocal(_BannerImageURL, wwwObject.Texture);
	}

	public void saveProfileImageToLocal(string profileURL, Texture2D tex)
	{
		// URLs shorter than four characters are skipped; otherwise the file is named after the
		// URL's last path segment.
		if (profileURL == null || profileURL.Length < 4)
			return;

		string filename = System.IO.Path.GetFileName(profileURL);
		string adjustPath = Application.persistentDataPath;
		string docPath = adjustPath + "/profile/";

		string fullPath = docPath + filename;
		
		System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(docPath);
		if (false == d.Exists)
		{
			d.Create();
		}
		
		// The texture is written as PNG bytes, replacing any existing file with the same name.
		byte[] jpgBuffer = tex.EncodeToPNG();
		System.IO.File.WriteAllBytes(fullPath, jpgBuffer);
		jpgBuffer = null;
	}

	void OnEnable()
	{
        DateTime curTime = System.DateTime.Now;
        DateTime nextShowTime = curTime.AddDays(1); // 하루이후
        // A local time one day ahead is saved as a string every time the popup is enabled.
        AccountManager.Instance.SetNextCrossPromotionPopupTime(nextShowTime.ToString());
	}

	void OnDisable()
	{
	}


	#endregion

	#region dragate function
	public void Show()
	{
		UIPopupPanelManager.PlayPopup(this);
	}
	#endregion

	#region 버튼 Event 연동
	private void onClickExit(GameObject go)
	{
		Out();
	}

	private void onClickConnection(GameObject go)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqClickCrossPromotionBanner(OnResClickCrossPromotionBanner);
	}
	#endregion
	
	#region Request Response 처리

	void OnResClickCrossPromotionBanner(bool is_success, int error_code, string response_data)
	{
		// Runs before the success check, so the response must hold a Seed field even when the
		// request fails.
		checkSeed (response_data);

		if(is_success == true)
		{					
			AccountManager.Instance.SetPromotionBundleName(_AppID);
			Application.OpenURL(_PromotionURL);
		}
		else
		{
			PanelPopupMsg pn = GlobalUI.Instance.PopupMsg;
			pn.Show(PanelPopupMsg.PopupMsgType.OneButton, "Error", error_code.ToString());
		}
		InputManager.Instance.Activate(true);
		Out();
	}

	/// <summary>
	/// Compares the server's seed with the stored one. On a mismatch it stores the server value and
	/// returns true; matching seeds return false.
	/// </summary>
	bool checkSeed (string responseData)
	{
		int curSeedValue = AccountManager.Instance.nSeedValue;
		int resSeedValue;
		
		Dictionary<string, object> jsonData = (Dictionary<string, object>)Json.Deserialize(responseData);
		resSeedValue = Convert.ToInt32(jsonData["Seed"]);
		
		// 같다 : 정상
		if (resSeedValue == curSeedValue)
			return false;
		
		// 다르다 : Hack	
		AccountManager.Instance.nSeedValue = resSeedValue;
		
		return true;
	}
	#endregion

	#region 자체함수	
	void FixedUpdate()
	{
		if(isKeydownEscape())
			onClickExit(m_btnExit);
	}
	#endregion
}
