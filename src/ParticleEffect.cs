/*
 * Plays every particle system at once and ends the effect shortly before the longest one finishes;
 * with no systems it ends immediately.
 */
using UnityEngine;

public class ParticleEffect : BaseEffect
{	
	[SerializeField]
	private ParticleSystem[] particles;

	public override void Play(Vector3 pos)
	{
		base.Play (pos);
		
		if(particles.Length > 0)
		{
			float maxDuration = 0f;
			for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
			{
				particles[i].Play();
				
				maxDuration = Mathf.Max(particles[i].duration, maxDuration);
			}
			
			// Ending 0.05 s early means a 1.2 s system ends the effect at 1.15 s.
			Invoke ("OnAniEnd", maxDuration - 0.05f);
		}
		else
		{
			OnAniEnd();
		}
	}
	
	public override void Clear ()
	{
		for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
		{
			particles[i].Stop();
			particles[i].Clear();
		}
		base.Clear ();
	}
	
	private void OnAniEnd()
	{
		OnEffectEnd();
	}
}
