/*
 * A shop button that shows an item offer's price, its total count including the bonus, the bonus
 * percentage and the payment icon, and hands the offer to the given callback when clicked. Clear
 * blanks the labels, drops the callback and hides the button.
 */
using UnityEngine;
using PuzzleCommon;

public class BuyItemButton : MonoBehaviour
{
    [SerializeField]
    private UILabel labelCost;
    [SerializeField]
    private UILabel labelCount;
    [SerializeField]
    private UILabel labelBonusCount;
    [SerializeField]
    private UISprite sprMoney;
    private PanelPopupItemDetail.delegateItemClicked mCallback;
    private ItemShopData mShopData;

    public void SetData(ItemShopData data, PanelPopupItemDetail.delegateItemClicked callback)
    {
        gameObject.SetActive(true);

        mCallback = callback;
        mShopData = data;
        labelCost.text = string.Format("{0:#,0}", data.item_price);
        // Shows items and bonus together, so 10 items with 2 bonus reads "+ 12".
        labelCount.text = string.Format("+ {0}", data.item_count + data.bonus_count);

        if (null != labelBonusCount)
        {
            if (data.bonus_count > 0)
            {
                // Bonus as a share of the base count: 2 bonus on 10 items gives 20, shown as
                // "+20%".
                float ratio = (float)data.bonus_count / (float)data.item_count * 100f;
                labelBonusCount.text = string.Format("+{0:F0}%", ratio);
            }
        }

        // payment_type 0 shows the cash icon; any other value shows the social point icon.
        sprMoney.spriteName = (0 == data.payment_type) ? "IconCash" : "IconSocialPoint";
        sprMoney.MakePixelPerfect();
    }

    /// <summary> 
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        labelCost.text = string.Empty;
        labelCount.text = string.Empty;

        if( null != labelBonusCount )
            labelBonusCount.text = string.Empty;

        mCallback = null;

        gameObject.SetActive(false);
    }

    private void OnClick()
    {
        // After Clear the callback is null, so clicks are ignored.
        if (null == mCallback)
            return;

        mCallback(mShopData);
    }
}
