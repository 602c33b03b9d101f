/*
 * A fence enemy whose type code's last digit gives its starting rotation in 60-degree steps. Its
 * six-bit pass mask is rotated the same number of steps. FENCE_MODE2 fences subscribe to
 * StageManager.onTurnEnd and turn one step at each turn end.
 */
using UnityEngine;

public class EnemyFence : Enemy {
	private const float ROTATION_ANGLE = 60.0f;
	private const int MAX_ROT_COUNT = 6;
	private const int DIR_FILTER_FIRST = 32;
	private const int DIR_FILTER_ALL = 63;
	private const float ROTATION_ANI_TIME = 0.2f;

	private int mValueDir = 0;
	private byte mPassFilterRotated = 0;

    public EnemyFence() {
    }

	public override void Activate(int type, Defines.ObjectInfo obj_info, Tile tile, float diff_height) {
		// For type 1503, mValueDir is 3 and base is activated with 1500. It is set before
		// base.Activate so that UpdateShape rotates the image.
		mValueDir = type % 10;

		type -= mValueDir;
		base.Activate(type, obj_info, tile, diff_height);

		mPassFilterRotated = mEnemyData.pass_filter;

		// Rotates left within six bits, moving bit 5 (32) to bit 0: 33 (100001) shifts to 66, gets
		// bit 0 to make 67, and masks to 3 (000011).
		for(int i = 0; i < mValueDir; ++i) {
			byte borrow = (byte)(mPassFilterRotated & DIR_FILTER_FIRST);

			mPassFilterRotated <<= 1;
			mPassFilterRotated |= (byte)(borrow >> 5);

			mPassFilterRotated &= DIR_FILTER_ALL;
		}

		if(mPieceType == Defines.PieceType.FENCE_MODE2)
			StageManager.onTurnEnd += OnTurnEnd;
	}

	public override void Clear() {
		base.Clear();

		mValueDir = 0;
		mPassFilterRotated = 0;

		// Removing a handler that was never added leaves the C# event unchanged, so this is
		// harmless for FENCE_MODE fences.
		StageManager.onTurnEnd -= OnTurnEnd;
	}

	protected override void UpdateShape() {
		base.UpdateShape();

		mTransImg.localRotation = Quaternion.Euler(0.0f, 0.0f, -mValueDir * ROTATION_ANGLE);
	}

	public override bool IsPassable(Defines.DirFilter dir) {
		return (mPassFilterRotated & (byte)(int)dir) > 0;
	}

	public override bool IsTouchable() {
		return true;
	}

	public override bool IsBreakable() {
		return false;
	}

	/// <summary>
	/// The counter wraps through 0 to 5 and the mask rotates one step to match. The sprite tweens
	/// to the new angle, and UpdateShape sets it exactly when the tween finishes.
	/// </summary>
	private void OnTurnEnd() {
		mValueDir++;
		if(mValueDir >= MAX_ROT_COUNT)
			mValueDir = 0;

		byte borrow = (byte)(mPassFilterRotated & DIR_FILTER_FIRST);

		mPassFilterRotated <<= 1;
		mPassFilterRotated |= (byte)(borrow >> 5);

		mPassFilterRotated &= DIR_FILTER_ALL;

		TweenRotation tr = TweenRotation.Begin(sprShape.gameObject, ROTATION_ANI_TIME,
				Quaternion.Euler(0.0f, 0.0f, -mValueDir * ROTATION_ANGLE));
		tr.onFinished += OnRotEnd;

		AudioResources.Instance.Play(Defines.SEType.Piece_FenceRotate);
	}

	private void OnRotEnd(UITweener tween) {
		UpdateShape();
	}
}
