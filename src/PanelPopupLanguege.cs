/*
 * Lets the player pick one of five languages and, after a confirmation popup, apply it and reset
 * the scene. Each language button sets m_selectLang to a fixed index, from English 0 to French 4,
 * and moves the check mark to the matching entry in m_sprCheck. OnEnable resets the pick to -1 and
 * shows the check on the current language. OK either reports that nothing changed and closes, or
 * asks for confirmation through the shared message popup, whose callback saves the language in
 * OptionManager and resets the scene.
 */
using UnityEngine;


public class PanelPopupLanguege : UIPopupDropAniPanel
{
	[SerializeField]
	private GameObject		m_btnExit;
	[SerializeField]
	private GameObject		m_btnEnglish;
	[SerializeField]
	private GameObject		m_btnSpanish;
	[SerializeField]
	private GameObject		m_btnKorean;
	[SerializeField]
	private GameObject		m_btnGerman;
	[SerializeField]
	private GameObject		m_btnFrench;
	[SerializeField]
	private GameObject		m_btnOK;
	[SerializeField]
	private GameObject[]	m_sprCheck;

	private OptionManager optMsg = null;
	/// <summary>
	/// -1 means nothing has been picked since the panel was enabled; any other value indexes
	/// chooseLang and m_sprCheck.
	/// </summary>
	private int	m_selectLang = 0;
	
	private void Awake()
	{
		mLayerValue = 0x4001;
		
		optMsg		= OptionManager.Instance;

		CommonDefine.AddClickEventListener(m_btnExit,		onClickExit);
		CommonDefine.AddClickEventListener(m_btnEnglish,	onClickLanguage);
		CommonDefine.AddClickEventListener(m_btnSpanish,	onClickLanguage);
		CommonDefine.AddClickEventListener(m_btnKorean,		onClickLanguage);
		CommonDefine.AddClickEventListener(m_btnGerman,		onClickLanguage);
		CommonDefine.AddClickEventListener(m_btnFrench,		onClickLanguage);
		CommonDefine.AddClickEventListener(m_btnOK,			onClickOK);		
	}
	
	private void Start()
	{
	
	}

	private void OnEnable()
	{
		m_selectLang = -1;
		for( int i = 0; i < m_sprCheck.Length; ++i )
		{
			m_sprCheck[i].SetActive(i == optMsg.CurrentLanguage);
		}

	}

	public void Show ()
	{
		UIPopupPanelManager.PlayPopup( this );
	}

	private void onClickOK(GameObject go)
	{
		// Picking nothing, or the language already in use, shows a notice and closes without
		// asking for confirmation.
		if(m_selectLang == -1 || m_selectLang == optMsg.CurrentLanguage)
		{
			PanelPopupMsg popupMsg = GlobalUI.Instance.PopupMsg;
			popupMsg.Clear ();
			popupMsg.Show ( PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize ( "OK" ), Localization.Localize ( "Popup_Lang_Check_No" ) );
			Out();
			return;
		}

		// The order must match the indices set in onClickLanguage; for example, m_btnGerman sets
		// 3, which selects the fourth key here.
		string[] chooseLang = new string[]{"Popup_Setting_Eng","Popup_Setting_ES","Popup_Setting_Kor","Popup_Setting_Ger","Popup_Setting_Frc"};
		string selectLangString = Localization.Localize(chooseLang[m_selectLang]);

		PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
		popup.Clear ();
		// The no-argument callback reads m_selectLang when confirmed, so the pick must not change
		// while the popup is open.
		popup.SetCallback(onChangeOKCallback);
		popup.Show ( PanelPopupMsg.PopupMsgType.TwoButton, Localization.Localize("Popup_Lang_Check_Title")
		            , Localization.instance.Get("Popup_Lang_Check_Change", selectLangString) );
	
	}

	private void onClickExit(GameObject go)
	{
		Out();
	}

	private void onClickLanguage(GameObject go)
	{
		if(go == m_btnEnglish)
			m_selectLang = 0;
		else if(go == m_btnSpanish)
			m_selectLang = 1;
		else if(go == m_btnKorean)
			m_selectLang = 2;
		else if(go == m_btnGerman)
			m_selectLang = 3;
		else if(go == m_btnFrench)
			m_selectLang = 4;

		for( int i = 0; i < m_sprCheck.Length; ++i)
		{
			// Only the picked entry's check mark stays visible; the others, including the current
			// language's, are hidden.
			m_sprCheck[i].SetActive(i == m_selectLang);
		}
	
	}

	private void onChangeOKCallback()
	{
		optMsg.SetLanguage(m_selectLang);
		// The new language takes effect by resetting the scene right after the choice is saved.
		GlobalUI.Instance.OnResetScene(false, 0f);
	}

	private void FixedUpdate()
	{
		if(isKeydownEscape() == true)
			onClickExit(m_btnExit);
	}

}
