/*
 * Keeps one active instance that queues board events and plays them in a fixed order. Bullets run
 * step by step, then bombs by step, then great-men events one at a time, then tile removals one at
 * a time. Bullets come from a pool of GameObjects and the other event kinds from pools of plain
 * objects. Freeing the last active item of a kind calls CheckNextEvent again, so the chain moves
 * on until nothing is left; then colliders are switched off and the caller's callback runs. Energy
 * gains are applied separately on a timer, and coroutines apply start items and cash items before
 * handing control back to StageManager.OnStepEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EventManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake without any check, so the instance that woke most recently is the one
	/// returned.
	/// </summary>
	private static EventManager instance = null;
	/// <summary>
	/// Maps a step number to the bullets queued for that step. Only the entry for the current
	/// mBulletEventStep is played.
	/// </summary>
	private Dictionary<int, List<EventArg>> dicBulletEvents = new Dictionary<int, List<EventArg>>();
	/// <summary>
	/// Same layout as the bullet map, indexed by mBombEventStep.
	/// </summary>
	private Dictionary<int, List<EventArg>> dicBombEvents = new Dictionary<int, List<EventArg>>();
	/// <summary>
	/// Holds at most one entry per color, because AddGreateMenEvent refuses a color that is already
	/// queued.
	/// </summary>
	private List<EventArg> listGreatMenEvents = new List<EventArg>();
	private List<EventArg> listKeyLockEvents = new List<EventArg>();
	private List<EventArg> listRemoveTileEvents = new List<EventArg>();

	/// <summary>
	/// Score that triggers the shutter event. Zero means none is registered.
	/// </summary>
	private int mShutterTarget = 0;
	/// <summary>
	/// Keyed by sync value. Each value pairs the time the energy becomes due with the amount to
	/// add. Because the dictionary is sorted by sync and not by time, the order of application
	/// follows sync.
	/// </summary>
	private SortedDictionary<int, KeyValuePair<float,int>> dicEnergyEvents = new SortedDictionary<int, KeyValuePair<float,int>>();

	[HideInInspector]
	public static event Action<bool> onActiveCollider = delegate(bool a) {};

	// ///////////////////////////////////
	// properties
	// ///////////////////////////////////

	// instance
	public static EventManager Instance {
		get {return instance;}
	}
	private int mBulletEventStep = 0;
	private int mBombEventStep = 0;
	private int mEventSyncValue = 0;
	public int SyncValue {
		// Post-increment getter: each read returns the current value and advances it. After Clear,
		// the first read gives 0 and the next gives 1.
		get {return mEventSyncValue++;}
	}
	/// <summary>
	/// Run once the whole event chain started by ExecuteEvents has finished.
	/// </summary>
	private Defines.VoidDelegate mEventCallback;

	// ///////////////////////////////////
	// functions base
	// ///////////////////////////////////

	private void Awake()
	{
		instance = this;

		// The per-type queues must exist before GetEmptyEvent or FreeEvent index into them.
		this.InitializePool();
	}

	// ///////////////////////////////////
	// ///////////////////////////////////
	// public functions
	// ///////////////////////////////////
	
	// ///////////////////////////////////
	// pooling

	public void Clear()
	{
		// The sync counter restarts and any pending energy invoke is dropped. Queued energy
		// entries are cleared as well.
		this.mEventSyncValue = 0;
		this.mShutterTarget = 0;
		CancelInvoke("IvkApplyEnergy");
		this.dicEnergyEvents.Clear();

		this.ClearPieceEvents();
	}

	/// <summary>
	/// Resets step counters and the pending callback and empties every piece event list. It does
	/// not touch the pools or objects that are already active.
	/// </summary>
	public void ClearPieceEvents()
	{
		this.mBulletEventStep = 0;
		this.mBombEventStep = 0;
		this.mEventCallback = null;

		#region dictionary event data clear
		// Each inner list is emptied before the map itself is cleared.
		var iter = dicBulletEvents.GetEnumerator();
		while(iter.MoveNext())
		{
			var list = iter.Current.Value;
			list.Clear();
		}
		dicBulletEvents.Clear();
		
		iter = dicBombEvents.GetEnumerator();
		while(iter.MoveNext())
		{
			var list = iter.Current.Value;
			list.Clear();
		}
		dicBombEvents.Clear();
		#endregion
		this.listKeyLockEvents.Clear();
		this.listGreatMenEvents.Clear();
		this.listRemoveTileEvents.Clear();

		// Also stops every DelayedFunc coroutine still waiting, so their callbacks never run.
		this.ClearDelayedQueue();
	}

	// ///////////////////////////////////
	// register events.

	public void AddBulletEvent(Piece piece, Defines.ObjectInfo obj_info)
	{
		List<EventArg> list;
		// New bullets always go into the list for the current step. Once a step has played, the
		// counter has moved on, so bullets added afterwards wait for the next step.
		if(dicBulletEvents.ContainsKey(mBulletEventStep) == false)
		{
			list = new List<EventArg>();
			dicBulletEvents.Add(mBulletEventStep, list);
		}
		else
		{
			list = dicBulletEvents[mBulletEventStep];
		}
		var node = new EventArg();
		node.startPiece = piece;
		node.info = obj_info;
		node.type = EventArg.Type.Bullet;
		list.Add(node);
	}

	public void AddBombEvent(Piece piece, bool is_time_over)
	{
		List<EventArg> list;
		if(dicBombEvents.ContainsKey(mBombEventStep) == false)
		{
			list = new List<EventArg>();
			dicBombEvents.Add(mBombEventStep, list);
		}
		else
		{
			list = dicBombEvents[mBombEventStep];
		}
		var node = new EventArg();
		node.startPiece = piece;
		node.type = EventArg.Type.Bomb;
		list.Add(node);
	}

	/// <summary>
	/// Returns false and adds nothing when an event with the same color is already queued.
	/// </summary>
	public bool AddGreateMenEvent(Piece piece, Defines.ColorType type)
	{
		int list_cnt = listGreatMenEvents.Count;
		for(int i = 0; i < list_cnt; i++)
		{
			if(listGreatMenEvents[i].info.type == type)
			{
				return false;
			}
		}
		var node = new EventArg();
		node.startPiece = piece;
		node.info.type = type;
		node.type = EventArg.Type.GreatMen;
		listGreatMenEvents.Add(node);
		return true;
	}

	public void AddRemoveTileEvent(Tile tile)
	{
		var node = new EventArg();
		node.startTile = tile;
		node.type = EventArg.Type.RemoveTile;
		listRemoveTileEvents.Add(node);
	}

	public void AddKeyEvent(BaseObject obj)
	{
		var node = new EventArg();
		node.startPiece = obj;
		node.type = EventArg.Type.KeyLock;
		listKeyLockEvents.Add(node);
	}

	/// <summary>
	/// Adding to an existing sync merges the entries: it keeps the later due time and sums the
	/// amounts.
	/// </summary>
	public void AddEnergyEvent(int sync, int data, float delay)
	{
		//add
		float begin_time = Time.time + delay;
		if(dicEnergyEvents.ContainsKey(sync) == false)
		{
			dicEnergyEvents.Add(sync, new KeyValuePair<float, int>(begin_time, data));
		}
		else
		{
			KeyValuePair<float, int> old_node = dicEnergyEvents[sync];
			// Example: sync 5 due at 10s with 3, then added again due at 12s with 2, gives one
			// entry due at 12s carrying 5.
			dicEnergyEvents[sync] = new KeyValuePair<float, int>(Mathf.Max(begin_time, old_node.Key), old_node.Value + data);
		}
		
		// Schedules application only when no invoke is already pending.
		this.CheckEnergy();
	}

	/// <summary>
	/// Overwrites any earlier target. ExecuteShutter resets it to zero after firing.
	/// </summary>
	public void RegisterShutterEvent(int target_score)
	{
		this.mShutterTarget = target_score;
	}

	// ///////////////////////////////////
	// Energy Event
	private void CheckEnergy()
	{
		if(dicEnergyEvents.Count == 0)
		{
			return;
		}

		// Only one pending invoke exists at a time. Entries added meanwhile are picked up when
		// IvkApplyEnergy reschedules.
		if(IsInvoking("IvkApplyEnergy"))
		{
			return;
		}

		// The first entry is the smallest sync, not the earliest time. If sync 1 is due at 6s and
		// sync 2 at 4s, the invoke waits for 6s.
		var iter = dicEnergyEvents.GetEnumerator();
		if(iter.MoveNext())
		{
			var key = iter.Current;
			//invoke check.
			float delay_time = Mathf.Max(key.Value.Key - Time.time, 0f);
			// The 0.05s margin lets Time.time pass the due time, so the due check in
			// IvkApplyEnergy succeeds for this entry.
			Invoke("IvkApplyEnergy", delay_time + 0.05f);
		}
	}

	/// <summary>
	/// Sums and removes due entries in sync order, hands the total to StageManager, then schedules
	/// the next remaining entry.
	/// </summary>
	private void IvkApplyEnergy()
	{
		//발동시점 지난놈은 뽑아서 에너지에 반영
		int _total_energy = 0;
		float _curr_time = Time.time;
		var iter = dicEnergyEvents.GetEnumerator();
		while(iter.MoveNext())
		{
			var key = iter.Current;
			var node = key.Value;
			// Stops at the first entry not yet due, even if entries with larger syncs are already
			// due.
			if(node.Key > _curr_time)
			{
				break;
			}
			_total_energy += node.Value;
			dicEnergyEvents.Remove(key.Key);
			//restart
			iter = dicEnergyEvents.GetEnumerator();
		}
		// Called even when the total is zero.
		StageManager.Instance.SetApplyEnergy(_total_energy);

		this.CheckEnergy();
	}

	// ///////////////////////////////////
	// check
	private void SetCollisions(bool active)
	{
		onActiveCollider(active);
	}
	
	public bool IsExistKeyLockEvents()
	{
		return (listKeyLockEvents.Count > 0);
	}

	public bool IsExistEnergyEvents()
	{
		return (dicEnergyEvents.Count > 0);
	}

	public bool IsExistEvents()
	{
		// Tile removals are not part of this check.
		if(dicBulletEvents.Count > 0 || dicBombEvents.Count > 0 || listKeyLockEvents.Count > 0
		   || this.listGreatMenEvents.Count > 0)
		{
			return true;
		}
		return false;
	}

	// ///////////////////////////////////
	// execute events

	public void ExecuteKeyLockEvents()
	{
		// Key-lock events run on their own chain through CheckLockEvents and FreeEvent, not
		// through CheckNextEvent.
		if(listKeyLockEvents.Count == 0)
		{
			return;
		}

		//play events.
		this.CheckLockEvents();
	}

	/// <summary>
	/// Colliders are enabled for the whole chain. CheckNextEvent disables them again once every
	/// queue is empty.
	/// </summary>
	public void ExecuteEvents(Defines.VoidDelegate callback)
	{
		this.SetCollisions(true);

		this.mEventCallback = callback;
		this.CheckNextEvent();
	}

	public bool ExecuteShutter(int score)
	{
		// No target is registered.
		if(this.mShutterTarget == 0)
		{
			return false;
		}

		if(score < this.mShutterTarget)
		{
			return false;
		}


		// Fires at most once per registration, because the target is reset right after.
		this.PlayEvent(new EventArg(){type = EventArg.Type.Shutter});
		this.mShutterTarget = 0;
		return true;
	}

	// ///////////////////////////////////
	// play events
	private void PlayBulletEvents()
	{
		// Plays every bullet queued for the current step, drops that step, and advances the
		// counter even when nothing was queued.
		if(dicBulletEvents.ContainsKey(mBulletEventStep))
		{
			var list = dicBulletEvents[mBulletEventStep];
			int list_cnt = list.Count;
			for(int i = 0; i < list_cnt; i++)
			{
				this.PlayEvent(list[i]);
			}
			list.Clear();
			dicBulletEvents.Remove(mBulletEventStep);
		}

		mBulletEventStep++;
	}

	private void PlayBombEvents()
	{
		if(dicBombEvents.ContainsKey(mBombEventStep))
		{
			var list = dicBombEvents[mBombEventStep];
			int list_cnt = list.Count;
			for(int i = 0; i < list_cnt; i++)
			{
				this.PlayEvent(list[i]);
			}
			list.Clear();
			dicBombEvents.Remove(mBombEventStep);
		}

		mBombEventStep++;
	}

	private void PlayEvent(EventArg data)
	{
		// Read once, so every bullet started from this one argument shares the same sync value.
		var event_sync = this.SyncValue;
		switch(data.type)
		{
		case EventArg.Type.Bullet:
		{
			switch(data.startPiece.PieceType)
			{
			case Defines.PieceType.EVOLVING_MODE:
			{
				BaseMonoEvent _event = this.GetEmptyBullet();
				_event.Activate(event_sync, data);
				// Starts one bullet in the stored direction, then one more for each additional
				// direction that is not MAX: one to four bullets in total.
				Defines.Direction upgrade_first, upgrade_second, upgrade_third;
				((Piece)data.startPiece).GetAdditionalDir(out upgrade_first, out upgrade_second, out upgrade_third);
				if(upgrade_first != Defines.Direction.MAX)
				{
					// data.info.upgrade_dir is overwritten before each Activate, so each call sees
					// the direction set just before it.
					data.info.upgrade_dir = upgrade_first;
					_event = this.GetEmptyBullet();
					_event.Activate(event_sync, data);
				}
				if(upgrade_second != Defines.Direction.MAX)
				{
					data.info.upgrade_dir = upgrade_second;
					_event = this.GetEmptyBullet();
					_event.Activate(event_sync, data);
				}
				if(upgrade_third != Defines.Direction.MAX)
				{
					data.info.upgrade_dir = upgrade_third;
					_event = this.GetEmptyBullet();
					_event.Activate(event_sync, data);
				}
				break;
			}
			case Defines.PieceType.EVOLVING_MODE2:
			{
				BaseMonoEvent _event;
				//original
				_event = this.GetEmptyBullet();
				_event.Activate(event_sync, data);
				//upgraded
				Defines.Direction _upgrade_dir = GameData.GetOppositeDir(data.info.upgrade_dir);
				data.info.upgrade_dir = _upgrade_dir;
				_event = this.GetEmptyBullet();
				_event.Activate(event_sync, data);
				//additional
				Defines.Direction upgrade_first, upgrade_second, upgrade_third;
				((Piece)data.startPiece).GetAdditionalDir(out upgrade_first, out upgrade_second, out upgrade_third);
				if(upgrade_first != Defines.Direction.MAX)
				{
					data.info.upgrade_dir = upgrade_first;
					_event = this.GetEmptyBullet();
					_event.Activate(event_sync, data);
				}
				if(upgrade_second != Defines.Direction.MAX)
				{
					data.info.upgrade_dir = upgrade_second;
					_event = this.GetEmptyBullet();
					_event.Activate(event_sync, data);
				}
				break;
			}
			case Defines.PieceType.EVOLVING_MODE3:
			{
				BaseMonoEvent _event;
				//NE
				_event = this.GetEmptyBullet();
				data.info.upgrade_dir = Defines.Direction.NorthEast;
				_event.Activate(event_sync, data);
				//SW
				_event = this.GetEmptyBullet();
				data.info.upgrade_dir = Defines.Direction.SouthWest;
				_event.Activate(event_sync, data);
				//NW
				_event = this.GetEmptyBullet();
				data.info.upgrade_dir = Defines.Direction.NorthWest;
				_event.Activate(event_sync, data);
				//SE
				_event = this.GetEmptyBullet();
				data.info.upgrade_dir = Defines.Direction.SouthEast;
				_event.Activate(event_sync, data);
				break;
			}
			}
		}
			break;

		case EventArg.Type.GreatMen:
		case EventArg.Type.Bomb:
		case EventArg.Type.KeyLock:
		case EventArg.Type.Shutter:
		case EventArg.Type.RemoveTile:
		{
			// These types take a pooled object from GetEmptyEvent instead of a bullet GameObject.
			var _event = GetEmptyEvent(data.type);
			_event.Activate(event_sync, data);
			break;
		}
		}

	}

	/// <summary>
	/// Picks the next group in priority order: the current bullet step, then the current bomb step,
	/// then one great-men event, then one tile removal. With all empty, it ends the chain. It runs
	/// again from FreeBullet or FreeEvent once the active items are released.
	/// </summary>
	private void CheckNextEvent()
	{
		if(dicBulletEvents.ContainsKey(mBulletEventStep))
		{
			this.PlayBulletEvents();
		}
		else if(dicBombEvents.ContainsKey(mBombEventStep))
		{
			this.PlayBombEvents();
		}
		else if(listGreatMenEvents.Count > 0)
		{
			var node = listGreatMenEvents[0];
			listGreatMenEvents.Remove(node);
			this.PlayEvent(node);
		}
		else if(listRemoveTileEvents.Count > 0)
		{
			var node = listRemoveTileEvents[0];
			listRemoveTileEvents.Remove(node);
			this.PlayEvent(node);
		}
		else
		{
			this.SetCollisions(false);
			if(this.mEventCallback != null)
			{
				this.mEventCallback();
			}
		}
	}

	/// <summary>
	/// Plays the oldest key-lock event. When none remain, it asks the object manager to check for
	/// drops instead.
	/// </summary>
	private void CheckLockEvents()
	{
		if(listKeyLockEvents.Count == 0)
		{
			BaseObject.objectManager.CheckObjectDrop();
		}
		else
		{
			var node = listKeyLockEvents[0];
			listKeyLockEvents.Remove(node);
			this.PlayEvent(node);
		}
	}

	// ///////////////////////////////////
	// event items.
	public void ExeBonusEvents(List<Piece> list, int count)
	{
		StartCoroutine(ProcessBonusEvents(list, count));
	}
	/// <summary>
	/// Draws count random pieces, removing each from the caller's list. Pieces with no upgrade that
	/// are not bombs are first upgraded to EVOLVING_MODE2. The rest are damaged with SPACE_MODE,
	/// and then the queued events run.
	/// </summary>
	private IEnumerator ProcessBonusEvents(List<Piece> list, int count)
	{
		List<Piece> _listTarget = new List<Piece>();
		bool _is_upgraded = false;
		while(count > 0)
		{
			Piece _target = list[UnityEngine.Random.Range(0, list.Count)];
			if(_target.Upgrade == Defines.CoinUpgrade.None && (_target as PieceBomb) == null)
			{
				_is_upgraded = true;
				_target.SetUpgrade(Defines.PieceType.EVOLVING_MODE2, Defines.Direction.MAX, false);
			}
			_listTarget.Add(_target);
			list.Remove(_target);
			count--;
		}
		// Waits briefly only if at least one piece was upgraded.
		yield return new WaitForSeconds(_is_upgraded ? 0.05f : 0f);
		for(int i = 0, _max = _listTarget.Count; i < _max; i++)
		{
			// Each damaged piece gets its own sync value.
			int _sync = EventManager.Instance.SyncValue;
			_listTarget[i].Damage(Defines.PieceType.SPACE_MODE, _sync);
		}
		this.ExecuteEvents(StageManager.Instance.OnStepEnd);
		int _range = 3;
		// Random.Range with ints excludes the upper bound, so this picks 0 to 3 and the sound
		// index is 51 to 54.
		_range = UnityEngine.Random.Range(0, _range + 1);
		int _random_index = _range + 51;
		AudioResources.Instance.Play((Defines.SEType)_random_index);
	}

	public void ExecuteChargedEvents()
	{
		StartCoroutine(ChangePieces());
	}


	/// <summary>
	/// Applies each selected start item in a fixed order, playing its cut-in first, and ends by
	/// calling OnStepEnd.
	/// </summary>
	private IEnumerator ChangePieces()
	{
		yield return new WaitForSeconds(0.3f);
		List<int> _applied_list = AccountManager.Instance.GetSelectedStartItems();
		int _applied_item_id = 0;
		//change color
		_applied_item_id = InfoManager.Instance.GetConfigIntValue("ITEMID_DEL_COLOR");
		// Find returns 0 when the id is absent, so the test treats a configured id of 0 as not
		// selected.
		if(_applied_list.Find(r => r == _applied_item_id) != 0)
		{
			yield return StartCoroutine(InGameUI.Instance.PlayCutin(InGameUI.CutinType.ItemUse, _applied_item_id));
			// Pieces of the first color drawn are recolored to the second. Nothing changes when
			// the second comes back None.
			Defines.ColorType _except_color = BaseObject.objectManager.GetRandomData(Defines.ColorType.MAX);
			Defines.ColorType _target_color = BaseObject.objectManager.GetRandomData(_except_color);
			if(_target_color == Defines.ColorType.None)
			{
				//don't play
			}
			else
			{
				List<Piece> _list = BaseObject.objectManager.GetPieces(p => p.Type == _except_color);
				for(int i = 0, _max = _list.Count; i < _max; i++)
				{
					_list[i].ChangeColor(_target_color);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}

		//change easy mode
		_applied_item_id = InfoManager.Instance.GetConfigIntValue("ITEMID_EASY");
		if(_applied_list.Find(r => r == _applied_item_id) != 0)
		{
			yield return StartCoroutine(InGameUI.Instance.PlayCutin(InGameUI.CutinType.ItemUse, _applied_item_id));
			AccountManager.Instance.EasyMode = true;
			yield return null;
		}
		//change upgrade
		_applied_item_id = InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_GREAT");
		if(_applied_list.Find(r => r == _applied_item_id) != 0)
		{
			//use cut in
			yield return StartCoroutine(InGameUI.Instance.PlayCutin(InGameUI.CutinType.ItemUse, _applied_item_id));

			List<Piece> _list = BaseObject.objectManager.GetPieces(Defines.CoinUpgrade.Coin, 1);
			if(_list.Count > 0)
			{
				for(int i = 0, _max = _list.Count; i < _max; i++)
				{
					_list[i].SetUpgrade(Defines.PieceType.EVOLVING_PERSON_MODE, Defines.Direction.MAX, true);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
		//change to 4way
		_applied_item_id = InfoManager.Instance.GetConfigIntValue("ITEMID_4WAY");
		if(_applied_list.Find(r => r == _applied_item_id) != 0)
		{
			//use cut in
			yield return StartCoroutine(InGameUI.Instance.PlayCutin(InGameUI.CutinType.ItemUse, _applied_item_id));
			
			List<Piece> _list = BaseObject.objectManager.GetPieces(Defines.CoinUpgrade.Coin, 1);
			if(_list.Count > 0)
			{
				for(int i = 0, _max = _list.Count; i < _max; i++)
				{
					_list[i].SetUpgrade(Defines.PieceType.EVOLVING_MODE3, Defines.Direction.MAX, true);
				}
			}
			yield return new WaitForSeconds(0.3f);
		}

		//one more turn.
		_applied_item_id = InfoManager.Instance.GetConfigIntValue("ITEMID_ADD_TIMES");
		if(_applied_list.Find(r => r == _applied_item_id) != 0)
		{
			//use cut in
			yield return StartCoroutine(InGameUI.Instance.PlayCutin(InGameUI.CutinType.ItemUse, _applied_item_id));
			// This item only expands steps. Unlike the other items it has no pause of its own; the
			// shared pause below follows.
			StageManager.Instance.SetExpandSteps();
		}
		yield return new WaitForSeconds(0.3f);
		StageManager.Instance.OnStepEnd();
	}

	/// <summary>
	/// Enables colliders and marks each tile valid only if it holds something the chosen item can
	/// act on. An unmatched id leaves the tiles unchanged.
	/// </summary>
	public void EnableItemEnv(int item_id, Tile[,] tiles)
	{
		this.SetCollisions(true);
		if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_COLOR"))
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					bool is_exist = BaseObject.objectManager.IsExistColorChangable(tiles[i, j]);
					tiles[i,j].SetValid(is_exist);
				}
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_EXE_BILLS"))
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					bool is_exist = BaseObject.objectManager.IsExistBills(tiles[i, j]);
					tiles[i,j].SetValid(is_exist);
				}
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_FLIP"))
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					bool is_exist = BaseObject.objectManager.IsExistFlippable(tiles[i, j]);
					tiles[i,j].SetValid(is_exist);
				}
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_ERASE_ENEMY"))
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					bool is_exist = BaseObject.objectManager.IsExistBreakableEnemy(tiles[i, j]);
					tiles[i,j].SetValid(is_exist);
				}
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_DIRECTION"))
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					bool is_exist = BaseObject.objectManager.IsExistDirBills(tiles[i, j]);
					tiles[i,j].SetValid(is_exist);
				}
			}
		}
	}

	/// <summary>
	/// Undoes EnableItemEnv by marking every tile valid and switching colliders off.
	/// </summary>
	public void DisableItemEnv(Tile[,] tiles)
	{
		this.SetCollisions(false);
		{
			for(int i = 0, i_max = tiles.GetLength(0); i < i_max; i++)
			{
				for(int j = 0, j_max = tiles.GetLength(1); j < j_max; j++)
				{
					tiles[i,j].SetValid(true);
				}
			}
		}
	}

	public void ApplyCashItem(int item_id, Tile tile, int arg)
	{
		StartCoroutine(ProcessCashItem(item_id, tile, arg));
	}

	/// <summary>
	/// Applies the cash item to one tile. arg is read as a color or a direction depending on the
	/// item. The coroutine then pauses 0.3s and either runs the queued events or ends the step
	/// directly.
	/// </summary>
	IEnumerator ProcessCashItem(int item_id, Tile tile, int arg)
	{
		if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_COLOR"))
		{
			// When the tile lookup returns nothing, the code falls back to gathering enemies and
			// pieces whose CurrTile is this tile.
			List<BaseObject> _list = BaseObject.objectManager.GetObjects(tile);
			if(_list.Count == 0)
			{
				List<Enemy> _sub_list1 = BaseObject.objectManager.GetEnemies(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list1.Count; i < _max; i++)
				{
					_list.Add(_sub_list1[i]);
				}
				List<Piece> _sub_list2 = BaseObject.objectManager.GetPieces(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list2.Count; i < _max; i++)
				{
					_list.Add(_sub_list2[i]);
				}
			}
			for(int i = 0, _max = _list.Count; i < _max; i++)
			{
				// Only pieces change color. Other objects on the tile are skipped.
				Piece _piece = _list[i] as Piece;
				if(_piece == null)
				{
					continue;
				}
				_piece.ChangeColor((Defines.ColorType)arg);
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_EXE_BILLS"))
		{
			// One sync value is shared by every piece damaged by this item.
			int _sync = EventManager.Instance.SyncValue;
			List<BaseObject> _list = BaseObject.objectManager.GetObjects(tile);
			if(_list.Count == 0)
			{
				List<Enemy> _sub_list1 = BaseObject.objectManager.GetEnemies(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list1.Count; i < _max; i++)
				{
					_list.Add(_sub_list1[i]);
				}
				List<Piece> _sub_list2 = BaseObject.objectManager.GetPieces(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list2.Count; i < _max; i++)
				{
					_list.Add(_sub_list2[i]);
				}
			}
			for(int i = 0, _max = _list.Count; i < _max; i++)
			{
				if(_list[i] == null)
				{
					continue;
				}
				if(_list[i] as Piece == null)
				{
					continue;
				}
				_list[i].Damage(Defines.PieceType.None, _sync);
			}
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_FLIP"))
		{
			tile.ChangeComplete();
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_ERASE_ENEMY"))
		{
			List<BaseObject> _list = BaseObject.objectManager.GetObjects(tile);
			if(_list.Count == 0)
			{
				List<Enemy> _sub_list1 = BaseObject.objectManager.GetEnemies(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list1.Count; i < _max; i++)
				{
					_list.Add(_sub_list1[i]);
				}
				List<Piece> _sub_list2 = BaseObject.objectManager.GetPieces(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list2.Count; i < _max; i++)
				{
					_list.Add(_sub_list2[i]);
				}
			}
			List<Enemy> _list_delayed = new List<Enemy>();
			bool _is_exist_lock = false;
			for(int i = 0, _max = _list.Count; i < _max; i++)
			{
				if(_list[i] == null)
				{
					continue;
				}
				if(_list[i].IsBreakable() == false)
				{
					continue;
				}
				Defines.PieceType _piece_type = _list[i].PieceType;
				// This stays true once any breakable lock has been seen.
				bool _is_lock = (_piece_type == Defines.PieceType.LOCK_MODE);
				_is_exist_lock = _is_exist_lock || _is_lock;
				// Locks and fences are destroyed only after their drop action finishes. Any other
				// breakable object is destroyed at once.
				if(_is_lock
				   || _piece_type == Defines.PieceType.FENCE_MODE
				   || _piece_type == Defines.PieceType.FENCE_MODE2
				   )
				{
					_list_delayed.Add((Enemy)_list[i]);
				}
				else
				{
					_list[i].DestroyObject();
				}
			}
			if(_is_exist_lock)
			{
				// A breakable lock also pulls in the key icons found with the tile's IndexX, so
				// they drop and are destroyed along with the lock.
				List<BaseObject> _list_obj = BaseObject.objectManager.GetObjects(Defines.PieceType.KEY_ICON_MODE, tile.IndexX);
				for(int i = 0, _max = _list_obj.Count; i < _max; i++)
				{
					_list_delayed.Add((Enemy)_list_obj[i]);
				}
			}
			if(_list_delayed.Count > 0)
			{
				// Waits for the longest drop. Durations of 0.4s and 0.7s give a 0.7s wait before
				// anything is destroyed.
				float _delay = 0f;
				for(int i = 0, _max = _list_delayed.Count; i < _max; i++)
				{
					var _re = _list_delayed[i].PlayEventAction(BaseObject.ActionType.Drop);
					_delay = Mathf.Max(_re, _delay);
				}
				yield return new WaitForSeconds(_delay);
				for(int i = 0, _max = _list_delayed.Count; i < _max; i++)
				{
					_list_delayed[i].DestroyObject();
				}
			}
			tile.ChangeComplete();
		}
		else if(item_id == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_DIRECTION"))
		{
			List<BaseObject> _list = BaseObject.objectManager.GetObjects(tile);
			if(_list.Count == 0)
			{
				List<Enemy> _sub_list1 = BaseObject.objectManager.GetEnemies(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list1.Count; i < _max; i++)
				{
					_list.Add(_sub_list1[i]);
				}
				List<Piece> _sub_list2 = BaseObject.objectManager.GetPieces(p => p.CurrTile == tile);
				for(int i = 0, _max = _sub_list2.Count; i < _max; i++)
				{
					_list.Add(_sub_list2[i]);
				}
			}
			for(int i = 0, _max = _list.Count; i < _max; i++)
			{
				Piece _piece = _list[i] as Piece;
				if(_piece == null)
				{
					continue;
				}
				_piece.SetAdditionalDir((Defines.Direction)arg);
			}
		}
		yield return new WaitForSeconds(0.3f);
		// Runs the chain only if anything is queued; otherwise the step ends at once.
		if(IsExistEvents())
		{
			ExecuteEvents(StageManager.Instance.OnStepEnd);
		}
		else
		{
			StageManager.Instance.OnStepEnd();
		}
	}

	// ///////////////////////////////////
	// ///////////////////////////////////
	// private functions
	// ///////////////////////////////////

	// ///////////////////////////////////
	// pooling

	[SerializeField]
	private GameObject prefabBullet;
	[SerializeField]
	private GameObject objBulletParent;
	/// <summary>
	/// Idle bullets. GetEmptyBullet reuses them before creating new ones.
	/// </summary>
	private Queue<BaseMonoEvent> queueBullet = new Queue<BaseMonoEvent>();
	/// <summary>
	/// Bullets in flight. When this list empties, FreeBullet moves the chain on.
	/// </summary>
	private List<BaseMonoEvent> listActivatedBullet = new List<BaseMonoEvent>();

	//
	private Queue<BaseEvent>[] queueEvent = new Queue<BaseEvent>[(int)EventArg.Type.MAX];
	private List<BaseEvent> listActivatedEvent = new List<BaseEvent>();

	private void InitializePool()
	{
		for(int i = 0; i < (int)EventArg.Type.MAX; i++)
		{
			queueEvent[i] = new Queue<BaseEvent>();
		}
	}

	/// <summary>
	/// Runs the callback after the given time. The coroutine is started by name so
	/// ClearDelayedQueue can stop it.
	/// </summary>
	public void AddDelayedQueue(BaseEvent target, float time, Defines.VoidDelegate onDelayedFunc)
	{
		StartCoroutine("DelayedFunc", new object[]{target, time, onDelayedFunc});
	}

	private IEnumerator DelayedFunc(object[] args)
	{
		// A coroutine started by name takes a single argument, so target, time and callback arrive
		// packed in an array.
		yield return new WaitForSeconds((float)args[1]);
		BaseEvent target = (BaseEvent)args[0];
		Defines.VoidDelegate voiddelegate = (Defines.VoidDelegate)args[2];
		voiddelegate();
	}

	private void ClearDelayedQueue()
	{
		// Stopping by name ends every DelayedFunc coroutine started by name on this component.
		this.StopCoroutine("DelayedFunc");
	}

	/// <summary>
	/// Reuses an idle bullet or creates one under the bullet parent. Either way it is recorded as
	/// active and switched on.
	/// </summary>
	public BaseMonoEvent GetEmptyBullet()
	{
		BaseMonoEvent _data = null;
		if(queueBullet.Count == 0)
		{
			GameObject _obj = NGUITools.AddChild(this.objBulletParent, prefabBullet);
			// Gives the new child the prefab's own scale.
			_obj.transform.localScale = prefabBullet.transform.localScale;
			_data = _obj.GetComponent<BaseMonoEvent>();
		}
		else
		{
			_data = queueBullet.Dequeue();
		}
		listActivatedBullet.Add(_data);
		_data.gameObject.SetActive(true);
		return _data;
	}

	/// <summary>
	/// Returns the bullet to the pool. When it was the last active bullet, the next event group is
	/// started.
	/// </summary>
	public void FreeBullet(BaseMonoEvent data)
	{
		if(data == null)
		{
			return;
		}
		data.Clear();
		data.gameObject.SetActive(false);

		listActivatedBullet.Remove(data);
		queueBullet.Enqueue(data);

		if(listActivatedBullet.Count == 0)
		{
			this.CheckNextEvent();
		}
	}

	/// <summary>
	/// Creates a new object only when that type's queue is empty. The switch covers the five pooled
	/// types.
	/// </summary>
	public BaseEvent GetEmptyEvent(EventArg.Type type)
	{
		BaseEvent _data = null;
		if(queueEvent[(int)type].Count == 0)
		{
			switch(type)
			{
			case EventArg.Type.GreatMen:
				_data = new GreateMenEvent();
				break;
			case EventArg.Type.Bomb:
				_data = new BombEvent();
				break;
			case EventArg.Type.KeyLock:
				_data = new KeyEvent();
				break;
			case EventArg.Type.Shutter:
				_data = new ShutterEvent();
				break;
			case EventArg.Type.RemoveTile:
				_data = new RemoveTileEvent();
				break;
			}
		}
		else
		{
			_data = queueEvent[(int)type].Dequeue();
		}
		listActivatedEvent.Add(_data);
		return _data;
	}

	/// <summary>
	/// Returns the event to its type's queue. Key locks continue the key-lock chain; other types
	/// start the next group once no pooled event is still active.
	/// </summary>
	public void FreeEvent(BaseEvent data)
	{
		if(data == null)
		{
			return;
		}
		// The type is taken before Clear is called, and it selects both the queue and the
		// follow-up step.
		EventArg.Type _type = data.Type;
		data.Clear();
		listActivatedEvent.Remove(data);
		queueEvent[(int)_type].Enqueue(data);

		if(_type == EventArg.Type.KeyLock)
		{
			this.CheckLockEvents();
		}
		else
		{
			if(listActivatedEvent.Count == 0)
			{
				this.CheckNextEvent();
			}
		}
	}

	/// <summary>
	/// Describes one queued event: what started it, its object info, an optional tile, and its
	/// kind.
	/// </summary>
	public class EventArg
	{
		public enum Type
		{
			None = -1,
			GreatMen,
			Bomb,
			KeyLock,
			Shutter,
			RemoveTile,
			/// <summary>
			/// MAX sizes the pool array, so new pooled kinds must go before it. Bullet sits after
			/// MAX because bullets use their own pool.
			/// </summary>
			MAX,

			Bullet
		}
		/// <summary>
		/// Typed BaseObject so key-lock events can hold non-piece objects. The bullet path casts it
		/// to Piece.
		/// </summary>
		public BaseObject	startPiece;
		public Defines.ObjectInfo info;
		public Tile startTile;
		public EventArg.Type type;
	}
}
