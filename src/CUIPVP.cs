/*
 * Arena panel that shows the player's name, level, rank, combat power and remaining duels, plus
 * one challenger per slot. Challenger data enters through SetChallengerList and is drawn by
 * RefreshPlayerChallengeList. When the panel becomes visible it redraws the slots and sends a
 * MsgDuelEvent challenger-list request if the list is empty; hiding it clears the list, so the
 * next opening asks again. Update recomputes bDuelCD and the refresh labels every frame, and
 * OnClickRefresh reads that flag to choose between a message box and a new request. OnLoadComplete
 * draws the player info and registers it for player and duel-count changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CUIPVP : IMonoUIBase
{
    /// <summary>
    /// One challenger entry as the panel stores and draws it; the challenger slot sends nId and
    /// nArmyID as ID_A and ID_B in its duel and army requests.
    /// </summary>
    public class ST_PlayerRankInfo
    {
        public enum EM_RANKTYPE
        {
            EM_RANKTYPE_Player = 0,
            EM_RANKTYPE_Robot = 1,
        }
        public int nId;
        public int nLev;
        public int nArmyID;
        public int nRank;
        public int nHisRank;
        public int nRankTrend;
        public int nRankLerp;
        public int nCombat;
        public EM_RANKTYPE emType;
        public string szName;
    }

    public UILabel m_uiLabelName;
    public UILabel m_uiLabelLev;
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelRefresh;
    public UILabel m_uiLabelCDTime;
    public UILabel m_uiLabelPKCount;
    public UILabel m_uiLabelCombat;
    public UIImageButton m_uiButtonRefresh;
    public UIImageButton m_uiButtonRank;
    public UIImageButton m_uiButtonRecord;
    public UIButton m_uiButtonPvPShop;
	public UIButton m_uiButtonClose;
    public UIImageButton m_uiButtonReward;
    public CUIPVPChallenger[] m_uiChallengers;

    /// <summary>
    /// Filled by SetChallengerList and emptied on hide; its count decides how many slots are shown.
    /// </summary>
    public List<ST_PlayerRankInfo> m_listCurChallenger = new List<ST_PlayerRankInfo>();

    /// <summary>
    /// Set each frame by Update; it is true only while duels remain and the duel cooldown is
    /// active.
    /// </summary>
    bool bDuelCD = false;

    void Start()
    {
        // Assigning with = replaces any earlier click handler on these buttons, while += below
        // adds to the existing ones.
        UIEventListener.Get(m_uiButtonRank.gameObject).onClick = OnClickRank;
        UIEventListener.Get(m_uiButtonRecord.gameObject).onClick = OnClickRecord;
		UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;

        UIEventListener.Get(m_uiButtonRefresh.gameObject).onClick += OnClickRefresh;
        UIEventListener.Get(m_uiButtonPvPShop.gameObject).onClick += OnClickPvPShop;
        UIEventListener.Get(m_uiButtonReward.gameObject).onClick = OnClickReward;

        m_uiLabelRefresh.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefresh);
    }

    void Update()
    {
        // Three label states: duels used up; duels left but the cooldown running, with its
        // remaining time; or ready. With a limit of 5, a duelnum of 5 gives the used-up text, and
        // a duelnum of 3 during cooldown shows the cooldown time.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelnum) < GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM))
        {
            CCoolDown cd = CCoolDownMgr.Inst.Get((int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP);
            if (cd.m_bActive)
            {
                bDuelCD = true;
                m_uiLabelRefresh.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefreshCD);
                m_uiLabelCDTime.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPColdTime) + " " + UIHelpVars.GetLastTimeContent((int)(cd.GetLeftTime()));
            }
            else
            {
                bDuelCD = false;
                m_uiLabelRefresh.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefresh);
                m_uiLabelCDTime.text = string.Empty;
            }
        }
        else
        {
            bDuelCD = false;
            m_uiLabelRefresh.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefreshDuelNum);
            m_uiLabelCDTime.text = string.Empty;
        }
    }

    public void RefreshPlayerBaseInfo()
    {
        m_uiLabelName.text = CPlayer.Instance.m_info.szName;
        m_uiLabelLev.text = "LV "+CPlayer.Instance.m_info.nLev;
        m_uiLabelRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPPlayerRank) + "\r\n" + CPlayer.Instance.m_info.nRank;
        CArmy mArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        int nNum = mArmy.GetCharNumByType(CArmy.EM_FormationType.EM_FormationType_PVP);
        // Combat power comes from CFightingForce and is truncated to int for display.
        m_uiLabelCombat.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordCombat) + "\r\n" + (int)CFightingForce.GetInstance().CalcFightingForce(null);
    }

    /// <summary>
    /// The parameter is not read; the remaining count is recomputed from the player attribute, so a
    /// limit of 5 and a duelnum of 2 shows 3/5. Its signature matches the AttachDlg callback in
    /// OnLoadComplete.
    /// </summary>
    public void RefreshPlayerDuelInfo(double fValue)
    {
        int nLeftNum = GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM) - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelnum);
        m_uiLabelPKCount.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDuelNum) + nLeftNum + "/" + GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM);
    }

    public void RefreshPlayerChallengeList()
    {
        int nCount = m_listCurChallenger.Count;
        // Walks the slots, not the list: with 3 slots and 2 entries, slots 0 and 1 show entries
        // and slot 2 is hidden, and entries past the last slot are not drawn.
        for (int i = 0; i < m_uiChallengers.Length; i++)
        {
            if (i >= nCount)
            {
                NGUITools.SetActive(m_uiChallengers[i].gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_uiChallengers[i].gameObject, true);
                m_uiChallengers[i].SetRankInfo(m_listCurChallenger[i]);
            }
        }
    }

    /// <summary>
    /// Replaces the stored list without redrawing; RefreshPlayerChallengeList must run afterwards
    /// for the slots to change.
    /// </summary>
    public void SetChallengerList(ST_PlayerRankInfo[] stInfo)
    {
        m_listCurChallenger.Clear();
        for (int i = 0; i < stInfo.Length; i++)
        {
            m_listCurChallenger.Add(stInfo[i]);
        }
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            RefreshPlayerChallengeList();
            // Only an empty list triggers a server request; a list set before showing is drawn as
            // it is.
            if (m_listCurChallenger.Count <= 0)
            {
                CTMsg msg = new CTMsg("MsgDuelEvent");
                msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_ChallengerList);
                CTMsgProc.Instance.SendTMsg(msg);
            }
        }
        else
        {
            // Clearing on hide makes the next show find an empty list and request a fresh one.
            m_listCurChallenger.Clear();
        }
    }

    public override void OnLoadComplete(object data)
    {
        RefreshPlayerBaseInfo();
        RefreshPlayerDuelInfo(0);
        // Registers both refreshers so that later base-info and duel-count changes redraw the
        // labels.
        CPlayer.Instance.RegisterBaseInfoChgDel(RefreshPlayerBaseInfo);
        CPlayer.Instance.AttachDlg(EM_ATTR_DEFINE.duelnum, RefreshPlayerDuelInfo);
    }

    void OnClickRank(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRank);
    }

    void OnClickRecord(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRecord);
    }

    void OnClickReward(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRankReward);
    }

    void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVP, false);
    }

    void OnClickRefresh(GameObject go)
    {
        CSGMediaPlayer.Click();
        // Mirrors Update's states: being out of duels or in cooldown shows a message box, and
        // otherwise a new challenger list is requested. bDuelCD holds the value from the last
        // Update.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelnum) < GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM))
        {
            if (bDuelCD)
            {
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PVPCDRefresh, string.Empty, string.Empty);
            }
            else
            {
                CTMsg msg = new CTMsg("MsgDuelEvent");
                msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_ChallengerList);
                CTMsgProc.Instance.SendTMsg(msg);
            }
        }
        else
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PVPDuelNumRefresh, string.Empty, string.Empty);
        }
    }

    void OnClickPvPShop(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPShop);
    }
}
