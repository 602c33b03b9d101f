/*
 * Keeps the same event state as the plain event base, but on a scene component, and caches its
 * GameObject and Transform in Awake for subclasses that move or show themselves.
 */
using UnityEngine;

public class BaseMonoEvent : MonoBehaviour
{
    protected BaseObject startPiece;
    protected Tile startTile;
    protected EventManager.EventArg.Type type;
    protected GameObject mCachedObject;
    protected Transform trans;
    protected int syncValue = 0;

    public EventManager.EventArg.Type Type { get { return type; } }


    protected virtual void Awake()
    {
        mCachedObject = gameObject;
        trans = mCachedObject.transform;
    }

    public virtual void Activate(int sync, EventManager.EventArg data)
    {
        startPiece = data.startPiece;
        // Needs a non-null start piece, since the start tile is read from it with no fallback to
        // data.startTile.
        startTile = startPiece.CurrTile;
        type = data.type;
        syncValue = sync;
    }

    public virtual void Clear()
    {
        syncValue = -1;
        startPiece = null;
        type = EventManager.EventArg.Type.None;
    }
}
