/*
 * Drives one navigation button for an area. Show sets the localized area name and then fills the
 * completion percentage, the star fill, the colour-coded button sprite and the number sprite. A
 * click on the button asks AreaManager to move to this area. Stars are summed over every unlocked
 * stage with no early stop, unlike the map marker's count.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldNavContent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_btnCountryNav;
    [SerializeField]
    private UILabel m_strCoutry;
    [SerializeField]
    private UISprite m_spriteNumber;
    [SerializeField]
    private UILabel m_strArchieveRatio;
    [SerializeField]
    private UISprite m_spriteStar;
    [SerializeField]
    private UISprite m_spriteButton;

    public int areaID;
    public int tempID = 0;

    void Awake()
    {
        CommonDefine.AddClickEventListener(m_btnCountryNav, onClick);
    }

    public void Show()
    {
        m_strCoutry.text = Localization.instance.Get(InfoManager.Instance.GetAreaData(areaID).name);
        calculateStarCount();
    }

    void calculateStarCount()
    {
        int areaGainedStar = 0;
        int tempStarCount = 0;
        List<StageData> mapDataList = InfoManager.Instance.GetStages(areaID);
        foreach (var data in mapDataList)
        {
            if (data == null || data.is_locked) continue;
            tempStarCount = AccountManager.Instance.GetGainedStar(data.id, false);
            if(tempStarCount > 0)
            {
                areaGainedStar = areaGainedStar + tempStarCount;
            }
        }

        // When no stage stars are counted, the stored per-area total is used instead; TryGetValue
        // leaves zero when the area has no entry.
        if(areaGainedStar == 0)
        {
            AccountManager.Instance.dicAreaGainedStar.TryGetValue(areaID, out areaGainedStar);            
        }

        int totalAreaSatrCount = InfoManager.Instance.GetStages(areaID).FindAll(x=> { return !x.is_locked; }).Count * 3;
        // Integer percentage, truncated and clamped to 0..100: 7 of 12 stars gives 700 / 12 = 58%,
        // and an area with no unlocked stages shows 0%.
        int ratio = totalAreaSatrCount > 0 ? Mathf.Clamp(areaGainedStar * 100 / totalAreaSatrCount, 0, 100) : 0;
        
        m_strArchieveRatio.text = ratio+"%";
        m_strArchieveRatio.gameObject.SetActive(true);
        // The fill uses the exact fraction, so 7 of 12 gives about 0.583 while the label shows
        // 58%.
        m_spriteStar.fillAmount = totalAreaSatrCount > 0 ? (float)areaGainedStar / (float)totalAreaSatrCount : 0f;

        tempID = areaID + 1;

        // areaID must be a valid index or key into colorIndex.
        m_spriteButton.spriteName = "navigation_area_btn" + PanelPopupWorldMap.colorIndex[areaID];
        m_spriteButton.gameObject.SetActive(true);

        // Number sprites are one-based: area 0 uses navigation_number1.
        m_spriteNumber.spriteName = "navigation_number" + (areaID + 1);
        m_spriteNumber.gameObject.SetActive(true);
    }

    void onClick(GameObject go)
    {
        // Only clicks from this button's own GameObject move the map.
        if (go == m_btnCountryNav)
        {
            AreaManager.Instance.MoveAreaByID(areaID);
        }
    }
}
