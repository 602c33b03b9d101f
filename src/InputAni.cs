/*
 * Plays a press animation on a UI button and reverses it on release or when the pointer leaves.
 */
using System;
using UnityEngine;

/// <summary>
/// 간단한 버튼을 위한 애니매이션 스크립트
/// </summary>
public class InputAni : MonoBehaviour {
	[SerializeField]
	private Animation	aniObjectAni;			// 애니매이션 오브젝트
	[SerializeField]
	private string		enableAniName;
	[SerializeField]
	private string		disableAniName;
    [SerializeField]
    private bool        useBackward;

    [HideInInspector]
    public Defines.VoidDelegate         OnAniEnd;

    /// <summary>
    /// Shared by all instances so only one button stays in its pressed state; OnLevelWasLoaded
    /// clears it.
    /// </summary>
    private static InputAni mPrevActivatedAni = null;
    private bool                    isActivated = false;
	private GameObject				cachedObject;

	void Awake()
	{
		cachedObject = gameObject;

		if (aniObjectAni == null) {
			aniObjectAni = cachedObject.GetComponent<Animation>();
		}
	}

    /// <summary>
    /// Reset the scale the animation may have left and drop the callback and pending invokes so a
    /// reenabled button starts unpressed.
    /// </summary>
    void OnDisable()
    {
        isActivated = false;

        cachedObject.transform.localScale = Vector3.one;
        OnAniEnd = null;

        CancelInvoke("IvkCheckOut");
        CancelInvoke("IvkDisableEnd");
    }

    void OnLevelWasLoaded()
    {
        mPrevActivatedAni = null;
    }

    private void OnPress(bool isDown)
    {
        if (!enabled) {
            return;
        }
        
        if (UICamera.hoveredObject != cachedObject) {
            return;
        }

        // A press is ignored while a drag is in progress whose touch has moved from its start
        // point.
        if (DragProcessor.DragStartPos != Vector3.zero && InputHelper.TouchPos != DragProcessor.DragStartPos) {
            return;
        }
        
        if (isDown) {
            SetAniActivate(true);
        } else if ((mPrevActivatedAni != null) && (mPrevActivatedAni.isActivated)) {
            mPrevActivatedAni.SetAniActivate(false);
        }
    }

    /// <summary>
    /// Polled every 0.1 s while pressed, so sliding the pointer off the button releases it.
    /// </summary>
    void IvkCheckOut() {
        if (UICamera.hoveredObject != cachedObject) {
            SetAniActivate(false);
        }
    }

    void IvkDisableEnd() {
        if (OnAniEnd != null) {
            OnAniEnd();
        }
    }

    void SetAniActivate(bool is_activated)
    {
        if (isActivated == is_activated) {
            return;
        }

        CancelInvoke("IvkDisableEnd");

        isActivated = is_activated;
        if (is_activated) {
            if ((mPrevActivatedAni != null) && (mPrevActivatedAni != this)) {
                mPrevActivatedAni.SetAniActivate(false);
            }

            mPrevActivatedAni = this;
            ActiveAnimation.Play(aniObjectAni, enableAniName, AnimationOrTween.Direction.Forward);
            if (!IsInvoking("IvkCheckOut")) {
                InvokeRepeating("IvkCheckOut", 0.001f, 0.1f);
            }
        } else {
            if (mPrevActivatedAni == this) {
                mPrevActivatedAni = null;
            }

            // Without a reverse or a disable clip the time stays 0, so OnAniEnd fires on the next
            // invoke.
            float _time = 0f;
            if (useBackward) {
                ActiveAnimation.Play(aniObjectAni, enableAniName, AnimationOrTween.Direction.Reverse);
                _time = aniObjectAni[enableAniName].length;
            } else if (!string.IsNullOrEmpty(disableAniName)) {
                ActiveAnimation.Play(aniObjectAni, disableAniName, AnimationOrTween.Direction.Forward);
                _time = aniObjectAni[disableAniName].length;
            } 
            CancelInvoke("IvkCheckOut");

            if (OnAniEnd != null) {
                Invoke("IvkDisableEnd", _time);
            }
        }
    }
}
