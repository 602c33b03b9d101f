/*
 * Adds a staggered drop entrance to the layered popup. When the popup is shown, it hides the drop
 * targets and shuffles their indices into a queue. It then reveals them on Invoke timers with
 * random clips from dropInAnimations, and finally shows showTargetsAfterDrop and calls OnDropEnd.
 * AnimationSet entries and an optional black background fade run alongside the in and out
 * transitions. On exit, each drop target plays a random out clip, and CheckOutEnd stays false
 * until an IvkOutDelay timer covering the longest out animation fires. Ready and OnOutStart cancel
 * pending drop timers, so a popup that is re-shown or closing stops dropping items.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 드랍 함수 설정
/// 기본 Popup 에 드랍 함수 
/// </summary>
public class UIPopupDropAniPanel : UIPopupLayerPanel 
{
    #region INSPECTOR

    /// <summary>
    /// Objects revealed one at a time when the popup opens; null entries are skipped wherever this
    /// list is read.
    /// </summary>
    [SerializeField]
    protected List<GameObject> dropTargets;

    /// <summary>
    /// Targets that join the drop only if they are already active; an inactive one stays hidden,
    /// and ActiveClip will not activate it.
    /// </summary>
    [SerializeField]
    protected List<GameObject> dropTargetsControl;

    [SerializeField]
    private AnimationClip[] dropInAnimations;

    [SerializeField]
    private AnimationClip[] dropOutAnimations;

    /// <summary>
    /// Seconds between successive drops; zero or less drops all queued targets in the same call.
    /// </summary>
    [SerializeField]
    private float delayValue;

    [SerializeField]
    private GameObject[] showTargetsAfterDrop;

    /// <summary>
    /// Extra objects with their own clips, played in OnIn and OnOutStart; a null clip skips that
    /// object for that phase.
    /// </summary>
    [SerializeField]
    private AnimationSet[] animationsSet;

    [SerializeField]
    private GameObject objBlackBG;
    
    /// <summary>
    /// Alpha that the background fades to on show; on hide it fades to 0.
    /// </summary>
    [SerializeField]
    private float targetAlpha = 0.5f;

    #endregion

    #region MEMBERS

    /// <summary>
    /// Shuffled drop order built by Ready and consumed by IvkDropItems.
    /// </summary>
    private Queue<int> queueTargetIndex =  new Queue<int>();
    /// <summary>
    /// Scratch list used only inside Ready; being static, it is shared by all instances.
    /// </summary>
    private static List<int> listTempTargetIndex = new List<int>();


    #endregion private

    #region MONO_FUNCTION
    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        // The drop runs only when in clips exist, because IvkDropItems indexes dropInAnimations at
        // random and an empty array would throw.
        if (dropInAnimations.Length > 0)
        {
            Ready();
            AudioResources.Instance.Play(Defines.SEType.DropPopup_Show);

            IvkDropItems();
        }

        for (int i = 0, n = animationsSet.Length; i < n; i++)
        {
            if (animationsSet[i].in_ani == null)
                continue;

            ActiveClip(animationsSet[i].target, animationsSet[i].in_ani);
        }

        if (objBlackBG != null)
        {
            float duration = 0.5f;
            // The fade length matches the popup's own in animation, and defaults to 0.5 s when
            // there is none.
            if (inAnimation != null)
            {
                duration = inAnimation.length;
            }

            FadeBG(duration, true);
        }
    }

    protected override void OnOut()
    {
        base.OnOut();

        CancelInvoke("IvkOutDelay");
    }

    protected bool isKeydownEscape()
    {
        // True on release of Escape or Q, but only once the base out check passes and no other
        // active drop popup has a smaller combined z depth. For example, with this popup at depth
        // 10 and another at 5 the result is false, so only the front-most panel reacts.
        bool isDown = (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Q)) && base.CheckOutEnd();
        if (isDown)
        {
            int currentDepth = (int)(transform.localPosition.z + transform.parent.localPosition.z);

            UIPopupDropAniPanel[] activeSelfAry = FindObjectsOfType(typeof(UIPopupDropAniPanel)) as UIPopupDropAniPanel[];
            if (activeSelfAry != null)
            {
                foreach (UIPopupDropAniPanel pa in activeSelfAry)
                {
                    if (currentDepth > (int)(pa.transform.localPosition.z + pa.transform.parent.localPosition.z))
                    {
                        isDown = false;
                        break;
                    }
                }
            }
        }

        return isDown;
    }

    protected virtual void EnableUserGUI(GameObject go)
    {
    }

    #endregion


    [System.Serializable]
    public class AnimationSet
    {
        public GameObject target;

        public AnimationClip in_ani;
        public AnimationClip out_ani;
    }

    #region MEMBER_VARIABLES

    TweenAlpha mBGAlphaProcess = null;

    private void FadeBG(float time, bool show)
    {
        // The previous tween component is destroyed before a new fade begins, so mBGAlphaProcess
        // tracks at most one fade.
        if (mBGAlphaProcess != null)
        {
            DestroyImmediate(mBGAlphaProcess);
            mBGAlphaProcess = null;
        }

        if (show)
        {
            mBGAlphaProcess = TweenAlpha.Begin(objBlackBG, time, targetAlpha);
        }
        else
        {
            mBGAlphaProcess = TweenAlpha.Begin(objBlackBG, time, 0.0f);
        }
    }

    private void OnGUI()
    {
    }

    int m_enableGUIFactor;


    #endregion


    #region MEHTOD HOOKERS

    private void Ready()
    {
        // Pending timers from an earlier show are cancelled so the drop sequence restarts from
        // scratch.
        if (IsInvoking("IvkDropItems"))
        {
            CancelInvoke("IvkDropItems");
        }

        if (IsInvoking("IvkDropEnd"))
        {
            CancelInvoke("IvkDropEnd");
        }

        listTempTargetIndex.Clear();
        queueTargetIndex.Clear();

        // A control target is hidden and queued only if it is currently active; every other
        // non-null target is hidden and queued.
        for (int i = 0, n = dropTargets.Count; i < n; i++)
        {
            if (dropTargets[i] != null)
            {
                if (isFindDropTargetsControl(dropTargets[i]))
                {
                    if (dropTargets[i].activeSelf)
                    {
                        dropTargets[i].SetActive(false);
                        listTempTargetIndex.Add(i);
                    }
                }
                else
                {
                    dropTargets[i].SetActive(false);
                    listTempTargetIndex.Add(i);
                }
            }
        }

        // These objects stay hidden until IvkDropEnd reveals them.
        for (int i = 0, n = showTargetsAfterDrop.Length; i < n; i++)
        {
            showTargetsAfterDrop[i].SetActive(false);
        }

        // Each pass moves a random remaining index into the queue, and n is fixed before the loop
        // so all entries move. For example, from [0,2,3], picking slot 1 queues 2, then slot 0
        // queues 0, then 3 is queued, giving the order 2,0,3.
        for (int i = 0, n = listTempTargetIndex.Count; i < n; i++)
        {
            int randIdx = Random.Range(0, listTempTargetIndex.Count);

            queueTargetIndex.Enqueue(listTempTargetIndex[randIdx]);
            listTempTargetIndex.Remove(listTempTargetIndex[randIdx]);
        }

        m_enableGUIFactor = 0;
    }

    protected override bool CheckOutEnd()
    {
        // The out phase is not finished while the IvkOutDelay timer is still pending.
        bool isOutEnded = base.CheckOutEnd();

        if (!isOutEnded)
            return false;

        if (IsInvoking("IvkOutDelay"))
            return false;

        return true;
    }

    protected override void OnOutStart()
    {
        base.OnOutStart();

        CancelInvoke("IvkDropItems");
        CancelInvoke("IvkDropEnd");

        float animationTime = 0;
        float animationTemp = 0;

        // Each non-null drop target plays a random out clip, and animationTime keeps the longest
        // length.
        if (dropOutAnimations.Length > 0)
        {
            for (int i = 0, n = dropTargets.Count; i < n; i++)
            {
                if (dropTargets[i] != null)
                {
                    int randIdx = Random.Range(0, dropOutAnimations.Length);
                    AnimationClip ani = dropOutAnimations[randIdx];
                    animationTemp = ActiveClip(dropTargets[i], ani);

                    animationTime = Mathf.Max(animationTemp, animationTime);
                }
            }
        }

        for (int i = 0, n = showTargetsAfterDrop.Length; i < n; i++)
        {
            showTargetsAfterDrop[i].SetActive(false);
        }

        for (int i = 0, n = animationsSet.Length; i < n; i++)
        {
            if (animationsSet[i].out_ani == null)
                continue;

            animationTemp = ActiveClip(animationsSet[i].target, animationsSet[i].out_ani);

            animationTime = Mathf.Max(animationTemp, animationTime);
        }

        if (objBlackBG != null)
        {
            float duration = 0.5f;
            if (outAnimation != null)
            {
                duration = outAnimation.length;
            }
            else if (inAnimation != null)
            {
                duration = inAnimation.length;
            }

            FadeBG(duration, false);

            // The delay covers the longest of all clips and the fade. For example, clips of 0.4
            // and 0.7 s with a 0.5 s fade give 0.7 s.
            animationTime = Mathf.Max(duration, animationTime);
        }

        // IvkOutDelay does nothing itself; only its pending state matters, because it holds
        // CheckOutEnd at false.
        Invoke("IvkOutDelay", animationTime);

        AudioResources.Instance.Play(Defines.SEType.DropPopup_Hide);
    }


    /// <summary>
    /// Drop에 필요한 이벤트를 지속적으로 발생 시킨다.
    /// </summary>
    private void IvkDropItems()
    {
        // With a positive delay, one target drops per call. The next call is scheduled delayValue
        // later, and the last target schedules IvkDropEnd after its own clip length.
        if (delayValue > 0.0f && queueTargetIndex.Count > 0)
        {
            int randIdx = Random.Range(0, dropInAnimations.Length);
            AnimationClip randAni = dropInAnimations[randIdx];

            GameObject targetObj = dropTargets[queueTargetIndex.Dequeue()];
            if (targetObj != null)
            {
                targetObj.SetActive(true);
                ActiveClip(targetObj, randAni);

                if (queueTargetIndex.Count > 0)
                {
                    Invoke("IvkDropItems", delayValue);
                }
                else
                {
                    Invoke("IvkDropEnd", randAni.length);
                }
            }
        }
        else
        {
            // Otherwise every remaining target drops at once, and IvkDropEnd waits for the longest
            // clip chosen.
            float animTime = 0.0f;
            while (queueTargetIndex.Count > 0)
            {
                int randIdx = Random.Range(0, dropInAnimations.Length);
                AnimationClip randAni = dropInAnimations[randIdx];

                animTime = Mathf.Max(randAni.length, animTime);

                GameObject targetObj = dropTargets[queueTargetIndex.Dequeue()];
                if (targetObj != null)
                {
                    targetObj.SetActive(true);
                    ActiveClip(targetObj, randAni);
                }
            }

            Invoke("IvkDropEnd", animTime);
        }
    }

    /// <summary>
    /// Drop 함수가 종료되면 호출 된다.
    /// </summary>
    private void IvkDropEnd()
    {
        // Reveals the after-drop objects, then runs the OnDropEnd hook for subclasses.
        for (int i = 0, n = showTargetsAfterDrop.Length; i < n; i++)
        {
            showTargetsAfterDrop[i].SetActive(true);
        }

        OnDropEnd();
    }

    private void IvkOutDelay()
    {
    }

    protected virtual void OnDropEnd()
    {
    }


    private bool isFindDropTargetsControl(GameObject target)
    {
        if (dropTargetsControl != null && dropTargetsControl.Count > 0)
        {
            foreach (GameObject go in dropTargetsControl)
            {
                if (target == go)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private float ActiveClip(GameObject target, AnimationClip clip)
    {
        EnableUserGUI(target);

        // An inactive control target stays hidden but still reports its clip length, so callers'
        // timing accounts for it.
        if (!target.activeSelf && isFindDropTargetsControl(target))
        {
            return clip.length;
        }

        target.SetActive(true);

        if (clip == null)
            return 0.0f;
     
        // The clip is attached, then played forward by name. The returned length lets callers work
        // out how long to wait.
        AttachClip(target, clip);

        Animation anim = target.GetComponent<Animation>();

        ActiveAnimation.Play(anim, clip.name, AnimationOrTween.Direction.Forward);
        
        return clip.length;
    }

    #endregion
}
