/*
 * A goal entry that shows a text label and an optional icon, and can center itself horizontally on
 * the combined width of the label and the icon.
 */
using UnityEngine;

public class GoalItem : MonoBehaviour
{
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UISprite sprIcon;
    [SerializeField]
    private Transform transIconParent;

    public void Activate(string img_name, string data)
    {
        gameObject.SetActive(true);
        label.text = data;

        // A null or empty image name hides the icon, so only the text shows.
        if (!string.IsNullOrEmpty(img_name))
        {
            sprIcon.gameObject.SetActive(true);
            sprIcon.spriteName = img_name;
            sprIcon.MakePixelPerfect();
        }
        else
            sprIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sorts the middle.
    /// 
    /// </summary>
    public void SortMiddle()
    {
        if( null == transIconParent )
            return;

        // Width is the label's relative width times its font size plus the icon's relative width
        // times the icon parent's x scale; for example 200 plus 40 halves to 120, and with the
        // parent at x 10 the entry moves to x -130.
        float pos = label.relativeSize.x * label.font.size;
        pos += transIconParent.localScale.x * sprIcon.relativeSize.x;

        pos *= 0.5f;

        pos = -pos - transIconParent.localPosition.x;
        // The y and z positions are reset to 0.
        Vector3 temp = new Vector3();
        temp.x = pos;

        transform.localPosition = temp;
    }

    /// <summary> 
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        label.text = string.Empty;

        // Hiding leaves the entry ready for reuse through Activate.
        gameObject.SetActive(false);
    }
}
