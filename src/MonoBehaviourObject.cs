/*
 * Base behaviour that caches its GameObject, Transform, Rigidbody, Collider and Animation on first
 * access. It wraps position, rotation and active state around those cached references.
 * UIPopupPanel builds on these underscore members.
 */
using UnityEngine;

public class MonoBehaviourObject : MonoBehaviour
{
    private GameObject m_gameObject = null;
    private Transform m_transform = null;
    private Rigidbody m_rigidbody = null;
    private Collider m_collider = null;
    private Animation m_animtaion = null;

    // for performance
    public GameObject _gameObject
    {
        get
        {
            // Unity's overloaded null test also treats a destroyed object as null, so a stale
            // cache entry is fetched again.
            if( m_gameObject == null )
            {
                m_gameObject = gameObject;
            }
            return m_gameObject;
        }
    }

    public Transform _transform
    {
        get
        {
            if( m_transform == null )
            {
                m_transform = transform;
            }
            return m_transform;
        }
    }

    public Rigidbody _rigidbody
    {
        get
        {
            // If the object has no Rigidbody, the cache stays null and every access looks it up
            // again.
            if( m_rigidbody == null )
            {
                m_rigidbody = rigidbody;
            }
            return m_rigidbody;
        }
    }

    public Collider _collider
    {
        get
        {
            if( m_collider == null )
            {
                m_collider = collider;
            }
            return m_collider;
        }
    }

    public Vector3 _position
    {
        // Each position or rotation access goes through the cached Transform.
        get { return _transform.position; }
        set { _transform.position = value; }
    }

    public Vector3 _localPosition
    {
        get { return _transform.localPosition; }
        set { _transform.localPosition = value; }
    }

    public Quaternion _rotation
    {
        get { return _transform.rotation; }
        set { _transform.rotation = value; }
    }

    public Animation _animation
    {
        get
        {
            if( m_animtaion == null )
            {
                m_animtaion = animation;
            }
            return m_animtaion;
        }
    }

    public bool _activeSelf
    {
        get
        {
            return _gameObject.activeSelf;
        }
    }

    public bool _activeInHierarchy
    {
        get
        {
            return _gameObject.activeInHierarchy;
        }
    }

    public void SetActive( bool state )
    {
        _gameObject.SetActive( state );
    }
}
