/*
 * Scatters a set of cloud objects at random positions and facings, then plays an entry clip on
 * each. FirstZoomin places every cloud inside one rectangle spanned by two marker transforms.
 * Zoomout picks between two rectangles, chosen by the direction each cloud faces. Clear stops and
 * hides every cloud.
 */
using Defines;
using System;
using UnityEngine;

public class PanelCloud : MonoBehaviour
{
    public enum PlayType
    {
        FirstZoomin,
        Zoomout
    }

    [SerializeField] private CloudData[] cloudsData;
    [SerializeField] private Transform[] transZoomInArea;
    [SerializeField] private Transform[] transZoomOutArea;

    /// <summary>
    /// Each cloud gets a random facing, a random position between the chosen markers, and then its
    /// clip. The marker arrays must hold at least two entries for zoom-in and four for zoom-out.
    /// </summary>
    public void Play(PanelCloud.PlayType type)
    {
        Vector3 min, max;
        min = max = Vector3.zero;
        string aniName = null;
        Vector3 randPos = Vector3.zero;
        Vector3 localScale;
        // This holds the facing of the previous cloud: -1 for none yet, 1 for right, 0 for left.
        // It biases the next pick.
        int lastRightbCode = -1;
        for (int i = 0, imax = cloudsData.Length; i < imax; ++i)
        {
            Transform trTarget = cloudsData[i].objRoot.transform;

            switch (type)
            {
                case PanelCloud.PlayType.FirstZoomin:
                    {
                        min = transZoomInArea[0].localPosition;
                        max = transZoomInArea[1].localPosition;
                        aniName = "CloudStart";
                        localScale = trTarget.localScale;
                        // Random.Range on ints excludes its maximum. The first cloud draws from
                        // 0..2, so it faces right with a 2/3 chance. After a right-facing cloud
                        // the range is 0..0, so the next cloud always faces left. After a
                        // left-facing cloud the draw is 0 or 1, an even chance.
                        if(UnityEngine.Random.Range(0, 2 - lastRightbCode) > 0)
                        {
                            lastRightbCode = 1;
                            // Only the sign of the x scale is changed, so each cloud keeps its
                            // authored size.
                            localScale.x = Mathf.Abs(localScale.x);
                        }
                        else
                        {
                            lastRightbCode = 0;
                            localScale.x = -Mathf.Abs(localScale.x);
                        }
                        trTarget.localScale = localScale;
                    }
                    break;
                case PanelCloud.PlayType.Zoomout:
                    {
                        localScale = trTarget.localScale;
                        if (UnityEngine.Random.Range(0, 2 - lastRightbCode) > 0)
                        {
                            lastRightbCode = 1;
                            localScale.x = Mathf.Abs(localScale.x);
                            // Right-facing clouds use markers 0 and 1. Left-facing clouds use
                            // markers 2 and 3.
                            min = transZoomOutArea[0].localPosition;
                            max = transZoomOutArea[1].localPosition;
                        }
                        else
                        {
                            lastRightbCode = 0;
                            localScale.x = -Mathf.Abs(localScale.x);
                            min = transZoomOutArea[2].localPosition;
                            max = transZoomOutArea[3].localPosition;
                        }
                        trTarget.localScale = localScale;
                        aniName = "Cloud";
                    }
                    break;
            }
            // The z position stays 0 because randPos.z is never set.
            randPos.x = UnityEngine.Random.Range(min.x, max.x);
            randPos.y = UnityEngine.Random.Range(min.y, max.y);
            trTarget.localPosition = randPos;

            cloudsData[i].objRoot.SetActive(true);
            ActiveAnimation.Play(cloudsData[i].ani, aniName, AnimationOrTween.Direction.Forward);
        }
    }

    public void Clear()
    {
        for(int i = 0, imax = cloudsData.Length; i < imax; ++i)
        {
            // Stopping the clip before hiding the cloud leaves no animation running, so the next
            // Play starts the clip from the beginning.
            cloudsData[i].ani.Stop();
            cloudsData[i].objRoot.SetActive(false);
        }
    }

    /// <summary>
    /// This class pairs each cloud's root object with the Animation that moves it. It is
    /// serializable so it can be filled in the inspector.
    /// </summary>
    [Serializable]
    public class CloudData
    {
        public GameObject objRoot;
        public Animation ani;
    }
}
