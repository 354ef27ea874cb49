/*
 * Fills one row of the guild ranking from the CGuildMgr.ST_GuildInfo that
 * CUIPVPGuildInfo.InitRankList builds.
 */
using UnityEngine;

public class CUIPVPGuildRankSlot : MonoBehaviour {
    public UILabel m_uiLabelID;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLv;
    public UILabel m_uiLabelPoint;
    public UILabel m_uiLabelWinNum;

    public UISprite m_uiSpriteIcon;
    // Use this for initialization
    void Start ()
    {
    }

    void Update ()
    {
    }

    public void InitInfo(CGuildMgr.ST_GuildInfo info)
    {
        m_uiLabelID.text = "ID：" + info.nGuildID;
        m_uiLabelRank.text = string.Empty + info.nRank;
        // The name is wrapped in angle brackets, so Foo shows as <Foo>.
        m_uiLabelName.text = "<" + info.strName + ">";
        m_uiLabelLv.text = "LV " + info.nLev;
        m_uiLabelPoint.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildPoint) + info.nIntegral;
        m_uiLabelWinNum.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildAllWin) + info.nAllPoint;
        // nIconID is used directly as an index into CUIAlliance.IconList, so it must fall inside
        // that list's range.
        m_uiSpriteIcon.spriteName = CUIAlliance.IconList[info.nIconID];
    }
}
