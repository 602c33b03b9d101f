/*
 * A slide-in menu of event shortcuts for news, the weekly ranking and the daily lotto, each
 * handing off to AreaManager to change the play step or open a shortcut. OnEnable decides on each
 * activation whether the lotto button and the two notice markers show. Slide plays the intro or
 * outro animation and returns its length.
 */
using UnityEngine;
using PuzzleCommon;

public class EventStageMenu : MonoBehaviour
{
    private const string DEFAULT_SLIDE_IN = "OutgameUI_EventStage_Intro";
    private const string DEFAULT_SLIDE_OUT = "OutgameUI_EventStage_Outro";

    [SerializeField]
    private Animation aniObj;
    [SerializeField]
    private GameObject btnEventNews;
    [SerializeField]
    private GameObject btnEventWeeklyRank;
    [SerializeField]
    private GameObject btnEventDailyLotto;

    [SerializeField]
    private GameObject m_obNoticNews;
    [SerializeField]
    private GameObject m_obNoticWeekly;

    /// <summary>
    /// Starts as out, so a first Slide(false) does nothing.
    /// </summary>
    private bool mIsSlideIn = false;

    void Awake()
    {
        CommonDefine.AddClickEventListener(btnEventNews, onClickEventNews);
        CommonDefine.AddClickEventListener(btnEventWeeklyRank, onClickEventWeeklyRank);
        CommonDefine.AddClickEventListener(btnEventDailyLotto, onClickEventDailyLotto);
    }

    void OnEnable()
    {
        if (btnEventDailyLotto != null)
        {
            // The lotto button shows only when today_LottoState is 0.
            btnEventDailyLotto.SetActive(AccountManager.Instance.MainPlayer.today_LottoState == 0);
        }

        // NewsState is fixed at false here, so the news marker is hidden on every enable.
        bool NewsState = false;
        
        // The weekly marker follows the local clock and shows only on Mondays.
        m_obNoticWeekly.SetActive(System.DateTime.Now.DayOfWeek == System.DayOfWeek.Monday);
        m_obNoticNews.SetActive(NewsState);
    }

    public GameObject GetEventDailyLotto()
    {
        return btnEventDailyLotto;
    }

    /// <summary>
    /// Slide in/out action.
    /// </summary>
    /// <param name="to_in">If set to <c>true</c> is in.</param>
    public float Slide(bool to_in)
    {
        // Returns zero when no animation starts, so callers can use the result as a wait time
        // either way.
        if (mIsSlideIn == to_in)
            return 0f;

        mIsSlideIn = to_in;

        string aniName = to_in ? DEFAULT_SLIDE_IN : DEFAULT_SLIDE_OUT;
        ActiveAnimation.Play(aniObj, aniName, AnimationOrTween.Direction.Forward);

        return aniObj[aniName].length;
    }

    private void OnClick(GameObject clicked)
    {
    }

    private void onClickEventNews(GameObject go)
    {
        // Steps are changed with zero delay.
        AreaManager.Instance.ChangeStep(AreaManager.PlayStep.InitialNotice, 0f);
    }

    private void onClickEventWeeklyRank(GameObject go)
    {
        AreaManager.Instance.OnClickShortcutMenu(ShortcutMenu.Type.BillionStage);
    }

    private void onClickEventDailyLotto(GameObject go)
    {
        AreaManager.Instance.ChangeStep(AreaManager.PlayStep.DailyScratch, 0f);
    }
}
