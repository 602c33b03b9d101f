/*
 * Counts a displayed score up to a new total over half a second. UpdateScore sets the start and
 * end values and schedules IvkUpdateScore with zero delay. IvkUpdateScore reschedules itself,
 * interpolating by elapsed time, showing the value and reporting it through the delegate. The
 * final step reports the exact end value with is_last true.
 */
using UnityEngine;

public class GameScore : MonoBehaviour
{
    public delegate void SetScoreDelegate(int amount, bool is_last);
    private SetScoreDelegate dSetScore;

    private const float START_DELAY = 0f;
    private const float ANI_TIME = 0.5f;

    [SerializeField]
    private CountDisplay scoreDisplay;

    private int start = 0;
    private int end = 0;
    private float play_time = 0f;
    private bool is_processing = false;
    /// <summary>
    /// -1 means nothing shown yet, so the first SetScore always refreshes the display.
    /// </summary>
    private int curr_amount = -1;

    public void SetDelegate(SetScoreDelegate del)
    {
        dSetScore = del;
    }

    public void Clear()
    {
        is_processing = false;
        CancelInvoke("IvkUpdateScore");
        curr_amount = -1;
        scoreDisplay.SetValue(0);
    }

    public void UpdateScore(int current, int amount )
    {
        if (!is_processing)
        {
            start = current;
        }
        else
        {
            // An update that arrives while one is running continues from the value on screen, not
            // from current, so the count does not jump back.
            CancelInvoke("IvkUpdateScore");
            start = curr_amount;
        }
        // Counting from 100 with amount 50 gives an end of 150, and at 0.25 seconds the display
        // reads 125.
        end = current + amount;
        play_time = TimeHelper.time;
        is_processing = true;
        Invoke("IvkUpdateScore", START_DELAY);
    }

    public void SetScore(int amount)
    {
        SetScore(amount, true);
    }

    private void SetScore(int amount, bool is_last)
    {
        // Redraws only on change, but the delegate is called every time.
        if (curr_amount != amount)
        {
            curr_amount = amount;
            scoreDisplay.SetValue(amount);
        }

        if (null != dSetScore)
        {
            dSetScore(amount, is_last);
        }
    }

    private void IvkUpdateScore()
    {
        // Calls within ANI_TIME of play_time show interpolated values; the first call past it
        // snaps to end.
        if (TimeHelper.time <= play_time + ANI_TIME)
        {
            int amount = GetCurrScore();
            SetScore(amount, false);

            Invoke("IvkUpdateScore", START_DELAY);
        }
        else
        {
            SetScore(end, true);

            is_processing = false;
        }
    }

    private int GetCurrScore()
    {
        float delta = TimeHelper.time - play_time;
        if (delta < 0f)
            return start;

        float t = Mathf.Clamp01(delta / ANI_TIME);
        float val = (end - start) * t + start;

        // The cast truncates toward zero.
        return (int)val;
    }
}
