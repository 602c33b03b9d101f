/*
 * Failure popup for a billion stage with retry and exit buttons. Both buttons close the popup.
 * They then either show the rate popup, when it can be shown, or run the result process directly.
 * The layer value and a 0 or 1 flag are passed along. Escape acts as exit.
 */
using UnityEngine;

public class PanelPopupBillionFail : UIPopupDropAniPanel
{
    [SerializeField] private GameObject btnRetry;
    [SerializeField] private GameObject btnExit;
    [SerializeField] private UILabel labelTitle;
    [SerializeField] private UILabel labelRecord;

    private void Awake()
    {
        // This layer bit is handed to the rate popup or the result process, so they know the popup
        // they came from.
        mLayerValue = 1 << 9;

        UIEventListener.Get(btnRetry).onClick = OnClick;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    private void Start()
    {
        labelTitle.text = Localization.Localize("Billion_Stage");
        labelRecord.text = Localization.Localize("Ouggame_Billion_Result");
    }

    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);
    }

    private void OnClick(GameObject clicked)
    {
        PanelPopupRate popRate = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Rate) as PanelPopupRate;
        if (clicked == btnRetry)
        {
            Out();
            if(popRate.IsShowable())
                popRate.Show(mLayerValue, 0);
            else
                AreaManager.Instance.ExeResultProcess(mLayerValue, 0);
        }
        else if (clicked == btnExit)
        {
            Out();
            // Only exit slides the out-game UI back to its ReadyEnd state before continuing.
            OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
            if (popRate.IsShowable())
                popRate.Show(mLayerValue, 1);
            else
                AreaManager.Instance.ExeResultProcess(mLayerValue, 1);
        }
    }

    private void FixedUpdate()
    {
        // Escape is checked in FixedUpdate and routed through OnClick, so it behaves exactly like
        // the exit button.
        if (isKeydownEscape())
            OnClick(btnExit);
    }
}
