/*
 * Holds up to three player markers beside one stage icon, as a child UIPanel whose alpha follows
 * AreaManager's alpha events. Create builds and initialises the holder. AddPlayer parents each
 * player and places it at the icon's default slot. SetActivate spreads the players out and brings
 * the group forward, or rolls them back. Clear must undo the static event subscription made in
 * Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// RequireComponent makes AddComponent attach a UIPanel as well, which Init then reads.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class PanelPlayerRoot : MonoBehaviour
{
    private const int MAX_DISPLAY_PLAYER = 3;
    public const float SELECTED_Z_POS = -10f;

    private Transform mCachedTransform;
    private StageIcon mTargetStageIcon;
    private List<Player> listPlayers = new List<Player>();

    private UIPanel mPanel;
    
    public static PanelPlayerRoot Create(Transform transParent, StageIcon stage_icon)
    {
        // The new object is parented under transParent but is not repositioned here. Init sets its
        // local transform.
        GameObject obj = new GameObject();
        obj.transform.parent = transParent;
        PanelPlayerRoot result = obj.AddComponent<PanelPlayerRoot>();
        result.Init(stage_icon);
        return result;
    }

    private void OnAlphaChange(float alpha)
    {
        mPanel.alpha = alpha;
    }

    public void Init(StageIcon stage_icon)
    {
        mTargetStageIcon = stage_icon;
        gameObject.SetActive(true);

        // The object is named after the stage index, so it can be told apart in the hierarchy.
        name = stage_icon.StageIndex.ToString();

        mCachedTransform = transform;
        mCachedTransform.localScale = Vector3.one;
        mCachedTransform.localRotation = Quaternion.identity;
        mCachedTransform.localPosition = stage_icon.Position;

        mPanel = GetComponent<UIPanel>();

        // This is a static event. Without the matching removal in Clear, a cleared holder would
        // still receive alpha changes.
        AreaManager.onAlphaChange += OnAlphaChange;
    }

    public void Clear()
    {
        AreaManager.onAlphaChange -= OnAlphaChange;

        CancelInvoke("IvkShowByOrder");
        listPlayers.Clear();
        gameObject.SetActive(false);
        mTargetStageIcon = null;

        // Alpha is put back to 1 so a reused holder does not start faded.
        mPanel.alpha = 1.0f;
        mPanel = null;
    }

    public bool IsMaxCount()
    { return listPlayers.Count >= MAX_DISPLAY_PLAYER; }

    public void AddPlayer(Player player)
    {
        // A fourth player is ignored without notice.
        if (IsMaxCount()) return;

        listPlayers.Add(player);
        
        player.transform.parent = mCachedTransform;

        // Slot n-1 of friendDefaultPos goes to the n-th player, so the icon needs at least three
        // default positions.
        Vector3 defPos = mTargetStageIcon.friendDefaultPos[listPlayers.Count - 1];
        player.SetPos(defPos, listPlayers.Count);

        for(int i = 0, imax = listPlayers.Count - 1; i < imax; ++i)
        {
            // Only the newest player keeps its photo shown; earlier ones hide theirs.
            listPlayers[i].SetPhotoRoot(false);
        }

        player.SetPhotoRoot(true);
    }

    public void AddChest(TreasureChest player)
    {
        // Chests are parented and placed but not kept in listPlayers, so they neither count toward
        // the limit nor spread.
        player.transform.parent = mCachedTransform;

        Vector3 defPos = mTargetStageIcon.Treasurepos;
        player.SetPosChest(defPos);
    }

    public bool SetActivate(bool set_spread)
    {
        // With one player or none there is nothing to spread. The method returns false so the
        // caller can treat the icon as not expanded.
        if (listPlayers.Count <= 1) return false;

        if(set_spread)
        {
            for (int i = 0, imax = listPlayers.Count; i < imax; ++i)
            {
                listPlayers[i].SetMove(mTargetStageIcon.friendSpreadPos[i]);
            }

            Vector3 pos = mCachedTransform.localPosition;
            // When spread, the group moves to z -10 so it draws in front of neighbouring icons.
            // Rolling back returns it to 0.
            pos.z = SELECTED_Z_POS;
            mCachedTransform.localPosition = pos;
        }
        else
        {
            for (int i = 0, imax = listPlayers.Count; i < imax; ++i)
            {
                listPlayers[i].Rollback();
            }

            Vector3 pos = mCachedTransform.localPosition;
            pos.z = 0.0f;
            mCachedTransform.localPosition = pos;
        }

        return true;
    }
}
