/*
 * Agreement popup that closes itself once both checkboxes are ticked. Ticking the first box
 * directly is undone; it shows a message that includes today's year, month and day. The box
 * becomes checked only when that message is dismissed. Start resets both boxes and builds the
 * message text.
 */
using UnityEngine;
using System;

public class PanelPopupAgreement : UIPopupDropAniPanel
{
    public UICheckbox uicheckbox1;
    public UICheckbox uicheckbox2;

    bool alluicheckbox;
    bool mSetExit;
    string agreeMsg = string.Empty;
    
	void Start()
    {
        uicheckbox1.isChecked = false;
        uicheckbox2.isChecked = false;

        UIEventListener.Get(uicheckbox1.gameObject).onClick = OnCheckBoxClick;

        string text = KeyTextReader.Instance.Get("EULA_Confirm");
        if (!string.IsNullOrEmpty(text))
            agreeMsg = string.Format(text, System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
    }

    protected override void OnUpdate()
    {
        // mSetExit makes sure Out is called only once, even though OnUpdate keeps running.
        if (mSetExit) return;

        alluicheckbox = uicheckbox1.isChecked && uicheckbox2.isChecked ? true : false;

        if (alluicheckbox)
        {
            mSetExit = true;
            Out();
        }
    }

    private void OnCheckBoxClick(GameObject go)
    {
        // Only a click that leaves box 1 checked is intercepted. Unchecking it passes through.
        if(go == uicheckbox1.gameObject && uicheckbox1.isChecked == true)
        {
            uicheckbox1.isChecked = false;
            // Both the confirm and close callbacks re-check the box, so any dismissal counts as
            // agreeing.
            GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButtonExit, string.Empty, agreeMsg,
                OnClickMsgBox, OnClickMsgBox);
        }
    }

    private void OnClickMsgBox()
    {
        uicheckbox1.isChecked = true;
    }
}
