/*
 * A cash package entry in the shop that shows the base count, the dollar price, a bonus percentage
 * and the total count, and passes its CashData to the callback when clicked. While a purchasing
 * event is active, the event bonus chosen by the event's reward type replaces the regular bonus.
 */
using UnityEngine;

public class CashItem : MonoBehaviour
{
    [SerializeField]
    private UILabel labelCount;
    [SerializeField]
    private UILabel labelCost;
    [SerializeField]
    private UILabel labelOrigin;
    [SerializeField]
    private UILabel labelBonus;
    [SerializeField]
    private GameObject objBonus;
    [SerializeField]
    private UILabel labelEventBonus;
    [SerializeField]
    private UILabel labelEventBonusOrigin;

    private CashData mData;
    private PanelPopupShop.VoidCashDelegate mCallback;

    public void SetData(CashData data, PanelPopupShop.VoidCashDelegate del)
    {
        mData = data;
        mCallback = del;

        labelOrigin.text = string.Format("x{0}", data.count);
        // cost_dollor is in cents: 499 becomes 4.99 before formatting.
        float cost = 0.01f * data.cost_dollor;
        labelCost.text = string.Format(Localization.Localize("Popup_Shop_Dollor"), cost);

        int event_bonus = 0;
        if (EventGameManager.Instance.IsCashEventEnabled)
        {
            EventGameManager.EventData eventData = EventGameManager.Instance.DataValues[PuzzleCommon.eEventType_Add.Purchasing];
            // Reward type 1 uses event1_count; any other type uses event2_count.
            event_bonus = (eventData.RewardType == 1) ? mData.event1_count : mData.event2_count;
        }

        int bonus_count = mData.bonus_count;
        // A positive event bonus replaces the regular bonus rather than adding to it.
        if (event_bonus > 0)
        {
            bonus_count = 0;
        }

        // The percentage is truncated to int: 15 bonus on 100 gives 15, while 3 bonus on 400 gives
        // 0.75, truncated to 0, which hides the badge.
        int total = (int)(((float)(bonus_count + event_bonus) / (float)data.count) * 100f);

        if (0 == total)
        {
            objBonus.SetActive(false);
        }
        else
        {
            objBonus.SetActive(true);
            labelBonus.text = string.Format(Localization.Localize("Popup_Shop_Bonus"), total);
        }

        // The total granted, so a base of 100 with 15 bonus shows "x115".
        labelCount.text = string.Format("x{0}", data.count + bonus_count + event_bonus);
    }

    public void Clear()
    {
        mData = null;
        labelCount.text = string.Empty;
        labelCost.text = string.Empty;
    }

    private void OnClick()
    {
        if (null != mCallback)
            mCallback(mData);
    }
}
