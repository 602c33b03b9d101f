/*
 * Shows and closes a popup panel using legacy animation clips, with hooks for subclasses. In
 * activates the panel and plays inAnimation forward. Out plays outAnimation forward, or
 * inAnimation backwards when none is set, and marks the panel as closing. Update then calls OutNow
 * once CheckOutEnd sees the animation has stopped, which deactivates the object. Focus and
 * LostFocus can park the panel at hidePosition instead of deactivating it. The Animation
 * component, parent camera type and parent anchor side are each looked up once and cached.
 */
using UnityEngine;

/// <summary>
/// in, out 이 되는 팝업 패널
/// </summary>
[AddComponentMenu( "GALNEVEX/UI/PopupPanel" )]
public class UIPopupPanel : MonoBehaviourObject
{
    public AnimationClip inAnimation;
    public AnimationClip outAnimation;
    public bool isAutomaticallyOut = false;            // 애니메이션 끝나면 자동으로 꺼질지
    public Animation animationObject;

    public bool isLostFocusHide = false;
    /// <summary>
    /// Local position used to park the panel out of view while it has lost focus.
    /// </summary>
    public Vector3 hidePosition = new Vector3( -100000f, 0, 0 );

    bool m_isIn = false;
    bool m_isFirstOut = false;
    protected bool m_isOut = false;
    bool m_isAnimationCheck = false;
    bool m_isCameraCheck = false;
    bool m_isIn3DCamera = false;
    bool m_isFocus = false;
    bool m_isHide = false;
    bool m_isAnchorCheck = false;

    ActiveAnimation m_currentAnimation = null;

    Vector3 m_lastHidePosition = Vector3.zero;
    UIAnchor.Side m_anchorSide = UIAnchor.Side.Center;

    void Update()
    {
        // With no animation playing, or none at all, the panel closes on the first frame after
        // Out.
        if( m_isOut && CheckOutEnd() )
        {
            OutNow();
        }

        OnUpdate();
    }

    void OnDisable()
    {
        // Hide Animation 까지 종료하는 구조라 OnDisable 에서 stop 하면 hide animation 이 안됨.
    }

    public void In()
    {
        StartPanel();
        PlayAnimation( inAnimation, true );
        // With isAutomaticallyOut set, the panel closes by itself once the in animation ends.
        m_isOut = isAutomaticallyOut;

        // isFirstCall is true only on the first In or BackIn, because m_isIn is never cleared.
        OnIn( !m_isIn );
        m_isIn = true;
        m_isFocus = true;
    }

    public void BackIn()
    {
        StartPanel();
        // Plays the out clip backwards, so returning to a panel mirrors how it left. Unlike In, it
        // leaves m_isOut and focus as they were.
        PlayAnimation( outAnimation, false );
        OnIn( !m_isIn );
        m_isIn = true;
    }

    public void Out()
    {
        Out( false );
    }

    // isFirstOut : 외부에 처음으로 요청한 Out 인지..
    public void Out( bool isFirstOut )
    {
        // Out on an inactive panel does nothing and does not call OnOutStart.
        if( _activeSelf == false )
            return;

        if( outAnimation == null )
        {
            // outAnimation 이 없으면 inAnimation 을 반대로 진행
            PlayAnimation( inAnimation, false );
        }
        else
            PlayAnimation( outAnimation, true );

        m_isOut = true;
        m_isFirstOut = isFirstOut;

        OnOutStart();
    }

    /// <summary>
    /// Skips the animation wait. Deactivation stops Update, so no further close checks run.
    /// </summary>
    public void OutNow()
    {
        OnOut();
        StopPanel();
    }

    public void Focus()
    {
        RestoreHide();

        OnFocus();

        m_isFocus = true;
    }

    public void LostFocus()
    {
        Hide();

        OnLostFocus();

        m_isFocus = false;
    }

    void StartPanel()
    {
        SetActive( true );

        if( m_isHide )
        {
            RestoreHide();
        }
    }

    void StopPanel()
    {
        m_isOut = false;
        m_isFirstOut = false;
        SetActive( false );
    }

    /// <summary>
    /// Virtual so a subclass can keep the panel open past its animation.
    /// </summary>
    protected virtual bool CheckOutEnd()
    {
        if( m_currentAnimation == null || ( m_currentAnimation != null && m_currentAnimation.isPlaying == false ) )
        {
            return true;
        }

        return false;
    }

    protected void AttachClip( GameObject target, AnimationClip clip )
    {
        if( clip == null )
            return;

        // 애니메이션이 있는지 체크
        Animation anim = target.GetComponent<Animation>();
        if( anim == null )
        {
            anim = target.AddComponent<Animation>();
        }

        // Clips are keyed by name, so a different clip with an already registered name is not
        // added, and that name keeps playing the registered clip.
        if( anim.GetClip( clip.name ) == false )
        {
            anim.AddClip( clip, clip.name );
        }
    }

    void PlayAnimation( AnimationClip ani_clip, bool is_forward )
    {
        Animation ani = AnimationObject;
        if( ani == null || ani_clip == null )
        {
            m_currentAnimation = null;
            return;
        }

        // 애니메이션이 있는지 체크
        AttachClip( ani.gameObject, ani_clip );

        // nguitools 의 Tween 을 그대로 사용할 수 가없어서 약간 수정
        AnimationOrTween.Direction vDirection = is_forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse;
        m_currentAnimation = ActiveAnimation.Play( ani, ani_clip.name, vDirection );
    }

    // 한번만 계산
    void AnimationCheck()
    {
        if( m_isAnimationCheck )
            return;

        // Falls back to this object's own Animation. The result is cached, so an Animation added
        // later is not picked up here.
        if( animationObject == null )
        {
            animationObject = _animation;
        }

        m_isAnimationCheck = true;
    }

    void CameraCheck()
    {
        if( m_isCameraCheck )
            return;

        Camera cameraObj = NGUITools.FindInParents<Camera>( _gameObject );
        // No camera among the parents counts as 3D; otherwise only a perspective camera counts as
        // 3D.
        if( cameraObj == null )
        {
            // 상위에 카메라가 없으면 기본이 3D 카메라
            m_isIn3DCamera = true;
        }
        else
        {
            m_isIn3DCamera = !cameraObj.isOrthoGraphic;
        }

        m_isCameraCheck = true;
    }

    void AnchorCheck()
    {
        if( m_isAnchorCheck )
            return;

        UIAnchor anchorObj = NGUITools.FindInParents<UIAnchor>( _gameObject );
        if( anchorObj == null )
        {
            m_anchorSide = UIAnchor.Side.Center;
        }
        else
        {
            m_anchorSide = anchorObj.side;
        }

        m_isAnchorCheck = true;
    }

    void Hide()
    {
        // The m_isHide check stops a second Hide from overwriting the saved position with
        // hidePosition.
        if( m_isHide == false && isLostFocusHide )
        {
            m_lastHidePosition = _localPosition;
            _localPosition = hidePosition;

            m_isHide = true;
        }
    }

    void RestoreHide()
    {
        if( m_isHide && isLostFocusHide )
        {
            _localPosition = m_lastHidePosition;

            m_isHide = false;
        }
    }

    // 상속받아서 사용할 함수..
    protected virtual void OnUpdate() { }
    protected virtual void OnIn( bool isFirstCall ) { }
    protected virtual void OnOutStart() { }
    protected virtual void OnOut() { }
    protected virtual void OnFocus() { }
    protected virtual void OnLostFocus() { }

    public bool IsIn3DCamera
    {
        get
        {
            CameraCheck();
            return m_isIn3DCamera;
        }
    }

    public bool IsFirstOut
    {
        get
        {
            return m_isFirstOut;
        }
    }

    public bool IsInOrOutAnimationPlaying
    {
        get
        {
            if( m_currentAnimation != null && m_currentAnimation.isPlaying )
                return true;

            return false;
        }
    }

    public bool IsStopAnimation
    {
        get
        {
            // True when the panel is shown and idle: active, with no in or out animation running,
            // and not closing.
            if( _activeSelf && IsInOrOutAnimationPlaying == false && m_isOut == false )
            {
                return true;
            }

            return false;
        }
    }

    public bool IsFocus
    {
        get
        {
            return m_isFocus;
        }
    }

    public UIAnchor.Side AnchorSide
    {
        get
        {
            AnchorCheck();
            return m_anchorSide;
        }
    }

    public Animation AnimationObject
    {
        get
        {
            AnimationCheck();
            return animationObject;
        }
    }
}
