using UnityEngine;

/// <summary>
/// Fills toward the stage's target score.
/// </summary>
public class InGameGauge : MonoBehaviour
{
    [SerializeField]
    private UISprite sprGauge;

    private int mTargetScore;

    public void Initialize(int target_score, int shutter_score)
    {
        mTargetScore = target_score;
        SetScore(0, true);
    }

    public void SetScore(int amount, bool is_last)
    {
        // A target of 0 or less leaves the gauge empty; 150 of 300 fills it half.
        sprGauge.fillAmount = (mTargetScore > 0) ? Mathf.Clamp01((float)amount / mTargetScore) : 0f;
    }
}
