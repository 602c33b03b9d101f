using UnityEngine;

/// <summary>
/// 화면 페이드 처리
/// </summary>

public class FadeProcess : MonoBehaviour
{
	[SerializeField]
	private UITexture fadeTarget = null;			// 페이드 아웃 제어
	[SerializeField]
	private GameObject objSelf = null;

	void Awake()
	{
		instance = this;
		objSelf.SetActive(false);
	}

	private static FadeProcess instance = null;

	// 팝업 제어 변수
	private bool		is_fade	= false;

	// 페이드 설정
	private void FadeTo( bool set_fade, float time )
	{
		// 상태 설정
		is_fade	= set_fade;

		// 활성화
		objSelf.SetActive(true);

		// Fading in runs alpha 0 to 1 (screen covered); fading out runs 1 to 0 and then hides the
		// object.
		float left_value	= set_fade ? 0.0f : 1.0f;
		float right_value	= set_fade ? 1.0f : 0.0f;

		// 설정된 시간으로 페이드 처리
		iTween.ValueTo(objSelf, iTween.Hash(
				"from", left_value,
				"to", right_value,
				"time", time,
				"easeType", "easeInCubic", 
				"onupdate", "OnFade", 
				"oncomplete", "OnFadeEnd"));
	}

	// 페이드 처리
	private void OnFade( float data )
	{
		fadeTarget.alpha = data;
	}

	// 페이드 종료
	private void OnFadeEnd()
	{
		// The overlay is hidden only after a fade-out, so a fade-in leaves the screen covered.
		if (is_fade == false) Clear();
	}

	// 초기화
	private void Clear()
	{
		iTween.Stop(objSelf);

		objSelf.SetActive(false);
	}

	/// 페이드 아웃, 페이드 인 관한 설정
	public static void Fade( bool set_fade, float time )
	{
		// Throws if no FadeProcess has woken in the scene yet.
		instance.FadeTo(set_fade, time);
	}

	/// 강제로 설정을 변경할 때 처리
	public static void Stop()
	{
		instance.Clear();
	}

	/// 선택된 설정으로 그냥 처리
	public static void SetVisible( bool set_fade )
	{
		instance.objSelf.SetActive(set_fade);
		// Sets alpha directly with no tween, but does not stop a tween already running.
		instance.fadeTarget.alpha = set_fade ? 1.0f : 0.0f;
	}
}
