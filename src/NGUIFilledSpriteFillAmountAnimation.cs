/*
 * Copies fillAmount every frame to a Filled UISprite on this object, or else on its children, so
 * changing the field drives the fill.
 */
using UnityEngine;

[AddComponentMenu( "GALNEVEX/UTIL/NGUI FilledSprite Fill Amount Animation")]
public class NGUIFilledSpriteFillAmountAnimation : MonoBehaviour
{
    private UISprite m_filledSprite;

    public float fillAmount = 1.0f;

    void Awake()
    {
        m_filledSprite = gameObject.GetComponent<UISprite>();
        if( m_filledSprite == null )
        {
            m_filledSprite = gameObject.GetComponentInChildren<UISprite>();
        }

        // Any other sprite type is dropped, and the component then does nothing.
        if( m_filledSprite != null && m_filledSprite.type != UISprite.Type.Filled )
        {
            m_filledSprite = null;
        }
    }

    void Update()
    {
        if( m_filledSprite != null )
        {
            m_filledSprite.fillAmount = fillAmount;
        }
    }
}
