/*
 * Top bar that holds the stamina and cash panels. Slide plays SlideInTop forwards or in reverse
 * and returns the clip length, and the bar object is deactivated once a slide-out finishes.
 * UpdateInfos refreshes both panels.
 */
using UnityEngine;

public class OutGameTop : MonoBehaviour
{
    [SerializeField] private Animation aniNormal;
    [SerializeField] private PanelStamina panelStamina;
    [SerializeField] private PanelCash panelCash;
    
    private GameObject cachedObject;
    private bool isSlideIn;
    
    private void Awake()
    {
        cachedObject = aniNormal.gameObject;
        cachedObject.SetActive(false);
        isSlideIn = false;
    }

    public float Slide(bool to_in)
    {
        // Calling again with the current state returns 0 and starts no animation.
        if (isSlideIn == to_in) return 0f;
        isSlideIn = to_in;
        
        if (to_in)
        {
            cachedObject.SetActive(true);
            
            ActiveAnimation ani = ActiveAnimation.Play(aniNormal, "SlideInTop", AnimationOrTween.Direction.Forward);
            ani.onFinished = OnAniEnd;
        }
        else
        {
            ActiveAnimation ani = ActiveAnimation.Play(aniNormal, "SlideInTop", AnimationOrTween.Direction.Reverse);
            ani.onFinished = OnAniEnd;
        }

        return aniNormal["SlideInTop"].length;
    }
    
    private void OnAniEnd(ActiveAnimation anim)
    {
        // Reads isSlideIn when the animation ends, not when it started, so the object stays active
        // if a slide-in was requested meanwhile.
        if (!isSlideIn)
            cachedObject.SetActive(false);
    }

    public void UpdateInfos()
    {
        panelCash.UpdateData();
        panelStamina.UpdateData();
    }
}
