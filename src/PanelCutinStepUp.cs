/*
 * Sets up the end-of-round cut-in with either time-up or turn-end visuals and text, then opens it.
 * The sprite atlas comes from the current phase.
 */
using UnityEngine;

public class PanelCutinStepUp : UIPopupCallbackPanel
{
    public UISprite sprData;
    [SerializeField]
    private UILabel labelResult;


    public void Show(InGameUI.CutinType type, bool is_bomb)
    {
        if(sprData != null)
        {
            sprData.atlas = PhaseManager.Instance.GetCutinAtlas;
            sprData.MakePixelPerfect();
        }
        // Every cut-in type other than Result_Timeup gets the turn-end sprite and text.
        if(type == InGameUI.CutinType.Result_Timeup)
        {
            sprData.spriteName = "timeUp_main";
            labelResult.text = Localization.Localize("GameResult_Cutin_Time");
        }
        else
        {
            sprData.spriteName = "turnEnd_main";
            labelResult.text = Localization.Localize("GameResult_Cutin_Turn");
        }

        // The bomb text replaces the label set above, but the sprite chosen above is kept.
        if(is_bomb) labelResult.text = Localization.Localize("GameResult_Cutin_Bomb");

        // MakePixelPerfect is called again after the sprite name changes, so the sprite takes the
        // new image's size.
        sprData.MakePixelPerfect();
        UIPopupPanelManager.PlayPopup(this);
    }
}
