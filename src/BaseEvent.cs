/*
 * Holds the shared state of a pooled board event that is not a scene component: Activate records
 * the sync value, start piece, start tile and event type from an EventArg, and Clear resets them
 * so the object can be reused.
 */
using UnityEngine;

public class BaseEvent
{
    protected BaseObject startPiece;
    protected Tile startTile;
    protected EventManager.EventArg.Type type;
    protected int syncValue = 0;
    
    public EventManager.EventArg.Type Type { get { return type; } }

    public virtual void Activate(int sync, EventManager.EventArg data)
    {
        syncValue = sync;

        startPiece = data.startPiece;
        if (startPiece != null)
            startTile = startPiece.CurrTile;
        else
            startTile = data.startTile;

        type = data.type;
    }


    public virtual void Clear()
    {
        syncValue = -1;
        startPiece = null;
        startTile = null;
        type = EventManager.EventArg.Type.None;
    }
}
