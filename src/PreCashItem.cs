/*
 * Pre-game item toggle that shows an item's icon, count and a checkbox. SetData binds an item id
 * and a callback. Clicking an owned item toggles activation and reports activation to the
 * callback. Clicking an unowned item opens the item detail popup with a buy handler. UpdateData
 * fetches the inventory entry again; when the item was missing before and now exists, it activates
 * the item and fires the callback, so a purchase marks the item as chosen. SetEnable(false) greys
 * the row and drops the callback, which makes clicks do nothing.
 */
using UnityEngine;

using ItemData = Defines.ItemData;
public class PreCashItem : MonoBehaviour
{
	public delegate void delegateActivated( int item_id );

	private const string CHECH_BOX_OFF_NAME = "window_common_checkbox_off";
	private const string CHECK_BOX_ON_NAME = "window_common_checkbox_on";

	public bool IsActivated{ get{ return mIsActivated;} }
    public int ItemID { get { return mItemID; } }

	[SerializeField]
	private UILabel label;
	[SerializeField]
	private UISprite sprItem;
	[SerializeField]
	private UISprite sprCheckbox;

    [SerializeField]
    private GameObject objSocialPoint;

	private bool mIsActivated;
	private ItemData mItemInvenData;
	private int mItemID;
	private delegateActivated mCallback;

	public void SetData( int item_id,delegateActivated callback )
	{
		mItemID = item_id;
		mItemInvenData = AccountManager.Instance.GetItem (item_id);
		mIsActivated = false;
		mCallback = callback;
		SetEnable (true);
        UpdateShape ();
	}

	public void SetEnable(bool enable)
	{
		if (enable == false)
		{
            Color color = new Color(0.5f, 0.5f, 0.5f);

            sprCheckbox.gameObject.SetActive(false);
            sprItem.color = color;
            label.color = color;
            // objSocialPoint must carry a UISprite.
            objSocialPoint.GetComponent<UISprite>().color = color;
            mCallback = null;
        }
        else
        {
            sprCheckbox.gameObject.SetActive(true);
            sprItem.color = Color.white;
            label.color = Color.white;
            objSocialPoint.GetComponent<UISprite>().color = Color.white;
        }
	}

    public void UpdateData()
    {
        ItemData prevData = mItemInvenData;
        mItemInvenData = AccountManager.Instance.GetItem(mItemID);

        if (prevData == null)
        {
            // Only a change from missing to present sets activation; an item already held keeps
            // its current state.
            mIsActivated = (mItemInvenData != null);
        }

        UpdateShape();

        if (prevData == null && mIsActivated && mCallback != null)
        {
            mCallback(mItemID);
        }
    }

	public void Clear()
	{
		mIsActivated = false;	
		mItemID = 0;
		mItemInvenData = null;
	}

	private void UpdateShape()
	{
		int itemCount = 0;
		if (mItemInvenData != null)
		{
			itemCount = mItemInvenData.count.Value;
			if (mIsActivated)
			{
				// An activated item shows one fewer, previewing its use; for example, a count of 3
				// shows x2.
				itemCount -= 1;
			}
		}
		label.text = string.Format( "x{0}", itemCount );
		// The icon name is built from the id; for example, id 7 uses item_icon_7.
		sprItem.spriteName = string.Format( "item_icon_{0}", mItemID );
	    sprItem.MakePixelPerfect();

        sprCheckbox.spriteName = ((mIsActivated) ? CHECK_BOX_ON_NAME : CHECH_BOX_OFF_NAME);
		sprCheckbox.MakePixelPerfect ();
	}

	private void OnClick()
	{
		// A null callback means the row was disabled by SetEnable(false) or never set up.
		if (mCallback == null)
		{
			return;
		}

		if (mItemInvenData == null)
		{
			PanelPopupItemDetail popup = OutGameUI.Instance.GetPopupPanel( OutGameUI.PopupType.ItemDetail ) as PanelPopupItemDetail;
			popup.Show (mItemID,AreaManager.Instance.ProcessBuyItem);
		}
		else
		{
			mIsActivated = !mIsActivated;
			UpdateShape ();
			if (mIsActivated)
			{
				// Only activation is reported; deactivation does not call back.
				mCallback (mItemID);
			}
		}
	}
}
