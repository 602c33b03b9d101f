/*
 * Animates a bullet fired by a piece and fires the tiles it passes over. Activate places the
 * bullet on the start piece's tile, sets the sprite and trail for the direction and computes the
 * travel vector. After the piece's own bullet action, IvkEvent removes the piece and tweens the
 * bullet along that vector. Trigger hits decide, tile by tile, whether to fire the object there
 * and whether the bullet keeps colliding. When the tween completes, the bullet goes back to the
 * event manager.
 */
using UnityEngine;

public class BulletEvent : BaseMonoEvent
{
    /// <summary>
    /// Distance of the trail from the bullet's centre; it is negative so the trail sits opposite
    /// the travel direction.
    /// </summary>
    private const float TAIL_DISTANCE = -47F;

    [SerializeField]
    float BulletSpeed = 2f;

    [SerializeField]
    private UISprite sprShape;
    [SerializeField]
    private GameObject objTrail;

    [SerializeField]
    float MOVE_DISTANCE_RATE = 1.8f;

    private Transform cachedTransImg;
    private Collider cachedCollider;
    private Defines.Direction mBulletDir = Defines.Direction.North;
    private Vector3 mMoveDir = Vector3.zero;

    protected override void Awake()
    {
        base.Awake();
        cachedCollider = collider;
        cachedTransImg = sprShape.gameObject.transform;
    }

    public override void Activate(int sync, EventManager.EventArg data)
    {
        base.Activate(sync, data);
        // Turns the collider back on, because Clear turned it off when the bullet was pooled.
        cachedCollider.enabled = true;

        trans.localPosition = startPiece.CurrTile.Position;
        mBulletDir = data.info.upgrade_dir;

        UpdateShape(mBulletDir, data.info.type);
        mMoveDir = GetDir(mBulletDir);
        mMoveDir *= MOVE_DISTANCE_RATE;

        // The bullet launches only after the piece's bullet action, whose length is the returned
        // delay.
        float delay = startPiece.PlayEventAction(BaseObject.ActionType.Bullet);
        Invoke("IvkEvent", delay);
    }

    private void IvkEvent()
    {
        startPiece.DestroyObject();
        sprShape.gameObject.SetActive(true);
        objTrail.SetActive(true);
        float bulletSpeed = InfoManager.Instance.GetConfigFloatValue("BULLET_SPEED");
        bulletSpeed = BulletSpeed;
        
        // Moves by the stored amount from the current local position at constant speed, and
        // OnMoveComplete is called by name when the move ends.
        iTween.MoveAdd(mCachedObject, iTween.Hash("amount", mMoveDir, "islocal", true, "easeType", "linear", "speed", bulletSpeed, "oncomplete", "OnMoveComplete"));

        AudioResources.Instance.Play(Defines.SEType.Piece_Bill_Burst);
    }

    private void UpdateShape(Defines.Direction dir, Defines.ColorType type)
    {
        PieceData data = InfoManager.Instance.GetPieceData((int)type);

        // rotate is the trail angle in degrees; North keeps 0, and a direction not listed below
        // keeps an empty sprite name and 0.
        float rotate = 0F;
        string shape = string.Empty;
        switch (dir)
        {
            case Defines.Direction.North:
                shape = data.bullet_up_img;
                cachedTransImg.localRotation = Quaternion.identity;
                break;
            case Defines.Direction.NorthEast:
                shape = data.bullet_right_img;
                cachedTransImg.localRotation = Quaternion.Euler(0, 0, 30F);
                rotate = -60F;
                break;
            case Defines.Direction.SouthEast:
                shape = data.bullet_right_img;
                cachedTransImg.localRotation = Quaternion.Euler(0, 0, -30F);
                rotate = -120F;
                break;
            case Defines.Direction.South:
                shape = data.bullet_down_img;
                cachedTransImg.localRotation = Quaternion.identity;
                rotate = -180F;
                break;
            case Defines.Direction.SouthWest:
                shape = data.bullet_left_img;
                cachedTransImg.localRotation = Quaternion.Euler(0, 0, 30F);
                rotate = 120F;
                break;
            case Defines.Direction.NorthWest:
                shape = data.bullet_left_img;
                cachedTransImg.localRotation = Quaternion.Euler(0, 0, -30F);
                rotate = 60F;
                break;
        }

        sprShape.spriteName = shape;
        sprShape.MakePixelPerfect();

        // 불릿 뒤 꼬리 회전
        Transform trail_trans = objTrail.transform;
        trail_trans.transform.localRotation = Quaternion.Euler(0, 0, rotate);

        // Turns the trail angle into the angle of its offset. For North, 0+90=90 degrees gives (0,
        // -47), below the bullet. For NorthEast, -60+90=30 degrees gives about (-40.7, -23.5),
        // down and to the left.
        rotate += 90;
        rotate *= Mathf.Deg2Rad;
        trail_trans.localPosition = new Vector3(TAIL_DISTANCE * Mathf.Cos(rotate),
                                                TAIL_DISTANCE * Mathf.Sin(rotate), -100F);
    }

    /// <summary>
    /// Maps a direction to an unscaled move vector: North and South use the unit axes, the
    /// diagonals use the GameData vectors, and any other value gives zero.
    /// </summary>
    private static Vector3 GetDir(Defines.Direction dir)
    {
        Vector3 dist = Vector3.zero;

        switch (dir)
        {
            case Defines.Direction.North :
                dist = Vector3.up;
                break;
            case Defines.Direction.NorthEast:
                dist = GameData.NorthEastDir;
                break;
            case Defines.Direction.SouthEast:
                dist = GameData.SouthEastDir;
                break;
            case Defines.Direction.South :
                dist = Vector3.down;
                break;
            case Defines.Direction.SouthWest:
                dist = GameData.SouthWestDir;
                break;
            case Defines.Direction.NorthWest:
                dist = GameData.NorthWestDir;
                break;
        }

        return dist;
    }

    public override void Clear()
    {
        // Turns off the collider, hides the sprite and trail and cancels pending invokes, so a
        // pooled bullet does nothing until the next Activate.
        cachedCollider.enabled = false;
        mMoveDir = Vector3.zero;
        mBulletDir = Defines.Direction.MAX;
        sprShape.gameObject.SetActive(false);
        objTrail.SetActive(false);
        objTrail.GetComponent<UISprite>().color = Color.black;

        CancelInvoke("Move");
        CancelInvoke("IvkEvent");
    }

    private void OnMoveComplete()
    {
        EventManager.Instance.FreeBullet(this);
    }

    private void OnTriggerEnter(Collider obj)
    {
        Tile tile = obj.gameObject.GetComponent<Tile>();
        if( tile == null )
            return;

        // info is a bit set: 0x01 lets the bullet fire the tile, and when 0x02 is clear the
        // collider is turned off so no later tile is hit.
        Defines.DirFilter filter = GameData.GetDirFilter(mBulletDir);
        byte info = BaseObject.objectManager.GetPassableType(tile, filter);

        // Nothing is fired on the start tile; only bit 0x02 is checked there, to decide whether
        // collisions go on.
        if (tile == startTile)
        {
            if ((info & 0x02) == 0)
                cachedCollider.enabled = false;
            return;
        }
       
        if ((info & 0x01) == 0)
            cachedCollider.enabled = false;
        else
        {
            BaseObject.objectManager.FireObject(syncValue, tile, Defines.PieceType.SPACE_MODE, Defines.PieceType.EVOLVING_MODE);
            if ((info & 0x02) == 0)
                cachedCollider.enabled = false;
        }
    }
}
