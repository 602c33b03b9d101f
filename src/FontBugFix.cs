/*
 * At start, asks each dynamic font in bigFonts to render the "|" glyph at fontSize and attaches an
 * empty callback to its texture rebuilds.
 */
using UnityEngine;

public class FontBugFix : MonoBehaviour
{
	public UIFont[] bigFonts;
	public int fontSize = 1200;
	
	void Start()
	{
		foreach(UIFont font in bigFonts)
		{
		    if (font.isDynamic)
		    {
		        font.dynamicFont.RequestCharactersInTexture("|", fontSize, FontStyle.Normal);
		        font.dynamicFont.textureRebuildCallback = FontRefreshCallback;
		    }	
		}	
	}

	// Update is called once per frame
	void Update () {

	}

	void FontRefreshCallback()
	{

	}
}
