/*
 * Plays the clip named aniName on the assigned Animation and calls OnEffectEnd after that clip's
 * length; without an Animation the effect ends at once.
 */
using UnityEngine;

public class AniEffect : BaseEffect
{
	[SerializeField]
	private Animation aniObj;
	[SerializeField]
	private string aniName;
	
	protected override void Awake()
	{
		base.Awake ();
	}
	
	public override void Play(Vector3 pos)
	{
		base.Play (pos);
		
		if(aniObj != null)
		{
			ActiveAnimation.Play(aniObj, aniName, AnimationOrTween.Direction.Forward);
			Invoke ("OnAniEnd", aniObj[aniName].length);
		}
		else
		{
			OnAniEnd();
		}
	}
	
	public override void Clear ()
	{
		if(aniObj != null)	aniObj.Rewind();
		base.Clear ();
	}
	
	private void OnAniEnd()
	{
		OnEffectEnd();
	}
}
