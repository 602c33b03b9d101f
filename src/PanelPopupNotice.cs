/*
 * Shows a notice or customer-inquiry web page inside a popup. Awake attaches a web view and sets
 * its margins from two marker transforms projected through the UI camera. OnIn then loads one of
 * two pages: the notice URL with language and GMT parameters, or, when IsChangeWebUrl is set, a
 * post to the QBOX address. The view stays hidden until the in-animation's length has passed.
 * Closing cancels that pending reveal, clears the flag, hides the view and calls Out, whose OnOut
 * clears the page and fires the stored callback once.
 */
using UnityEngine;
using GalnevexCommon;

public class PanelPopupNotice : UIPopupDropAniPanel
{
    [SerializeField]
    private GameObject btnExit;

    [SerializeField]
    private UILabel labelTitle;

    [SerializeField]
    private Transform[] transRect;

    private WebViewObject webViewObject;

    private Camera uicam;

    // 웹뷰 사인 체크
    public bool IsChangeWebUrl = false;

    private Defines.VoidArgDelegate mCallback;

    // 파라메터로 넘겨줄 QboxURL
    private string QboxUrl;

    #region delegate function
    private void Awake()
    {
        mLayerValue = 2048;

        uicam = OutGameUI.Instance.cameraTarget.camera;

        // 웹뷰
        webViewObject = this.gameObject.AddComponent<WebViewObject>();
        webViewObject.Init();

        // transRect[0] is read as the top-left marker and transRect[1] as the bottom-right one, so
        // both entries must be assigned.
        Vector3 posLT = uicam.WorldToScreenPoint(transRect[0].position);
        Vector3 posRB = uicam.WorldToScreenPoint(transRect[1].position);

        // margin 좌표, 월드좌표 => 스크린 좌표변환
        webViewObject.SetMargins((int)posLT.x, (int)(Screen.height - posLT.y), (int)(Screen.width - posRB.x), (int)posRB.y);

        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    private void Start()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Every time the popup is disabled, the area returns to the waiting-for-input step.
        AreaManager.Instance.ChangeStep(AreaManager.PlayStep.WaitInput);
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        if (webViewObject != null)
        {
            if (!IsChangeWebUrl)
            {
                string url = InfoManager.Instance.GetConfigStringValue("NOTICE_URL");
                // The parameters are appended with '&', so the configured notice URL is expected
                // to already carry a query string.
                url += "&languageCode=" + GalnevexServerLanguageCode.ConvertToLanguageCode((int)Application.systemLanguage) + "&GMT=" + AccountManager.Instance.MainPlayer.GMTTime;
                webViewObject.LoadURL(url);
            }
            else
            {
                webViewObject.PostURLBase64(InfoManager.Instance.GetConfigStringValue("QBOX_URL"), CommonDefine.GetUrlQbox);
            }
        }

        if (animationObject != null && inAnimation != null)
            Invoke("IvkShowWeb", inAnimation.length);
    }

    protected override void OnOut()
    {
        base.OnOut();

        if (webViewObject != null)
            webViewObject.ClearView();

        if (mCallback != null)
        {
            // Cleared after the call, so each SetCallback fires at most once.
            mCallback(0);
            mCallback = null;
        }
    }

    public void SetCallback(Defines.VoidArgDelegate callback)
    {
        mCallback = callback;
    }
    #endregion

    public void Show()
    {
        UIPopupPanelManager.PlayPopup(this);
    }

    public void Close()
    {
        // Cancelling first stops a pending reveal from showing the view again after it is hidden
        // below.
        CancelInvoke("IvkShowWeb");

        if (IsChangeWebUrl)
        {
            IsChangeWebUrl = false;
        }

        if (webViewObject != null)
            webViewObject.SetVisibility(false);

        Out();
    }

    private void IvkShowWeb()
    {
        if (webViewObject != null)
            webViewObject.SetVisibility(true);
    }

    private void OnClick(GameObject clicked)
    {
        if (btnExit == clicked)
        {
            CancelInvoke("IvkShowWeb");

            if (IsChangeWebUrl)
            {
                IsChangeWebUrl = false;
            }

            if (webViewObject != null)
                webViewObject.SetVisibility(false);

            Out();
        }
    }

    void FixedUpdate()
    {
        if (isKeydownEscape())
            OnClick(btnExit);
    }
}
