// Stand-in for NGUI's widgets, panel, atlas and font. Nothing is drawn: each keeps the state the
// game sets (text, sprite name, colour, depth, alpha) for the host's screen to print.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Transform cachedTransform { get { return transform; } }

	// Size in local units, before the transform's scale.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	// Sizes the widget to its pixels; with no pixels here it keeps its scale.
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	// The language the labels show; the game sets it from CommonDefine.CurrentLanaguage.
	public static string _CurLanguage;
	// True while the game runs (GlobalUI sets it in Awake and clears it on quit).
	public static bool _isRuntime;

	[SerializeField] string mText = "";
	UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont != null ? mFont : mFont = NGUITools.BlankAsset<UIFont>(); } set { mFont = value; } }

	// Printed width in font sizes, taking one per character.
	public override Vector2 relativeSize { get { return new Vector2(mText.Length, 1f); } }

	public static void SetCurrentLabelLanguage(string language)
	{
		_CurLanguage = language;
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	[SerializeField] string mSpriteName = "";
	[SerializeField] Type mType;
	[SerializeField] float mFillAmount = 1f;
	UIAtlas mAtlas;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public UIAtlas atlas { get { return mAtlas != null ? mAtlas : mAtlas = NGUITools.BlankAsset<UIAtlas>(); } set { mAtlas = value; } }
	public Texture mainTexture { get { return atlas.texture; } }

	// The sprite's rectangle in its atlas texture (0..1); no atlas holds sprite rectangles here.
	public Rect outerUV { get { return new Rect(); } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	// Rebuilds the draw calls; there are none to rebuild.
	public void Refresh() { }
}

public class UIAtlas : MonoBehaviour
{
	public float pixelSize = 1f;
	public Texture texture = new Texture2D(1, 1);
}

public class UIFont : MonoBehaviour
{
	public int size = 20;
	public Font dynamicFont;

	public bool isDynamic { get { return dynamicFont != null; } }
}
