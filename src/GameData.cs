/*
 * Holds shared direction data for the staggered tile grid: four diagonal vectors that stay zero
 * until CalcDirVectors runs, arrow sprite names, and conversions between Defines.Direction values
 * and Defines.DirFilter flags.
 */
using UnityEngine;

// NGUI-ordering에 맞춰 tile은 last인 Root에 설정킄. EvtNumber는 tile의 자식으로 넣어서 타일의 z-offset에 따라 같이 설정되도록 함.

/// <summary>
///  회전 순서 정보나 방향 상수 등 게임 관련 수치 체크
/// </summary>
public class GameData : MonoBehaviour {

    public static Vector3 NorthEastDir;
    public static Vector3 SouthEastDir;
	public static Vector3 SouthWestDir;
    public static Vector3 NorthWestDir;
    
	public static readonly string[] DirArrowSprite = { "arrow_0up", "arrow_2right_up", "arrow_4right_down", "arrow_1down", "arrow_3left_down", "arrow_5left_up" };
	
	/// <summary>
	/// Mirrors one vector into all four diagonals, (x, y), (x, -y), (-x, -y) and (-x, y), with z
	/// dropped.
	/// </summary>
	public static void CalcDirVectors(Vector3 defaultDir)
	{
        NorthEastDir = new Vector3(defaultDir.x, defaultDir.y, 0);
        SouthEastDir = new Vector3(defaultDir.x, -defaultDir.y, 0);
        SouthWestDir = new Vector3(-defaultDir.x, -defaultDir.y, 0);
        NorthWestDir = new Vector3(-defaultDir.x, defaultDir.y, 0);
	}

	/// <summary>
	/// Adds or subtracts 3, so for the six values 0 to 5 the result is three steps away; for
	/// example, 1 gives 4 and 4 gives 1.
	/// </summary>
	public static Defines.Direction GetOppositeDir(Defines.Direction dir) {
		int dirInt = (int)dir;
		
		if(dirInt >= 3) {
			dirInt -= 3;
		}
		else {
			dirInt += 3;
		}
		
		return (Defines.Direction)dirInt;
	}

    /// <summary>
    /// Moves a flag three bits: values from 8 up shift right and lower ones shift left. For
    /// example, 2 becomes 16, 16 becomes 2, and 0 stays 0.
    /// </summary>
    public static Defines.DirFilter GetOppositeDir(Defines.DirFilter dir)
    {
        byte dirInt = (byte)dir;

        if (dirInt >= 8)
        {
            dirInt >>= 3;
        }
        else
        {
            dirInt <<= 3;
        }

        return (Defines.DirFilter)dirInt;
    }

    public static Defines.DirFilter GetDirFilter(Defines.Direction dir)
    {
        // Any value outside the six cases returns None.
        Defines.DirFilter result = Defines.DirFilter.None;

        switch(dir)
        {
    	case Defines.Direction.North:
            result = Defines.DirFilter.North;
            break;
    	case Defines.Direction.NorthEast:
            result = Defines.DirFilter.NorthEast;
            break;
    	case Defines.Direction.SouthEast:
            result = Defines.DirFilter.SouthEast;
            break;
    	case Defines.Direction.South:
            result = Defines.DirFilter.South;
            break;
    	case Defines.Direction.SouthWest:
            result = Defines.DirFilter.SouthWest;
            break;
    	case Defines.Direction.NorthWest:
            result = Defines.DirFilter.NorthWest;
            break;
        }

        return result;
    }
}
