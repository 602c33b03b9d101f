/*
 * Displays one tutorial step. Show sets the localized text and character sprite, hands the
 * indicator points to the TutorialIndicator, and either queues the popup or, if it is already
 * visible, fades the label in and restarts the indicator. For two steps it lowers the content and
 * highlights an item slot, and LateUpdate then records the in-game item pressed inside that slot,
 * which OnDisable hands to StageManager. Pressing the panel, or closing it while active, ends the
 * step through StageManager.OnStepEnd.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class OutGameUI {
	public class PanelPopupTutorial : UIPopupPanel {
        [SerializeField]    UILabel         labelText;
        [SerializeField]    UISprite        sprChar;
		[SerializeField]    Animation       aniLabel;

        [SerializeField]    TutorialIndicator  indicator;

        [SerializeField]    GameObject      m_obContents;
        [SerializeField]    GameObject      m_obItemFocus;

		int						m_itemFocus;
		InGameItem				m_curItem;

		void OnDisable()
		{
			// Publishes the item caught during the step, or null when none was caught.
			StageManager._TutorialItemUse	= m_curItem;
		}

        protected override void OnIn(bool isFirstCall) {
            base.OnIn(isFirstCall);

            // The indicator waits until the in-animation finishes before playing.
            if( this.inAnimation != null )
                this.Invoke("IvkPlay", this.inAnimation.length);
        	else
            	this.IvkPlay();
        }
		
		protected override void OnOut() {
			// Ends the step only while the panel is still active, so closing a hidden panel
			// doesn't end a step.
			if( this._gameObject.activeSelf )
				StageManager.Instance.OnStepEnd();
			base.OnOut();
		}
		
		public void Show( List<Vector3> data, TutorialData tData ) {
            string      textKeyword   = tData.text_data;
            string      imageKeyword  = tData.char_img_name;

			this.labelText.text		= Localization.Localize(textKeyword);
			this.sprChar.spriteName	= imageKeyword;
			this.sprChar.MakePixelPerfect();

            this.indicator.SetData( data );            
			// The panel's own collider takes taps only when there are no indicator points, so a
			// tap anywhere ends a text-only step.
			this.collider.enabled 			= (data.Count == 0)?true:false;
			
			if( this._gameObject.activeSelf == false ) {
				UIPopupPanelManager.PlayPopup( this );
			}
			else {
                Fade( true );
				this.IvkPlay();
			}

			m_itemFocus = 0;
			m_curItem	= null;

			float	ypos	= 0;
			// Stage 6 step 1 focuses item 1 and stage 9 step 1 focuses item 2, both with the
			// contents lowered by 220; every other step keeps focus 0, which hides the focus
			// object.
			if( tData.stage_id == 6 && tData.step_id == 1 ) {
				ypos	= -220;
				m_itemFocus		= 1;
				PlayerPrefs.SetInt( "Tutorial7", 100 );
			}
			else if( tData.stage_id == 9 && tData.step_id == 1 ) {
				ypos	= -220;
				m_itemFocus		= 2;
			}
			m_obContents.transform.localPosition	= new Vector3( 0, ypos, 0 );
			m_obItemFocus.SetActive(m_itemFocus > 0);
		}
		
		public void Close() {
            this.ClearIndicator();
			this.CancelInvoke("IvkPlay");
			this.Out();
		}

		void LateUpdate() {
			// Searches only while a focus is set, the screen is pressed and no item has been
			// caught yet; the first InGameItem whose itemIdnr matches the focus is kept.
			if( m_itemFocus > 0 && InputHelper.IsPressed && m_curItem == null ) {
				Ray			ray = Camera.main.ScreenPointToRay(InputHelper.TouchPos);
				RaycastHit	ray_hit;
				
				if( m_obItemFocus.collider.Raycast( ray, out ray_hit, 10000.0f) == true ) {
					InGameItem[] items = FindObjectsOfType<InGameItem>();
                    if (items.Length > 0)
                    {
                        for (int i = 0; i < items.Length; i++)
                        {
                            if (items[i].itemIdnr == m_itemFocus)
                            {
                                m_curItem = items[i];
                                break;
                            }
                        }
                    }
				}
			}
		}

        public void ClearIndicator() {
            this.indicator.Clear();
        }

		private void IvkPlay() {
			this.indicator.Play();
		}
		
		public void Fade( bool is_in ) {
			if( is_in == true )
				ActiveAnimation.Play( this.aniLabel, "Tutorial_ObjectFadeIn", AnimationOrTween.Direction.Forward );
			else
				ActiveAnimation.Play( this.aniLabel, "Tutorial_ObjectFadeOut", AnimationOrTween.Direction.Forward );
		}

		void OnPress( bool pressed ) {
			if( pressed == true ) {
				// Disabling the collider after ending the step keeps one press from ending it
				// again.
				StageManager.Instance.OnStepEnd();
				base.collider.enabled = false;
			}

		}
    }
}
