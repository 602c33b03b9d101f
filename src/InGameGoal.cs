using UnityEngine;

/// <summary>
/// The stage's goal counters, one per goal; counters without a goal stay hidden.
/// </summary>
public class InGameGoal : MonoBehaviour
{
    [SerializeField]
    private InGameSpecificGoal[] goals;

    public void Init(LevelJsonData.SpecificTarget[] targets, int colors)
    {
        for (int i = 0; i < goals.Length; ++i)
        {
            if (targets != null && i < targets.Length)
            {
                goals[i].SetData(targets[i], colors);
                goals[i].Activate();
            }
            else
            {
                goals[i].Clear();
            }
        }
    }

    public void UpdateData(Defines.PieceType type, Defines.ColorType color_type, int count)
    {
        // Each counter ignores the pieces that are not its own.
        for (int i = 0; i < goals.Length; ++i)
            goals[i].UpdateData(type, color_type, count);
    }

    public void ShowCompleteEff()
    {
        for (int i = 0; i < goals.Length; ++i)
        {
            if (goals[i].gameObject.activeSelf)
                goals[i].ShowCompleteEffect();
        }
    }

    public void Clear()
    {
        for (int i = 0; i < goals.Length; ++i)
            goals[i].Clear();
    }
}
