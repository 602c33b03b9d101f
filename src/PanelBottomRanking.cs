/*
 * Slides a ranking strip in and out of the ready screen and fills it through the RankingUsers
 * component. OnIn hides the strip and marks it as out. SlideRanking plays the intro or outro clip
 * and returns that clip's length. When the outro finishes, OnAniEnd clears the ranking list.
 */
using UnityEngine;
using Defines;

public class PanelBottomRanking : UIPopupPanel
{
    [SerializeField] private Animation aniRanking;
    [SerializeField] private RankingUsers ranking;

    private GameObject cachedRanking;
    private bool mIsRankingIn;

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        gameObject.SetActive(false);
        mIsRankingIn = false;
    }

    public void ShowRanking(int stage_id, int money) { ranking.ShowRanking(stage_id, money); }
    public float SlideRanking(bool is_in)
    {
        // A request for the state the strip is already in returns 0 and plays nothing. So does
        // proxy play, and in that case the flag is left unchanged.
        if (mIsRankingIn == is_in) return 0.0f;
        if (AreaManager.Instance.IsProxyPlay) return 0.0f;

        mIsRankingIn = is_in;
        string outro;
        if (is_in)
        {
            // The object has to be active before the intro clip can play. The outro never
            // deactivates it.
            gameObject.SetActive(true);
            outro = "PopupReadyRank_Intro";
            ActiveAnimation.Play(aniRanking, outro, AnimationOrTween.Direction.Forward);
        }
        else
        {
            outro = "PopupReadyRank_Outro";
            ActiveAnimation.Play(aniRanking, outro, AnimationOrTween.Direction.Forward).onFinished = OnAniEnd;
        }
        // The clip length is returned so that a caller such as PanelOutGameUI.Slide can take the
        // longest of several slide times.
        return aniRanking[outro].length;
    }
    private void OnAniEnd(ActiveAnimation anim)
    {
        ranking.Clear();
    }
}
