/*
 * Copies color to the UIWidget on this object every frame, so anything that changes the field
 * changes the widget.
 */
using UnityEngine;

[AddComponentMenu( "GALNEVEX/UTIL/NGUI Color Animation" )]
public class NGUIColorAnimation : MonoBehaviour
{
    private UIWidget m_widget;

    public Color color = new Color( 1, 1, 1, 1 );

    void Awake()
    {
        m_widget = gameObject.GetComponent<UIWidget>();
    }

    void Update()
    {
        if( m_widget != null )
        {
            m_widget.color = color;
        }
    }
}
