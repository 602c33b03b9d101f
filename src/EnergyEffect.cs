/*
 * Moves an energy piece image from its tile towards a target in two tweened parts and returns the
 * travel time so callers can wait for it.
 */
using UnityEngine;

public class EnergyEffect : BaseEffect 
{
	private const float MIN_MOVE_TIME = 0.5f;
	private const float MAX_MOVE_TIME = 0.8f;
	[SerializeField]
	private GameObject objHorizontalMove;
	[SerializeField]
	private GameObject objVerticalMove;
	[SerializeField]
	private GameObject objScale;
	
	[SerializeField]
	private CountDisplay countDisplay;
	[SerializeField]
	private UISprite sprShape;
	[SerializeField]
	private UILabel strTurn;
	
   	public float Play(Vector3 pos, Vector3 target_pos, PieceEnergy piece)
	{
		base.Play (pos);
		
		piece.GetData(ref sprShape, ref strTurn, ref countDisplay);
		
		// The horizontal mover goes to the target's x at the start's y, while the vertical mover's
		// local y shifts by target.y minus start.y, so x and y motion are eased differently.
		Vector3 horizontalPos = target_pos;
		horizontalPos.y = pos.y;

		Vector3 verticalPos = target_pos;
		verticalPos.x = 0;
		verticalPos.y -= horizontalPos.y;

		horizontalPos.z = verticalPos.z = pos.z;
		
		// Time scales with that vertical distance: 650 gives 0.65 s, 300 is raised to 0.5 s and
		// 1200 is lowered to 0.8 s.
		float t = Mathf.Clamp (Mathf.Abs(verticalPos.y) * 0.001f, MIN_MOVE_TIME, MAX_MOVE_TIME);
		
		iTween.MoveTo(objHorizontalMove, iTween.Hash("position", horizontalPos, "islocal", true, "easeType", "easeInSine", 
			"time", t, "oncomplete", "OnMoveEnd"));
		iTween.MoveTo(objVerticalMove, iTween.Hash("position", verticalPos, "islocal", true, "easeType", "easeInBack", 
			"time", t));
		
		return t;
	}

	public override void Clear ()
	{
		iTween.Stop(objHorizontalMove);
		iTween.Stop(objVerticalMove);
		
		objHorizontalMove.transform.localPosition = Vector3.zero;
		objVerticalMove.transform.localPosition = Vector3.zero;
		
		base.Clear ();
	}

	private void OnMoveEnd()
	{
		OnEffectEnd();
	}
}
