/*
 * Plays registered sound effects through the shared AudioManager and keeps one instance alive
 * across scene loads. RegisterData loads clips from Resources into a table keyed by effect type.
 * Play and PlayLoop look clips up in that table and respect the OptionManager effect switch. A
 * one-shot effect plays at most once per type per frame, and looping sources are tracked so that
 * Clear can let them run out.
 */
using UnityEngine;
using System.Collections.Generic;

using Defines;


public class AudioResources : MonoBehaviour
{
    private static AudioResources instance = null;

    public static AudioResources Instance { get { return instance; } }

    /// <summary>
    /// Types already played during the current frame. LateUpdate empties this list.
    /// </summary>
    private List<SEType> listEffPlayed = new List<SEType>();
    private Dictionary<SEType, KeyValuePair<AudioClip, SEData>> dicData = new Dictionary<SEType, KeyValuePair<AudioClip, SEData>>();
    private List<AudioSource> listLoopEff = new List<AudioSource>();

    AudioManager audioMng;
    OptionManager optionMng;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad( gameObject );
        audioMng = AudioManager.Instance;
        optionMng = OptionManager.Instance;
    }

    /// <summary>
    /// LateUpdate runs after every Update call, so several Play requests for one type within a
    /// frame produce a single sound.
    /// </summary>
    void LateUpdate()
    {
        listEffPlayed.Clear();
    }

    public void RegisterData( SEData data )
    {
        // The first registration for an id wins, and later ones are ignored.
        if( dicData.ContainsKey( (SEType)data.id ) )
        {
            return;
        }

        var clip = Resources.Load( string.Format( "Sound/{0}", data.file_name ) ) as AudioClip;

        // A missing clip leaves the type unregistered, so Play and PlayLoop for that type do
        // nothing.
        if( clip == null )
        {
            return;
        }

        dicData.Add( (SEType)data.id, new KeyValuePair<AudioClip, SEData>( clip, data ) );
    }

    public void Clear()
    {
        for( int i = 0, cnt = listLoopEff.Count; i < cnt; ++i )
        {
            // Looping is switched off instead of stopping the source, so each tracked source
            // finishes its current pass.
            listLoopEff[i].loop = false;
        }
        listLoopEff.Clear();
        dicData.Clear();
    }

    public void Play( SEType type )
    {
		if( listEffPlayed.Contains( type ) || !dicData.ContainsKey( type ) )
        {
            return;
        }

        var data = dicData[type];

		if( optionMng.isEffect )
		{
			audioMng.PlayAudioClip( data.Key, false, true, data.Value.volume );
		}

        // The type is marked as played even when effects are muted.
        listEffPlayed.Add( type );
    }

    public AudioSource PlayLoop( SEType type )
    {
        if( !dicData.ContainsKey( type ) )
        {
            return null;
        }

        if ( !optionMng.isEffect )
            return null;

        var data = dicData[type];
        var src = audioMng.PlayAudioClipLoop( data.Key, true, data.Value.volume );

        if( src == null )
        {
            return null;
        }

        if( !listLoopEff.Contains( src ) )
        {
            listLoopEff.Add( src );
        }

        return src;
    }

    /// <summary>
    /// Removes the source from tracking before stopping it, so a later Clear does not touch it. A
    /// null target is ignored.
    /// </summary>
    public void StopLoop( AudioSource target )
    {
        if( target == null )
        {
            return;
        }

        listLoopEff.Remove( target );
        target.loop = false;
        target.Stop();
    }
}
