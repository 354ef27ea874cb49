/*
 * Draws one guild battle record: the battle header, both guilds' names and levels, their win
 * counts, and a win, lose or draw marker.
 */
using UnityEngine;

public class CUIPVPGuildRecordSlot : MonoBehaviour {
    public UILabel m_uiLabelCurBattle;
    public UILabel m_uiLabelGuildAName;
    public UILabel m_uiLabelGuildALev;
    public UILabel m_uiLabelGuildBName;
    public UILabel m_uiLabelGuildBLev;
    public UILabel m_uiLabelGuildCurWin;

    /// Win Lose Draw
    public GameObject m_objWin;
    public GameObject m_objLose;
    public GameObject m_objDraw;
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetRecordInfo(CUIPVPGuildInfo.ST_PVPGuildRecord info)
    {
        m_uiLabelCurBattle.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurBattleInfo), info.nCurSeason, info.nCurRound, info.nCurBattle);
        m_uiLabelGuildAName.text = info.szGuildAName;
        m_uiLabelGuildALev.text = "LV " + info.nGuildALev;
        m_uiLabelGuildBName.text = info.szGuildBName;
        m_uiLabelGuildBLev.text = "LV " + info.nGuildBLev;
        // A's count comes first, so counts of 3 and 1 show as 3 : 1.
        m_uiLabelGuildCurWin.text = string.Empty + info.nGuildACurWin + " : " + info.nGuildBCurWin;

        // Each marker is on only for its own bWin value. Values 0 to 2 show exactly one marker,
        // and any other value shows none.
        NGUITools.SetActive(m_objWin, info.bWin == 1);
        NGUITools.SetActive(m_objLose, info.bWin == 0);
        NGUITools.SetActive(m_objDraw, info.bWin == 2);
    }
}
