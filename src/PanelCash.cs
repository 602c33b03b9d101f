/*
 * Shows the main player's cash in a label, capped at MAX_CASH and formatted with thousands
 * separators. It also toggles the cash-event marker on each UpdateData call.
 */
using UnityEngine;
using Defines;

public class PanelCash : MonoBehaviour
{
    public const int MAX_CASH = 9999;

    [SerializeField] private UILabel label;
    [SerializeField] private GameObject objEventCash;

    public void UpdateData()
    {
        MainPlayerInfo info = AccountManager.Instance.MainPlayer;
        // A balance of 12000 is shown as 9,999.
        label.text = string.Format("{0:#,0}", Mathf.Min(info.cash.Value, MAX_CASH));

        CheckBuffEvent();
    }

    private void CheckBuffEvent()
    {
        objEventCash.SetActive(EventGameManager.Instance.IsCashEventEnabled);
    }
}
