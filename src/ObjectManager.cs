/*
 * Owns every piece and enemy on the board. It pools their GameObjects, records which object sits
 * on each tile in two layer dictionaries, and moves, spawns, damages and shuffles them. Awake
 * creates the layers and Initialize fills the normal-piece pool. MakeFieldPieces then builds the
 * color seed, the per-column tile lists and the fade diagonals before placing the level's objects.
 * After a move, CheckObjectDrop slides objects down their column lists and schedules refills
 * through Invoke; OnCheckMoveEnd and OnCheckFadeEnd tell StageManager once nothing is still moving
 * or fading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Defines;

/// <summary>
/// Awake stores this instance in the static BaseObject.objectManager, so the last instance to wake
/// is the one that objects see.
/// </summary>
public class ObjectManager : MonoBehaviour
{
	/// <summary>
	/// Indices into listObjLayer. Base (0) holds pieces and most enemies, Upper (1) holds enemies
	/// whose UseUpperLayer is true, and Max is the layer count. Several methods index the layers
	/// with the literals 0 and 1 instead of these names, so the order must not change.
	/// </summary>
	private enum ObjLayer
	{
		Base = 0,
		Upper,
		Max,
	}

	/// <summary>
	/// Exclusive upper bound of Random.Range draws, giving values 0 to 99 for the per-field cpr
	/// roll and for the cumulative table in GetRandomData.
	/// </summary>
	private const int	MAX_PIECE_RANDOM_NUMBER = 100;
	/// <summary>
	/// The first diagonal fades at once. Each later call waits SHUFFLE_LINE_DELAY minus
	/// SHUFFLE_SPEED per step, never less than SHUFFLE_MIN_SPEED: 0.16, 0.12 and 0.08 seconds, then
	/// 0.05 for all remaining diagonals. Each object fades over SHUFFLE_FADE_TIME.
	/// </summary>
	private const float	SHUFFLE_LINE_DELAY = 0.2f;
	private const float	SHUFFLE_SPEED = 0.04f;
	private const float SHUFFLE_MIN_SPEED = 0.05f;
	private const float	SHUFFLE_FADE_TIME = 0.6f;
	private const int	SHUFFLE_MAX_TRY = 100;

	/// <summary>
	/// Supplies the tile grid and its HorizontalCount and VerticalCount. It must be assigned before
	/// MakeFieldPieces, which reads it through MakeObjectCast and MakeFadeList.
	/// </summary>
	public FieldManager	field_Manager;

	/* 피스 형태용 변수 */
	private List<Defines.ColorType>							listRandomSeed;
	/// <summary>
	/// One list per column that has at least one activated tile, holding those tiles in ascending y
	/// order. Objects fall toward higher list indices. Columns without active tiles are skipped, so
	/// an outer index can differ from a tile's IndexX.
	/// </summary>
	private List<List<Tile>>								listTileCast;
	/// <summary>
	/// One dictionary per ObjLayer. Its keys are exactly the activated tiles, each mapped to its
	/// occupant or to null. Many lookups use the indexer directly, so callers must pass only tiles
	/// that are still active keys.
	/// </summary>
	private List<Dictionary<Tile, BaseObject>>				listObjLayer;
	/// <summary>
	/// Tiles waiting for a new object, each paired with the height it spawns from. PlaceObjects
	/// fills this list in refill mode, and IvkAddPieces or IvkAddNormalPieces empties it.
	/// </summary>
	private List<KeyValuePair<Tile, float>>					listDropTargetTiles;
	/// <summary>
	/// Set once per field in MakeFieldPieces. When true, GetRandomData draws colors from the
	/// level's custom_piece_description table instead of uniformly.
	/// </summary>
	private bool	isUsePieceProbability;

	/* 피스 풀링용 변수 */
	[SerializeField]
	private GameObject		prefabPiece;
	[SerializeField]
	private GameObject		prefabPieceBomb;
	[SerializeField]
	private GameObject		prefabPieceEnergy;
	[SerializeField]
	private GameObject		prefabQuestion;
	[SerializeField]
	private GameObject		objPieceParent;
	/// <summary>
	/// One free queue per pooled kind. Objects leave through GetEmptyObject and return through
	/// FreePiece or FreeEnemy, sorted by their runtime type.
	/// </summary>
	private Queue<Piece>	queuePiece;
	private Queue<Piece>	queuePieceBomb;
	private Queue<Piece>	queuePieceEnergy;
	private Queue<Piece>	queuePieceQuestion;
	/// <summary>
	/// Every piece handed out by GetEmptyObject and not yet freed. The drop, chain, shuffle and
	/// query methods all scan this list.
	/// </summary>
	private List<Piece>		listActivatedPieces;

	/* 적 풀링용 변수 */
	[SerializeField]
	private GameObject		prefabEnemy;
	[SerializeField]
	private GameObject		prefabEnemyFence;
	[SerializeField]
	private GameObject		prefabEnemyKey;
	[SerializeField]
	private GameObject		objEnemyParent;
	private Queue<Enemy>	queueEnemy;
	private Queue<Enemy>	queueEnemyFence;
	private Queue<Enemy>	queueEnemyKey;
	private List<Enemy>		listActivatedEnemy;

	/* Fade & Shuffle */
	private float									shuffle_target_value;
	private float									shuffle_delay;
	/// <summary>
	/// Groups of (x, y) grid coordinates built by MakeFadeList. IvkPlayPiecesFade works through one
	/// group per call, starting at shuffle_ani_index.
	/// </summary>
	private List<List<KeyValuePair<int, int>>>		listFade;
	private int										shuffle_ani_index;
	/// <summary>
	/// Scratch list for the chain search in CheckExistChain. IsNeedShuffle empties it before
	/// returning.
	/// </summary>
	private List<Piece>								listShuffleCheck;

	/// <summary>
	/// All collections are created here, so they exist before Awake runs. The layer dictionaries
	/// themselves are added only in Awake.
	/// </summary>
	public ObjectManager()
	{
		queuePiece = new Queue<Piece>();
		queuePieceBomb = new Queue<Piece>();
		queuePieceEnergy = new Queue<Piece>();
		queuePieceQuestion = new Queue<Piece>();
		listActivatedPieces = new List<Piece>();
		queueEnemy = new Queue<Enemy>();
		queueEnemyFence = new Queue<Enemy>();
		queueEnemyKey = new Queue<Enemy>();
		listActivatedEnemy = new List<Enemy>();

		shuffle_target_value = 1f;
		listFade = new List<List<KeyValuePair<int, int>>>();
		listShuffleCheck = new List<Piece>();

		listRandomSeed = new List<Defines.ColorType>();
		listTileCast = new List<List<Tile>>();
		listObjLayer = new List<Dictionary<Tile, BaseObject>>();
		listDropTargetTiles = new List<KeyValuePair<Tile, float>>();
	}

	/// <summary>
	/// Must run before any method that indexes listObjLayer, because the layer dictionaries are
	/// created only here.
	/// </summary>
	private void Awake()
	{
		BaseObject.objectManager = this;
		for (int n = 0; n < (int)ObjLayer.Max; ++n)
			listObjLayer.Add(new Dictionary<Tile, BaseObject>());
	}

	/// <summary>
	/// 초기화
	/// </summary>
	public void Initialize(int max_tile_count)
	{
		// Only the normal-piece pool is prefilled, with max_tile_count instances. Bomb, energy,
		// question and enemy objects are instantiated on demand by GetEmptyObject.
		InitPiecePool(max_tile_count);
	}

	/// <summary>
	/// 피스들 재사용 대기 (풀링)
	/// </summary>
	public void Clear()
	{
		// Pending IvkAddPieces, IvkAddNormalPieces and IvkPlayPiecesFade calls are cancelled
		// first, so none of them runs later against the emptied lists. The free loops always take
		// index 0 because FreePiece and FreeEnemy remove their target from the active list, which
		// shrinks it on every pass.
		isUsePieceProbability = false;
		CancelInvoke("IvkAddPieces");
		CancelInvoke("IvkAddNormalPieces");

		// 피스 형태 정리
		listRandomSeed.Clear();
		if (listTileCast.Count > 0)
		{
			for (int n = 0, max_n_list_info = listTileCast.Count; n < max_n_list_info; ++n)
				listTileCast[n].Clear();
			listTileCast.Clear();
		}
		listDropTargetTiles.Clear();

		// 페이드 정리
		if (listFade.Count > 0)
		{
			for (int n = 0, max_n_fade = listFade.Count; n < max_n_fade; ++n)
				listFade[n].Clear();
			listFade.Clear();
		}
		CancelInvoke("IvkPlayPiecesFade");

		// 피스들 풀링 대기
		while (listActivatedPieces.Count > 0)
			FreePiece(listActivatedPieces[0]);

		// 적들 풀링 대기
		while (listActivatedEnemy.Count > 0)
			FreeEnemy(listActivatedEnemy[0]);

		// 레이어 정리
		for (int n = 0, max_n = (int)ObjLayer.Max; n < max_n; ++n)
			listObjLayer[n].Clear();
	}

	/// <summary>
	/// The upper layer is used only for enemies with UseUpperLayer set. Passing both tiles as null
	/// clears the object's current slot. Otherwise nothing happens when the target is null or is
	/// not a layer key. The previous slot is cleared only if it still holds this object, so an
	/// object that has already moved into it is not wiped; the object is then written to the
	/// target.
	/// </summary>
	public void UpdateObjectPosition(BaseObject obj, Tile prev_tile, Tile target_tile)
	{
		Dictionary<Tile, BaseObject>	DIC;
		Enemy	ENEMY = obj as Enemy;

		if(ENEMY != null && ENEMY.UseUpperLayer)
			DIC = listObjLayer[1];
		else
			DIC = listObjLayer[0];

		if (prev_tile == null && target_tile == null)
		{
			if(obj.CurrTile != null)
				DIC[obj.CurrTile] = null;
		}
		else
		{
			if (target_tile == null)
				return;

			if (!DIC.ContainsKey(target_tile))
				return;

			if(prev_tile != null && DIC[prev_tile] == obj)
				DIC[prev_tile] =null;

			DIC[target_tile] = obj;
		}
	}

	/// <summary>
	/// Returns early while any active piece or enemy reports IsMoving. Only the call made after the
	/// last mover stops reaches StageManager.Instance.OnStepEnd.
	/// </summary>
	public void OnCheckMoveEnd(BaseObject obj)
	{
		/* 끝나지 않은 경우를 차례로 체크 */
		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			if (listActivatedPieces[n].IsMoving())
				return;
		}

		for (int n = 0, max_n = listActivatedEnemy.Count; n < max_n; ++n)
		{
			if (listActivatedEnemy[n].IsMoving())
				return;
		}

		// 모든 조건이 통과되면 종료
		StageManager.Instance.OnStepEnd();
	}

	/// <summary>
	/// Works like OnCheckMoveEnd but waits on IsFading. It also waits while IvkPlayPiecesFade is
	/// still scheduled, because diagonals that have not started yet are not marked as fading.
	/// </summary>
	public void OnCheckFadeEnd(BaseObject obj)
	{
		/* 끝나지 않은 경우를 차례로 체크 */
		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			if (listActivatedPieces[n].IsFading)
				return;
		}

		if (IsInvoking("IvkPlayPiecesFade"))
			return;
			
		// 모든 조건이 통과되면 종료
		StageManager.Instance.OnStepEnd();
	}

	/// <summary>
	/// 필드 초기 피스들 배치
	/// </summary>
	public void MakeFieldPieces(LevelJsonData level_data, int max_tile_count)
	{
		// Step order matters. The color seed must exist before PlaceObjects calls GetRandomData,
		// and MakeObjectCast must add the layer keys and column lists before any object is placed.
		isUsePieceProbability = false;
		if (level_data.cpr > 0 && level_data.custom_piece_description != null)
		{
			// cpr is compared with a draw from 0 to 99, so cpr 30 turns the probability table on
			// for 31 of the 100 outcomes.
			isUsePieceProbability = level_data.cpr >= Random.Range(0, MAX_PIECE_RANDOM_NUMBER);
		}
		MakeRandomSeed(level_data.colorNum);
		MakeObjectCast();
		MakeFadeList();
		PlaceObjects(listObjLayer[0], level_data.pieceData, level_data.enemyData);

		/* 이미지 배치 후 셔플 체크 */
		if (IsNeedShuffle())
			ChangePositions();
	}

	/// <summary>
	/// 다양 피스 조건 확인
	/// </summary>
	private void MakeRandomSeed(int color_num)
	{
		// The colors are the first color_num ColorType values in enum order, so color_num 4 gives
		// values 0 to 3. GetRandomData picks from this list by index.
		listRandomSeed.Clear();
		for (int n = 0; n < color_num; ++n)
			listRandomSeed.Add((Defines.ColorType)n);
	}

	/// <summary>
	/// 활성화된 타일 있는 포인트 기록 (떨어지는 위치나 화면 갱신 위치 판단)
	/// </summary>
	private void MakeObjectCast()
	{
		// Walks the grid column by column. Inactive tiles are skipped, so they never become layer
		// keys or drop targets. Each active tile is added to every layer with a null occupant.
		Tile[,]	tile_infos = field_Manager.GetTileInfos();
		for (int n1 = 0, n1_max = field_Manager.HorizontalCount; n1 < n1_max; ++n1)
		{
			List<Tile>	list_tile_cast_info = new List<Tile>();
			for (int n2 = 0, n2_max = field_Manager.VerticalCount; n2 < n2_max; ++n2)
			{
				if (tile_infos[n1, n2].IsActivated == false)
					continue;

				list_tile_cast_info.Add(tile_infos[n1, n2]);

				for(int n = 0, max_n = (int)ObjLayer.Max; n < max_n; ++n)
					listObjLayer[n].Add(tile_infos[n1, n2], null);
			}

			// A column with no active tile is left out, which is why listTileCast indices are
			// looked up through GetTileCastIndex rather than taken from IndexX.
			if (list_tile_cast_info.Count > 0)
				listTileCast.Add(list_tile_cast_info);
		}
	}

	/// <summary>
	/// Takes a tile out of play. Its occupant in each layer is destroyed and its key removed. The
	/// tile is then removed from its column list, and that list is dropped once it is empty.
	/// Dropping a column shifts the outer indices of the columns after it; the loop breaks right
	/// after the change.
	/// </summary>
	public void UpdateObjectCast(Tile removed)
	{
		for (int n = 0, max_n = (int)ObjLayer.Max; n < max_n; ++n)
		{
			if (listObjLayer[n].ContainsKey(removed))
			{
				BaseObject obj = listObjLayer[n][removed];
				if(obj != null)
					obj.DestroyObject();

				listObjLayer[n].Remove(removed);
			}
		}

		for (int n = 0, max_n = listTileCast.Count; n < max_n; ++n)
		{
			if (listTileCast[n].Contains(removed))
			{
				listTileCast[n].Remove(removed);
				if (listTileCast[n].Count == 0)
					listTileCast.Remove(listTileCast[n]);
				break;
			}
		}
	}

	/// <summary>
	/// 오브젝트들 배치
	/// </summary>
	private void PlaceObjects(Dictionary<Tile, BaseObject> targetDic, int[] piece_data, int[] enemy_data)
	{
		// Works in two modes. With piece_data null it only records refill targets: for each
		// column, every tile from the deepest usable empty row up to row 0, judged by targetDic.
		// With level data it places objects directly on their tiles at height 0.
		if (piece_data == null)
		{

			for (int n = 0, max_n = listTileCast.Count; n < max_n; ++n)
			{
				List<Tile>	list_tile = listTileCast[n];
				if (list_tile.Count == 0)
					continue;

				// Example: empty_row_index 2 records rows 2, 1 and 0 with heights y+95, y+190 and
				// y+285, where y is the top tile's position. Deeper rows therefore start lower. An
				// index of -1 records nothing.
				int		empty_row_index = GetUsableRowIndex(targetDic, n, 0);
				float	disable_height = list_tile[0].Position.y + 95f;
				for (int n2 = empty_row_index; n2 >= 0; --n2)
				{
					Tile	tile = list_tile[n2];
					listDropTargetTiles.Add(new KeyValuePair<Tile, float>(tile, disable_height));

					disable_height += 95f;
				}
			}
		}
		else
		{
			Tile[,]	tile_map = field_Manager.GetTileInfos();

			// The level arrays are flat and row-major: with HorizontalCount 7, index 10 is x 3, y
			// 1. enemy_data may be shorter than piece_data, and indices past its end count as no
			// enemy.
			for (int n = 0, max_n = field_Manager.HorizontalCount * field_Manager.VerticalCount; n < max_n; ++n)
			{
				if (piece_data[n] == 0 && (n >= enemy_data.Length || enemy_data[n] == 0))
					continue;

				int x = n % field_Manager.HorizontalCount;
				int y = n / field_Manager.HorizontalCount;

				if(tile_map[x, y].IsActivated == false)
					continue;

				// The enemy is placed first. A base-layer enemy (is_upper_layer false) takes the
				// tile, so the piece at that index is skipped. An upper-layer enemy, or one with
				// no EnemyData, leaves room for the piece.
				if(n < enemy_data.Length && enemy_data[n] > 0)
				{
					AddObject(enemy_data[n], tile_map[x, y], 0, Defines.ColorType.None);

					EnemyData	ED = InfoManager.Instance.GetEnemyData(enemy_data[n]);
					if(ED != null && ED.is_upper_layer == false)
						continue;
				}

				if (piece_data[n] > 0)
					AddObject(piece_data[n], tile_map[x, y], 0, GetRandomData(Defines.ColorType.None));
			}
		}
	}

	/// <summary>
	/// Scans the column from its last index up to currRow and returns the deepest empty row
	/// reachable from currRow, or -1. A non-touchable upper object or a non-dropable occupant acts
	/// as a barrier and discards any empty row found below it. Example with five rows (4 empty, 3 a
	/// barrier, 2 empty, 1 and 0 dropable): row 4 is recorded, the barrier resets the result to -1,
	/// row 2 is recorded, and 2 is returned.
	/// </summary>
	private int GetUsableRowIndex(Dictionary<Tile, BaseObject> targetDic, int columnIndex, int currRow)
	{
		Dictionary<Tile, BaseObject>	DIC_UPPER = listObjLayer[1];
		int								empty_row_index = -1;

		List<Tile>	list_tile = listTileCast[columnIndex];
		for (int n = list_tile.Count - 1; n >= currRow; --n)
		{
			Tile	tile = list_tile[n];

			if(DIC_UPPER.ContainsKey(tile) && DIC_UPPER[tile] != null && DIC_UPPER[tile].IsTouchable() == false)
			{
				if(empty_row_index > n)
					empty_row_index = -1;

				continue;
			}

			// 자리를 비우고 있다면
			if(targetDic.ContainsKey(tile) == false || targetDic[tile] == null)
				empty_row_index = Mathf.Max(empty_row_index, n);

			else if (targetDic[tile].IsDropable() == false)
			{
				if (empty_row_index > n)
					empty_row_index = -1;
			}
		}

		return empty_row_index;
	}

	/// <summary>
	/// Linear search for the tile's column index and its row index within that column. When the
	/// tile is in no column, x and y keep the values passed in, which current callers set to -1.
	/// </summary>
	private void GetTileCastIndex(ref int x, ref int y, Tile target)
	{
		for (int n = 0, max_n_list_info = listTileCast.Count; n < max_n_list_info; ++n)
		{
			for (int n2 = 0, max_n_list = listTileCast[n].Count; n2 < max_n_list; ++n2)
			{
				if (target == listTileCast[n][n2])
				{
					x = n;
					y = n2;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Defers the drop pass through Invoke instead of running it inside the caller.
	/// </summary>
	public void CheckObjectDrop()
	{
		Invoke("IvkCheckObjectDrop", 0f);
	}

	/// <summary>
	/// Plans the drop in a copy of the base layer (ToBeDroped), so each object sees the rows freed
	/// by objects moved before it. Objects are sorted by IndexY descending, so the lowest move
	/// first. After all moves, PlaceObjects collects refill targets from the planned layout.
	/// Spawning is scheduled after half the longest MoveTo delay: 0.3 seconds when the longest move
	/// takes 0.6.
	/// </summary>
	private void IvkCheckObjectDrop()
	{
		// 낙하 목록 추출
		List<BaseObject>	listFallDown = new List<BaseObject>();
		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
			listFallDown.Add(listActivatedPieces[n]);

		for (int n = 0, max_n = listActivatedEnemy.Count; n < max_n; ++n)
		{
			if (listActivatedEnemy[n].IsDropable() == false)
				continue;

			listFallDown.Add(listActivatedEnemy[n]);
		}

		// 깊이순 정렬 (아래 줄 먼저 떨군다)
		if (listFallDown.Count > 0)
		{
			listFallDown.Sort((BaseObject c1, BaseObject c2) =>
				{
					return c2.CurrTile.IndexY.CompareTo(c1.CurrTile.IndexY);
				}
			);
		}

		// 떨굴 후보 테이블
		Dictionary<Tile, BaseObject> ToBeDroped = new Dictionary<Tile, BaseObject>(listObjLayer[0]);

		/* 낙하 */
		float	delay = -1f;
		for (int n = 0, max_n = listFallDown.Count; n < max_n; ++n)
		{
			BaseObject	obj = listFallDown[n];
			int			current_tile_index_x = -1, current_tile_index_y = -1;
			GetTileCastIndex(ref current_tile_index_x, ref current_tile_index_y, obj.CurrTile);

			int		empty_row_index = GetUsableRowIndex(ToBeDroped, current_tile_index_x, current_tile_index_y);

            int max_index_y = listTileCast[current_tile_index_x].Count - 1;
			// An energy piece already in the last row exits through MoveOut only if its upper slot
			// is empty or touchable. When its tile is an upper-layer key, it skips the normal drop
			// either way.
			if(obj is PieceEnergy && current_tile_index_y == max_index_y)
			{
				Dictionary<Tile, BaseObject> DIC_UPPER = listObjLayer[(int)ObjLayer.Upper];
				if(DIC_UPPER.ContainsKey(obj.CurrTile))
				{
					if(DIC_UPPER[obj.CurrTile] == null || DIC_UPPER[obj.CurrTile].IsTouchable())
					{
						ToBeDroped[obj.CurrTile] = null;
						obj.MoveOut();
					}

					continue;
				}
			}

			// The old tile is freed in the plan and the new tile is claimed, so objects processed
			// later see the updated rows. An energy piece whose target is the last row leaves
			// instead of taking that tile.
			if (empty_row_index > -1)
			{
				ToBeDroped[obj.CurrTile] = null;

				if (obj is PieceEnergy && max_index_y == empty_row_index)
				{
					obj.MoveOut();
				}
				else
				{
					Tile	new_tile = listTileCast[current_tile_index_x][empty_row_index];
					float	delay_buf = obj.MoveTo(new_tile);
					if(delay < delay_buf)
						delay = delay_buf;

					ToBeDroped[new_tile] = obj;
				}
			}
		}

		listDropTargetTiles.Clear();
		PlaceObjects(ToBeDroped, null, null);

		// With nothing to refill, the step end is checked right away instead of after a spawn.
		if (listDropTargetTiles.Count == 0)
		{
			OnCheckMoveEnd(null);
			return;
		}

		float NEXT_DELAY = delay * 0.5f;
		// Bonus mode refills only normal pieces. Otherwise IvkAddPieces may also place special
		// objects.
		if (StageManager.IsBonusMode == false)
			Invoke("IvkAddPieces", NEXT_DELAY);
		else
			Invoke("IvkAddNormalPieces", NEXT_DELAY);
	}

	/// <summary>
	/// Fills every refill target with type 100 and a random color, then empties the target list.
	/// </summary>
	private void IvkAddNormalPieces()
	{
		for (int n = 0, max_n = listDropTargetTiles.Count; n < max_n; ++n)
		{
			KeyValuePair<Tile, float> kv = listDropTargetTiles[n];
			AddObject(100, kv.Key, kv.Value, GetRandomData(Defines.ColorType.None));
		}
		listDropTargetTiles.Clear();
	}

	/// <summary>
	/// Each special kind is rolled once per call and, on success, assigned to one random refilled
	/// column. Most rolls use a 0 to 9 scale: dynamiteProbability 3 succeeds for draws 0, 1 and 2,
	/// which is 30 percent. hpr uses a 0 to 99 scale.
	/// </summary>
	private void IvkAddPieces()
	{
		LevelJsonData	level_data = StageGoalManager.Instance.ActivatedLevelData;

		// Distinct column IndexX values that receive at least one new object.
		List<int>	full_drop_indice = new List<int>();
		for(int n = 0, max_n = listDropTargetTiles.Count; n < max_n; ++n)
		{
			if(full_drop_indice.Contains(listDropTargetTiles[n].Key.IndexX))
				continue;

			full_drop_indice.Add(listDropTargetTiles[n].Key.IndexX);
		}

		int n_explosion = -1;
		int n_lock1 = -1;
		int n_lock2 = -1;
		int n_energyPlus = -1;
		int n_energyMinus = -1;
		int n_hpr = -1;

		if(full_drop_indice.Count > 0)
		{
			if(level_data.dynamiteProbability > 0 && level_data.dynamiteProbability > Random.Range(0, 10))
				n_explosion = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
			if(level_data.lock1Probability > 0 && level_data.lock1Probability > Random.Range(0, 10))
				n_lock1 = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
			if(level_data.lock2Probability > 0 && level_data.lock2Probability > Random.Range(0, 10))
				n_lock2 = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
			if(level_data.energy1P > 0 && level_data.energy1P > Random.Range(0, 10))
				n_energyPlus = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
			if(level_data.energy2P > 0 && level_data.energy2P > Random.Range(0, 10))
				n_energyMinus = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
			if(level_data.hpr > 0 && level_data.hpr > Random.Range(0, 100))
				n_hpr = full_drop_indice[Random.Range(0, full_drop_indice.Count)];
		}

		// Targets are listed per column from the deepest row upward, so a rolled special lands on
		// the deepest refilled tile of its column. Resetting its marker to -1 limits it to one per
		// call. The key and dynamite checks run for every tile and take precedence over the rolled
		// specials.
		for(int n = 0, n_max = listDropTargetTiles.Count; n < n_max; ++n)
		{
			Tile	tile = listDropTargetTiles[n].Key;
			float	height_disable = listDropTargetTiles[n].Value;

			int		x = tile.IndexX;

			// 키 조건 확인
			if (IsNeedToMakeKey(x))
				AddObject(900, tile, height_disable, Defines.ColorType.None);

			// 뿌셔뿌셔 확인
			else if (IsNeedToMakeDynamite(x))
				AddDynamite(tile, listDropTargetTiles[n].Value);

			else if (n_hpr == x)
			{
				n_hpr = -1;
				AddObject(600, tile, listDropTargetTiles[n].Value, GetRandomData(Defines.ColorType.None));
			}
			else if (n_explosion == x)
			{
				n_explosion = -1;
				AddDynamite(tile, listDropTargetTiles[n].Value);
			}
			else if (n_lock1 == x)
			{
				n_lock1 = -1;
				AddObject(1105, tile, listDropTargetTiles[n].Value, Defines.ColorType.None);
			}
			else if (n_lock2 == x)
			{
				n_lock2 = -1;
				AddObject(1115, tile, listDropTargetTiles[n].Value, Defines.ColorType.None);
			}
			else
			{
				int n_indexX = -1;
				int n_indexY = -1;

				GetTileCastIndex(ref n_indexX, ref n_indexY, tile);
				int n_index_MAX = listTileCast[n_indexX].Count - 1;
				// In this branch the column's last row never gets an energy piece; it always
				// receives a normal piece.
				if (n_indexY == n_index_MAX)
					AddObject(100, tile, listDropTargetTiles[n].Value, GetRandomData(Defines.ColorType.None));
				else if (n_energyPlus == x)
				{
					n_energyPlus = -1;
					AddEnergy(tile, listDropTargetTiles[n].Value, true);
				}
				else if (n_energyMinus == x)
				{
					n_energyMinus = -1;
					AddEnergy(tile, listDropTargetTiles[n].Value, false);
				}
				else
					AddObject(100, tile, listDropTargetTiles[n].Value, GetRandomData(Defines.ColorType.None));
			}
		}

		listDropTargetTiles.Clear();
	}

	/// <summary>
	/// 특정 타입으로 피스를 생성한다.
	/// </summary>
	public void MakeObject(PieceType type, Tile target_tile, PieceType force_type, int sync)
	{
		// Spawns directly on target_tile at height 0. It then either damages the object with
		// force_type or only stamps the sync value. Evolving pieces also get a random direction
		// from Direction values 0 to 5.
		BaseObject	obj = null;

		switch (type)
		{
		case PieceType.DYNAMITE_MODE:
			obj = AddDynamite(target_tile, 0);
			break;

		case PieceType.ENERGY_MODE:
			obj = AddEnergy(target_tile, 0, true);
			break;

		case PieceType.ENERGY_MODE_MINUS:
			obj = AddEnergy(target_tile, 0, false);
			break;

		case PieceType.EVOLVING_MODE:
		case PieceType.EVOLVING_MODE2:
			Defines.Direction direction = (Defines.Direction)UnityEngine.Random.Range(0, 6);
			obj = AddObject((int)type, target_tile, 0, GetRandomData(Defines.ColorType.None));
			(obj as Piece).ChangeDir(direction);
			break;

		default:
			obj = AddObject((int)type, target_tile, 0, GetRandomData(Defines.ColorType.None));
			break;
		}

		if (force_type != PieceType.None)
			obj.Damage(force_type, sync);
		else
			obj.SetActivatedSync(sync);
	}

	/// <summary>
	/// Adds a draw from 0 to 4 to 805, so the code is one of 805 to 809.
	/// </summary>
	private BaseObject AddDynamite(Tile target_tile, float height)
	{
		int n_type = 800;			// 뿌셔뿌셔
		n_type += 5 + UnityEngine.Random.Range(0, 5);					// 5 ~ 9

		return AddObject(n_type, target_tile, height, GetRandomData(Defines.ColorType.None));
	}

	/// <summary>
	/// Codes come from the level's inclusive ranges. For plus with start 1 and end 3, the code is
	/// 701 to 703. For minus, the draw is subtracted from 700 and 10 is added, so the same range
	/// gives 707 to 709.
	/// </summary>
	private BaseObject AddEnergy(Tile target_tile, float height, bool is_plus)
	{
		LevelJsonData level_data = StageGoalManager.Instance.ActivatedLevelData;

		int n_type = 700;			// Energy
		if (is_plus)
			n_type += UnityEngine.Random.Range(level_data.energy1_start_range, level_data.energy1_end_range + 1);
		else
		{
			n_type -= UnityEngine.Random.Range(level_data.energy2_start_range, level_data.energy2_end_range + 1);
			n_type += 10;
		}

		return AddObject(n_type, target_tile, height, GetRandomData(Defines.ColorType.None));
	}

	/// <summary>
	/// 기물을 추가한다.
	/// </summary>
	private BaseObject AddObject(int type, Tile target_tile, float height, Defines.ColorType color_type)
	{
		// Takes a pooled or new object for the type code and activates it on target_tile at the
		// given height, with only its color set in ObjectInfo.
		BaseObject	obj = GetEmptyObject(type);
		ObjectInfo	info = new ObjectInfo();
					info.Clear();
					info.type = color_type;

		obj.Activate(type, info, target_tile, height);

		return obj;
	}

	/// <summary>
	/// 목표 기물이 배치되어야하는지 확인
	/// </summary>
	private bool IsNeedToMakeKey(int column_index)
	{
		// Returns false while a key is already active or the column has no LOCK_MODE object.
		// Otherwise it returns true when KEY_ITEM_PROBABILITY is below a uniform draw between 0
		// and 1.
		if (StageManager.IsKeyActivated)
			return false;

		if (IsExistEnemies(Defines.PieceType.LOCK_MODE, column_index) == false)
			return false;

		float	f_prob = InfoManager.Instance.GetConfigFloatValue("KEY_ITEM_PROBABILITY");
		if(f_prob < Random.Range(0.0f, 1.0f))
			return true;

		return false;
	}

	/// <summary>
	/// 뿌셔뿌셔가 배치되어야하는지 확인
	/// </summary>
	private bool IsNeedToMakeDynamite(int column_index)
	{
		// # 떨어지는 칸에만 가능한 조건 (같은 column에 바윗돌이 있어야함)
		if (IsExistEnemies(Defines.PieceType.ROCK_BRICK_MODE, column_index) == false)
			return false;

		// 같은 column에 뿌셔뿌셔가 없어야함
		if (IsExistEnemies(Defines.PieceType.DYNAMITE_MODE, column_index) == true)
			return false;

		// 확률 확인
		LevelJsonData level_data = StageGoalManager.Instance.ActivatedLevelData;
		// dynamiteProbability2 uses a 0 to 9 scale: a value of 4 succeeds for draws 0 to 3, which
		// is 40 percent.
		if(level_data.dynamiteProbability2 > UnityEngine.Random.Range(0, 10))
			return true;

		return false;
	}

	/// <summary>
	/// Has three modes. With an exception color, it picks uniformly among the other seed colors, or
	/// returns None when none remain, as in a single-color level. With the probability table on, it
	/// does a cumulative lookup. Otherwise it picks uniformly from the whole seed.
	/// </summary>
	public ColorType GetRandomData(Defines.ColorType exception)
	{
		if (exception != Defines.ColorType.None && exception != Defines.ColorType.MAX)
		{
			List<Defines.ColorType>	list_random_seed = new List<Defines.ColorType>(listRandomSeed);
			list_random_seed.Remove(exception);

			if (list_random_seed.Count == 0)
				return Defines.ColorType.None;

			return list_random_seed[UnityEngine.Random.Range(0, list_random_seed.Count)];
		}
		else if (isUsePieceProbability)
		{
			int[]	prob_data = StageGoalManager.Instance.ActivatedLevelData.custom_piece_description;
			int		r = UnityEngine.Random.Range(0, MAX_PIECE_RANDOM_NUMBER);
			for (int n = 0, max_n = prob_data.Length; n < max_n; ++n)
			{
				// custom_piece_description holds cumulative thresholds by seed index. With {40,
				// 70, 99}, draws 0 to 40 give color 0, 41 to 70 give color 1, and 71 to 99 give
				// color 2. Draws above every threshold fall back to the last entry. The table must
				// not be longer than listRandomSeed.
				if (r <= prob_data[n])
					return listRandomSeed[n];
			}

			return listRandomSeed[prob_data.Length - 1];
		}

		return listRandomSeed[UnityEngine.Random.Range(0, listRandomSeed.Count)];
	}

	/// <summary>
	/// Only the highest count tier reached is sent. The collect counter is chosen from the first
	/// piece's color alone, so list_input must hold at least one piece.
	/// </summary>
	private void SetAchievementEvent(ref List<Piece> list_input)
	{
		int count = list_input.Count;

		if (count >= 40)
		{
			CommonDefine.SendAchievementComplete(AchieveType.Onetime_40Piece);	
		}
		else if (count >= 30)
		{
			CommonDefine.SendAchievementComplete(AchieveType.Onetime_30Piece);
		}
		else if (count >= 20)
		{
			CommonDefine.SendAchievementComplete(AchieveType.Onetime_20Piece);
		}
		else if (count >= 10)
		{
			CommonDefine.SendAchievementComplete(AchieveType.Onetime_10Piece);
		}

		switch (list_input[0].Type)
		{
		case ColorType.Yellow:
			CommonDefine.SendAchievementPoint(AchieveType.CollectPound_1000, count, AchieveType.None);
			break;

		case ColorType.Green:
			CommonDefine.SendAchievementPoint(AchieveType.CollectDollar_1000, count, AchieveType.None);
			break;

		case ColorType.Blue:
			CommonDefine.SendAchievementPoint(AchieveType.CollectYen_1000, count, AchieveType.None);
			break;

		case ColorType.Red:
			CommonDefine.SendAchievementPoint(AchieveType.CollectWon_1000, count, AchieveType.None);
			break;
		}
	}

	/// <summary>
	/// 피스들을 발사시킨다.
	/// </summary>
	public void FirePieces(List<Piece> list_input)
	{
		// Each piece is checked with InGameInput.GetUpgradeType against the pieces before it in
		// the chain. Qualifying pieces are not fired; they record the upgrade type and the
		// direction from the previous piece's tile. Once every other piece has been fired, they
		// are upgraded and damage their own tile and its neighbours. All damage in one call shares
		// one sync value.
		Dictionary<Piece, KeyValuePair<Defines.PieceType, Defines.Direction>>	dirkv = new Dictionary<Piece, KeyValuePair<Defines.PieceType, Defines.Direction>>();

		// 일단 날아가
		int			sync = EventManager.Instance.SyncValue;
		SetAchievementEvent(ref list_input);

		Tile		pretile = null;
		for (int n = 0, max_count = list_input.Count; n < max_count; ++n)
		{
			Piece		piece = list_input[n];

			CoinUpgrade	upgrade = InGameInput.GetUpgradeType(list_input.GetRange(0, n), piece);
			if (upgrade != CoinUpgrade.None)
			{
				Direction	dir = pretile.GetDirection(piece.CurrTile);
				PieceType	type = PieceType.NORMAL_MODE;
				switch (upgrade)
				{
				case CoinUpgrade.Bill:
					type = PieceType.EVOLVING_MODE;
					break;
				case CoinUpgrade.WadsofBill:
					type = PieceType.EVOLVING_MODE2;
					break;
				case CoinUpgrade.GreatMen:
					type = PieceType.EVOLVING_PERSON_MODE;
					break;
				default:
					break;
				}

				dirkv.Add(piece, new KeyValuePair<PieceType, Direction>(type, dir));
			}
			else
			{
				// Pieces that do not upgrade get their 1-based position in the chain as a particle
				// count before being fired.
				piece.SetParticleCount(n + 1);

				// 발사
				FireObject(sync, piece.CurrTile, Defines.PieceType.SPACE_MODE, Defines.PieceType.SPACE_MODE);
			}

			pretile = piece.CurrTile;
		}

		foreach(KeyValuePair<Piece, KeyValuePair<Defines.PieceType, Defines.Direction>> kv in dirkv)
		{
			Piece	piece = kv.Key;
			piece.SetUpgrade(kv.Value.Key, kv.Value.Value, true);

			piece.CurrTile.SetDamage();
			SetDamageAround(sync, piece.CurrTile, Defines.PieceType.SPACE_MODE);
		}
	}

	/// <summary>
	/// Hits the upper layer before the base layer. When piece_type is not None, only objects of
	/// that type are damaged, and neither the tile nor its neighbours are hit; FirePieces calls it
	/// this way. A glass-type object takes the damage and shields the layer below it.
	/// </summary>
	public void FireObject(int sync, Tile tile, Defines.PieceType piece_type, Defines.PieceType force_type)
	{
		// 먼저 폭발

		bool	find_enemy = false;
		for (int n2 = 1; n2 >= 0; --n2)
		{
			if (tile.IsActivated == false)
				continue;

			BaseObject	obj = listObjLayer[n2][tile];

			// 예외 처리
			if (obj == null)
				continue;

			// 피스류만 발동시키는 경우인데 이 아이템의 피스 형태가 일치하지 않을 경우
			if (piece_type != PieceType.None && obj.PieceType != piece_type)
				continue;

			// 유리 형태 기물은 데미지만 주고 아래 층은 건너뛰기
			if (BaseObject.IsGlassTypeMode(obj) == true)
			{
				obj.Damage(force_type, sync);
				break;
			}

			obj.Damage(force_type, sync);
			if (obj as Enemy != null && obj.IsBreakable())
				find_enemy = true;
		}

		// The tile itself is damaged when a breakable enemy was hit, or when the base slot is
		// empty and the upper slot is empty or unbreakable. The neighbours are hit in every case.
		if (piece_type == Defines.PieceType.None)
		{
			if (find_enemy || (tile.IsActivated == true && listObjLayer[0][tile] == null && (listObjLayer[1][tile] == null || listObjLayer[1][tile].IsBreakable() == false)))
				tile.SetDamage();

			SetDamageAround(sync, tile, force_type);
		}
	}

	/// <summary>
	/// Damages the occupants of up to six active neighbours, upper layer first. Pieces are spared
	/// unless force_type is DYNAMITE_MODE. EVOLVING_MODE damages only glass-type objects. A
	/// glass-type object that survives the hit stops the loop, leaving the base layer under it
	/// untouched; one marked for destruction lets the damage pass through.
	/// </summary>
	public void SetDamageAround(int sync, Tile tile, Defines.PieceType force_type)
	{
		Tile[]	tiles = new Tile[6];
		for (int n2 = 0; n2 < 6; ++n2)
		{
			tiles[n2] = tile.GetAdjacent((Defines.Direction)n2);
			if (tiles[n2] == null)
				continue;

			if (tiles[n2].IsActivated == false)
				continue;

			for (int n3 = 1; n3 >= 0; --n3)
			{
				Dictionary<Tile, BaseObject>	dic_level = listObjLayer[n3];

				if (dic_level[tiles[n2]] == null)
					continue;

				BaseObject	obj = dic_level[tiles[n2]];
						
				if(force_type != Defines.PieceType.DYNAMITE_MODE && (obj as Piece) != null)
					continue;

				if(force_type == Defines.PieceType.EVOLVING_MODE && BaseObject.IsGlassTypeMode(obj) == false)
					continue;

				obj.Damage(force_type, sync);

				if(BaseObject.IsGlassTypeMode(obj) && obj.IsWillDestroy == false)
					break;
			}
		}
	}

	/// <summary>
	/// Follows the same neighbour walk as SetDamageAround with DYNAMITE_MODE damage, except that
	/// pieces are always spared and the sync value is read from EventManager for each hit.
	/// </summary>
	public void GameOverBombDamageAround(Tile tile)
	{
		// 주위 6방향 기물 체크 후 동기화 데미지 부여
		Tile[]	tiles = new Tile[6];
		for (int n2 = 0; n2 < 6; ++n2)
		{
			tiles[n2] = tile.GetAdjacent((Defines.Direction)n2);
			if (tiles[n2] == null)
				continue;

			if (tiles[n2].IsActivated == false)
				continue;

			for (int n3 = 1; n3 >= 0; --n3)
			{
				Dictionary<Tile, BaseObject>	dic_level = listObjLayer[n3];

				if (dic_level[tiles[n2]] == null)
					continue;

				BaseObject	obj = dic_level[tiles[n2]];
						
				if((obj as Piece) != null)
					continue;

				obj.Damage(Defines.PieceType.DYNAMITE_MODE, EventManager.Instance.SyncValue);

				if(BaseObject.IsGlassTypeMode(obj) && obj.IsWillDestroy == false)
					break;
			}
		}
	}

	/// <summary>
	/// 통과할 수 있는 타입을 받아온다.
	/// 0	: 통과 불가능
	/// 1	: 시작 타일만 통과 가능
	/// 2	: 도착 타일만 통과 가능
	/// 3	: 두 타일 모두 통과 가능
	/// </summary>
	public byte GetPassableType(Tile tile, Defines.DirFilter move_dir)
	{
		// Starts from BOTH and clears bits for each layer's occupant. FROM is cleared when the
		// occupant blocks the direction opposite move_dir, and TO when it blocks move_dir. An
		// inactive tile keeps BOTH. An occupant that blocks only move_dir leaves FROM, so the tile
		// can be entered that way but not left.
		int		result = (int)ConnectPassable.BOTH;

		if (tile.IsActivated == false)
			return (byte)result;

		for (int n1 = 0; n1 < 2; ++n1)
		{
			BaseObject		obj = listObjLayer[n1][tile];

			if (obj == null)
				continue;

			if (obj.IsPassable(GameData.GetOppositeDir(move_dir)) == false)
				result &= ~(int)ConnectPassable.FROM;

			if (obj.IsPassable(move_dir) == false)
				result &= ~(int)ConnectPassable.TO;
		}

		return (byte)result;
	}

	/// <summary>
	/// 두 타일 사이에 길이 연결되어있는지 확인한다.
	/// </summary>
	public bool IsConnectable(Tile from_tile, Tile to_tile)
	{
		// Tiles that are not adjacent give Direction.MAX and fail at once, and both tiles must be
		// touchable. The start tile must keep its TO bit for the move direction and the end tile
		// its FROM bit, so a blocker on either side breaks the link.
		Defines.Direction	target_dir = from_tile.GetDirection(to_tile);

		if (target_dir == Defines.Direction.MAX)
			return false;

		if (IsTouchable(from_tile) == false || IsTouchable(to_tile) == false)
			return false;

		Defines.DirFilter	move_dir = GameData.GetDirFilter(target_dir);
		byte				passable_type = GetPassableType(from_tile, move_dir);

		// 시작 점 판단
		if ((passable_type & (int)Defines.ConnectPassable.TO) == 0)
			return false;

		// 도착 점 판단
		passable_type = GetPassableType(to_tile, move_dir);
		if ((passable_type & (int)Defines.ConnectPassable.FROM) == 0)
			return false;

		return true;
	}

	public List<Piece> GetPieces(System.Predicate<Piece> match)
	{
		return listActivatedPieces.FindAll(match);
	}

	public List<Enemy> GetEnemies(System.Predicate<Enemy> match)
	{
		return listActivatedEnemy.FindAll(match);
	}

	/// <summary>
	/// Checks the six active neighbours in both layers, not tile itself. Matches are added through
	/// an Enemy cast.
	/// </summary>
	public List<Enemy> GetEnemies(Defines.PieceType type, Tile tile)
	{
		List<Enemy>	result = new List<Enemy>();
		for (int n1 = 0; n1 < 6; ++n1)
		{
			Tile tmp_tile = tile.GetAdjacent((Defines.Direction)n1);
			if (tmp_tile == null)
				continue;

			if (tmp_tile.IsActivated == false)
				continue;

			for (int n2 = 0; n2 < (int)ObjLayer.Max; ++n2)
			{
				BaseObject	obj = listObjLayer[n2][tmp_tile];
				if (obj == null)
					continue;

				if(obj.PieceType == type)
					result.Add(obj as Enemy);
			}
		}

		return result;
	}

	/// <summary>
	/// Searches active pieces as well as enemies.
	/// </summary>
	public bool IsExistEnemies(Defines.PieceType type)
	{
		for (int n = 0, max_n = listActivatedEnemy.Count; n < max_n; ++n)
		{
			if (listActivatedEnemy[n].PieceType == type)
				return true;
		}

		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			if (listActivatedPieces[n].PieceType == type)
				return true;
		}

		return false;
	}
	/// <summary>
	/// column_index is compared with TileIndexX, the grid column, not with a listTileCast index.
	/// </summary>
	public bool IsExistEnemies(Defines.PieceType type, int column_index)
	{
		for (int n = 0, max_n = listActivatedEnemy.Count; n < max_n; ++n)
		{
			if (listActivatedEnemy[n].PieceType == type && listActivatedEnemy[n].TileIndexX == column_index)
				return true;
		}

		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			if (listActivatedPieces[n].PieceType == type && listActivatedPieces[n].TileIndexX == column_index)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Looks only at the six neighbours of tile, in both layers, not at tile itself.
	/// </summary>
	public bool IsExistEnemies(Defines.PieceType type, Tile tile)
	{
		for (int n1 = 0; n1 < 6; ++n1)
		{
			Tile tmp_tile = tile.GetAdjacent((Defines.Direction)n1);
			if (tmp_tile == null)
				continue;

			if (tmp_tile.IsActivated == false)
				continue;

			for (int n2 = 0; n2 < (int)ObjLayer.Max; ++n2)
			{
				BaseObject	obj = listObjLayer[n2][tmp_tile];
				if (obj == null)
					continue;

				if (obj.PieceType == type)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Bills4Way does not count here, unlike in GetPiecesForBonus.
	/// </summary>
	public bool	IsExistBonus()
	{
		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			Defines.CoinUpgrade	upgrade = listActivatedPieces[n].Upgrade;

			if (upgrade == Defines.CoinUpgrade.Bill || upgrade == Defines.CoinUpgrade.WadsofBill || upgrade == Defines.CoinUpgrade.GreatMen)
				return true;
		}

		return false;
	}

	/// <summary>
	/// An empty active tile is touchable. Any occupant in either layer that is not touchable makes
	/// the whole tile untouchable.
	/// </summary>
	public bool IsTouchable(Tile tile)
	{
		if (tile.IsActivated == false)
			return false;

		for (int n = 0; n < (int)ObjLayer.Max; ++n)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			if (DIC[tile].IsTouchable() == false)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Pieces and fences do not block flipping; any other occupant in either layer does.
	/// </summary>
	public bool IsExistFlippable(Tile tile)
	{
		if (tile.IsActivated == false)
			return false;

		if (tile.IsFlippable() == false)
			return false;

		for (int n = 0; n < (int)ObjLayer.Max; ++n)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			Piece	PIECE = DIC[tile] as Piece;
			if(PIECE != null)
				continue;

			Defines.PieceType	PIECE_TYPE = DIC[tile].PieceType;
			if (PIECE_TYPE == Defines.PieceType.FENCE_MODE || PIECE_TYPE == Defines.PieceType.FENCE_MODE2)
				continue;

			return false;
		}

		return true;
	}

	public bool IsExistBills(Tile tile)
	{
		if (IsTouchable(tile) == false)
			return false;

		for (int n1 = 0; n1 < (int)ObjLayer.Max; ++n1)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n1];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			Piece	PIECE = DIC[tile] as Piece;
			if (PIECE == null)
				continue;


			// Any upgrade value greater than None counts.
			if (PIECE.Upgrade > Defines.CoinUpgrade.None)
				return true;
		}

		return false;
	}

	public bool IsExistDirBills(Tile tile)
	{
		if (IsTouchable(tile) == false)
			return false;

		for (int n1 = 0; n1 < (int)ObjLayer.Max; ++n1)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n1];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			Piece	PIECE = DIC[tile] as Piece;
			if (PIECE == null)
				continue;


			if (PIECE.IsEnableAddDir == true)
				return true;
		}

		return false;
	}

	public bool IsExistColorChangable(Tile tile)
	{
		if (IsTouchable(tile) == false)
			return false;

		for (int n1 = 0; n1 < (int)ObjLayer.Max; ++n1)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n1];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			Piece	PIECE = DIC[tile] as Piece;
			if (PIECE == null)
				continue;


			if (PIECE.IsAllColorMode == false)
				return true;
		}

		return false;
	}

	public bool IsExistBreakableEnemy(Tile tile)
	{
		if (tile.IsActivated == false)
			return false;

		for (int n1 = 0; n1 < (int)ObjLayer.Max; ++n1)
		{
			Dictionary<Tile, BaseObject>	DIC = listObjLayer[n1];
			if (DIC.ContainsKey(tile) == false || DIC[tile] == null)
				continue;

			if (DIC[tile].IsBreakable())
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns one entry per layer that has the tile as a key, with empty slots included as null.
	/// An active tile yields two entries and an inactive one yields none.
	/// </summary>
	public List<BaseObject>	GetObjects(Tile tile)
	{
		List<BaseObject>	list_result = new List<BaseObject>();

		for (int n1 = 0; n1 < (int)ObjLayer.Max; ++n1)
		{
			if(listObjLayer[n1].ContainsKey(tile) == false)
				continue;

			list_result.Add(listObjLayer[n1][tile]);
		}

		return list_result;
	}

	public List<BaseObject>	GetObjects(Defines.PieceType type, int column_index)
	{
		List<BaseObject>	list_result = new List<BaseObject>();

		for (int n = 0, max_n = listActivatedEnemy.Count; n < max_n; ++n)
		{
			if (listActivatedEnemy[n].PieceType == type && listActivatedEnemy[n].TileIndexX == column_index)
				list_result.Add(listActivatedEnemy[n]);
		}

		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			if (listActivatedPieces[n].PieceType == type && listActivatedPieces[n].TileIndexX == column_index)
				list_result.Add(listActivatedPieces[n]);
		}

		return list_result;
	}

    /// <summary>
    /// Drops pieces marked for destruction, then removes random ones until at most random_count
    /// remain. When fewer pieces exist than that, all of them are returned.
    /// </summary>
    public List<Piece> GetRandomPieces(int random_count)
	{
		List<Piece> result = new List<Piece>(listActivatedPieces);

		result.RemoveAll(p =>
			{
				bool b = true; // NGUI Unity 버전 이슈
				return p.IsWillDestroy == b;
			});

		while (result.Count > random_count)
		{
			Piece remove_piece = result[UnityEngine.Random.Range(0, result.Count)];
			result.Remove(remove_piece);
		}

		return result;
	}

    /// <summary>
    /// Unlike GetRandomPieces, this keeps pieces marked for destruction.
    /// </summary>
    public List<Piece> GetPieces(CoinUpgrade target, int random_count)
	{
		List<Piece> result = listActivatedPieces.FindAll(each => each.Upgrade == target);

		while(result.Count > random_count)
		{
            result.Remove(result[UnityEngine.Random.Range(0, result.Count)]);
		}

        return result;
	}

	/// <summary>
	/// The bullet set covers Bill, WadsofBill and Bills4Way; the other set covers only GreatMen.
	/// Both leave out pieces marked for destruction.
	/// </summary>
	public List<Piece>		GetPiecesForBonus(bool is_bullet_type)
    {
        if (is_bullet_type == true)
        {
            return listActivatedPieces.FindAll(each => (each.Upgrade == CoinUpgrade.Bill || each.Upgrade == CoinUpgrade.WadsofBill || each.Upgrade == CoinUpgrade.Bills4Way) && !each.IsWillDestroy);
        }
    
            var result = listActivatedPieces.FindAll(each => each.Upgrade == CoinUpgrade.GreatMen && !each.IsWillDestroy);

            return result;
	}

	/* 객체 풀링용 함수 */
	private void InitPiecePool(int count)
	{
		// Instances are parented under objPieceParent and stay disabled until GetEmptyObject hands
		// them out.
		for (int n = 0; n < count; ++n)
		{
			GameObject	go = NGUITools.AddChild(objPieceParent, prefabPiece);
			queuePiece.Enqueue(go.GetComponent<Piece>());

			go.SetActive(false);
		}
	}

	/// <summary>
	/// BaseObject.GetPieceTypeMode maps the type code to a PieceType, which picks the queue and
	/// prefab. The object is reactivated or instantiated and appended to the matching active list.
	/// Normal and evolving kinds are never instantiated here: with queuePiece empty the method
	/// returns null and adds nothing, so the size set in Initialize bounds how many are out at
	/// once. Unlisted types use the generic enemy pool.
	/// </summary>
	private BaseObject GetEmptyObject(int type)
	{
		BaseObject	result = null;

		Defines.PieceType	type_piece = BaseObject.GetPieceTypeMode(type);
		switch (type_piece)
		{
		case PieceType.DYNAMITE_MODE:
			if (queuePieceBomb.Count > 0)
			{
				result = queuePieceBomb.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objPieceParent, prefabPieceBomb);
				result = go_obj.GetComponent<PieceBomb>();
			}

			listActivatedPieces.Add(result as Piece);
			break;

		case PieceType.ENERGY_MODE:
		case PieceType.ENERGY_MODE_MINUS:
			if (queuePieceEnergy.Count > 0)
			{
				result = queuePieceEnergy.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objPieceParent, prefabPieceEnergy);
				result = go_obj.GetComponent<PieceEnergy>();
			}

			listActivatedPieces.Add(result as Piece);
			break;

		case PieceType.QUESTION_MODE:
			if (queuePieceQuestion.Count > 0)
			{
				result = queuePieceQuestion.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objPieceParent, prefabQuestion);
				result = go_obj.GetComponent<PieceQuestion>();
			}

			listActivatedPieces.Add(result as Piece);
			break;

		case PieceType.NORMAL_MODE:
		case PieceType.EVOLVING_MODE:
		case PieceType.EVOLVING_MODE2:
        case PieceType.EVOLVING_PERSON_MODE:
			if (queuePiece.Count == 0)
				return result;

			result = queuePiece.Dequeue();
			result.gameObject.SetActive(true);

			listActivatedPieces.Add(result as Piece);
			break;

		case PieceType.FENCE_MODE:
        case PieceType.FENCE_MODE2:
			if (queueEnemyFence.Count > 0)
			{
				result = queueEnemyFence.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objEnemyParent, prefabEnemyFence);
				result = go_obj.GetComponent<EnemyFence>();
			}

			listActivatedEnemy.Add(result as Enemy);
			break;

		case PieceType.KEY_ICON_MODE:
			if (queueEnemyKey.Count > 0)
			{
				result = queueEnemyKey.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objEnemyParent, prefabEnemyKey);
				result = go_obj.GetComponent<EnemyKey>();
			}

			listActivatedEnemy.Add(result as Enemy);
			break;

		default:
			if (queueEnemy.Count > 0)
			{
				result = queueEnemy.Dequeue();
				result.gameObject.SetActive(true);
			}
			else
			{
				GameObject	go_obj = NGUITools.AddChild(objEnemyParent, prefabEnemy);
				result = go_obj.GetComponent<Enemy>();
			}

			listActivatedEnemy.Add(result as Enemy);
			break;
		}

		return result;
	}

	/// <summary>
	/// Anything that is not a Piece is treated as an Enemy.
	/// </summary>
	public void FreeObject(BaseObject target)
	{
		if (target == null)
			return;

		if (target as Piece != null)
			FreePiece(target as Piece);
		else
			FreeEnemy(target as Enemy);
	}

	/// <summary>
	/// The piece is cleared and disabled, then queued by runtime type. The subtype checks come
	/// before the fallback, so evolving pieces, which come out of queuePiece, return to it.
	/// </summary>
	private void FreePiece(Piece target)
	{
		if (target == null)
			return;

		listActivatedPieces.Remove(target);
		target.Clear();
		target.gameObject.SetActive(false);

		if (target as PieceBomb != null)
			queuePieceBomb.Enqueue(target);
		else if (target as PieceEnergy != null)
			queuePieceEnergy.Enqueue(target);
		else if (target as PieceQuestion != null)
			queuePieceQuestion.Enqueue(target);
		else
			queuePiece.Enqueue(target);
	}

	private void FreeEnemy(Enemy target)
	{
		if (target == null)
			return;

		listActivatedEnemy.Remove(target);
		target.Clear();
		target.gameObject.SetActive(false);

		if (target as EnemyFence != null)
			queueEnemyFence.Enqueue(target);
		else if (target as EnemyKey != null)
			queueEnemyKey.Enqueue(target);
		else
			queueEnemy.Enqueue(target);
	}

	/// <summary>
	/// Builds the fade groups as staggered diagonals across the grid. Within a group, x rises by
	/// one and y drops by one at every step to an even x. For a 3 by 3 grid the groups are
	/// (0,0),(1,0); then (0,1),(1,1),(2,0); then (0,2),(1,2),(2,1); then (2,2). Each start moves
	/// one row lower until it passes the last row, and after that two columns right per group.
	/// </summary>
	private void MakeFadeList()
	{
		int n_disable = field_Manager.HorizontalCount + field_Manager.VerticalCount - 1;
		for (int n_x = 0, n_y = 0; n_x + n_y < n_disable; )
		{
			int n_left = 0, n_right = 0;
			if (n_x + n_y < field_Manager.VerticalCount)
			{
				n_left = 0;
				n_right = n_x + n_y;
				++n_x;
			}
			else
			{
				n_left = n_x + n_y - field_Manager.VerticalCount + 2;
				n_right = field_Manager.VerticalCount - 1;
				n_x += 2;
			}

			if (n_left >= field_Manager.HorizontalCount || n_right < 0)
				continue;

			List<KeyValuePair<int, int>>	list_info = new List<KeyValuePair<int, int>>();
			while (n_left < field_Manager.HorizontalCount && n_right >= 0)
			{
				list_info.Add(new KeyValuePair<int, int>(n_left, n_right));
				++n_left;

				if(n_left % 2 == 0)
					--n_right;
			}

			listFade.Add(list_info);
		}
	}

	/// <summary>
	/// A shuffle is needed when no piece starts a chain of at least MIN_INPUT_COUNT connected
	/// pieces. All-color pieces start the search with ColorType.ALL so they can join any color.
	/// </summary>
	public bool IsNeedShuffle()
	{
		bool		is_need_suffle = true;
		int			n_min_amount = InfoManager.Instance.GetConfigIntValue("MIN_INPUT_COUNT");

		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			Piece				p = listActivatedPieces[n];
			CheckExistChain(p, p.IsAllColorMode ? ColorType.ALL : p.Type, n_min_amount);
			if (listShuffleCheck.Count >= n_min_amount)
			{
				is_need_suffle = false;
				break;
			}
		}

		listShuffleCheck.Clear();
		return is_need_suffle;
	}

	/// <summary>
	/// Depth-first search over base-layer pieces that stops as soon as the list reaches
	/// min_input_count. A neighbour continues the chain if it is connectable and not yet visited,
	/// and it either has the search color, is all-color, or the search color is still ALL. In that
	/// last case its color is adopted for the remaining neighbours and the recursion. A piece that
	/// added nothing below it is removed again.
	/// </summary>
	private void CheckExistChain(Piece piece, Defines.ColorType type, int min_input_count)
	{
		listShuffleCheck.Add(piece);
		if (listShuffleCheck.Count >= min_input_count)
			return;

		int n_check_count = listShuffleCheck.Count;

		Dictionary<Tile, BaseObject>	DIC = listObjLayer[0];
		for (int n1 = 0, max_n1 = 6; n1 < max_n1; ++n1)
		{
			if (piece.CurrTile == null)
				continue;

			Tile	tile = piece.CurrTile.GetAdjacent((Defines.Direction)n1);
			if (tile == null)
				continue;

			if (tile.IsActivated == false)
				continue;

			Piece	p = DIC[tile] as Piece;

			if (p == null)
				continue;

			if (listShuffleCheck.Contains(p))
				continue;

			if (IsConnectable(piece.CurrTile, tile) == false)
				continue;
			
			if (p.Type == type)
				CheckExistChain(p, type, min_input_count);
			else if (type == ColorType.ALL)
			{ // 전체or전체 인 경우
				type = p.Type;
				CheckExistChain(p, type, min_input_count);
			}
			else if (p.IsAllColorMode == true)
				CheckExistChain(p, type, min_input_count);
		}

		// 체크된 피스가 하나도 없는 경우일시 제외
		if (n_check_count == listShuffleCheck.Count)
			listShuffleCheck.Remove(piece);
	}

	/// <summary>
	/// Fades the shufflable pieces out to alpha 0, diagonal by diagonal from the first group,
	/// without moving anything.
	/// </summary>
	public void ShuffleStart()
	{
		shuffle_ani_index = 0;
		shuffle_target_value = 0f;
		shuffle_delay = SHUFFLE_LINE_DELAY;
		Invoke("IvkPlayPiecesFade", 0);
	}

	/// <summary>
	/// Lays the pieces out again first, then fades them back in to alpha 1 with the same diagonal
	/// timing.
	/// </summary>
	public void Shuffle()
	{
		ChangePositions();
		shuffle_ani_index = 0;
		shuffle_target_value = 1f;
		shuffle_delay = SHUFFLE_LINE_DELAY;
		Invoke("IvkPlayPiecesFade", 0);
	}

	/// <summary>
	/// The tiles kept in place are the empty ones and those holding an object that is not
	/// shufflable or sits on an untouchable tile. Empty tiles are included so they stay empty after
	/// the redraw.
	/// </summary>
	private void ChangePositions()
	{
		// 셔플하지 않을 타일 포착
		List<KeyValuePair<Tile, BaseObject>>		no_shuffle_list = new List<KeyValuePair<Tile, BaseObject>>();
		foreach (KeyValuePair<Tile, BaseObject> kv in listObjLayer[0])
		{
			if (kv.Value == null)
				no_shuffle_list.Add(new KeyValuePair<Tile, BaseObject>(kv.Key, kv.Value));
			else if (kv.Value.IsShufflable() == false || IsTouchable(kv.Value.CurrTile) == false)
				no_shuffle_list.Add(new KeyValuePair<Tile, BaseObject>(kv.Key, kv.Value));
		}

		// Layouts are redrawn until at least one chain of MIN_INPUT_COUNT pieces exists, for at
		// most SHUFFLE_MAX_TRY tries in case the fixed pieces make that impossible.
		int n_try = 0;
		do
		{
			ReplacePieces(no_shuffle_list);
		} while (IsNeedShuffle() && ++n_try < SHUFFLE_MAX_TRY);
		
		no_shuffle_list.Clear();
	}

	/// <summary>
	/// Rebuilds the base layer from a snapshot of its keys. Fixed entries are written back first
	/// and their tiles taken off the free list. Each shufflable piece on a touchable tile then
	/// takes a random free tile and moves there at once with SetPos, and that tile leaves the list
	/// so no two pieces share it.
	/// </summary>
	private void ReplacePieces(List<KeyValuePair<Tile, BaseObject>> no_suffle_list)
	{
		Dictionary<Tile, BaseObject>	DIC = listObjLayer[0];
		List<Tile>						temp_tiles = DIC.Keys.ToList();
		DIC.Clear();

		// 셔플하지 않을 타일 미리 삽입
		for (int n = 0, max_n = no_suffle_list.Count; n < max_n; ++n)
		{
			temp_tiles.Remove(no_suffle_list[n].Key);
			DIC.Add(no_suffle_list[n].Key, no_suffle_list[n].Value);
		}

		// 랜덤한 위치는 그 다음에 삽입
		for (int n = 0, max_n = listActivatedPieces.Count; n < max_n; ++n)
		{
			Piece	p = listActivatedPieces[n];

			if (p.IsShufflable() == false || IsTouchable(p.CurrTile) == false)
				continue;

			// 랜덤하게 삽입
			Tile	dst_tile = temp_tiles[UnityEngine.Random.Range(0, temp_tiles.Count)];

			p.SetPos(dst_tile, 0f);
			DIC.Add(dst_tile, p);
			temp_tiles.Remove(dst_tile);
		}
	}

	/// <summary>
	/// Fades the next group that has at least one shufflable object on a touchable tile. Empty
	/// groups are skipped within the same call, so no delay is spent on them. When the groups run
	/// out it reports through OnCheckFadeEnd; otherwise it schedules itself again with the
	/// shrinking delay. MakeFadeList must already have filled listFade.
	/// </summary>
	private void IvkPlayPiecesFade()
	{
		Tile[,] TILE = field_Manager.GetTileInfos();
		Dictionary<Tile, BaseObject>	DIC =listObjLayer[0];

		bool		is_checked = false;
		while (is_checked == false)
		{
			List<KeyValuePair<int, int>>	list_fade = listFade[shuffle_ani_index];

			for (int n = 0, max_n = list_fade.Count; n < max_n; ++n)
			{
				KeyValuePair<int, int>	kv = list_fade[n];
				if (TILE[kv.Key, kv.Value].IsActivated == false)
					continue;

				BaseObject	O = DIC[TILE[kv.Key, kv.Value]];

				if(O == null || O.IsShufflable() == false || IsTouchable(O.CurrTile) == false)
					continue;

				O.Fade(shuffle_target_value, SHUFFLE_FADE_TIME);
				is_checked = true;
			}

			++shuffle_ani_index;
			if (shuffle_ani_index >= listFade.Count)
				break;
		}

		if (shuffle_ani_index >= listFade.Count)
			OnCheckFadeEnd(null);
		else
		{
			shuffle_delay -= SHUFFLE_SPEED;
			shuffle_delay = Mathf.Max(shuffle_delay, SHUFFLE_MIN_SPEED);
			Invoke("IvkPlayPiecesFade", shuffle_delay);
		}
	}

}
