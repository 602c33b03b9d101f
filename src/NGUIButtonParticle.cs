/*
 * On each click of this NGUI object, plays every assigned particle system after delayTime seconds,
 * timed with TimeHelper.time.
 */
using UnityEngine;

[AddComponentMenu( "GALNEVEX/UTIL/NGUI Button Particle" )]
public class NGUIButtonParticle : MonoBehaviour
{
    public ParticleSystem[] particles;
    public float delayTime;

    /// <summary>
    /// Zero means nothing is pending. A new click before firing replaces the pending time.
    /// </summary>
    float m_fPlayTime = 0;

    void Start()
    {
        UIEventListener.Get( gameObject ).onClick += Play;
    }

    void Update()
    {
        if( m_fPlayTime > 0 && TimeHelper.time >= m_fPlayTime )
        {
            PlayParticles();
            m_fPlayTime = 0;
        }
    }

    void Play( GameObject go )
    {
        m_fPlayTime = TimeHelper.time + delayTime;
    }

    void PlayParticles()
    {
        if( particles != null )
        {
            foreach( ParticleSystem particle in particles )
            {
                particle.Play();
            }
        }
    }
}
