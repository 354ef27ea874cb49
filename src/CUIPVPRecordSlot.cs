/*
 * Fills one duel record row with the opponent's name, level, rank and combat value, plus the rank
 * change when there is one.
 */
using UnityEngine;

public class CUIPVPRecordSlot : MonoBehaviour {
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLev;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelCombat;

    public GameObject m_objRankBoard;
    public UILabel m_uiLabelRankLerp;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetRecordInfo(CUIPVPRecord.ST_DuelRecord info)
    {
        m_uiLabelName.text = info.szEnemyName;
        m_uiLabelLev.text = "LV " + info.nEnemyLev;
        m_uiLabelRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + info.nEnemyRank;
        m_uiLabelCombat.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordCombat) + info.nEnemyCombat;
        // A change of zero hides the board. Otherwise the size of the change is shown without its
        // sign, so -5 and 5 both display 5.
        if (info.nRankLerp != 0)
        {
            NGUITools.SetActive(m_objRankBoard, true);
            m_uiLabelRankLerp.text = string.Empty + Mathf.Abs(info.nRankLerp);
        }
        else
        {
            NGUITools.SetActive(m_objRankBoard, false);
        }
    }
}
