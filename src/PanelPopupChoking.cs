/*
 * Lists registered friends so the player can ask one of them for stamina through FacebookManager.
 * The list is built one deferred call after the panel comes in and is fed to the scroll view,
 * which asks OnChangeIndex to fill each row. Picking a friend sets the three FacebookManager
 * callbacks, queues the uid and sends the request. Each callback unbinds all three callbacks. On
 * success the queued uid list goes to AreaManager. Error and cancel clear that list, and an error
 * also shows a failure message. OnOut clears the rows and the cached info and resets the scroll.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPopupChoking : UIPopupDropAniPanel
{
    #region Attribute...

    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private UIDraggablePanel2 scroll;

    /// <summary>
    /// Set when a friend is picked and reset to null in OnOut.
    /// </summary>
    private string m_popupChokingUid = null;
    /// <summary>
    /// Holds player info in the friend uid order; rows index into it by position.
    /// </summary>
    private List<Defines.PlayerInfo> mListInfo = new List<Defines.PlayerInfo>();

    #endregion

    #region Initialize

    void Awake()
    {
        mLayerValue = 1048576;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        UpdateList();
    }

    protected override void OnOut()
    {
        var list = scroll.List;
        // Rows are cleared before RemoveAll so each AskPlayerItem still exists when it is cleared.
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            list[i].Target.GetComponent<AskPlayerItem>().Clear();
        }

        scroll.RemoveAll();

        mListInfo.Clear();

        scroll.ResetPos();

        base.OnOut();
        m_popupChokingUid = null;
    }

    #endregion

    #region Public

    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);
    }

    private void UpdateList()
    {
        // Canceling first means repeated calls before the invoke fires build the list only once.
        CancelInvoke("IvkActivate");

        Invoke("IvkActivate", 0f);
    }

    public void RefreshList()
    {
        mListInfo.Clear();

        // RefreshList rebuilds the same data as IvkActivate but calls RefreshList on the scroll
        // instead of Init, keeping the existing row callback.
        List<string> uid_list = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
        for (int i = 0, imax = uid_list.Count; i < imax; ++i)
        {
            mListInfo.Add(AccountManager.Instance.GetPlayerInfo(uid_list[i]));
        }

        scroll.RefreshList(mListInfo.Count);
    }

    #endregion

    #region Callback

    #region Custom Event...

    private void IvkActivate()
    {
        mListInfo.Clear();

        List<string> uid_list = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
        for (int i = 0, imax = uid_list.Count; i < imax; ++i)
        {
            mListInfo.Add(AccountManager.Instance.GetPlayerInfo(uid_list[i]));
        }
        // Init receives the row count and OnChangeIndex, which fills rows by index.
        scroll.Init(mListInfo.Count, OnChangeIndex);
    }

    #endregion

    #region Unity UI Event...

    void OnChangeIndex(UIListItem item, int index)
    {
        item.Target.name = index.ToString();
        // Rows whose index is past the data are hidden rather than filled; with three friends,
        // index 3 and above are deactivated.
        if (mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }
        
        item.Target.SetActive(true);

        AskPlayerItem askPlayerItem = item.Target.GetComponent<AskPlayerItem>();
        if (askPlayerItem != null)
            askPlayerItem.SetData(mListInfo[index], mListInfo[index].endTimeAskStamina, OnClickedChoking, false);
    }

    private void OnClickedChoking(string uid)
    {
        AskStaminaByKakao(uid);
    }

    private void OnClick(GameObject clicked)
    {
        Out();
    }

    #endregion

    public void AskStaminaByKakao(string uid)
    {
        m_popupChokingUid = uid;

        FacebookManager.Instance.sendSocialPointComplete = FBRequestSuccess;
        FacebookManager.Instance.sendSocialPointError = FBRequestError;
        FacebookManager.Instance.sendSocialPointCancel = FBRequestCancel;
        // The uid is appended to a list on FacebookManager, so several picks before a reply
        // accumulate there.
        FacebookManager.Instance.m_listFriendUIDToRequest.Add(uid);

        FacebookManager.Instance.CallFBSocialPoint(uid, Localization.instance.Get("Popup_Msgbox_Need_Heart"), Localization.instance.Get("Popup_Msgbox_Need_Heart_Data"));
    }

    private void OnSendKakaoMsg()
    {
    }

    private void OnKakaoCallback()
    {
    }

    private void FixedUpdate()
    {
        if (isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }

    private void FBRequestSuccess()
    {
        // Each outcome unbinds all three callbacks, so a later request does not call back into
        // this panel.
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;
        // The queued uid list is passed on as is; this method does not clear it.
        AreaManager.Instance.ProcessAskStamina(FacebookManager.Instance.m_listFriendUIDToRequest);
    }
    private void FBRequestError(string status, string message)
    {
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();

        PanelPopupMsg popup_msg = GlobalUI.Instance.PopupMsg;
        popup_msg.SetCallback(OnKakaoCallback);
        popup_msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Result_Fail"));
    }
    private void FBRequestCancel()
    {
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
    }

    #endregion
}
