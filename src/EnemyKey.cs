/*
 * A key enemy that sets StageManager.IsKeyActivated while it is active and plays a show effect and
 * sound on activation. After each move it checks its tile for a LOCK_MODE enemy and, if one is
 * there, queues a key event.
 */
using UnityEngine;

public class EnemyKey : Enemy {
	[SerializeField]
	private Animation aniDown;

    public EnemyKey() {
    }

	public override void Activate(int type, Defines.ObjectInfo obj_info, Tile tile, float diff_height) {
		base.Activate(type, obj_info, tile, diff_height);
		StageManager.IsKeyActivated = true;

		ActivateShowEffAni(null, false);

		// 생성음
		AudioResources.Instance.Play(Defines.SEType.Piece_Bill_Create);
	}

	public override void Clear() {
		base.Clear();
		StageManager.IsKeyActivated = false;
	}

	protected override void UpdateShape() {
		base.UpdateShape();
		// Overrides the depth of 61 or 66 that base UpdateShape has just set.
		sprShape.depth = 62;
	}

	/// <summary>
	/// Lock plays KeyDown without hiding the sprite. Drop uses the Enemy drop, which hides the
	/// sprite when its clip ends.
	/// </summary>
	public override float PlayEventAction(ActionType event_type) {
		float aniTime = 0.0f;

		switch(event_type) {
		case ActionType.Lock:
			if(aniDown != null) {
				ActiveAnimation.Play(aniDown, "KeyDown", AnimationOrTween.Direction.Forward);
				aniTime = aniDown["KeyDown"].length;
			}

			break;
		case ActionType.Drop:
			aniTime = PlayDropEvent();

			break;
		}

		return aniTime;
	}

	protected override void MoveCompleted() {
		bool isExist = objectManager.IsExistEnemies(Defines.PieceType.LOCK_MODE, CurrTile);

		if(isExist)
			EventManager.Instance.AddKeyEvent(this);
	}

	public override bool IsBreakable() {
		return false;
	}
}
