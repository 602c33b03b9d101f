/*
 * Draws one chain link as a front and a back sprite, stretched and rotated from a start point to
 * an end point, and holds the chain color as static state. Setting LineType to a new value raises
 * onChangeLineType. Each activated Line subscribes its UpdateShape to that event, so every visible
 * link restyles together, and Clear unsubscribes it before the object goes back to a pool.
 * LineRealType is a plain static field with no event.
 */
using UnityEngine;
using System;

public class Line : MonoBehaviour
{
    //========================================================================
    // Define
    private static readonly Vector3 DIR_DEFAULT = new Vector3(0f, 1f, 0f);
    /// <summary>
    /// Multiplies the start-to-end distance to give the sprites' Y scale; e.g. a distance of 100
    /// gives 115.
    /// </summary>
    private const float LINE_SCALE_Y = 1.15f;

    //========================================================================
    // SerializeFields
    [SerializeField] private UISprite sprFrontLine;
    [SerializeField] private UISprite sprBackLine;

    //========================================================================
    // Static Variables
    /// <summary>
    /// LineType이 Change 되었을 시 발생
    /// </summary>
    public static event Action onChangeLineType = delegate { };
    private static Defines.ColorType lineType;
    private static Defines.ColorType lineRealType;
    
	//========================================================================
	// Variables
    private Transform trans;
    private Transform transFront;
    private Transform transBack;

    //========================================================================
    // Properties
    public static Defines.ColorType LineType
    {
        get { return lineType; }
        set
        {
            // Fires only on an actual change, so assigning the current color again does not
            // restyle the links.
            if(lineType != value)
            {
                lineType = value;
                onChangeLineType();
            }
        }
    }

    public static Defines.ColorType LineRealType
    {
        get { return lineRealType; }
        set
        {
            lineRealType = value;
        }
    }

	//========================================================================
	// Unity Callback Functions
    private void Awake()
    {
        trans = gameObject.transform;
        transFront = sprFrontLine.gameObject.transform;
        transBack = sprBackLine.gameObject.transform;
    }

    public void Clear()
    {
        onChangeLineType -= UpdateShape;
    }

    /// <summary>
    /// Moves to start while keeping its own z, scales both sprites' Y to the stretched distance,
    /// and rotates about Z so local up points toward dest.
    /// </summary>
    public void Activate(Vector3 start, Vector3 dest)
    {
        trans.localPosition = new Vector3(start.x, start.y, trans.localPosition.z);
        Vector3 dir_temp = dest - start;
        float magnitude = dir_temp.magnitude * LINE_SCALE_Y;
        transFront.localScale = new Vector3(transFront.localScale.x, magnitude, 1);
        transBack.localScale = new Vector3(transBack.localScale.x, magnitude, 1);

        dir_temp.Normalize();
        // Acos gives an unsigned angle from up, and the sign of the cross product's z picks the
        // direction; e.g. dest straight to the right gives cross.z = 1, so the angle becomes -90
        // degrees.
        float angle = Mathf.Acos(Vector3.Dot(dir_temp, DIR_DEFAULT));
        Vector3 cross = Vector3.Cross(dir_temp, DIR_DEFAULT);
        if (cross.z > 0f)
        {
            angle = -angle;
        }
        trans.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);

        UpdateShape();
        // Subscribed after the first draw, so later color changes redraw this link until Clear.
        onChangeLineType += UpdateShape;
    }

    private void UpdateShape()
    {
        // Only LineType values below 4 load piece data; higher values leave the sprites unchanged.
        if ((int)lineType >= 4)
            return;

        PieceData data = InfoManager.Instance.GetPieceData((int)lineType);
        if (data == null)
            return;

        sprFrontLine.spriteName = data.line_top;
        sprBackLine.spriteName = data.line_bg;
        sprFrontLine.MakePixelPerfect();
        sprBackLine.MakePixelPerfect();
    }
}
