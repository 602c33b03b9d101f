/*
 * Root of the in-game HUD. Activate shows it, initialises the top bar and zeroes the score. Clear
 * resets both bars and the item notice, then hides the object. Update opens the config screen on
 * Escape or Q.
 */
using UnityEngine;

public class PanelInGameUI : MonoBehaviour
{
    public InGameBottom bottomUI;
    public InGameTop topUI;

    private GameObject mCachedObj;
    private bool mIsAwaken;

    private void Awake()
    {
        Awaken();
    }

    /// <summary>
    /// The guard lets Activate cache the GameObject even if it runs before Awake.
    /// </summary>
    private void Awaken()
    {
        if (mIsAwaken) return;
        mIsAwaken = true;

        mCachedObj = gameObject;
    }

    public void Activate()
    {
        Awaken();
        mCachedObj.SetActive(true);
        topUI.Init();
        bottomUI.score.SetScore(0);
    }

    public void Clear()
    {
        bottomUI.Clear();
        topUI.Clear();
        topUI.itemNoti.Clear();
        mCachedObj.SetActive(false);
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Q))
        {
            // The config screen opens only when no drop-animation popup is present. Either key is
            // then consumed for this frame.
            UIPopupDropAniPanel[] pops = FindObjectsOfType(typeof(UIPopupDropAniPanel)) as UIPopupDropAniPanel[];
            if (pops == null || pops.Length == 0)
                StageManager.Instance.SetShowConfig();

            return;
        }
    }
}
