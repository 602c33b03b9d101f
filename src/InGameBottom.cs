using UnityEngine;

/// <summary>
/// The stage's bottom bar: score, turns or time left, the score gauge and the goal counters.
/// </summary>
public class InGameBottom : MonoBehaviour
{
    public GameScore score;
    public InGameTurn turn;
    public InGameGauge gauge;
    public InGameGoal goal;

    private void Awake()
    {
        // The gauge follows the score while it counts up.
        score.SetDelegate(gauge.SetScore);
    }

    public void Clear()
    {
        score.Clear();
        turn.Clear();
        goal.Clear();
    }
}
