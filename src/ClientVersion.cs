using System;

/// <summary>
/// 버전 정보 헤더.
/// </summary>

public class ClientVersion
{
    /// <summary>
    /// Sent as the ver field in the Qbox query string.
    /// </summary>
    private const int mVersion = 10000;
    public static int Version { get { return mVersion; } }

    /// <summary>
    /// Real is 0, and the other members follow in declaration order.
    /// </summary>
    public enum ServerType
    {
        Real = 0,       // 정식 서버
        Review,         // 리뷰 서버
        Test,           // 테스트 서버
    }
}
