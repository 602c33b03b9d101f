/*
 * Shows the unlock result with three helper slots: each slot shows the player info found for its
 * uid, or else one of four portrait textures picked at random without repeats. Show opens the
 * panel either at once through PlayPopup or through Play, chosen by the wait flag. The next button
 * or Escape closes it, clears AreaManager's loading-ready flag and opens the unlock-end result
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class OutGameUI {
    public class PanelPopupUnlock : UIPopupDropAniPanel {
        [SerializeField]    GameObject      btnNext;
        [SerializeField]    PlayerCheckItem[]  helpers;

        /// <summary>
        /// Pool of portrait numbers 1 to 4; refilled by each Show and shrunk as each unknown uid
        /// takes one.
        /// </summary>
        List<int>               listIndex   = new List<int>();
        
        void Awake() {
            this.mLayerValue = 16;

            UIEventListener listener = null;
            listener = UIEventListener.Get(this.btnNext);        listener.onClick = OnClick;
        }

		protected override void OnIn(bool isFirstCall) {
			base.OnIn(isFirstCall);

			AudioResources.Instance.Play( Defines.SEType.HeartGet );
		}

        //***********************************************************************************
        // EXTERN
        //***********************************************************************************
        public void Show(string uid1, string uid2, string uid3, bool wait) {
            Defines.PlayerInfo  playerInfo  = null;

            // Refilled on every Show so repeated calls never run out; with three slots at most
            // three of the four numbers are drawn.
            this.listIndex.Clear();
            this.listIndex.Add(1);
            this.listIndex.Add(2);
            this.listIndex.Add(3);
            this.listIndex.Add(4);

            playerInfo  = AccountManager.Instance.GetPlayerInfo(uid1);
            if (playerInfo != null) {
                helpers[0].Set(playerInfo);
            }
            else {
                // The int overload of Random.Range excludes its upper bound, so randIdx is always
                // a valid index; e.g. with pool [1,2,3,4] and randIdx 2 the slot gets
                // ranking_character3 and 3 leaves the pool.
                int     randIdx     = UnityEngine.Random.Range(0, this.listIndex.Count);
                string  textureName = string.Format("ranking_character{0}", this.listIndex[randIdx]);
                // Pool values are distinct, so removing by value drops exactly the drawn entry.
                this.listIndex.Remove(this.listIndex[randIdx]);
                helpers[0].Set(textureName);
            }

            playerInfo  = AccountManager.Instance.GetPlayerInfo(uid2);
            if (playerInfo != null) {
                helpers[1].Set(playerInfo);
            }
            else {
                int     randIdx     = UnityEngine.Random.Range(0, this.listIndex.Count);
                string  textureName = string.Format("ranking_character{0}", this.listIndex[randIdx]);
                this.listIndex.Remove(this.listIndex[randIdx]);
                helpers[1].Set(textureName);
            }

            playerInfo  = AccountManager.Instance.GetPlayerInfo(uid3);
            if (playerInfo != null) {
                helpers[2].Set(playerInfo);
            }
            else {
                int     randIdx     = UnityEngine.Random.Range(0, this.listIndex.Count);
                string  textureName = string.Format("ranking_character{0}", this.listIndex[randIdx]);
                this.listIndex.Remove(this.listIndex[randIdx]);
                helpers[2].Set(textureName);
            }

            // wait false uses PlayPopup and wait true uses Play.
            if (wait == false) {
                UIPopupPanelManager.PlayPopup(this);
            }
            else {
                UIPopupPanelManager.Play(this);
            }
        }
        //***********************************************************************************
        // EVENT
        //***********************************************************************************

        void OnClick(GameObject clicked) {
            this.Out();
            // The loading-ready flag is cleared before the unlock-end popup opens.
            AreaManager.Instance.IsLoadingReadyPanel = false;

            PanelPopupUnlockResult unlockResult = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Unlock_End) as PanelPopupUnlockResult;
            unlockResult.Show(false);

        }

        void FixedUpdate()
        {
            if (isKeydownEscape())
            {
                OnClick(btnNext);
            }
        }
    }
}
