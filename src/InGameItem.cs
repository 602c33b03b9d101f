using UnityEngine;

/// <summary>
/// An item button of the stage: shows how many of itemIdnr the player has. A click aims the item,
/// or, with none left, opens the item's purchase popup.
/// </summary>
public class InGameItem : MonoBehaviour
{
    public int itemIdnr;

    [SerializeField]
    private UILabel labelCount;

    public void UpdateData()
    {
        labelCount.text = string.Format("x{0}", GetCount());
    }

    private void OnClick()
    {
        onClickButton();
    }

    public void onClickButton()
    {
        if (GetCount() > 0)
        {
            StageManager.Instance.UseInputItems(itemIdnr);
        }
        else
        {
            PanelPopupItemDetail popup = InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.ItemDetail) as PanelPopupItemDetail;
            popup.Show(itemIdnr, StageManager.Instance.ProcessBuyItem);
        }
    }

    private int GetCount()
    {
        Defines.ItemData item = AccountManager.Instance.GetItem(itemIdnr);
        return (item != null) ? item.count.Value : 0;
    }
}
