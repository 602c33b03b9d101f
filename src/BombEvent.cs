/*
 * Runs a dynamite explosion as a queued event: activation schedules the blast with no delay, the
 * blast damages tiles around the start piece and destroys it, and the event frees itself half a
 * second later.
 */
using UnityEngine;

public class BombEvent : BaseEvent
{
    public override void Activate(int sync, EventManager.EventArg data)
    {
        base.Activate(sync, data);
        EventManager.Instance.AddDelayedQueue(this, 0F, ActBombExplosion);
    }

    private void ActBombExplosion()
    {
        BaseObject.objectManager.SetDamageAround(syncValue, startPiece.CurrTile, Defines.PieceType.DYNAMITE_MODE);
        startPiece.DestroyObject();
        EventManager.Instance.AddDelayedQueue(this, 0.5F, EventEnd);
    }

    private void EventEnd()
    {
        EventManager.Instance.FreeEvent(this);
    }
}
