/*
 * One challenger slot in the arena panel. SetRankInfo stores an entry and draws its rank, name and
 * level. Clicking the slot requests that opponent's army, and the duel button sends a duel request
 * after local checks.
 */
using UnityEngine;
using System;

public class CUIPVPChallenger : MonoBehaviour
{
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLev;
    public UIImageButton m_uiButtonDuel;

    /// <summary>
    /// Set only by SetRankInfo; both click handlers read its nId and nArmyID, so the slot needs an
    /// entry before it is clicked.
    /// </summary>
    protected CUIPVP.ST_PlayerRankInfo m_info;

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnClickSlot;
        UIEventListener.Get(m_uiButtonDuel.gameObject).onClick = OnClickDuel;
    }

    void Update()
    {

    }

    public void SetRankInfo(CUIPVP.ST_PlayerRankInfo info)
    {
        m_info = info;
        m_uiLabelRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) +"\r\n"+ info.nRank;
		m_uiLabelName.text = ""+info.szName;
        m_uiLabelLev.text = "LV " + info.nLev;
    }

    void OnClickDuel(GameObject go)
    {
        CSGMediaPlayer.Click();
        // The checks run in order, used-up duel count first and then active cooldown; each one
        // shows a screen message and sends nothing.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelnum) >= GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM))
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPNoDuelNum));
            return;
        }

        CCoolDown cd = CCoolDownMgr.Inst.Get((int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP);
        if (cd.m_bActive)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDuelInCD));
            return;
        }
        // A pcount of 0 is reported to analytics as the first PVP before the duel request goes
        // out.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.pcount)==0)
            ProjectAnalytics.TheFirstDone(ProjectAnalytics.TheFirstType.PVP);
        CTMsg msg = new CTMsg("MsgDuelEvent");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_Duel);
		msg.SetInt("ID_A", m_info.nId);
        msg.SetInt("ID_B", m_info.nArmyID);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnClickSlot(GameObject go)
    {
        UIWaitMgr.WaitTime(null, 0, 20f);
        CTMsg msg = new CTMsg("MsgDuelEvent");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_EnemyArmy);
        msg.SetInt("ID_A", m_info.nId);
        msg.SetInt("ID_B", m_info.nArmyID);
        CTMsgProc.Instance.SendTMsg(msg);
    }
}
