/*
 * A pause popup that sets its layer value on Awake and, when Escape is pressed, forwards a click
 * on its close button to InGameUI's handler.
 */
using UnityEngine;

public class PanelPopupPause : UIPopupDropAniPanel
{
    #region property
    public GameObject btnExit;
    public GameObject btnClose;
    public GameObject btnBgm;
    public GameObject btnSe;
    public GameObject btnHowTo;
    #endregion

    #region 초기설정
    void Awake()
    {
        mLayerValue = 16384;
    }
    #endregion

    void FixedUpdate()
    {
        if (isKeydownEscape())
            InGameUI.Instance.OnBtnClick(btnClose);
    }
}
