/*
 * A friend row for sending requests, built on PlayerItem, whose selection lives in
 * FacebookManager's shared m_listFriendUIDToRequest list. SetData stops any pending photo
 * download, refills the base data, and paints the row selected or unselected by whether its UID is
 * in that list. It then picks a state from blocking and the end time. Clicking the row or its
 * check box toggles the UID in the list and repaints the row.
 */
using PuzzleCommon;
using UnityEngine;

public class AskPlayerItem : PlayerItem
{
    [SerializeField]
    private GameObject checkBox;
    [SerializeField]
    private UISprite spriteBG;
    [SerializeField]
    private UISprite spriteCheck;

    /// <summary>
    /// Unable for blocked players, Askable once end_time has passed, Waiting while it is still
    /// ahead.
    /// </summary>
    private enum BtnState
    {
        Unable, Askable, Waiting,
    }
    private Defines.VoidStringDelegate mCallback;

    private void Awake()
    {
        UIEventListener.Get(checkBox).onClick = OnClicked;
        UIEventListener.Get(gameObject).onClick = OnClicked;
    }

    public void SetData(Defines.PlayerInfo data, System.DateTime end_time, Defines.VoidStringDelegate callback, bool bAllSelected = false)
    {
        // A reused row may still have a download running for its previous player; stopping it
        // keeps that result off the new data.
        if (!string.IsNullOrEmpty(m_privatekey))
        {
            WWWManager.Instance.StopWWW(m_privatekey);
            m_privatekey = string.Empty;
        }

        SetTexPhoto(null);

        // Stops the per-second timer left over from earlier data before the state is decided
        // again.
        CancelInvoke("IvkUpdateTime");

        SetData(data);
        mCallback = callback;

        //체크되어 있는지 이미지 확인
        if (string.IsNullOrEmpty(FacebookManager.Instance.m_listFriendUIDToRequest.Find(x => x == mUID)))
        {
            spriteBG.spriteName = "window_sendcoin_user_base";
            spriteCheck.gameObject.SetActive(false);
        }
        else
        {
            spriteBG.spriteName = "window_sendcoin_user_base_yellow";
            spriteCheck.gameObject.SetActive(true);
        }

        // bAllSelected only shows the check box; it does not add the UID to the request list.
        if(bAllSelected)
        {
            checkBox.SetActive(true);
        }
        if (AccountManager.Instance.IsBlockedPlayer(data))
        {
            SetState(BtnState.Unable);
        }
        else if ((end_time - System.DateTime.Now).TotalSeconds <= 0)
        {
            SetState(BtnState.Askable);
        }
        else
        {
            // A future end_time, for example 30 seconds ahead, selects Waiting and starts
            // IvkUpdateTime at once and then every second, until Clear or the next SetData cancels
            // it.
            SetState(BtnState.Waiting);
            InvokeRepeating("IvkUpdateTime", 0f, 1f);
        }
    }

    private void SetState(BtnState state)
    {
    }

    private void IvkUpdateTime()
    {
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        // Cancels the repeating timer so a released row stops ticking.
        CancelInvoke("IvkUpdateTime");

        mCallback = null;
    }

    private void OnBtnClicked(GameObject clicked)
    {
        if (null != mCallback)
        {
            mCallback(mUID);
        }
    }

    private void checkSeleted()
    {
        // Find returns null when the UID is absent, so an empty result means unselected: the UID
        // is added and the row turns yellow; otherwise it is removed and the row reverts.
        if (string.IsNullOrEmpty(FacebookManager.Instance.m_listFriendUIDToRequest.Find(x => x == mUID)))
        {
            FacebookManager.Instance.m_listFriendUIDToRequest.Add(mUID);
            spriteBG.spriteName = "window_sendcoin_user_base_yellow";
            spriteCheck.gameObject.SetActive(true);
        }
        else
        {
            FacebookManager.Instance.m_listFriendUIDToRequest.Remove(mUID);
            spriteBG.spriteName = "window_sendcoin_user_base";
            spriteCheck.gameObject.SetActive(false);
        }

    }

    private void OnClicked(GameObject clicked)
    {
        // Both the row and its check box route here, so a click on either toggles the selection
        // once.
        if (clicked == gameObject || clicked == checkBox)
        {
            checkSeleted();
        }
    }
}
