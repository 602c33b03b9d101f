/*
 * Builds a grid of pooled Tile objects from level data and places them in staggered columns, where
 * odd columns sit half a tile higher. It then links each tile to its six neighbours. Initialize
 * must run first to fill the pool. MakeFields sizes the grid, takes tiles from the pool, places
 * and fills them, wires adjacency, and returns the vertical centre of the occupied tiles.
 * ClearTiles hands every placed tile back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 타일 생성, 타일 데이터 관리, 타일 제거 담당
/// </summary>
public class FieldManager : MonoBehaviour {

    public const float TILE_WIDTH = 110f;
	public const float TILE_HEIGHT = 95f;
	private const float OVERLAP_WIDTH = 28f;

    public int HorizontalCount { get; private set; }
	public int VerticalCount { get; private set; }

    [SerializeField]
    private GameObject prefabTile;
    [SerializeField]
    private GameObject objTileParent;

	/// <summary>
	/// Holds inactive pooled tiles: GetEmptyTile dequeues them and FreeTile puts them back, so the
	/// pool size from Initialize caps how many cells can be filled.
	/// </summary>
	private Queue<Tile> queueTile = new Queue<Tile>();
	private Tile[,] mActivatedTiles;

	private float mCenterY;

    #region Unity Scripting
	private void Awake()
	{
        // EditorLevelMaker에서 레벨 디자인을 쉽게 하기 위해 꼭지점 부분에서의 방향 벡터 임시 정의
        Vector3 defaultDir = new Vector3(82f, 47.5f, 0);
        defaultDir.Normalize();
        GameData.CalcDirVectors(defaultDir);
    }
    private void OnDestroy()
    {
        mActivatedTiles = null;
    }
    #endregion

    #region Public Methods
    public void Initialize(int max_tile_count)
    {
        InitTilePool(max_tile_count);
    }
    public void Clear()
    {
        ClearTiles();

        HorizontalCount = 0;
        VerticalCount = 0;
    }

	public void ClearTiles() {
		if(mActivatedTiles != null) {
            for(int y=0, ymax= VerticalCount; y<ymax; y++) {
				for(int x=0, xmax = HorizontalCount; x<xmax; x++) {
					FreeTile(mActivatedTiles[x, y]);
				}
			}

			mActivatedTiles = null;
		}
	}

	public Tile[,] GetTileInfos() {
		return mActivatedTiles;
	}

	/// <summary>
	/// mapData is read row by row at index column + row * horizontal_count, so it must hold at
	/// least horizontal_count * vertical_count entries.
	/// </summary>
	public float MakeFields(LevelJsonData data, int horizontal_count, int vertical_count) {
		mCenterY = 0f;

		HorizontalCount = horizontal_count;
		VerticalCount = vertical_count;

		mActivatedTiles = new Tile[HorizontalCount, VerticalCount];

		MakeTiles(data);
		SetAdjacents();

		return mCenterY;
	}

	private void MakeTiles(LevelJsonData field_data) {
		// tile생성부터 adjacent설정까지 끝난 후 activate하기로.
		// 타일 생성.

		float startX;
		float startY;
		
		float height_div = TILE_HEIGHT * 0.5f;

		float tile_half_width = 82f;
		
		{
			// This centres the columns: 5 columns give startX -164 and x values from -164 to 164
			// in steps of 82, while 4 columns give -123, -41, 41 and 123 through the extra 41
			// offset.
			int half_count = (HorizontalCount - 1) / 2;

		    if(HorizontalCount % 2 > 0) {		// 1, 3, 5
				startX = -half_count * tile_half_width;
            }
		    else {	// 2, 4
				startX = -half_count * tile_half_width - (55 - 14);
		    }
		}

		{
			int half_count = (VerticalCount - 1) / 2;

            // 1, 2, 3, 4
            if(VerticalCount % 2 > 0) {
				// 3 rows give y values 95, 0 and -95, and 4 rows run from 142.5 down to -142.5.
				// Odd columns sit 47.5 higher, so the returned centre is taken from the occupied
				// tiles below.
				startY = half_count * TILE_HEIGHT;
            }
		    else {
				startY = half_count * TILE_HEIGHT + height_div;
		    }
		}
		
		float posX;
		float posY;
		float posZ = 0f;
		
		const float zOffset = 0.1f;
		
		// If no cell has a positive mapData value, these sentinels survive and the centre comes
		// out as 0.
		float max_y = -1000;
		float min_y = 1000;
		
		for(int j=0, hjmax = VerticalCount; j<hjmax; j++) {
			posY = startY - j * TILE_HEIGHT;
			
			{
				int _temp = j * HorizontalCount;
									
				for(int i=0, himax = HorizontalCount; i<himax; i++) {
					
					Tile _tile = GetEmptyTile();
					// An empty pool stops placement here, leaving later slots null and mCenterY at
					// 0.
					if(_tile == null)
						return;

					posX = startX + i * tile_half_width;
					
					float tileY = posY;
					if(i % 2 > 0) {
						tileY = posY + height_div;	// up position;
					}
					
					// Every tile gets a distinct z, 0.1 lower than the one made before it.
					posZ -= zOffset;
					_tile.Init(i, j, new Vector3(posX, tileY, posZ));
					mActivatedTiles[i, j] = _tile;
					
					// Calc Center.
					if(field_data.mapData[i + _temp] > 0) {
						max_y = Mathf.Max(tileY, max_y);
						min_y = Mathf.Min(tileY, min_y);

                        // 타일이 있고 롤데이터 배열에 내용이 있다면 롤 데이터를 적용한다
                        if (i + _temp < field_data.rollData.Length)
                            _tile.SetData(field_data.mapData[i + _temp] - 1, field_data.rollData[i + _temp]);
                        else
                            _tile.SetData(0, 0);
					}
				}
			}
		}

		mCenterY = (max_y + min_y) * 0.5f;
	}
	
	/// <summary>
	/// Neighbours follow the stagger: a raised odd column meets columns i-1 and i+1 in rows j-1 and
	/// j, and an even column meets them in rows j and j+1. Links past the grid edge are set to
	/// null.
	/// </summary>
	private void SetAdjacents() {
		for(int j=0, hmax = VerticalCount; j<hmax; j++) {
			for(int i=0, wmax = HorizontalCount; i<wmax; i++) {
                Tile tile = mActivatedTiles[i, j];
				
				tile.SetAdjacent(Defines.Direction.North, j == 0 ? null : mActivatedTiles[i, j - 1]);
				
				if(i % 2 > 0) {
					tile.SetAdjacent(Defines.Direction.NorthEast, i == wmax-1 || j == 0 ? null : mActivatedTiles[i + 1, j - 1]);
					tile.SetAdjacent(Defines.Direction.SouthEast, i == wmax-1 ? null : mActivatedTiles[i + 1, j]);
					tile.SetAdjacent(Defines.Direction.SouthWest, i == 0 ? null : mActivatedTiles[i - 1, j]);
					tile.SetAdjacent(Defines.Direction.NorthWest, i == 0 || j == 0 ? null : mActivatedTiles[i - 1, j - 1]);
					
				}
				else {
					tile.SetAdjacent(Defines.Direction.NorthEast, i == wmax-1 ? null : mActivatedTiles[i + 1, j]);
					tile.SetAdjacent(Defines.Direction.SouthEast, i == wmax-1 || j == hmax-1 ? null : mActivatedTiles[i + 1, j + 1]);
					tile.SetAdjacent(Defines.Direction.SouthWest, i == 0 || j == hmax-1 ? null : mActivatedTiles[i - 1, j + 1]);
					tile.SetAdjacent(Defines.Direction.NorthWest, i == 0 ? null : mActivatedTiles[i - 1, j]);
				}
				
				tile.SetAdjacent(Defines.Direction.South, j == hmax-1 ? null : mActivatedTiles[i, j + 1]);
			}
		}
	}
	
	public int GetMassCount() {
		int massCount = 0;
		
		for(int j=0, hmax= VerticalCount; j<hmax; j++) {
			for(int i=0, wmax = HorizontalCount; i<wmax; i++) {
				Tile tile = mActivatedTiles[i, j];
				
				if (tile.IsActivated) {
					if (!tile.IsCompleted()) massCount++;
				}
			}
		}
		
		return massCount;
	}

	#endregion

	#region Private Methods
	
	private void InitTilePool(int max_tile_count) {
		for(int i=0; i< max_tile_count; i++) {
			GameObject obj = NGUITools.AddChild(objTileParent, prefabTile);
			queueTile.Enqueue(obj.GetComponent<Tile>());
			
			obj.SetActive(false);
		}
	}

	private Tile GetEmptyTile() {
		if(queueTile.Count == 0)
			return null;
		
		Tile tile = queueTile.Dequeue();
		
		return tile;
	}
	
	private void FreeTile(Tile target) {
		if(target == null)
			return;
			
		// A tile with a negative index goes back to the pool without clearing a grid slot or
		// calling Clear.
		if(target.IndexX >= 0 && target.IndexY >= 0) {
			mActivatedTiles[target.IndexX, target.IndexY] = null;
			target.Clear();
		}
		
		queueTile.Enqueue(target);
	}
	
	#endregion
}
