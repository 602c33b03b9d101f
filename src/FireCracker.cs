/*
 * A reusable firecracker effect. Play places it and, after a delay, activates it, runs its
 * animation, starts the explosion sprite animation a fifth of the way through and calls the end
 * callback once the animation's length has passed. Clear cancels all pending steps and hides the
 * object and the explosion.
 */
using UnityEngine;

public class FireCracker : MonoBehaviour
{
    public delegate void PlayEndDelegate(FireCracker cracker);

    private const string ANI_NAME = "Firecracker";
    private const float EXPLOSION_RATE = 0.2f;

    [SerializeField]
    private NGUICustomSprAnimation explosion;
    [SerializeField]
    private Animation aniObj;

    private bool mIsAwaken = false;

    private GameObject mCachedObj;
    private Transform mCachedTrans;

    private PlayEndDelegate mCallback;

    void Awake()
    {
        Awaken();
    }

    /// <summary>
    /// Guarded so Play and Clear work before Unity has called Awake, for instance on an inactive
    /// object.
    /// </summary>
    void Awaken()
    {
        if (mIsAwaken) return;

        mIsAwaken = true;
        mCachedObj = gameObject;
        mCachedTrans = mCachedObj.transform;

        explosion.gameObject.SetActive(false);
    }

    public void SetCallback(PlayEndDelegate callback)
    {
        mCallback = callback;
    }

    public void Play(float delay, Vector3 pos)
    {
        Awaken();

        mCachedTrans.localPosition = pos;

        // The object is only activated when the delay runs out, in IvkWait.
        Invoke("IvkWait", delay);
    }

    private void IvkWait()
    {
        mCachedObj.SetActive(true);
        ActiveAnimation.Play(aniObj, ANI_NAME, AnimationOrTween.Direction.Forward);
        // With a 2 second animation the explosion starts at 0.4 seconds and the callback fires at
        // 2 seconds.
        Invoke("IvkExplosion", aniObj[ANI_NAME].length * EXPLOSION_RATE);
        Invoke("IvkEnd", aniObj[ANI_NAME].length);
    }

    private void IvkExplosion()
    {
        explosion.gameObject.SetActive(true);
        explosion.Play();
    }

    private void IvkEnd()
    {
        // The callback lets the owner take the cracker back; it does not hide itself.
        if (null != mCallback)
        {
            mCallback(this);
        }
    }

    private void OnAniEnd(GameObject obj)
    {
        explosion.gameObject.SetActive(false);
    }

    public void Clear()
    {
        Awaken();

        CancelInvoke("IvkWait");
        CancelInvoke("IvkExplosion");
        CancelInvoke("IvkEnd");

        mCachedObj.SetActive(false);

        explosion.gameObject.SetActive(false);
    }
}
