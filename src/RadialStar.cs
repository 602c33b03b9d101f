/*
 * Plays a frame animation and ends the effect when its end event fires; the handler is subscribed
 * once in Awake, and Clear resets the animation.
 */
using UnityEngine;

public class RadialStar : BaseEffect
{
	[SerializeField]
	private NGUICustomSprAnimation ani;
	
	protected override void Awake()
	{
		base.Awake ();
		
		ani.onAnimaionEnd += OnAniEnd;
	}
	
	public override void Play(Vector3 pos)
	{
		base.Play (pos);
		
		ani.Play();
	}
	
	public override void Clear ()
	{
		ani.Reset();
		
		base.Clear ();
	}
	
	private void OnAniEnd(GameObject obj)
	{
		OnEffectEnd();
	}
}
