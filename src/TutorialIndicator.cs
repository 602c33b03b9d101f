/*
 * Loops a GameObject through a list of local positions with iTween. Play snaps it to the point at
 * mStep and tweens to the next; each OnMoveComplete tweens onward, and after the last point the
 * cycle waits half a second and calls Play again. Play and Move share mStep as a cursor, each
 * post-incrementing it and wrapping to zero. SetData must come before Play; Clear cancels the
 * pending Play, stops the tween and hides the object.
 */
using UnityEngine;
using System.Collections.Generic;
public class TutorialIndicator : MonoBehaviour
{
    const float MOVE_TIME = 0.3f;
    GameObject mCachedObject;
    Transform mTrans;
    int mStep;
    List<Vector3> listMoveTarget;

    void Awake()
    {
        Awaken();
    }
    bool mIsAwaken = false;
    /// <summary>
    /// The guard lets SetData cache the object and transform even when it is called before Awake
    /// has run.
    /// </summary>
    void Awaken()
    {
        if (mIsAwaken) return;
        mIsAwaken = true;

        mCachedObject = gameObject;
        mTrans = mCachedObject.transform;
    }
    public void SetData(List<Vector3> data)
    {
        Awaken();
        Clear();
        listMoveTarget = data;
    }
    public void Play()
    {
        if (null == listMoveTarget || 0 == listMoveTarget.Count)
        {
            return;
        }

        mTrans.localPosition = listMoveTarget[mStep++];
        if (mStep >= listMoveTarget.Count)
        {
            mStep = 0;
        }
        mCachedObject.SetActive(true);

        Move();
    }
    void Move()
    {
        // iTween calls the method named by "oncomplete" on this object when the tween ends, which
        // keeps the loop going.
        iTween.MoveTo(mCachedObject, iTween.Hash("position", listMoveTarget[mStep++], "islocal", true, "easeType", "linear", "time", MOVE_TIME, "oncomplete", "OnMoveComplete"));
        if(mStep >= listMoveTarget.Count)
        {
            mStep = 0;
        }
    }
    void OnMoveComplete()
    {
        // mStep is zero only after the tween to the last point; with three points the object snaps
        // to 0, tweens to 1 and then 2, waits, and snaps back to 0.
        if (0 == mStep)
        {
            Invoke("Play", 0.5f);
        }
        else
        {
            Move();
        }
    }
    public void Clear()
    {
        CancelInvoke("Play");
        iTween.Stop(mCachedObject);
        listMoveTarget = null;
        mStep = 0;
        mCachedObject.SetActive(false);
    }
}
