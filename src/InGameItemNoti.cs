using UnityEngine;

/// <summary>
/// Shown while an item waits for its target tile: the item's icon and how to use it, with a button
/// that calls the item off.
/// </summary>
public class InGameItemNoti : MonoBehaviour
{
    [SerializeField]
    private UISprite sprIcon;
    [SerializeField]
    private UILabel labelDetail;
    [SerializeField]
    private GameObject btnCancel;

    private void Awake()
    {
        UIEventListener.Get(btnCancel).onClick = OnClickCancel;
    }

    public void Show(int item_id)
    {
        gameObject.SetActive(true);

        sprIcon.spriteName = string.Format("item_icon_{0}", item_id);
        sprIcon.MakePixelPerfect();

        CashItemData item = InfoManager.Instance.GetCashItem(item_id);
        labelDetail.text = (item != null) ? item.use_description : string.Empty;
    }

    public void Clear()
    {
        gameObject.SetActive(false);
    }

    private void OnClickCancel(GameObject clicked)
    {
        StageManager.Instance.SetCancelItemInput();
    }
}
