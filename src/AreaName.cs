/*
 * Drives an area banner that slides in or out by animation and shows the selected area's number
 * sprite, its localized name and a backdrop stretched to fit the name. Slide records the requested
 * direction and defers the actual animation start through Invoke. UpdateAreaName fills the sprites
 * and the label from AreaManager and InfoManager.
 */
using UnityEngine;

public class AreaName : MonoBehaviour
{
    [SerializeField]
    private UISprite sprAreaName;
    [SerializeField]
    private UISprite sprAreaBack;
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private Animation aniObj;

    /// <summary>
    /// Holds the last requested direction, so a repeated request for the same direction does
    /// nothing.
    /// </summary>
    private bool mIsIn = false;

    /// <summary>
    /// Slide in/out action.
    /// </summary>
    /// <param name="is_in">If set to <c>true</c> is in.</param>
    public float Slide(bool is_in)
    {
        // Returns zero when already in the requested state, so a caller that waits on the returned
        // length does not wait.
        if (mIsIn == is_in)
            return 0f;

        mIsIn = is_in;

        // Cancelling first means several calls in one frame leave a single pending play, which
        // reads mIsIn when it runs and so uses the latest direction.
        CancelInvoke("IvkPlay");
        Invoke("IvkPlay", 0f);
        string aniName = mIsIn ? "StageNameIntro" : "StageNameOutro";

        return aniObj[aniName].length;
    }

    private void IvkPlay()
    {
        string aniName = mIsIn ? "StageNameIntro" : "StageNameOutro";
        ActiveAnimation.Play(aniObj, aniName, AnimationOrTween.Direction.Forward);        
    }

    /// <summary>
    /// Updates the name of the area.
    /// </summary>
    /// <param name="area_id">Area_id.</param>
    public void UpdateAreaName(int area_id)
    {
        // Sprite numbering is one-based: area_id 0 selects "navigation_number1".
        sprAreaName.spriteName = string.Format("navigation_number{0}", area_id + 1);
        sprAreaName.MakePixelPerfect();

		// The name and backdrop come from AreaManager's selected area, not from area_id; with no
		// selection (-1) only the number sprite is updated.
		int nAreaID = AreaManager.Instance.SelectedArea;
        if(nAreaID == -1)
            return;

        string name = string.Empty;
		if(InfoManager.Instance.GetAreaData(nAreaID) != null)
        	name = InfoManager.Instance.GetAreaData(nAreaID).name;
        name = Localization.Localize(name).Replace("\n", string.Empty);

        labelName.text = name;
        sprAreaBack.spriteName = "navigation_area" + (nAreaID + 1);

        Vector3 scale = sprAreaBack.transform.localScale;
        // Width grows by 18 per character over a base of 100, so a 10-character name gives 280,
        // while 24 characters would give 532 and is clamped to 520.
        scale.x = 100f + (labelName.text.Length * 18f);
        if (scale.x > 520f)
        {
            scale.x = 520f;
        }
        sprAreaBack.transform.localScale = scale;
    }
}
