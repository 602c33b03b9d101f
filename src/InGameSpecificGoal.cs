/*
 * Drives one level-goal widget: SetData fills the remaining count and picks an icon, Activate
 * plays the intro, and UpdateData counts the label down toward each new total. The counting is
 * deferred through Unity Invoke calls that must all go through the "IvkUpdateData" name, because
 * Clear and UpdateData cancel pending steps by that name. The piece type and color stored by
 * SetData decide which later UpdateData calls this widget accepts.
 */
using UnityEngine;
using System;

public class InGameSpecificGoal : MonoBehaviour
{
    /// <summary>
    /// Seconds between single-step decrements once the first decrement has run.
    /// </summary>
    private const float ANI_DELAY = 0.05f;

    [SerializeField]
    private UILabel         labelCount;
    [SerializeField]
    private UISprite        sprIcon;
    [SerializeField]
    private Animation       aniObj;
    [SerializeField]
    private GameObject      objOk;
    [SerializeField]
    private float[]         labelScaleX;

    private bool                mIsAwaken = false;
    private GameObject          mCachedObj;
    private GameObject          mRootObj;

    private int                 mTargetCount;
    private int                 mCurrentCount;

    private Defines.PieceType   mActivatedType = Defines.PieceType.None;
    private Defines.ColorType   mActivatedColorType = Defines.ColorType.None;
    private float mAniDelay;

    void Awake() {
        Awaken();
    }

    /// <summary>
    /// SetData and Clear call this too, so the cached objects exist even if one of them runs before
    /// Unity's Awake; the flag keeps the caching to a single pass.
    /// </summary>
    void Awaken()
    {
        if (mIsAwaken) {
            return;
        }

        mIsAwaken = true;
        mCachedObj = gameObject;
        mRootObj = aniObj.gameObject;
    }

    public void SetData(LevelJsonData.SpecificTarget data, int color_count)
    {
        Awaken();

        mCachedObj.SetActive(true);
        // The animated root stays hidden until Activate.
        mRootObj.SetActive(false);

        objOk.SetActive(false);
        labelCount.gameObject.SetActive(true);

        mActivatedType = data.piece_type;
        mActivatedColorType = data.color_type;

        string _count = data.count.ToString();
        labelCount.text = _count;
        // A scale is applied only when the array has an entry for this digit count, e.g. a count
        // of 25 has two digits and needs at least two entries to use index 1.
        if (labelScaleX.Length > _count.Length - 1) {
            Vector3 _scale = labelCount.transform.localScale;
            _scale.x = labelScaleX[_count.Length - 1];
            labelCount.transform.localScale = _scale;
        }
        mCurrentCount = data.count;
        // Current and target start equal, so no countdown is pending.
        mTargetCount = mCurrentCount;

        string icon = null;
        switch (data.color_type) {
        // An ALL goal uses a fixed icon pair, choosing between the two names on whether
        // color_count is 4.
        case Defines.ColorType.ALL:
        {
            switch (data.piece_type) {
            case Defines.PieceType.NORMAL_MODE:
                icon = color_count == 4 ? "icongoal_06" : "icongoal_05";
                break;
            case Defines.PieceType.EVOLVING_PERSON_MODE:
                icon = color_count == 4 ? "icongoal_18" : "icongoal_17";
                break;
            case Defines.PieceType.COD_BILLS_MODE:
                icon = color_count == 4 ? "icongoal_12" : "icongoal_11";
                break;
            case Defines.PieceType.DYNAMITE_MODE:
                icon = color_count == 4 ? "icongoal_24" : "icongoal_23";
                break;
            case Defines.PieceType.ENERGY_MODE:
                icon = color_count == 4 ? "icongoal_30" : "icongoal_29";
                break;
            case Defines.PieceType.ENERGY_MODE_MINUS:
                icon = color_count == 4 ? "icongoal_36" : "icongoal_35";
                break;
            }
        }
            break;
        default:
        {
            switch (data.piece_type) {
            case Defines.PieceType.NORMAL_MODE:
                // For a specific color the icon number is a per-piece-type base plus the color's
                // enum value, padded to two digits: with base 1 and a value of 2 this gives
                // "icongoal_03".
                icon = string.Format("icongoal_{0:D2}", 1 + (int)data.color_type);
                break;
            case Defines.PieceType.EVOLVING_PERSON_MODE:
                icon = string.Format("icongoal_{0:D2}", 13 + (int)data.color_type);
                break;
            case Defines.PieceType.COD_BILLS_MODE:
                icon = string.Format("icongoal_{0:D2}", 7 + (int)data.color_type);
                break;
            case Defines.PieceType.DYNAMITE_MODE:
                icon = string.Format("icongoal_{0:D2}", 19 + (int)data.color_type);
                break;
            case Defines.PieceType.ENERGY_MODE:
                icon = string.Format("icongoal_{0:D2}", 25 + (int)data.color_type);
                break;
            case Defines.PieceType.ENERGY_MODE_MINUS:
                icon = string.Format("icongoal_{0:D2}", 31 + (int)data.color_type);
                break;
            }
        }
            break;
        }
        
        // An unhandled piece type leaves icon null, so the sprite is left as it was.
        if (!string.IsNullOrEmpty(icon)) {
            sprIcon.spriteName = icon;
            sprIcon.MakePixelPerfect();
        }
    }

    public void Activate() {
        mRootObj.SetActive(true);
        ActiveAnimation.Play(aniObj, "IngameUI_ClearGoalIntro", AnimationOrTween.Direction.Forward);
    }

    public void UpdateData(Defines.PieceType type, Defines.ColorType color_type, int count) {
        // Reports for another piece type are ignored; an ALL goal then accepts any color,
        // otherwise the color must match.
        if (mActivatedType != type) {
            return;
        }

        if (mActivatedColorType != Defines.ColorType.ALL && mActivatedColorType != color_type) {
            return;
        }

        mTargetCount = count;
        if (mCurrentCount != mTargetCount) {
            mAniDelay = ANI_DELAY;

            CancelInvoke("IvkUpdateData");
            ActiveAnimation.Play(aniObj, "IngameUI_ClearGoalNum", AnimationOrTween.Direction.Forward);
            // The first decrement waits for the full ClearGoalNum animation; the cancel above
            // keeps only one chain of steps pending.
            Invoke("IvkUpdateData", aniObj["IngameUI_ClearGoalNum"].length);
        }
    }

    /// <summary>
    /// Lowers the shown count by one per call and reschedules itself every mAniDelay; with current
    /// 5 and target 2 it shows 4, 3, 2, and the following call finds them equal and plays the
    /// animation in reverse.
    /// </summary>
    void IvkUpdateData() {
        if (mCurrentCount != mTargetCount) {
            mCurrentCount--;
            // Reaching zero swaps the number for the done marker and stops rescheduling.
            if (mCurrentCount > 0) {
                labelCount.text = mCurrentCount.ToString();
                Invoke("IvkUpdateData", mAniDelay);
            } else {
                objOk.SetActive(true);
                labelCount.gameObject.SetActive(false);
                ActiveAnimation.Play(aniObj, "IngameUI_ClearGoalNum", AnimationOrTween.Direction.Reverse);
            }
        } else {
            ActiveAnimation.Play(aniObj, "IngameUI_ClearGoalNum", AnimationOrTween.Direction.Reverse);
        }
        
    }

    public void ShowCompleteEffect() {
        ActiveAnimation.Play(aniObj, "IngameUI_ClearGoalOutro", AnimationOrTween.Direction.Forward);
    }

    /// <summary>
    /// Resets the goal filter, counts and pending steps, then hides the whole widget.
    /// </summary>
    public void Clear()
    {
        Awaken();

        mActivatedType = Defines.PieceType.None;
        mActivatedColorType = Defines.ColorType.None;
        mTargetCount = 0;
        mCurrentCount = 0;
        mAniDelay = 0f;

        CancelInvoke("IvkUpdateData");
        
        mCachedObj.SetActive(false);
        mRootObj.SetActive(false);
        
        objOk.SetActive(false);
    }

}
