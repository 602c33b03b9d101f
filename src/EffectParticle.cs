/*
 * Drives a set of particle systems as one pooled effect: a play enables emission and activates the
 * systems, then schedules IvkEnd after the longest system duration, measured once in Awake; Clear
 * cancels that pending call and switches the systems off.
 */
using UnityEngine;

public class EffectParticle : BaseEffect
{
	[SerializeField]
	private ParticleSystem[] particles;

	private float mDuration;
	protected override void Awake()
	{
		base.Awake ();
		
		mDuration = 0;
		for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
		{
			mDuration = Mathf.Max(mDuration, particles[i].duration);
		}
	}
	
	public void Play(Vector3 pos, int count)
	{
		base.Play(pos);

		for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
		{
			particles[i].enableEmission = true;
			particles[i].gameObject.SetActive (true);
			
			// Only a positive count triggers an immediate burst of that many particles.
			if(count > 0)
				particles[i].Emit(count);
		}

		Invoke ("IvkEnd", mDuration);
	}

	public void PlayAt(Vector3 pos, int index)
	{
		// An index past the end of the array ends the effect on the next Invoke without playing
		// anything.
		if(index >= particles.Length)
		{
			Invoke ("IvkEnd", 0);
		}
		else
		{
			particles[index].enableEmission = true;
			particles[index].gameObject.SetActive (true);
			base.Play(pos);
			
			Invoke ("IvkEnd", mDuration);
		}
	}
	
	public override void Play(Vector3 pos)
	{
		for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
		{
			particles[i].enableEmission = true;
			particles[i].gameObject.SetActive (true);
		}

		base.Play (pos);
		
		Invoke ("IvkEnd", mDuration);
	}
	
	public override void Clear ()
	{
		CancelInvoke ("IvkEnd");

		for(int i = 0, icnt = particles.Length ; i < icnt ; ++i)
		{
			particles[i].enableEmission = false;
			particles[i].Clear();
			particles[i].gameObject.SetActive (false);
		}
	}

	private void IvkEnd()
	{
		OnEffectEnd();
	}
}
