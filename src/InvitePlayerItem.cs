/*
 * Fills an invite row for one player: blocked players get neither an invite button nor an invited
 * marker, and others get the button only once the invite delay has passed. A click hands the row's
 * player id to the callback passed with the data.
 */
using UnityEngine;
using System;

public class InvitePlayerItem : PlayerItem
{
    [SerializeField]
    GameObject          btnInvite;
    [SerializeField]
    GameObject          objInvited;
    [SerializeField]
    GameObject          objDisable;

    private Defines.VoidStringDelegate     mCallback;

    void Awake()
    {
        UIEventListener.Get(btnInvite).onClick = OnBtnClicked;
    }

    public void SetData(Defines.PlayerInfo data, Defines.VoidStringDelegate callback)
    {
        SetData(data);
        mCallback = callback;

        bool is_disabled = AccountManager.Instance.IsBlockedPlayer(data);
        objDisable.SetActive(is_disabled);
        if (is_disabled) {
            btnInvite.SetActive(false);
            objInvited.SetActive(false);
        } else {
            // Compared with local time; a zero or negative span means the delay is over.
            TimeSpan time_span = data.endTimeInvitingDelay - DateTime.Now;
            btnInvite.SetActive(time_span.TotalSeconds <= 0);
            // The invited marker is shown whenever the button is hidden.
            objInvited.SetActive(!btnInvite.activeSelf);
        }
    }

    public override void Clear() {
        base.Clear();
        mCallback = null;
    }

    void OnBtnClicked(GameObject clicked) {
        if (mCallback != null) {
            mCallback(mUID);
        }
    }
}
