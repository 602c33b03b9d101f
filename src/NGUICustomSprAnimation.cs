using UnityEngine;

/// <summary>
/// Plays the frames of the sprite on this object once, namePrefix followed by 0 to frameCount - 1,
/// then reports the end through onAnimaionEnd.
/// </summary>
[AddComponentMenu( "GALNEVEX/UTIL/NGUI Custom Sprite Animation" )]
public class NGUICustomSprAnimation : MonoBehaviour
{
	public delegate void AnimationEndDelegate( GameObject obj );
	public AnimationEndDelegate onAnimaionEnd;

	public string namePrefix;
	public int frameCount;
	public float framesPerSecond = 20f;

	UISprite m_sprite;
	bool m_isPlaying = false;
	float m_time = 0f;

	public void Play()
	{
		m_time = 0f;
		m_isPlaying = true;
		SetFrame( 0 );
	}

	public void Reset()
	{
		m_isPlaying = false;
		m_time = 0f;
		SetFrame( 0 );
	}

	void Update()
	{
		if( m_isPlaying == false )
			return;

		m_time += Time.deltaTime;
		int frame = (int)( m_time * framesPerSecond );
		if( frame < frameCount )
		{
			SetFrame( frame );
			return;
		}

		m_isPlaying = false;
		if( onAnimaionEnd != null )
			onAnimaionEnd( gameObject );
	}

	void SetFrame( int frame )
	{
		if( m_sprite == null )
			m_sprite = GetComponent<UISprite>();

		if( m_sprite != null && frameCount > 0 )
			m_sprite.spriteName = namePrefix + frame;
	}
}
