/*
 * A message popup that also shows a sprite; the sprite is set and resized to its pixel size before
 * the base message Show runs.
 */
using UnityEngine;

public class PanelPopupImgMsg : PanelPopupMsg
{

    [SerializeField] UISprite sprImg;
    PopupMsgType m_msgtype = 0;

    public void Show(PopupMsgType dp_type, string msg_title, string msg_text, string sprite_name)
    {
        m_msgtype = dp_type;
        sprImg.spriteName = sprite_name;
        sprImg.MakePixelPerfect();
        Show(dp_type, msg_title, msg_text);
    }

    void FixedUpdate()
    {
        // Only the one-button type treats escape as a click.
        if (m_msgtype == PopupMsgType.OneButton)
        {
            if (isKeydownEscape() == true)
                OnClick(null);
        }
        else
        {
            ClickedCancelButton();
        }
    }
}
