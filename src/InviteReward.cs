/*
 * Shows one invite reward slot: the given text, an activated marker, and an icon and count looked
 * up from reward data by id.
 */
using UnityEngine;
using PuzzleCommon;

public class InviteReward : MonoBehaviour
{
    [SerializeField]
    GameObject          objActivated;
    [SerializeField]
    UISprite            sprItem;
    [SerializeField]
    UILabel             label;
    [SerializeField]
    UILabel             labelCount;

    public void Activate(string text, int reward_id, bool activated) {
        label.text = text;
        objActivated.SetActive(activated);

        RewardData data = InfoManager.Instance.GetRewardData(reward_id);
        
        if (data != null) {
            // Payment types not listed leave the sprite name unchanged.
            switch ((ePaymentType)data.payment_type) {
            case ePaymentType.ePaymentType_CashMoney:
                sprItem.spriteName = "IconCash";
                sprItem.MakePixelPerfect();
                break;
            case ePaymentType.ePaymentType_SocialPoint:
                sprItem.spriteName = "IconSocialPoint";
                sprItem.MakePixelPerfect();
                break;
            case ePaymentType.ePaymentType_Stamina:
                sprItem.spriteName = "IconHeart";
                sprItem.MakePixelPerfect();
                break;
            case ePaymentType.ePaymentType_ExpendItem:
                // Item rewards build the sprite name from the item id, e.g. id 7 gives
                // "item_icon_7".
                sprItem.spriteName = string.Format("item_icon_{0}", data.item_id);
                sprItem.MakePixelPerfect();
                break;
            }
            // Count is shown with an "x" prefix, e.g. "x3".
            labelCount.text = string.Format("x{0}", data.item_count);
        }
        // The slot is shown even when no reward data is found, with the icon and count left
        // unchanged.
        gameObject.SetActive(true);
    }

    public void Clear() {
        objActivated.SetActive(false);
        gameObject.SetActive(false);
    }
}
