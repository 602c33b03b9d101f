/*
 * Asks whether to exit: both buttons feed one click handler, added with += in Awake, and the
 * cancel button closes the popup with Out.
 */
using UnityEngine;

public class PanelPopupExit : UIPopupPanel
{
    public GameObject BtnOk;

    public GameObject BtnCancel;

    [SerializeField]
    private UILabel labelHead;

    [SerializeField]
    private UILabel labelText;

    private void Awake()
    {
        UIEventListener.Get(BtnOk).onClick += OnBtnClick;
        UIEventListener.Get(BtnCancel).onClick += OnBtnClick;
    }

    private void OnBtnClick(GameObject clicked)
    {
        if (clicked == BtnOk)
        {
        }
        else if( clicked == BtnCancel )
        {
            Out();
        }
    }
}
