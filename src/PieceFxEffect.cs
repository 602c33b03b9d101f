/*
 * Highlights a piece by choosing a sprite from its PieceType, direction, color and activation,
 * adjusting rotation or offset for some cases, then playing the inherited animation; Clear
 * restores the position and rotation.
 */
using UnityEngine;

public class PieceFxEffect : AniEffect {
	
	[SerializeField]
	private UISprite sprShape;
	
	private static Vector3 BOMB_DIFF_POS = new Vector3(0, 14, 0);
	/// <summary>
	/// Static, so it is shared by all instances and holds the local position read by the latest
	/// Awake.
	/// </summary>
	private static Vector3 mInitPos = Vector3.zero;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		mInitPos = trans.localPosition;
	}

	public override void Clear ()
	{
		// Play changes position and rotation only for some piece types, so both are reset here
		// before reuse.
		base.Clear ();
		trans.localPosition = mInitPos;
		trans.localRotation = Quaternion.identity;
	}

	public void Play(Vector3 pos, Piece piece_data)
	{
		// Piece types not listed keep whichever sprite name the effect last had.
		switch (piece_data.PieceType)
		{
		case Defines.PieceType.NORMAL_MODE:
			sprShape.spriteName = "highlight_coin";
			break;
			
		case Defines.PieceType.EVOLVING_MODE:
			switch (piece_data.Direction) 
			{
			case Defines.Direction.North:
			case Defines.Direction.South:
				sprShape.spriteName = "highlight_bullet0";
				break;

			case Defines.Direction.NorthEast:
			case Defines.Direction.SouthWest:
				sprShape.spriteName = "highlight_bullet1";
				break;

			case Defines.Direction.SouthEast:
			case Defines.Direction.NorthWest:
				sprShape.spriteName = "highlight_bullet1";
				// The opposite diagonal reuses the same sprite turned by -60 degrees about z.
				trans.localRotation = Quaternion.Euler(0,0,-60f);
				break;

			}
			break;

		case Defines.PieceType.EVOLVING_MODE2:
			switch (piece_data.Direction) 
			{
			case Defines.Direction.North:
			case Defines.Direction.South:
				sprShape.spriteName = "highlight_bullet0";
				break;

			case Defines.Direction.NorthEast:
			case Defines.Direction.SouthWest:
				sprShape.spriteName = "highlight_bullet2";
				break;
				
			case Defines.Direction.SouthEast:
			case Defines.Direction.NorthWest:
				sprShape.spriteName = "highlight_bullet2";
				trans.localRotation = Quaternion.Euler(0,0,-60f);
				break;
				
			}
			break;
			
		case Defines.PieceType.EVOLVING_MODE3:
			sprShape.spriteName = "highlight_bullet3";
			break;
			
		case Defines.PieceType.EVOLVING_PERSON_MODE:
			// Here Type is the piece color; the sprite suffix follows IsActivated, 0 when inactive
			// and 1 when active.
			switch (piece_data.Type)
			{
			case Defines.ColorType.Yellow:  sprShape.spriteName = (!piece_data.IsActivated ? "highlight_person0_0" : "highlight_person0_1"); break;
			case Defines.ColorType.Green:   sprShape.spriteName = (!piece_data.IsActivated ? "highlight_person1_0" : "highlight_person1_1"); break;
			case Defines.ColorType.Blue:    sprShape.spriteName = (!piece_data.IsActivated ? "highlight_person2_0" : "highlight_person2_1"); break;
			case Defines.ColorType.Red:     sprShape.spriteName = (!piece_data.IsActivated ? "highlight_person3_0" : "highlight_person3_1"); break;
			}
			break;
			
		case Defines.PieceType.QUESTION_MODE:
			sprShape.spriteName = "highlight_box";
			break;
			
		case Defines.PieceType.ENERGY_MODE:
			sprShape.spriteName = "highlight_watch";
			break;
			
		case Defines.PieceType.DYNAMITE_MODE:
			sprShape.spriteName = "highlight_dynamite";
			// The dynamite highlight sits 14 units higher than the stored start position.
			trans.localPosition = mInitPos + BOMB_DIFF_POS;
			break;
		}
		
		// MakePixelPerfect sizes the widget to the newly chosen sprite.
		sprShape.MakePixelPerfect();

		base.Play(pos);
	}
}
