/*
 * Shows a popup that either buys stamina or raises maximum stamina, priced from popup shop data.
 * Show picks the visible roots, the shop entry and the label texts by type, and remembers the
 * price and type. On buy, the price is checked against the player's cash, and the purchase type is
 * sent to AreaManager. Every click closes the panel.
 */
using UnityEngine;

public class PanelPopupBuyStamina : UIPopupDropAniPanel
{
    public enum Type
    {
        BuyStamina,
        UpgradeStamina,
    }

    #region Attribute

    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private GameObject btnBuy;
    [SerializeField]
    private UILabel labelTitle;
    [SerializeField]
    private UILabel labelText;
    [SerializeField]
    private UILabel labelPrice;
    [SerializeField]
    private UILabel labelUpgrade;
    [SerializeField]
    private UILabel labelUpgradeNext;
    [SerializeField]
    private GameObject objHeartRoot;
    [SerializeField]
    private GameObject objBuyHeartRoot;

    /// <summary>
    /// Set by Show and read by OnClick to choose the purchase type.
    /// </summary>
    private Type mType;
    /// <summary>
    /// Taken from the shop entry in Show and compared with cash on buy.
    /// </summary>
    private int mPrice;

    #endregion

    #region Initialize

    void Awake()
    {
        mLayerValue = 67108864;
        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(btnBuy).onClick = OnClick;
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
    }

    protected override void OnOut()
    {
        base.OnOut();
    }

    #endregion

    #region Public

    public void Show(Type type)
    {
        mType = type;
        switch (type)
        {
            case Type.BuyStamina:
                objBuyHeartRoot.SetActive(true);
                objHeartRoot.SetActive(false);
                labelUpgrade.gameObject.SetActive(false);
                labelUpgradeNext.gameObject.SetActive(false);

                // The buy case uses shop entry 2 and the upgrade case uses entry 1.
                PopupShopData old_data = InfoManager.Instance.GetPopupShopData(2);
                mPrice = old_data.item_price;
                labelTitle.text = Localization.Localize("Popup_BuyStamina_Title");
                labelText.text = string.Format(Localization.Localize("Popup_BuyStamina_Buy"), old_data.item_count);
                labelPrice.text = mPrice.ToString();
                break;
            case Type.UpgradeStamina:
                objBuyHeartRoot.SetActive(false);
                objHeartRoot.SetActive(true);
                labelUpgrade.gameObject.SetActive(true);
                labelUpgradeNext.gameObject.SetActive(true);

                PopupShopData data = InfoManager.Instance.GetPopupShopData(1);
                mPrice = data.item_price;
                int value = AccountManager.Instance.MainPlayer.max_stamina.Value;
                labelUpgrade.text = value.ToString();
                // The pre-increment makes the next label and the message both show the raised
                // maximum: a maximum of 5 shows 5, then 6.
                labelUpgradeNext.text = (++value).ToString();
                labelTitle.text = Localization.Localize("Popup_BuyStamina_Title");
                labelText.text = string.Format(Localization.Localize("Popup_BuyStamina_Upgrade"), value);
                labelPrice.text = mPrice.ToString();
                break;
        }

        UIPopupPanelManager.PlayPopup(this);
    }

    public void Close()
    {
        Out();
    }

    #endregion

    #region Callback

    #region Unity UI Event...

    private void OnClick(GameObject clicked)
    {
        if (clicked == btnBuy)
        {
            // Buying is allowed when the price equals the cash; only a price above it shows the
            // shortage message, whose callback opens the shop.
            if (mPrice > AccountManager.Instance.MainPlayer.cash.Value)
            {
                PanelPopupMsg popup_msg = GlobalUI.Instance.PopupMsg;
                popup_msg.SetCallback(AreaManager.Instance.ProcessOpenShop, true);
                popup_msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"), string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name")));
            }
            else
            {
                switch (mType)
                {
                    case Type.BuyStamina:
                        AreaManager.Instance.ProcessBuyPopupItem(PuzzleCommon.ePopupType.ePopupType_BuyStamina);
                        break;

                    case Type.UpgradeStamina:
                        AreaManager.Instance.ProcessBuyPopupItem(PuzzleCommon.ePopupType.ePopupType_BuyMaxStaminaAddition);
                        break;
                }
            }
        }

        // Runs for every click, so the panel closes after the purchase request, after the shortage
        // message, and on exit.
        Close();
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
