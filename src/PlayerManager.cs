/*
 * Places the main player, friend avatars and treasure chests on the stage map; friends and chests
 * go under one PanelPlayerRoot per stage ID. Friends, chests and roots are pooled: the Get methods
 * and CheckPlayerRoot dequeue or instantiate under objPlayerParent, and Clear and ChestClear reset
 * them, hide them and queue them again. Init subscribes to AreaManager.onAlphaChange and Clear
 * unsubscribes, so the two should be paired. Clicking a friend expands its stage's root or opens
 * player detail, and mPrevClickedPlayerRoot keeps the expanded root for Rollback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour
{
	private const int MAX_DISPLAY_PLAYER = 3;

	/// <summary>
	/// Click callback given to Player.Activate; receives the clicked avatar.
	/// </summary>
	public delegate void VoidDelegate(Player data);

	[SerializeField]
	private GameObject prefabTreasure;
	[SerializeField]
	private GameObject prefabPlayer;
	[SerializeField]
	private GameObject prefabFriend;

	[SerializeField]
	private GameObject objPlayerParent;

	[SerializeField]
	private UIPanel panelRoot;

	/// <summary>
	/// Chests in use; the queue below holds the hidden ones ready for reuse.
	/// </summary>
	private List<TreasureChest> listTreasureChest = new List<TreasureChest>();
	private Queue<TreasureChest> queueTreasureChest = new Queue<TreasureChest>();
	/// <summary>
	/// Last chest returned by GetEmptyTreasureChest; SetTreasureChestPos and OnAlphaChange act only
	/// on it.
	/// </summary>
	public TreasureChest mtreasurechest;

	/// <summary>
	/// Created once from prefabPlayer and only hidden on Clear, never queued.
	/// </summary>
	private Player mMainPlayer = null;
	public Player MainPlayer { get { return mMainPlayer; } }

	public TreasureChest TreasureChest { get { return mtreasurechest; } }


	/// <summary>
	/// Pool of hidden friend avatars; listPlayers holds the active ones that Clear recycles.
	/// </summary>
	private Queue<Player> queuePlayers = new Queue<Player>();
	private List<Player> listPlayers = new List<Player>();

	/// <summary>
	/// One root per stage ID, ensured by CheckPlayerRoot.
	/// </summary>
	private Dictionary<int, PanelPlayerRoot> dicPanelPlayers = new Dictionary<int, PanelPlayerRoot>();
	private Queue<PanelPlayerRoot> queueRoot = new Queue<PanelPlayerRoot>();
	/// <summary>
	/// Root expanded by the last friend click, or null when none is open.
	/// </summary>
	private PanelPlayerRoot mPrevClickedPlayerRoot;


	///////////////////////////////////////////////////////////////////////////////////////////////
	#region process

	public void Init()
	{
		// Calling Init twice without Clear adds the handler twice, so the alpha is applied twice
		// per change.
		AreaManager.onAlphaChange += OnAlphaChange;
	}
	///////////////////////////////////////////////////////////////////////////////////////////////
	#region add-player


	public void AddTreasure(StageIcon stage_icon,bool isScrachShow)
	{
		
		if (stage_icon != null)
		{
			CheckPlayerRoot(stage_icon);
			
			var treasurechest = GetEmptyTreasureChest();
			// CheckPlayerRoot has just ensured this key exists.
			dicPanelPlayers[stage_icon.StageID].AddChest(treasurechest);
			// GetEmptyTreasureChest activated it, so a false flag hides it again while it stays
			// attached to the root.
			treasurechest.gameObject.SetActive(isScrachShow);
		}
		else
		{
			return;
		}
	}
	public void AddPlayer(Defines.PlayerInfo player_info, StageIcon stage_icon)
	{
		// The main player skips the stage roots and uses its own avatar.
		if (player_info == AccountManager.Instance.MainPlayer)
		{
			if (mMainPlayer == null)
			{
				GameObject players = NGUITools.AddChild(objPlayerParent, prefabPlayer);
				players.SetActive(true);

				mMainPlayer = players.GetComponent<Player>();
			}
			else
			{
				mMainPlayer.gameObject.SetActive(true);
			}

			Vector3 pos = stage_icon.Position + stage_icon.mainPos;
			// -20 is the resting depth; Rollback restores it and OnPlayerClicked sets 0 while a
			// root is spread.
			pos.z = -20;

			mMainPlayer.Activate(player_info, OnPlayerClicked);
			mMainPlayer.SetPos(pos, 0);
		}
		else
		{
			CheckPlayerRoot(stage_icon);
			// A friend is dropped without notice when the stage's root is full.
			if (dicPanelPlayers[stage_icon.StageID].IsMaxCount())
			{
				return;
			}

			Player player = GetEmptyPlayer();
			player.Activate(player_info, OnPlayerClicked);

			dicPanelPlayers[stage_icon.StageID].AddPlayer(player);
		}
	}

	/// <summary>
	/// Reuses a queued root through Init before creating a new one.
	/// </summary>
	private void CheckPlayerRoot(StageIcon stage_icon)
	{
		if (dicPanelPlayers.ContainsKey(stage_icon.StageID)) 
		{
			return;
		}

		PanelPlayerRoot root = null;
		if (queueRoot.Count == 0)
		{
			root = PanelPlayerRoot.Create(objPlayerParent.transform, stage_icon);
		}
		else
		{
			root = queueRoot.Dequeue();
			root.Init(stage_icon);
		}

		dicPanelPlayers.Add(stage_icon.StageID, root);
	}

	#endregion

	///////////////////////////////////////////////////////////////////////////////////////////////

	public void SetMainPlayerPos(StageIcon stage_icon)
	{
        // Needs mMainPlayer to exist already; if hidden, it is reactivated with the account's main
        // player info. Unlike AddPlayer, z is not forced to -20 here.
        if (mMainPlayer.gameObject.activeSelf == false)
        {
            mMainPlayer.gameObject.SetActive(true);
			mMainPlayer.Activate(AccountManager.Instance.MainPlayer, OnPlayerClicked);
        }
		mMainPlayer.SetPos(stage_icon.Position + stage_icon.mainPos, 0);
	}

	public void SetTreasureChestPos(StageIcon stage_icon)
	{
		// Moves only the most recent chest.
		mtreasurechest.SetPosChest(stage_icon.Position);
	}

	public void ChestClear()
	{
		// mTreasurechest still points at the last chest after this.
		for (int i = 0, maxCount = listTreasureChest.Count; i < maxCount; ++i)
		{
			TreasureChest data = listTreasureChest[i];
			data.Clear(objPlayerParent.transform);
			data.gameObject.SetActive(false);

			queueTreasureChest.Enqueue(data);
		}

		listTreasureChest.Clear();
	}
	public void Clear()
	{
		AreaManager.onAlphaChange -= OnAlphaChange;

		mPrevClickedPlayerRoot = null;

		// main player
		if (mMainPlayer != null)
		{
			GameObject main = mMainPlayer.gameObject;
			// A hidden main player has already been cleared.
			if (main.activeSelf)
			{
				mMainPlayer.Clear(objPlayerParent.transform);
				main.SetActive(false);
			}
		}

		// player roots
		foreach (var item in dicPanelPlayers)
		{
			PanelPlayerRoot root = item.Value;
			root.Clear();

			queueRoot.Enqueue(root);
		}
		dicPanelPlayers.Clear();

		// player list
		for (int i = 0, maxCount = listPlayers.Count; i < maxCount; ++i)
		{
			Player data = listPlayers[i];
			data.Clear(objPlayerParent.transform);
			data.gameObject.SetActive(false);

			queuePlayers.Enqueue(data);
		}
		listPlayers.Clear();

        ChestClear();
	}
    
    public void UpdatePlayerOnOffs()
    {
        // After Clear the main player has no info and is skipped.
        if(mMainPlayer.Info != null)
        {
            mMainPlayer.SetStamina();
        }

        for(int i = 0, count = listPlayers.Count; i < count; ++i)
        {
            Player player = listPlayers[i];
            player.SetStamina();
        }
    }

    public void UpdatePlayerOnOff(string uid)
    {
        if (mMainPlayer.Info != null && mMainPlayer.Info.UID == uid)
        {
            mMainPlayer.SetStamina();
        }
        else
        {
            // listPlayers holds only activated avatars, so Info is set for each.
            Player player = listPlayers.Find(r => r.Info.UID == uid);
            if(player != null)
            {
                player.SetStamina();
            }
        }
    }

	#endregion

	///////////////////////////////////////////////////////////////////////////////////////////////
	#region event

	private void OnAlphaChange(float alpha)
	{
		panelRoot.alpha = alpha;
		
		if (mtreasurechest != null && mtreasurechest.gameObject.activeSelf)
		{
			// The chest has its own UIPanel, so it is not faded by panelRoot and gets the alpha
			// here.
			UIPanel panelchest = (UIPanel)mtreasurechest.gameObject.GetComponent (typeof (UIPanel)) as UIPanel;
			if (panelchest != null)
			{
				panelchest.alpha = alpha;	
			}
		}
	}

	/// <summary>
	/// Returns false when no root is expanded so the caller can handle the back action itself.
	/// </summary>
	public bool Rollback()
	{
		if (mPrevClickedPlayerRoot == null)
		{
			return false;
		}

		mPrevClickedPlayerRoot.SetActivate(false);
		mPrevClickedPlayerRoot = null;
		
		Vector3 vec = mMainPlayer.gameObject.transform.localPosition;
		vec.z = -20;
		mMainPlayer.gameObject.transform.localPosition = vec;
		return true;
	}

	#endregion

	///////////////////////////////////////////////////////////////////////////////////////////////
	#region evt-callback

	private Player GetEmptyPlayer()
	{
		Player pnc = null;
		if (queuePlayers.Count == 0)
		{
			GameObject object_player = NGUITools.AddChild(objPlayerParent, prefabFriend);
			pnc = object_player.GetComponent<Player>();
		}
		else
		{
			pnc = queuePlayers.Dequeue();
		}

		// Listed here so the next Clear recycles it.
		pnc.gameObject.SetActive(true);

		listPlayers.Add(pnc);

		return pnc;
	}


	private TreasureChest GetEmptyTreasureChest()
	{
		mtreasurechest = null;
		if (queueTreasureChest.Count == 0)
		{
			GameObject object_player = NGUITools.AddChild(objPlayerParent, prefabTreasure);
			mtreasurechest = object_player.GetComponent<TreasureChest>();
		}
		else
		{
			mtreasurechest = queueTreasureChest.Dequeue();
		}

		mtreasurechest.gameObject.SetActive(true);

		listTreasureChest.Add(mtreasurechest);

		return mtreasurechest;
	}

	/// <summary>
	/// Friends point at the stage after their previous one, capped at the maximum: prevStageNum 4
	/// with 10 stages gives stage 5, and 10 gives 10. prevStageNum must have a value.
	/// </summary>
	private void OnPlayerClicked(Player data)
	{
		if (data == mMainPlayer)
		{
			AreaManager.Instance.ProcessPlayerDetail(data.Info.UID);
		} else {
			int maxStage = InfoManager.Instance.GetMaxStages(false);
			int pointStage = Mathf.Min(maxStage, data.Info.prevStageNum.Value + 1);
			if (!dicPanelPlayers.ContainsKey(pointStage)) {
				return;
			}

			PanelPlayerRoot panelRoot = dicPanelPlayers[pointStage];
			// Another root is collapsed before this one is handled.
			if (panelRoot != mPrevClickedPlayerRoot && mPrevClickedPlayerRoot != null) {
				Rollback();
			}

			bool isActivate = false;
			// Only an avatar that has not moved tries to expand; the main player goes to z 0 while
			// spread.
			if (data.IsMoved == false)
			{
				isActivate = panelRoot.SetActivate(true);
				
				Vector3 vec = mMainPlayer.gameObject.transform.localPosition;
				vec.z = 0;
				mMainPlayer.gameObject.transform.localPosition = vec;
			}


			// A successful expand is remembered for Rollback; otherwise the click opens detail.
			if (isActivate)
			{
				mPrevClickedPlayerRoot = panelRoot;
				AreaManager.Instance.SetPlayerSpread();
			}
			else
			{
				AreaManager.Instance.ProcessPlayerDetail(data.Info.UID);
			}
		}
	}

	#endregion
}
