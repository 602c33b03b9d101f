/*
 * Plays sounds each time this object is enabled. OnEnable schedules a time playDelayTime seconds
 * ahead, and Update then plays all clips, or one random clip, once that time passes. OnDisable can
 * stop the clips again.
 */
using UnityEngine;

public class PanelActiveAudio : MonoBehaviour
{
    public AudioClip[] activeAudioClips;
    public float playDelayTime = 0;
    public bool isRandom = false;
    public bool isDisableStop = false;

    bool m_isPlay = false;
    float m_fAudioPlayTime;

    /// <summary>
    /// This runs on every enable, so reactivating the object replays its sounds.
    /// </summary>
    void OnEnable()
    {
        m_isPlay = true;
        m_fAudioPlayTime = TimeHelper.time + playDelayTime;
    }

    void OnDisable()
    {
        if( isDisableStop )
        {
            // Stops only the first AudioManager source that holds each clip.
            foreach( AudioClip clip in activeAudioClips )
            {
                AudioManager.Instance.StopAudioClip( clip );
            }
        }
    }

    void Update()
    {
        if( m_isPlay && TimeHelper.time >= m_fAudioPlayTime )
        {
            PlayAudio();
            m_isPlay = false;
        }
    }

    void PlayAudio()
    {
        if( isRandom == false )
        {
            if( activeAudioClips != null )
            {
                foreach( AudioClip clip in activeAudioClips )
                {
                    AudioManager.Instance.PlayAudioClip( clip );
                }
            }
        }
        else
        {
            if( activeAudioClips != null )
            {
                int nIndex = NGUITools.RandomRange( 0, activeAudioClips.Length - 1 );

                AudioManager.Instance.PlayAudioClip( activeAudioClips[nIndex] );
            }
        }
    }
}
