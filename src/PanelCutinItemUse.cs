/*
 * Fills an item-use cut-in with the item's icon and description, then opens it. Show returns how
 * long the caller should wait for the entry animation. OnIn plays the cut-in sound effect.
 */
using UnityEngine;
using Defines;

public class PanelCutinItemUse : UIPopupCallbackPanel
{
    [SerializeField] private UISprite sprShape;
    [SerializeField] private UILabel labelDetail;

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        AudioResources.Instance.Play(SEType.Item_Cutin);
    }

    public float Show(int item_id)
    {
        CashItemData item = InfoManager.Instance.GetCashItem(item_id);
        // An unknown item id opens nothing and returns 0.
        if (item == null) return 0.0f;

        sprShape.spriteName = string.Format("item_icon_{0}", item_id);
        sprShape.MakePixelPerfect();

        labelDetail.text = item.description;

        UIPopupPanelManager.PlayPopup(this);

        // Without an in-animation the caller gets 0 and does not wait.
        return (inAnimation != null) ? inAnimation.length : 0.0f;
    }
}
