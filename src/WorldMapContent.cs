/*
 * Places an area marker on the world map from a stored "x,y" grid coordinate and shows a gold star
 * when the area's stars reach the full count. Show reads the coordinate through
 * CommonDefine.ExternValue, converts grid units to a local position, activates the object and then
 * calls UpdateInfo. UpdateInfo sums stars over the area's unlocked stages, falling back to
 * AccountManager's per-area total when that sum is zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMapContent : MonoBehaviour {

    private const int gridSizeConstant = 10;

    [SerializeField]
    private GameObject m_starArchived;
    public int m_areaID;
    private ContentCoord m_coord;

    void Awake()
    {
        m_starArchived.SetActive(false);
        m_coord.x = 0;
        m_coord.y = 0;
    }

    public void Show()
    {
        int defaultValue = 0;
        string ExternKey = "AreaCoord_" + m_areaID;
        string j = CommonDefine.ExternValue.Get(ExternKey, defaultValue);
        // A null or empty result, or one equal to the key itself, is treated as having no
        // coordinate, and the marker is left untouched.
        if (!string.IsNullOrEmpty(j) && !string.Equals(j, ExternKey))
        {
            // Needs at least two comma-separated numbers; fewer parts or non-numeric text throws.
            string[] coords_str = j.Split(',');
            m_coord.x = float.Parse(coords_str[0]);
            m_coord.y = float.Parse(coords_str[1]);
            // Maps grid cell n to the cell centre at 10 units per cell: 3 gives 25, -2 gives -15,
            // and 0 gives 5.
            m_coord.x = m_coord.x > 0 ? m_coord.x * gridSizeConstant - gridSizeConstant / 2 : m_coord.x * gridSizeConstant + gridSizeConstant / 2;
            m_coord.y = m_coord.y > 0 ? m_coord.y * gridSizeConstant - gridSizeConstant / 2 : m_coord.y * gridSizeConstant + gridSizeConstant / 2;
            gameObject.transform.localPosition = new Vector3(m_coord.x, m_coord.y, gameObject.transform.localPosition.z);
            gameObject.SetActive(true);
            UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        int areaGainedStar = 0;
        int tempStarCount = 0;
        List<StageData> mapDataList = InfoManager.Instance.GetStages(m_areaID);
        // The scan stops after the first unlocked stage with fewer than three stars, so only a
        // leading run of fully starred stages plus that one stage is counted.
        foreach (var data in mapDataList)
        {
            if (data == null || data.is_locked) continue;
            tempStarCount = AccountManager.Instance.GetGainedStar(data.id, false);
            if (tempStarCount > 0)
            {
                areaGainedStar = areaGainedStar + tempStarCount;
            }
            if (tempStarCount < 3)
            {
                break;
            }
        }

        // TryGetValue leaves zero when the area has no stored total.
        if(areaGainedStar == 0)
        {
           AccountManager.Instance.dicAreaGainedStar.TryGetValue(m_areaID, out areaGainedStar);
        }

        bool goldStarIcon = false;
        if (areaGainedStar > 0)
        {
            // Each unlocked stage is worth three stars, and the gold icon shows only when the
            // gained count reaches that total, e.g. 12 for four unlocked stages.
            int totalAreaSatrCount = InfoManager.Instance.GetStages(m_areaID).FindAll(x => { return !x.is_locked; }).Count * 3;
            int ratio = totalAreaSatrCount > 0 ? Mathf.Clamp(areaGainedStar * 100 / totalAreaSatrCount, 0, 100) : 0;
            if (ratio >= 100)
            {
                goldStarIcon = true;
            }
        }
        m_starArchived.SetActive(goldStarIcon);
    }
}
