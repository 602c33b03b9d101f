/*
 * Player row with an on-state marker that can show a profile texture, a named default sprite or
 * full player data; Clear resets the base data and hides the marker.
 */
using UnityEngine;


public class PlayerCheckItem : PlayerItem
{
    [SerializeField]
    private GameObject objOn;
    [SerializeField]
    private GameObject objOff;
    [SerializeField]
    private UISprite sprDefault;

	public override void SetTexPhoto(Texture2D tex)
	{
		// The base Clear also hides the photo, so the texture is applied after it.
		base.Clear ();
		base.SetTexPhoto (tex);
		objOn.SetActive (true);
	}

	public void Set(string img_name)
	{
		if (sprDefault != null)
		{
			sprDefault.gameObject.SetActive (true);
			sprDefault.spriteName = img_name;
			sprDefault.MakePixelPerfect();
		}
		// The base Clear hides the photo, so only the default sprite shows.
		base.Clear ();
		objOn.SetActive (true);
	}

    public void Set(Defines.PlayerInfo data)
    {
        SetData(data);
        objOn.SetActive(true);
        if (sprDefault != null)
        {
            sprDefault.gameObject.SetActive(false);
        }
    }

    public override void Clear ()
	{
		base.Clear ();
		objOn.SetActive (false);
	}
}
