/*
 * Measures elapsed real time from TimeHelper.realtimeSinceStartup, so game time scaling has no
 * effect on it; a start time of 0 means stopped.
 */
using UnityEngine;

public class IgnoreTimeScaleTimer : MonoBehaviourObject {
	private float m_fStartTime = 0.0f;
	private float m_fLastPauseTime = 0.0f;
	
	public void Play () {
		m_fStartTime = TimeHelper.realtimeSinceStartup;
		m_fLastPauseTime = 0.0f;
	}
	
	public void Stop () {
		m_fStartTime = 0.0f;
		m_fLastPauseTime = 0.0f;
	}
	
	public void Pause () {
		m_fLastPauseTime = TimeHelper.realtimeSinceStartup;
	}
    
	/// <summary>
	/// Moves the start time forward by the paused span so that time excludes it; without an earlier
	/// Pause, nothing changes.
	/// </summary>
	public void Resume () {
        if (m_fLastPauseTime > 0) {
            m_fStartTime += TimeHelper.realtimeSinceStartup - m_fLastPauseTime;
        }
	}
    
    public bool IsPlaying {
        get { return m_fStartTime > 0; }
    }
    
    public float time {
        get { return m_fStartTime > 0 ? TimeHelper.realtimeSinceStartup - m_fStartTime : 0.0f; }
    }
}
