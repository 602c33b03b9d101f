/*
 * Fits a camera to the screen's aspect ratio, using a 640x960 portrait layout as the reference.
 * OnPreRender calls UpdateCamera whenever the screen size changes. UpdateCamera compares
 * height/width with 960/640 = 1.5 and scales a UIViewport size, an orthographic size or a field of
 * view from values captured on first use. It then shifts the camera from its first-seen position
 * according to cameraOption. Because the base values are captured only once, repeated updates
 * never compound.
 */
using UnityEngine;

/// <summary>
/// 카메라 해상도 자동 조정.
/// </summary>
[AddComponentMenu( "GALNEVEX/UTIL/Camera Resolution" )]
public class CameraResolution : MonoBehaviour
{
    public enum CameraOption
    {
        UP,
        DOWN,
        LEFT,
        RIGHT,
        CENTER,     // 가운데
        WIDTH_BASE_CENTER,  // 가로기준으로 가운데
        WIDTH_BASE_UP
    }

    public const float DEFAULT_SCREEN_WIDTH = 640;
    public const float DEFAULT_SCREEN_HEIGHT = 960;

    public CameraOption cameraOption = CameraOption.CENTER;

    int m_screenWidth;
    int m_screenHeight;
    float m_defaultFov;
    float m_defaultOrthographicSize;
    float m_defaultViewportSize;
    Vector3 m_defaultPosition;
    bool m_hasDefaultPosition;

    float DefaultFov
    {
        get
        {
            // Zero means the value has not been captured yet.
            if( m_defaultFov == 0 )
                m_defaultFov = gameObject.camera.fieldOfView;

            return m_defaultFov;
        }
    }

    float DefaultOrthographicSize
    {
        get
        {
            if( m_defaultOrthographicSize == 0 )
                m_defaultOrthographicSize = gameObject.camera.orthographicSize;

            return m_defaultOrthographicSize;
        }
    }

    Vector3 DefaultPosition
    {
        get
        {
            // A flag is used instead of a zero test because the origin is a valid start position.
            if( !m_hasDefaultPosition )
            {
                m_defaultPosition = gameObject.transform.position;
                m_hasDefaultPosition = true;
            }

            return m_defaultPosition;
        }
    }

    void OnPreRender()
    {
        // Zero-sized screens are skipped because they would divide by zero in the ratio.
        if( Screen.width > 0 && Screen.height > 0 )
        {
            // The cached size starts at 0, so the first rendered frame always runs UpdateCamera.
            if( m_screenWidth != Screen.width || m_screenHeight != Screen.height )
            {
                UpdateCamera();

                m_screenWidth = Screen.width;
                m_screenHeight = Screen.height;
            }
        }
    }

    /// <summary>
    /// 가로 기준으로 카메라 사이즈 계산
    /// </summary>
    public void UpdateCamera()
    {
        useGUILayout = false;

        float fWidth = Screen.width;
        float fHeght = Screen.height;

        // 해상도 비율
        float fRatio = fHeght / fWidth;

        // 기본 해상도 비율
        float fDefaultRatio = DEFAULT_SCREEN_HEIGHT / DEFAULT_SCREEN_WIDTH;

        UIViewport viewport = GetComponent<UIViewport>();
        if( viewport != null )
        {
            if( m_defaultViewportSize == 0 )
                m_defaultViewportSize = viewport.fullSize;
            // The viewport is always scaled by the ratio. For example, a 1080x2160 screen gives
            // 2.0/1.5, so the viewport size grows by a third.
            viewport.fullSize = m_defaultViewportSize * ( fHeght / fWidth ) / fDefaultRatio;
        }
        else if( gameObject.camera.isOrthoGraphic )
        {
            float fDefaultSize = DefaultOrthographicSize;

            // The WIDTH_BASE options always scale, which keeps the visible width of the reference
            // layout. Other options scale only on screens taller than 2:3 and keep the default
            // size on wider ones, for example 1536x2048 with a ratio of 1.33.
            if( cameraOption == CameraOption.WIDTH_BASE_UP || cameraOption == CameraOption.WIDTH_BASE_CENTER || fDefaultRatio < fRatio )
            {
                gameObject.camera.orthographicSize = DefaultOrthographicSize * ( fRatio / fDefaultRatio );
            }
            else
            {
                gameObject.camera.orthographicSize = DefaultOrthographicSize;
            }

            float fSize = gameObject.camera.orthographicSize;
            // This is the sideways shift for LEFT and RIGHT. A ratio of 2.0 gives (2.0 - 1.5) *
            // 640 = 320 units, and the value is negative on screens wider than 2:3.
            float fWidthSize = ( fRatio * DEFAULT_SCREEN_WIDTH ) - ( fDefaultRatio * DEFAULT_SCREEN_WIDTH );

            Vector3 vPos = DefaultPosition;

            switch( cameraOption )
            {
                case CameraOption.UP:
                case CameraOption.WIDTH_BASE_UP:
                    // Moving down by the growth in half-height keeps the top edge where it was.
                    // DOWN mirrors this for the bottom edge.
                    vPos.y -= fSize - fDefaultSize;
                    break;
                case CameraOption.DOWN:
                    vPos.y += fSize - fDefaultSize;
                    break;
                case CameraOption.LEFT:
                    vPos.x -= fWidthSize;
                    break;
                case CameraOption.RIGHT:
                    vPos.x += fWidthSize;
                    break;
            }

            gameObject.transform.position = vPos;
        }
        else
        {
            if( cameraOption == CameraOption.WIDTH_BASE_UP || cameraOption == CameraOption.WIDTH_BASE_CENTER || fDefaultRatio < fRatio )
            {
                gameObject.camera.fieldOfView = DefaultFov * ( fRatio / fDefaultRatio );
            }
            else
            {
                gameObject.camera.fieldOfView = DefaultFov;
            }

            Vector3 vPos = DefaultPosition;

            // The new field of view is already set and is used as the divisor. A default of 60 at
            // ratio 2.0 becomes 80, so (2.0 - 1.5) * 960 / 80 = 6 units.
            float fHeghtSize = ( ( fRatio * DEFAULT_SCREEN_HEIGHT ) - ( fDefaultRatio * DEFAULT_SCREEN_HEIGHT ) ) / gameObject.camera.fieldOfView;
            float fWidthSize = ( ( fRatio * DEFAULT_SCREEN_WIDTH ) - ( fDefaultRatio * DEFAULT_SCREEN_WIDTH ) ) / gameObject.camera.fieldOfView;

            switch( cameraOption )
            {
                case CameraOption.UP:
                case CameraOption.WIDTH_BASE_UP:
                    vPos.y -= fHeghtSize;
                    break;
                case CameraOption.DOWN:
                    vPos.y += fHeghtSize;
                    break;
                case CameraOption.LEFT:
                    vPos.x -= fWidthSize;
                    break;
                case CameraOption.RIGHT:
                    vPos.x += fWidthSize;
                    break;
            }

            gameObject.transform.position = vPos;
        }
    }

    public static void UpdateAllCamera()
    {
        // Recomputes every active instance at once, bypassing the size-change check.
        CameraResolution[] cameraList = FindObjectsOfType( typeof( CameraResolution ) ) as CameraResolution[];
        foreach( CameraResolution cameraRes in cameraList )
        {
            cameraRes.UpdateCamera();
        }
    }
}
