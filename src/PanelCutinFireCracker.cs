/*
 * Runs a firecracker cut-in in one of two modes. Complete keeps launching random batches across an
 * area until the panel goes out, scheduling itself through Invoke("IvkPlayNext"). Bonus fires two
 * crackers at fixed spots. listActivated tracks the crackers that are playing. GetEmpty hands out
 * crackers that are not in that list. When a cracker finishes, OnCallback removes it from the
 * list, which frees it for reuse. mFireIndex records which cracker holds the first bonus spot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelCutinFireCracker : UIPopupCallbackPanel
{
    public enum Type
    {
        Complete,
        Bonus
    }

    [SerializeField] private FireCracker[] fireCrackers;
    [SerializeField] private Transform[] transComplete;
    [SerializeField] private Transform[] transBonus;

    /// <summary>
    /// mType is set by PlayComplete or PlayBonus before the popup comes in. OnIn reads it to decide
    /// how to start.
    /// </summary>
    private Type mType;
    private List<FireCracker> listActivated = new List<FireCracker>();
    private bool mIsAwaken;
    private int mMaxCreate;
    /// <summary>
    /// This is true between OnIn and OnOut. The Play methods use it to choose between opening the
    /// popup and acting on the open panel directly.
    /// </summary>
    private bool mIsActivated;
    private int mFireIndex;

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        for (int i = 0, imax = fireCrackers.Length; i < imax; ++i)
        {
            // Callbacks are registered on every OnIn, so every cracker reports back through
            // OnCallback.
            fireCrackers[i].SetCallback(OnCallback);
        }

        if (mType == Type.Bonus)
            ActivateFireCrackers(mMaxCreate, 0.1f, 0.3f);
        else if (!IsInvoking("IvkPlayNext"))
            IvkPlayNext();

        mIsActivated = true;
    }

    protected override void OnOut()
    {
        base.OnOut();

        mIsActivated = false;
        // Cancelling the pending invoke stops the Complete loop before the active crackers are
        // cleared.
        CancelInvoke("IvkPlayNext");
        for (int i = 0, imax = listActivated.Count; i < imax; ++i)
            listActivated[i].Clear();

        listActivated.Clear();
    }

    public void PlayComplete()
    {
        mType = Type.Complete;
        // Complete mode may use every cracker at once.
        mMaxCreate = fireCrackers.Length;
        mFireIndex = -1;
        // If the panel is already open, the Complete loop starts here, unless one is already
        // pending.
        if (!mIsActivated)
            UIPopupPanelManager.PlayPopup(this);
        else if (!IsInvoking("IvkPlayNext"))
            IvkPlayNext();
    }

    public void PlayBonus()
    {
        mType = Type.Bonus;
        mMaxCreate = 2;
        mFireIndex = -1;
        // Any running Complete loop is cancelled, because Bonus fires only once.
        CancelInvoke("IvkPlayNext");

        if (!mIsActivated)
            UIPopupPanelManager.PlayPopup(this);
        else
            ActivateFireCrackers(mMaxCreate, 0.1f, 0.3f);
    }

    private void IvkPlayNext()
    {
        if(listActivated.Count < mMaxCreate)
        {
            // Random.Range on ints excludes its maximum, so createCount runs from 1 to
            // restCreate-1. For example, with 6 crackers and 2 active, restCreate is 4 and 1 to 3
            // are launched. The floor of 2 keeps at least one cracker launching when only one slot
            // is left.
            int restCreate = Mathf.Max(mMaxCreate - listActivated.Count, 2);
            int createCount = UnityEngine.Random.Range(1, restCreate);
            ActivateFireCrackers(createCount, 0.0f, 0.6f);
        }
        else
            Invoke("IvkPlayNext", UnityEngine.Random.Range(0.5f, 1.0f));
    }

    private int GetIndex(FireCracker target)
    {
        for (int i = 0, imax = fireCrackers.Length; i < imax; ++i)
        {
            if (fireCrackers[i] == target)
                return i;
        }

        return -1;
    }

    private void ActivateFireCrackers(int count, float min_delay, float max_delay)
    {
        for (int i = 0; i < count; ++i)
        {
            FireCracker target = GetEmpty();
            // The loop stops as soon as no free cracker remains.
            if (target == null) return;

            float delay = UnityEngine.Random.Range(min_delay, max_delay);
            target.Play(delay, GetRandomPos(GetIndex(target)));
            listActivated.Add(target);
        }

        // Only Complete mode keeps itself going, by scheduling the next batch.
        if(mType == Type.Complete)
            Invoke("IvkPlayNext", UnityEngine.Random.Range(0.5f, 1.0f));
    }

    private FireCracker GetEmpty()
    {
        FireCracker target = null;
        for (int i = 0, imax = fireCrackers.Length; i < imax; ++i)
        {
            if (listActivated.Contains(fireCrackers[i])) continue;

            target = fireCrackers[i];
            break;
        }

        return target;
    }

    private Vector3 GetRandomPos(int index)
    {
        Vector3 result = Vector3.zero;
        switch(mType)
        {
            case Type.Complete:
                result = transComplete[0].localPosition;
                // Complete positions are drawn uniformly between the two corner markers.
                result.x = UnityEngine.Random.Range(transComplete[0].localPosition.x, transComplete[1].localPosition.x);
                result.y = UnityEngine.Random.Range(transComplete[0].localPosition.y, transComplete[1].localPosition.y);
                break;
            case Type.Bonus:
                // The first bonus cracker takes spot 0 and records its index. Later ones take spot
                // 1 until that first cracker finishes.
                result = transBonus[mFireIndex == -1 ? 0 : 1].localPosition;
                if (mFireIndex == -1) mFireIndex = index;
                break;
        }

        return result;
    }

    private void OnCallback(FireCracker cracker)
    {
        cracker.Clear();
        int index = GetIndex(cracker);
        // Freeing the first bonus cracker resets mFireIndex, so the next bonus launch uses spot 0
        // again.
        if (mFireIndex == index) mFireIndex = -1;
        listActivated.Remove(cracker);
    }
}
