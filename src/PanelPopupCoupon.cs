/*
 * Lets the player type a coupon code and submit it to AreaManager. While the panel is in, the
 * touch keyboard's input field is hidden, and the earlier setting is restored on exit. An empty
 * code shows an error message instead of submitting. Closing clears the typed text.
 */
using UnityEngine;

public class PanelPopupCoupon : UIPopupDropAniPanel
{
    #region Attribute

    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private GameObject btnOk;
    [SerializeField]
    private UILabel labelData;
    [SerializeField]
    private UIInput input;
    [SerializeField]
    private GameObject inputArea;

    /// <summary>
    /// Holds the TouchScreenKeyboard.hideInput value from OnIn so that OnOut can restore it.
    /// </summary>
    private bool mPrev;

    #endregion

    #region Initialize

    void Awake()
    {
        mLayerValue = 134217728;
        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(btnOk).onClick = OnClick;
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        mPrev = TouchScreenKeyboard.hideInput;
        TouchScreenKeyboard.hideInput = true;
        labelData.text = Localization.Localize("Popup_Coupon_Input_Default");
    }

    protected override void OnOut()
    {
        base.OnOut();
        TouchScreenKeyboard.hideInput = mPrev;
    }

    #endregion

    #region Public
    public void Close()
    {
        // Clearing the text here means the next opening starts empty.
        input.text = string.Empty;
        Out();
    }

    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);
    }

    #endregion

    #region Callback

    #region Unity UI Event...

    private void OnClick(GameObject clicked)
    {
        if (clicked == btnExit)
        {
            Close();
        }
        else if (clicked == btnOk)
        {
            // The panel stays open after submitting; ProcessCoupon takes over from here.
            if (!string.IsNullOrEmpty(input.text))
            {
                AreaManager.Instance.ProcessCoupon(input.text);
            }
            else
            {
                PanelPopupMsg popup_msg = GlobalUI.Instance.PopupMsg;
                // Clear runs before Show, so a callback left on the shared popup does not fire for
                // this error.
                popup_msg.Clear();
                popup_msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Popup_Msg_Coupon_Error_11"));
            }
        }
    }

    #endregion

    private void FixedUpdate()
    {
        if (isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }

    #endregion
}
