// Stands in for the iTween tween library: moves and scales objects and runs values over the engine's
// frames, and sends onupdate and oncomplete to the tweened object by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Value }

	Kind mKind;
	bool mIsLocal;
	Vector3 mFrom;
	Vector3 mTo;
	float mTime;
	float mElapsed;
	string mEase;
	string mOnUpdate;
	string mOnComplete;

	// Keys are read without regard to case, as iTween does.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[((string)args[i]).ToLower()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = args["islocal"] is bool && (bool)args["islocal"];
		Transform trans = target.transform;
		Launch(target, Kind.Move, local, local ? trans.localPosition : trans.position, (Vector3)args["position"], args);
	}

	// Moves by amount along the object's own axes, in world units (iTween's Space.Self).
	public static void MoveAdd(GameObject target, Hashtable args)
	{
		Transform trans = target.transform;
		Launch(target, Kind.Move, false, trans.position, trans.position + trans.TransformDirection((Vector3)args["amount"]), args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Kind.Scale, true, target.transform.localScale, scale, Hash("time", time));
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Vector3 from = new Vector3(Convert.ToSingle(args["from"]), 0f, 0f);
		Vector3 to = new Vector3(Convert.ToSingle(args["to"]), 0f, 0f);
		Launch(target, Kind.Value, false, from, to, args);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.enabled)
				tween.End();
		}
	}

	static void Launch(GameObject target, Kind kind, bool local, Vector3 from, Vector3 to, Hashtable args)
	{
		// A new tween replaces a running one of the same kind on the object.
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.enabled && old.mKind == kind)
				old.End();
		}

		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mIsLocal = local;
		tween.mFrom = from;
		tween.mTo = to;
		tween.mTime = args.Contains("speed") ? (to - from).magnitude / Convert.ToSingle(args["speed"]) : Convert.ToSingle(args["time"]);
		tween.mEase = args["easetype"] as string;
		tween.mOnUpdate = args["onupdate"] as string;
		tween.mOnComplete = args["oncomplete"] as string;
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		float t = (mTime > 0f) ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		Vector3 value = mFrom + (mTo - mFrom) * Ease(t);

		if (mKind == Kind.Scale)
			transform.localScale = value;
		else if (mKind == Kind.Value)
		{
			if (mOnUpdate != null)
				SendMessage(mOnUpdate, value.x, SendMessageOptions.DontRequireReceiver);
		}
		else if (mIsLocal)
			transform.localPosition = value;
		else
			transform.position = value;

		if (t < 1f)
			return;

		End();
		if (mOnComplete != null)
			SendMessage(mOnComplete, SendMessageOptions.DontRequireReceiver);
	}

	void End()
	{
		enabled = false;
		Destroy(this);
	}

	float Ease(float t)
	{
		switch (mEase)
		{
		case "easeInQuad": return t * t;
		case "easeInCubic": return t * t * t;
		case "easeOutCubic": t -= 1f; return t * t * t + 1f;
		case "easeInSine": return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		case "easeInBack": return t * t * (2.70158f * t - 1.70158f);
		default: return t;
		}
	}
}
