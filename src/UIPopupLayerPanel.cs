/*
 * Tracks open layered popups in one static bitmask. Each panel ORs its mLayerValue bits in on OnIn
 * and clears them on OnOut. onPopupShow fires when the mask holds no bits other than this panel's
 * own, and onPopupClear fires when the mask becomes empty.
 */
using UnityEngine;

/// <summary>
/// 레이어 시스템이 포함된 Popup.
/// Dropable, 간단한 Popup 에서 사용.
/// </summary>
public class UIPopupLayerPanel : UIPopupPanel
{
    public static event System.Action onPopupShow = () =>
    {
    };

    public static event System.Action onPopupClear = () =>
    {
    };

    protected static int mTotalLayerValue = 0;
    protected int mLayerValue = 0;

    public static bool IsPopupActivated
    {
        get
        {
            return mTotalLayerValue > 0;
        }
    }

    public static void ClearLayerValue() { mTotalLayerValue = 0; }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        mTotalLayerValue |= mLayerValue;
        // For example, a mask of 0b0100 with own bits 0b0100 fires the event, while 0b0110 does
        // not.
        if ((mTotalLayerValue & ~mLayerValue) == 0) // First
            onPopupShow();
    }

    protected override void OnOut()
    {
        base.OnOut();

        mTotalLayerValue &= ~mLayerValue;
        if (mTotalLayerValue == 0)
            onPopupClear();
    }

    public bool IsActivated()
    {
        return (mTotalLayerValue & mLayerValue) > 0;
    }
}
