/*
 * Shows one player in the ranking list: rank, name, level and combat value.
 */
using UnityEngine;

public class CUIPVPRankSlot : MonoBehaviour {

    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLev;
    public UILabel m_uiLabelCombat;
    // Use this for initialization
    void Start ()
    {
        // The handler is attached to the slot's own GameObject, so a click anywhere on the row
        // reaches OnClickSlot.
        UIEventListener.Get(this.gameObject).onClick = OnClickSlot;
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetRankInfo(CUIPVP.ST_PlayerRankInfo info)
    {
        m_uiLabelRank.text = string.Empty + info.nRank;
        m_uiLabelName.text = string.Empty + info.szName;
        m_uiLabelLev.text = "LV " + info.nLev;
        // The combat label reuses the record screen's combat prefix text.
        m_uiLabelCombat.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordCombat)  + info.nCombat;
    }

    private void OnClickSlot(GameObject go)
    {
        // CHALLENGE Button = other Panel.
    }
}
