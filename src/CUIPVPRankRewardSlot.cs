/*
 * Shows one reward table row: its starting rank in a formatted label, and four amounts.
 */
using UnityEngine;

public class CUIPVPRankRewardSlot : MonoBehaviour {

    public UILabel m_uiLabelRank;

    public UISprite[] m_uiIcon;
    public UILabel[] m_uiLabelCount;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Amounts go to indexes 0 to 3 as gold, money, soul and PVP point, so m_uiLabelCount needs
    /// four entries.
    /// </summary>
    public void SetRewardInfo(CTBLInfo.ST_PVPRankReward info)
    {
        m_uiLabelRank.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRewardRank), info.nMinRank);
        m_uiLabelCount[0].text = string.Empty + info.nGold;
        m_uiLabelCount[1].text = string.Empty + info.nMoney;
        m_uiLabelCount[2].text = string.Empty + info.nSoul;
        m_uiLabelCount[3].text = string.Empty + info.nPVPPoint;
    }
}
