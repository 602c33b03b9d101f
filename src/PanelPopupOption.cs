/*
 * Runs the options popup: music, effect and push toggles, plus language, account, coupon, customer
 * counsel and external links. Awake caches OptionManager, shows the player ID, wires the buttons
 * to OnBtnClick (customer counsel gets its own handler) and caches each toggle button's child
 * sprite. Show and the toggle branches keep those sprites in step with OptionManager's on/off
 * flags. EnableUserGUI decides whether the account-deletion, counsel and coupon buttons appear.
 * Escape in FixedUpdate acts like the exit button.
 */
using System;
using UnityEngine;

public class PanelPopupOption : UIPopupDropAniPanel
{
    #region property
    public GameObject btnBgm;
    public GameObject btnSe;
    public GameObject btnAlarm;
    public GameObject btnLanguage;
    public GameObject btnCustomerCounsel;
    public GameObject btnExit;
    public GameObject btnCopyID;
    public GameObject btnUnRegistration;
    public GameObject btnCoupon;

    public GameObject labelLink1;
    public GameObject labelLink2;

    [SerializeField]
    private UILabel labelID;
    [SerializeField]
    private GameObject spriteBack;
    [SerializeField]
    private UILabel labelLanguage;

    private OptionManager optMsg;

    UISprite m_UiSpriteBtnBgm;
    UISprite m_UiSpriteBtnSe;
    UISprite m_UiSpriteBtnAlram;
    #endregion

    #region 초기설정
    void Awake()
    {
        mLayerValue = 16384;
        optMsg = OptionManager.Instance;
        // The ID label is filled only once, when the panel wakes.
        labelID.text = AccountManager.Instance.GetMainPlayerPID().ToString();

        // Event 연동
        UIEventListener.Get(btnBgm).onClick += this.OnBtnClick;
        UIEventListener.Get(btnSe).onClick += this.OnBtnClick;
        UIEventListener.Get(btnAlarm).onClick += this.OnBtnClick;
        UIEventListener.Get(btnLanguage).onClick += this.OnBtnClick;
        UIEventListener.Get(btnCustomerCounsel).onClick += this.onClickCustomerCounsel;
        UIEventListener.Get(btnExit).onClick += this.OnBtnClick;
        UIEventListener.Get(btnCopyID).onClick += this.OnBtnClick;
        UIEventListener.Get(btnUnRegistration).onClick += this.OnBtnClick;
        UIEventListener.Get(btnCoupon).onClick += this.OnBtnClick;

        UIEventListener.Get(labelLink1).onClick = OnBtnClick;
        UIEventListener.Get(labelLink2).onClick = OnBtnClick;
        // Show and OnBtnClick set sprite names on these without a null check, so each toggle
        // button needs a UISprite on itself or a child.
        m_UiSpriteBtnBgm = GetUIspriteChange(btnBgm);
        m_UiSpriteBtnSe = GetUIspriteChange(btnSe);
        m_UiSpriteBtnAlram = GetUIspriteChange(btnAlarm);
    }

    void Start()
    {
    }

    void OnEnable()
    {
        if (spriteBack != null)
        {
            spriteBack.SetActive(true);
        }

        // CurrentLanguage is used directly as the index, so it must be 0 to 4. For example, 2
        // selects Popup_Setting_Kor.
        string[] strMsg = {
            "Popup_Setting_Eng",
            "Popup_Setting_ES",
            "Popup_Setting_Kor",
            "Popup_Setting_Ger",
            "Popup_Setting_Frc"};


        labelLanguage.text = Localization.Localize(strMsg[optMsg.CurrentLanguage]);
    }

    protected override void EnableUserGUI(GameObject go)
    {
        base.EnableUserGUI(go);

        // Each branch decides whether one conditional button is shown.
        if (go == btnUnRegistration)
        {
            // 비회원 체크는 LocalPlayer가 Local 1 이면 비회원 0이면 Fb 회원
            bool notGuest = PlayerPrefs.GetInt("LoginType", 0) == (int)PrefKeyType.Login_Local ? true : false;
            // The button shows only when the stored LoginType equals Login_Local. A missing key
            // reads as 0.
            btnUnRegistration.SetActive(notGuest);
        }
        else if (go == btnCustomerCounsel)
        {
            string qboxURL = InfoManager.Instance.GetConfigStringValue("QBOX_URL");
            // A QBOX address of five characters or fewer counts as unset, so the counsel button is
            // hidden.
            btnCustomerCounsel.SetActive(qboxURL != null && qboxURL.Length > 5);
        }
        else if (go == btnCoupon)
        {
            btnCoupon.SetActive(AccountManager.Instance.MainPlayer.IsCouponView);
        }
    }

    void OnDisable()
    {
        if (spriteBack != null)
        {
            spriteBack.SetActive(false);
        }
    }

    public void SetAlramString()
    {
        // Returns without changes if Awake found no sprite under the alarm button.
        if (m_UiSpriteBtnAlram == null)
            return;

        if (optMsg.isAlarm)
        {
            m_UiSpriteBtnAlram.spriteName = optMsg.strOnName;
        }
        else
        {
            m_UiSpriteBtnAlram.spriteName = optMsg.strOffName;
        }
    }

    #endregion

    #region dragate function
    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);

        if (optMsg.IsBgm)
        {
            m_UiSpriteBtnBgm.spriteName = optMsg.strOnName;
        }
        else
        {
            m_UiSpriteBtnBgm.spriteName = optMsg.strOffName;
        }

        if (optMsg.isEffect)
        {
            m_UiSpriteBtnSe.spriteName = optMsg.strOnName;
        }
        else
        {
            m_UiSpriteBtnSe.spriteName = optMsg.strOffName;
        }


        SetAlramString();
    }
    #endregion

    private void onDeleteAccount()
    {
        AreaManager.Instance.ProcessUnRegistration();
    }

    #region 버튼 Event 연동
    void OnBtnClick(GameObject clicked)
    {
        if (clicked == null)
            return;

        #region 버튼 Event 연동
        if (clicked == btnBgm)
        {
            // IsBgm is read before SetBgm runs, so the new state is its opposite and the volume
            // matches it. Turning music off passes false with 0.0; turning it on passes true with
            // 1.0.
            optMsg.SetBgm(!optMsg.IsBgm, (optMsg.IsBgm) ? 0.0f : 1.0f);

            if (optMsg.IsBgm)
            {
                m_UiSpriteBtnBgm.spriteName = OptionManager.Instance.strOnName;
            }
            else
            {
                m_UiSpriteBtnBgm.spriteName = OptionManager.Instance.strOffName;
            }

        }
        else if (clicked == btnSe)
        {
            // Same pattern as the music toggle: turning effects off passes 0.0, and turning them
            // on passes 1.0.
            optMsg.SetEffect(!optMsg.isEffect, ((optMsg.isEffect) ? 0.0f : 1.0f));
            if (optMsg.isEffect)
            {
                m_UiSpriteBtnSe.spriteName = optMsg.strOnName;
            }
            else
            {
                m_UiSpriteBtnSe.spriteName = optMsg.strOffName;
            }
        }
        else if (clicked == btnAlarm)
        {
            // Only requests the push change; the alarm sprite is not updated in this branch.
            AreaManager.Instance.ProcessIsPushOnOff(!optMsg.isAlarm);
        }
        else if (clicked == btnLanguage)
        {
            PanelPopupLanguege panel = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.LanguageSelect) as PanelPopupLanguege;
            // The cast gives null unless the LanguageSelect popup is a PanelPopupLanguege.
            panel.Show();
        }
        else if (clicked == btnCopyID)
        {
            // Passes the main player's UserPID to the native CopyUID call, then confirms with a
            // one-button message.
            NativeBinding.CopyUID(AccountManager.Instance.MainPlayer.UserPID.ToString());
            PanelPopupMsg pn = GlobalUI.Instance.PopupMsg;
            pn.Clear();
            pn.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Notice_Title"), Localization.Localize("Copy_Done"));
        }
        else if (clicked == labelLink1)
        {
            // Korean users get the EULA address from ExternValue; every other language opens a
            // fixed English page.
            if (optMsg.CurrentLanguageName.CompareTo("Korean") == 0)
            {
                Application.OpenURL(CommonDefine.ExternValue.Get("KOR_EULA"));
            }
            else
            {
                Application.OpenURL("http://www.publisher.example/en/terms-of-use");
            }
        }
        else if (clicked == labelLink2)
        {
            // Same language split as the EULA link, this time for the privacy page.
            if (optMsg.CurrentLanguageName.CompareTo("Korean") == 0)
            {
                Application.OpenURL(CommonDefine.ExternValue.Get("KOR_Privacy"));
            }
            else
            {
                Application.OpenURL("http://www.publisher.example/en/privacy-policy/mp");
            }
        }
        else if (clicked == btnExit)
        {
            Out();
        }
        else if (clicked == btnUnRegistration)
        {
            // Deletion runs only through onDeleteAccount, which the two-button box receives as its
            // callback.
            GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.TwoButton,
                Localization.Localize("Popup_DeleteAccount_Title"),
                Localization.Localize("Popup_DeleteAccount_Data"),
                onDeleteAccount
                );
        }
        else if (clicked == btnCoupon)
        {
            (OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Coupon) as PanelPopupCoupon).Show();
        }
        #endregion
    }
    #endregion

    #region 고객상담 Event 구독
    void onClickCustomerCounsel(GameObject go)
    {
        string qboxURL = InfoManager.Instance.GetConfigStringValue("QBOX_URL");

        string urlQbox = string.Format(qboxURL, "Millionaire", "AOS", AccountManager.Instance.GetMainPlayerPID());
        string subject = "MillionaireAOS" + AccountManager.Instance.GetMainPlayerPID();

        // The email goes to the QBOX_URL_AOS config value, with a subject made of a fixed prefix
        // followed by the player ID.
        qboxURL = InfoManager.Instance.GetConfigStringValue("QBOX_URL_AOS");
        NativeBinding.SendEmailForAndroid(qboxURL, subject);
    }
    #endregion

    #region 자체함수

    private UISprite GetUIspriteChange(GameObject go)
    {
        // GetComponentInChildren checks the button itself before its children and returns null
        // when none has a UISprite.
        UISprite uiSprite = go.GetComponentInChildren<UISprite>();
        return uiSprite;
    }
    #endregion

    void FixedUpdate()
    {
        if (isKeydownEscape())
            OnBtnClick(btnExit);
    }
}
