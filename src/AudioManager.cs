/*
 * Plays sound clips through two fixed pools of AudioSource components on one persistent object: 2
 * sources for background audio and 20 for effects. Callers reach it through Instance, which finds
 * or builds the object, and Awake fills both pools once. Each play request takes the first free
 * source from the chosen pool, sets its clip, loop and volume, and starts it. When no source is
 * free, the request is dropped. Stop, pause and IsPlaying find sources by the clip last assigned
 * to them.
 */
using UnityEngine;
using System.Collections.Generic;

// <summary>
// 오디오 매니저.
// </summary>
public class AudioManager : MonoBehaviour
{
    const int sameTimePlayBgaCount = 2;
    const int sameTimePlayEffectCount = 20;

    // Audio
    bool m_isAwake = false;
    List<AudioSource> m_vBgaAudioSource = new List<AudioSource>();
    List<AudioSource> m_vEffectAudioSources = new List<AudioSource>();

    /// <summary>
    /// Set by Awake of whichever AudioManager wakes, or by Instance when it finds or builds one.
    /// </summary>
    static AudioManager m_instance = null;
    public static AudioManager Instance
    {
        get
        {
            if( m_instance == null )
            {
                m_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;

                // No AudioManager exists in the scene, so one is built with its own listener and
                // AudioResources and kept across scene loads. The explicit Awake call does nothing
                // if Unity already ran Awake during AddComponent, because m_isAwake guards it.
                if( m_instance == null )
                {
                    GameObject go = new GameObject( "AudioManager" );
                    DontDestroyOnLoad( go );
                    m_instance = go.AddComponent<AudioManager>();
                    go.AddComponent<AudioListener>();
                    go.AddComponent<AudioResources>();
                    m_instance.Awake();
                }
            }

            return m_instance;
        }
    }

    void Awake()
    {
        // This guard fills the pools once per instance. Without it, a second call would add
        // another 22 AudioSource components.
        if( m_isAwake == false )
        {
            m_instance = this;

            for( int i = 0; i < sameTimePlayBgaCount; ++i )
            {
                m_vBgaAudioSource.Add( gameObject.AddComponent<AudioSource>() );
            }

            for( int i = 0; i < sameTimePlayEffectCount; ++i )
            {
                m_vEffectAudioSources.Add( gameObject.AddComponent<AudioSource>() );
            }

            m_isAwake = true;
        }
    }

    AudioSource GetEmptyEffectAudioSource()
    {
        foreach( AudioSource audioSource in m_vEffectAudioSources )
        {
            // A stopped source that still has loop set is skipped. A looping effect stopped
            // through StopAudioClip therefore stays out of reuse.
            if( audioSource.isPlaying == false && audioSource.loop == false )
                return audioSource;
        }

        return null;
    }

    AudioSource GetEmptyBgaAudioSource()
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            // Paused sources report isPlaying as false, so a new clip can take over a paused
            // background source.
            if( audioSource.isPlaying == false )
                return audioSource;
        }

        return null;
    }

    /// <summary>
    /// Returns the first source whose last assigned clip matches, searching the background pool
    /// first, whether or not it is still playing. Returns null if none matches.
    /// </summary>
    public AudioSource FindAudioSource( AudioClip clip )
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            if( audioSource.clip == clip )
            {
                return audioSource;
            }
        }

        foreach( AudioSource audioSource in m_vEffectAudioSources )
        {
            if( audioSource.clip == clip )
            {
                return audioSource;
            }
        }

        return null;
    }

    public void BGAOnOff( bool isOn )
    {
        // Only the volume changes and playback goes on. A later play call sets its own volume on
        // the source it picks, replacing this value.
        float volume = isOn ? 1 : 0;

        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            audioSource.volume = volume;
        }
    }

    public void BGAOnOff( bool isOn, float volume )
    {
        float volume2 = isOn ? volume : 0;

        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            audioSource.volume = volume2;
        }
    }

    public void EffectOnOff( bool isOn )
    {
        float volume = isOn ? 1 : 0;

        foreach( AudioSource audioSource in m_vEffectAudioSources )
        {
            audioSource.volume = volume;
        }
    }

    public void EffectOnOff( bool isOn, float volume )
    {
        float volume2 = isOn ? volume : 0;

        foreach( AudioSource audioSource in m_vEffectAudioSources )
        {
            audioSource.volume = volume2;
        }
    }

    public void StopBGA()
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            audioSource.Stop();
        }
    }

    public void PauseBGA( AudioClip clip )
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            if( audioSource.clip == clip )
                audioSource.Pause();
        }
    }

    public void PauseBGA()
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            audioSource.Pause();
        }
    }

    public void ResumeBGA( AudioClip clip )
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            if( audioSource.clip == clip )
                audioSource.Play();
        }
    }

    public void ResumeBGA()
    {
        foreach( AudioSource audioSource in m_vBgaAudioSource )
        {
            audioSource.Play();
        }
    }

    public void PlayBGAClip( AudioClip clip, bool isLoop )
    {
        PlayAudioClip( clip, isLoop, false, 1 );
    }

    public void PlayAudioClip( AudioClip clip, float volume )
    {
        PlayAudioClip( clip, false, true, volume );
    }

    public void PlayAudioClip( AudioClip clip )
    {
        PlayAudioClip( clip, false, true, 1 );
    }

    public void PlayAudioClip( AudioClip clip, bool isLoop, bool isEffect )
    {
        PlayAudioClip( clip, isLoop, isEffect, 1 );
    }

    public void PlayAudioClip( AudioClip clip, bool isLoop, bool isEffect, float volume )
    {
        // A null clip or a full pool makes the request do nothing, with no error.
        if( clip == null )
            return;

        AudioSource emptyAudioSource;

        if( isEffect )
            emptyAudioSource = GetEmptyEffectAudioSource();
        else
            emptyAudioSource = GetEmptyBgaAudioSource();

        if( emptyAudioSource == null )
            return;

        emptyAudioSource.clip = clip;
        emptyAudioSource.loop = isLoop;
        emptyAudioSource.volume = volume;
        emptyAudioSource.Play();
    }

    /// <summary>
    /// Works like PlayAudioClip, but always loops and returns the source so the caller can stop it.
    /// Returns null when nothing was started.
    /// </summary>
    public AudioSource PlayAudioClipLoop( AudioClip clip, bool isEffect, float volume )
    {
        if( clip == null )
            return null;

        AudioSource emptyAudioSource;

        if( isEffect )
            emptyAudioSource = GetEmptyEffectAudioSource();
        else
            emptyAudioSource = GetEmptyBgaAudioSource();

        if( emptyAudioSource == null )
            return null;

        emptyAudioSource.clip = clip;
        emptyAudioSource.loop = true;
        emptyAudioSource.volume = volume;
        emptyAudioSource.Play();

        return emptyAudioSource;
    }

    public void StopAudioClip( AudioClip clip )
    {
        // Only the first source holding this clip is stopped; other sources with the same clip
        // keep playing.
        AudioSource audioSource = FindAudioSource( clip );
        if( audioSource )
        {
            if( audioSource.isPlaying )
                audioSource.Stop();
        }
    }

    public bool IsPlaying( AudioClip clip )
    {
        AudioSource audioSource = FindAudioSource( clip );

        // Returns false when no source holds the clip, or when the first one found is not playing,
        // even if another source plays the same clip.
        if( audioSource == null || ( audioSource != null && audioSource.isPlaying == false ) )
            return false;

        return true;
    }
}
