/*
 * Plays audioClip through AudioManager when a collision's relative speed reaches
 * audioPlayMinimumForce. An empty checktag accepts any collider.
 */
using UnityEngine;

public class CollisionAudio : MonoBehaviour
{
    public AudioClip audioClip;
    public float audioPlayMinimumForce = 10f;
    public string checktag = string.Empty;

    void Awake()
    {
    }

    void OnCollisionEnter( Collision collision )
    {
        if( checktag == string.Empty || collision.collider.CompareTag( checktag ) )
        {
            if( Vector3.Distance( Vector3.zero, collision.relativeVelocity ) >= audioPlayMinimumForce )
            {
                AudioManager.Instance.PlayAudioClip( audioClip );
            }
        }
    }
}
