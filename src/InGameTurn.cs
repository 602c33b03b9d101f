/*
 * Shows the moves or time counter for a stage and plays the energy effect that changes it. The
 * integer overload of UpdateData either sets the count at once or steps it one unit every 0.1 s
 * through a repeating "IvkUpdateStep" invoke, while ApplyEnergy shows a signed value, hides it
 * again after the "EnergyApply" clip length and shifts the target count by the energy amount.
 */
using UnityEngine;

public class InGameTurn : MonoBehaviour
{
    const float STEP_UPDATE_TIME = 0.1f;

    [SerializeField]
    CountDisplay energyApply;
    [SerializeField]
    Animation objApplyAni;
    [SerializeField]
    private UILabel labelTurn;
    [SerializeField]
    private UILabel labelTime;
    [SerializeField]
    private UILabel labelType;

    private float               mAniTime;
    private int                 mTargetStep = 0;
    private int                 mCurrStep = 0;

    private void Awake()
    {
        // Clip length cached once; ApplyEnergy uses it as the display lifetime.
        mAniTime = objApplyAni["EnergyApply"].length;
    }

    public void Init(bool is_step_time) {
        labelTime.gameObject.SetActive(is_step_time);
        labelTime.text = ".0";
        
        if (AccountManager.Instance.SelectedStage.is_billion_mode) {
            labelType.text = Localization.Localize("Time_Spent");
        } else {
            // Depends on the SetActive just above, so the time label's visibility picks between
            // the two texts.
            labelType.text = labelTime.gameObject.activeSelf ? Localization.Localize("Time_Left") : Localization.Localize("Moves_Left");
        }
        
    }

    public void Clear() {
        mCurrStep = mTargetStep = 0;

        CancelInvoke("IvkUpdateStep");
        DisableEnergyDisplay();
    }

    void DisableEnergyDisplay()
    {
        CancelInvoke("IvkPlayEnd");

        objApplyAni.Rewind();
        energyApply.gameObject.SetActive(false);
    }

    /// <summary>
    /// Splits a time value into whole units and tenths: 12.37 shows "12" and ".3".
    /// </summary>
    public void UpdateData(float time)
    {
        mCurrStep = (int)time;
        mTargetStep = mCurrStep;

        labelTurn.text = mCurrStep.ToString();

        float rest = (time - mCurrStep) * 10f;
        labelTime.text = string.Format(".{0}", (int)rest);
    }

    public void UpdateData(int step, bool step_by_step) {
        mTargetStep = step;

        if (step_by_step) {
            // A step loop already running just follows the new target, so only a stopped loop is
            // started.
            if (mCurrStep != mTargetStep && !IsInvoking("IvkUpdateStep")) {
                InvokeRepeating("IvkUpdateStep", 0.0001f, STEP_UPDATE_TIME);
            }
        } else {
            CancelInvoke("IvkUpdateStep");
            mCurrStep = mTargetStep;
            labelTurn.text = mCurrStep.ToString();
        }
    }

    public void ApplyEnergy(int data, bool is_time_check) {
        // A newer energy value cuts short the one still showing.
        if (IsInvoking("IvkPlayEnd")) {
            DisableEnergyDisplay();
        }

        energyApply.gameObject.SetActive(true);
        if (data >= 0) {
            energyApply.prefix = "energy+_";
        } else {
            energyApply.prefix = "energy-_";
        }
        energyApply.SetValue(data);
        AudioResources.Instance.Play(Defines.SEType.Piece_EnergyGain);
        Invoke("IvkPlayEnd", mAniTime);
		
		// The new target is the current target plus the energy, floored at zero: a target of 5
		// with -7 gives 0. Time checks jump straight to it, others count step by step.
		UpdateData(Mathf.Max(mTargetStep + data, 0), !is_time_check);
    }

    void IvkPlayEnd() {
        DisableEnergyDisplay();
    }

    /// <summary>
    /// Moves one unit toward the target and stops the repeat once they match.
    /// </summary>
    void IvkUpdateStep() {
        if (mCurrStep < mTargetStep) {
            mCurrStep++;
        } else {
            mCurrStep--;
        }
        labelTurn.text = mCurrStep.ToString();

        if (mCurrStep == mTargetStep) {
            CancelInvoke("IvkUpdateStep");
        }
    }
}
