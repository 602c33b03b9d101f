/*
 * A slide-in button that opens the configured Facebook page and reports the like to AreaManager.
 * Its root stays hidden once the main player has the like, and Slide does nothing while the root
 * is hidden.
 */
using UnityEngine;

public class FacebookMenu : MonoBehaviour
{
    private const string DEFAULT_SLIDE_IN = "OutgameUI_FacebookLike_Intro";
    private const string DEFAULT_SLIDE_OUT = "OutgameUI_FacebookLike_Outro";

    [SerializeField]
    private Animation aniObj;
    [SerializeField]
    private GameObject btnFacebook;
    [SerializeField]
    private GameObject objRoot;

    private bool mIsSlideIn = false;

    void Awake()
    {
        UIEventListener.Get(btnFacebook).onClick = OnClick;
    }

    void Start()
    {
        UpdateVisible();
    }

    /// <summary>
    /// Slide in/out action.
    /// </summary>
    /// <param name="to_in">If set to <c>true</c> is in.</param>
    public float Slide(bool to_in)
    {
        // A hidden menu neither animates nor changes mIsSlideIn, and returns 0.
        if (!objRoot.activeSelf)
        {
            return 0f;
        }

        if (mIsSlideIn == to_in)
            return 0f;

        mIsSlideIn = to_in;

        string aniName = to_in ? DEFAULT_SLIDE_IN : DEFAULT_SLIDE_OUT;
        ActiveAnimation.Play(aniObj, aniName, AnimationOrTween.Direction.Forward);

        return aniObj[aniName].length;
    }

    private void OnClick(GameObject clicked)
    {
        // The page address comes from the FACEBOOK_URL config value.
        string strURL = InfoManager.Instance.GetConfigStringValue("FACEBOOK_URL");
        Application.OpenURL (strURL);

        // Reported right after the page opens; nothing here checks that the like was made.
        AreaManager.Instance.ProcessFacebookLike();
    }

    public void UpdateVisible()
    {
        // Call again after the like is processed to hide the menu.
        objRoot.SetActive(!AccountManager.Instance.MainPlayer.isGetFacebookLike);
    }
}
