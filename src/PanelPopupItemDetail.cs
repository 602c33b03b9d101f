/*
 * Shows one item's icon, name and description together with its shop offers, plus a balance
 * readout in cash or social points depending on how the offers are paid. Picking an affordable
 * offer opens an image confirm popup that hands the caller's callback the offer's shop_index and
 * shop_sub_index. An unaffordable offer leads to the shop instead, or, for social points, to the
 * ranking or invite popup. Show fills everything and sets the currency flag before the popup
 * plays, and OnIn uses that flag to subscribe OnUpdateMoney to the matching balance event.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelPopupItemDetail : UIPopupDropAniPanel
{
    public delegate void delegateItemClicked(ItemShopData data);

	[SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private UILabel labelItemName;
    [SerializeField]
    private UILabel labelDesc;
    [SerializeField]
    UISprite sprIcon;
    [SerializeField]
    BuyItemButton[] items;
    [SerializeField]
    UIGridSort gridSort;
    [SerializeField]
    GameObject[] objTopCashes;
    [SerializeField]
    UILabel labelCash;
    [SerializeField]
    UISprite sprCashIcon;

    /// <summary>
    /// Purchase callback from the caller; it is passed unchanged to the confirm popup and cleared
    /// on close.
    /// </summary>
    Defines.VoidArg2Delegate mCallback;
    /// <summary>
    /// True when the offers are paid in cash; it decides which balance is shown and which event is
    /// followed.
    /// </summary>
    private bool mIsCashItem = false;

    void Awake()
    {
        mLayerValue = 33554432;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        if(mIsCashItem)
            AccountManager.onUpdateCash += OnUpdateMoney;
        else
            AccountManager.onUpdateSocialPoint += OnUpdateMoney;
    }

    protected override void OnOut()
    {
        mCallback = null;

        // Both handlers are removed because OnIn added only one of them; removing a handler that
        // was never added leaves a C# event unchanged.
        AccountManager.onUpdateCash -= OnUpdateMoney;
        AccountManager.onUpdateSocialPoint -= OnUpdateMoney;

        base.OnOut();
    }

    public void Show(int item_id, Defines.VoidArg2Delegate callback)
    {
        mCallback = callback;

        List<ItemShopData> items_data = InfoManager.Instance.GetItemShopData(item_id);
        // Offers fill the buttons in order and spare buttons are cleared; offers beyond the number
        // of buttons are not shown.
        for (int i = 0, cnt = items.Length; i < cnt; i++)
        {
            if (i < items_data.Count)
            {
                items[i].SetData(items_data[i], OnItemClick);
            }
            else
            {
                items[i].Clear();
            }
        }

        gridSort.Reposition();

        // 아이템 정보 
        CashItemData item = InfoManager.Instance.GetCashItem(item_id);
        sprIcon.spriteName = string.Format("item_icon_{0}", item.id);
        sprIcon.MakePixelPerfect();
        labelItemName.text = Localization.Localize(item.name);
        labelDesc.text = Localization.Localize(item.description);

        List<ItemShopData> infoList = InfoManager.Instance.GetItemShopData(item_id);

        // The first offer's payment_type decides the currency: 0 means cash and above 0 means
        // social points. An empty offer list also counts as cash.
        if (infoList.Count > 0 && infoList[0].payment_type > 0)
        {
            mIsCashItem = false;
        }
        else
        {
            mIsCashItem = true;
        }

        // The balance is drawn once now; later changes arrive through the event subscribed in
        // OnIn.
        OnUpdateMoney();

        UIPopupPanelManager.PlayPopup(this);
    }

    void OnUpdateMoney()
    {
        Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;

        if (mIsCashItem)
        {
            // The shown balance is capped at 9999 and grouped with a thousands separator, so 12345
            // is shown as 9,999 and 850 as 850.
            labelCash.text = string.Format("{0:#,0}", Mathf.Min(player.cash.Value, 9999));
            sprCashIcon.spriteName = "IconCash";
        }
        else
        {
            labelCash.text = string.Format("{0:#,0}", Mathf.Min(player.social_point.Value, 9999));
            sprCashIcon.spriteName = "IconSocialPoint";
        }

        sprCashIcon.MakePixelPerfect();
    }

    public void Close()
    {
        Out();
    }

    void OnClick(GameObject clicked)
    {
        if (clicked == btnExit)
        {
            Close();
        }
    }

    void OnItemClick(ItemShopData data)
    {
        // Each offer is checked against its own payment type, not against mIsCashItem. Example: a
        // price of 30 with 20 cash fails and opens the not-enough popup.
        if (0 == data.payment_type)   // 캐시
        {
            string ment = Localization.Localize("Cash_Name");
            int cash = AccountManager.Instance.MainPlayer.cash.Value;

            if (data.item_price <= cash)
            {
                var msg = GlobalUI.Instance.PopupImgMsg;
                // The purchase itself is left to mCallback, which receives the offer's shop
                // indices when the player confirms.
                msg.SetCallback(mCallback, data.shop_index, data.shop_sub_index);
                msg.Show(PanelPopupMsg.PopupMsgType.TowButtonSwitch, string.Format(Localization.Localize("Popup_BuyItem_Title"), labelItemName.text),
                         string.Format(Localization.Localize("Popup_BuyItem_Data"), labelItemName.text, (data.item_count + data.bonus_count), ment, data.item_price),
                         string.Format("item_icon_{0}", data.item_id));
            }
            else
            {
                var msgNotCash = GlobalUI.Instance.PopupMsg;
                // Confirming this popup opens the shop through OnClickCashOk.
                msgNotCash.SetCallback(OnClickCashOk);
                msgNotCash.Show(PanelPopupMsg.PopupMsgType.TowButtonSwitch, Localization.Localize("Popup_Msg"), string.Format(Localization.Localize("Popup_Msg_Not_Enough_Cash"), data.item_price, ment, ment, cash, ment));
            }
        }
        else    // 소셜포인트
        {
            string ment = Localization.Localize("SocialPoint_Name");
            int point = AccountManager.Instance.MainPlayer.social_point.Value;

            if (data.item_price <= point)
            {
                var msg = GlobalUI.Instance.PopupImgMsg;
                msg.SetCallback(mCallback, data.shop_index, data.shop_sub_index);
                msg.Show(PanelPopupMsg.PopupMsgType.TowButtonSwitch, string.Format(Localization.Localize("Popup_BuyItem_Title"), labelItemName.text),
                         string.Format(Localization.Localize("Popup_BuyItem_Data"), labelItemName.text, (data.item_count + data.bonus_count), ment, data.item_price),
                         string.Format("item_icon_{0}", data.item_id));
            }
            else
            {
                var msgNotCash = GlobalUI.Instance.PopupMsg;
                msgNotCash.SetCallback(OnClickSocialOk);
                msgNotCash.Show(PanelPopupMsg.PopupMsgType.TowButtonSwitch, Localization.Localize("Popup_Msg"), string.Format(Localization.Localize("Popup_Msg_Not_Enough_SocialPoint"), data.item_price, ment, ment, point, ment));
            }
        }
    }

    void OnClickCashOk()
    {
        // The shop is opened by AreaManager on the world map and by StageManager in any other
        // phase.
        if (PhaseManager.Instance.CurrentPhase == CommonDefine.Phase.Worldmap)
            AreaManager.Instance.ProcessOpenShop(true);
        else
            StageManager.Instance.ProcessOpenShop(true);
    }

    void OnClickSocialOk()
    {
        // On the world map the ranking opens; elsewhere the invite popup is fetched from InGameUI
        // and shown.
        if (PhaseManager.Instance.CurrentPhase == CommonDefine.Phase.Worldmap)
            AreaManager.Instance.ProcessRanking(true);
        else
        {
            var panel = (UIPopupPanel)InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.Invite);
            var invite = panel as PanelPopupInvite;
            invite.Show();
        }
    }

    void FixedUpdate()
    {
        // Escape acts like the exit button.
        if (isKeydownEscape() == true)
            OnClick(btnExit);
    }
}
