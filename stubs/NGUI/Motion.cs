// Stand-in for NGUI's tweens and ActiveAnimation: they run over frames on Time.deltaTime and call
// onFinished at the end.
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float duration = 1f;
	public OnFinished onFinished;

	float mFactor;

	void Update()
	{
		mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
		if (mFactor < 1f)
		{
			Sample(mFactor, false);
			return;
		}
		Sample(1f, true);
		enabled = false;
		if (onFinished != null)
			onFinished(this);
	}

	// Applies the tween at factor (0 = from, 1 = to).
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// Starts the tween of type T on go from its start, reusing one already there.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}

	protected static T End<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

// Fades the object's panel, or else its first widget.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			UIWidget w = p != null ? null : GetComponentInChildren<UIWidget>();
			return p != null ? p.alpha : w != null ? w.alpha : 0f;
		}
		set
		{
			UIPanel p = GetComponent<UIPanel>();
			UIWidget w = p != null ? null : GetComponentInChildren<UIWidget>();
			if (p != null)
				p.alpha = value;
			else if (w != null)
				w.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return End(comp);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return End(comp);
	}
}

// Plays a clip of an Animation forward or in reverse, over the clip's length, and calls onFinished
// at the end. A clip that is not there ends on the next frame.
public class ActiveAnimation : MonoBehaviour
{
	public delegate void OnFinished(ActiveAnimation anim);

	public OnFinished onFinished;

	string mClip;
	float mTime, mLength;
	int mDir = 1;

	public bool isPlaying { get { return isActiveAndEnabled; } }

	void Update()
	{
		mTime += Time.deltaTime * mDir;
		if (mTime > 0f && mTime < mLength)
			return;
		mTime = Mathf.Clamp(mTime, 0f, mLength);
		enabled = false;
		if (onFinished != null)
			onFinished(this);
	}

	// Returns null, playing nothing, when the animation's object is inactive.
	public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
	{
		if (!anim.gameObject.activeInHierarchy)
			return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null)
			aa = anim.gameObject.AddComponent<ActiveAnimation>();
		AnimationClip clip = string.IsNullOrEmpty(clipName) ? anim.clip : anim.GetClip(clipName);
		aa.mLength = clip != null ? clip.length : 0f;
		aa.mDir = (int)playDirection;
		// Each clip keeps its place; a clip played again from its end starts over.
		if (aa.mClip != clipName || (aa.mDir > 0 ? aa.mTime >= aa.mLength : aa.mTime <= 0f))
			aa.mTime = aa.mDir > 0 ? 0f : aa.mLength;
		aa.mClip = clipName;
		aa.onFinished = null;
		aa.enabled = true;
		if (clip != null)
			anim.Play(clip.name);
		return aa;
	}
}
