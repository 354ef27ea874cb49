/*
 * Shows the guild PVP info window with three tabs: a guild ranking, the rules with the player's
 * guild reward, and a battle record list. The tab buttons go through SwitchType. It shows the
 * chosen tab's panels, disables that tab's button and, for the rank and record tabs, sends a
 * MsgDuelEventGuild request. The replies are drawn by InitRankList and RefreshRecords. Battle
 * records sit in a static list that SetRecordInfo fills whether or not a window exists, so
 * RefreshRecords only draws what has already been stored. The rule tab sends no request and is
 * filled from the local guild and the reward table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Client will Tmsg : {Svr to get the Rank List}
/// 战斗会预显示、排名信息、战斗记录、排名奖励。
/// </summary>
///
public class CUIPVPGuildInfo : IMonoUIBase {

    /// <summary>
    /// Tab selector; SwitchType stores the current value in m_emType.
    /// </summary>
    public enum EM_INFOTYPE
    {
        EM_TYPE_Rank,
        EM_TYPE_Rule,
        EM_TYPE_Record,
    }
    /// <summary>
    /// The rank tab is made of several panels, so SwitchType turns all of them on or off together.
    /// </summary>
    public UIPanel[] m_uiPanelRank;
    public UIPanel m_uiPanelRule;
    public UIPanel m_uiPanelRecord;

    public UIImageButton m_uiBtnRank;
    public UIImageButton m_uiBtnRule;
    public UIImageButton m_uiBtnRecord;
    public UIButton m_uiBtnClose;

    /// 排名
    public UIGrid m_uiGridRankList;
    public UIScrollView m_uiScrollRank;
    public CUICommonRoot m_objRankRoot;
    public UILabel m_uiLabelCurGuildPVP;

    /// 规则
    public UILabel m_uiLabelMoney;
    public UILabel m_uiLabelGold;
    public UILabel m_uiLabelSoul;
    public UILabel m_uiLabelPVPPoint;
    public UILabel m_uiLabelRuleDes;
    public UILabel m_uiLabelCurRank;
    public UILabel m_uiLabelRewardInfo;

    /// 战况
    public CUICommonRoot m_objRecordRoot;
    public UIGrid m_uiGridRecords;
    public UIScrollView m_uiScrollRecords;
    /// <summary>
    /// Static, so records added through SetRecordInfo outlive any one window and are shared by all
    /// instances; RefreshRecords sorts it in place.
    /// </summary>
    public static List<ST_PVPGuildRecord> m_listRecords = new List<ST_PVPGuildRecord>();

    /// 内部变量
    protected EM_INFOTYPE m_emType;



    void Start () {
        UIEventListener.Get(m_uiBtnRank.gameObject).onClick = OnClickRank;
        UIEventListener.Get(m_uiBtnRule.gameObject).onClick = OnClickRule;
        UIEventListener.Get(m_uiBtnRecord.gameObject).onClick = OnClickRecord;
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClickClose;
	}


	void Update () {
	


	}

    #region UI Action
    /// <summary>
    /// Each case makes only the chosen tab's panels active and leaves that tab's button disabled
    /// while the other two are enabled, so the current tab cannot be clicked again. The rank and
    /// record cases send a request tagged with the matching ENUM_DuelEventGuild type and then call
    /// UIWaitMgr.WaitTime while the answer is pending. The rule case fills its labels at once
    /// through InitRuleShow.
    /// </summary>
    public void SwitchType(EM_INFOTYPE emType)
    {
        m_emType = emType;
        switch (m_emType)
        {
            case EM_INFOTYPE.EM_TYPE_Rank:
                foreach (var panel in m_uiPanelRank)
                {
                    NGUITools.SetActive(panel.gameObject , true);
                }
                NGUITools.SetActive(m_uiPanelRule.gameObject, false);
                NGUITools.SetActive(m_uiPanelRecord.gameObject, false);
                m_uiBtnRank.isEnabled = false;
                m_uiBtnRule.isEnabled = true;
                m_uiBtnRecord.isEnabled = true;
                /// Fetch Rank List
                CTMsg msgRank = new CTMsg("MsgDuelEventGuild");
                msgRank.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RankList);
                CTMsgProc.Instance.SendTMsg(msgRank);
                UIWaitMgr.WaitTime(null, 0.0f, 20.0f);
                break;
            case EM_INFOTYPE.EM_TYPE_Rule:
                foreach (var panel in m_uiPanelRank)
                {
                    NGUITools.SetActive(panel.gameObject, false);
                }
                NGUITools.SetActive(m_uiPanelRule.gameObject, true);
                NGUITools.SetActive(m_uiPanelRecord.gameObject, false);
                m_uiBtnRank.isEnabled = true;
                m_uiBtnRule.isEnabled = false;
                m_uiBtnRecord.isEnabled = true;
                InitRuleShow();
                break;
            case EM_INFOTYPE.EM_TYPE_Record:
                foreach (var panel in m_uiPanelRank)
                {
                    NGUITools.SetActive(panel.gameObject, false);
                }
                NGUITools.SetActive(m_uiPanelRule.gameObject, false);
                NGUITools.SetActive(m_uiPanelRecord.gameObject, true);
                m_uiBtnRank.isEnabled = true;
                m_uiBtnRule.isEnabled = true;
                m_uiBtnRecord.isEnabled = false;
                CTMsg msgRecord = new CTMsg("MsgDuelEventGuild");
                msgRecord.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RecordList);
                CTMsgProc.Instance.SendTMsg(msgRecord);
                UIWaitMgr.WaitTime(null, 0.0f, 20.0f);
                break;
        }
    }

    /// <summary>
    /// Rebuilds the rank grid from a reply message. nCount gives the number of entries, and entry i
    /// is read from keys of the form stRankInfo[i].field, so with nCount 2 the keys
    /// stRankInfo[0].Id through stRankInfo[1].szName are read. The message's nPoint goes into
    /// nIntegral and nAllWin into nAllPoint, which the rank slot prints as points and total wins.
    /// </summary>
    public void InitRankList(CTMsg pMsg)
    {
        // Clearing first stops rows from an earlier reply from piling up with the new ones.
        m_uiGridRankList.ClearUp();
        int nRankCount = pMsg.GetInt("nCount");
        for (int i = 0; i < nRankCount; ++i)
        {
            CGuildMgr.ST_GuildInfo stInfo = new CGuildMgr.ST_GuildInfo();

            stInfo.nGuildID = pMsg.GetInt(string.Format("stRankInfo[{0}].Id", i));
            stInfo.nLev = pMsg.GetInt(string.Format("stRankInfo[{0}].nLev", i));
            stInfo.nRank = pMsg.GetInt(string.Format("stRankInfo[{0}].nRank", i));
            stInfo.nIntegral = pMsg.GetInt(string.Format("stRankInfo[{0}].nPoint", i));
            stInfo.nAllPoint = pMsg.GetInt(string.Format("stRankInfo[{0}].nAllWin", i));
            stInfo.nIconID = pMsg.GetInt(string.Format("stRankInfo[{0}].nIcon", i));
            stInfo.strName = pMsg.GetString(string.Format("stRankInfo[{0}].szName", i));

            GameObject targetGO = Instantiate(m_objRankRoot.objTarget) as GameObject;
            CUIPVPGuildRankSlot slot = targetGO.GetComponent<CUIPVPGuildRankSlot>();
            slot.InitInfo(stInfo);
            m_uiGridRankList.AddEle(stInfo.nGuildID, targetGO);
        }
        m_uiGridRankList.repositionNow = true;
        // Set together with repositionNow, so the scroll view is reset to its start once the grid
        // has laid out the new rows.
        m_uiGridRankList.onReposition = OnRankListRepostionOver;

        int nBattleNum = pMsg.GetInt("BattleNum");
        int nRound = pMsg.GetInt("Round");
        int nSeason = pMsg.GetInt("Season");

        // Season, round and battle number fill the format's placeholders in that order; the record
        // slots use the same format.
        m_uiLabelCurGuildPVP.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurBattleInfo), nSeason, nRound, nBattleNum);
    }

    /// <summary>
    /// Finds the player's own guild by m_info.nGuildID and shows the reward table row for that
    /// guild's rank.
    /// </summary>
    public void InitRuleShow()
    {
        /// 显示排名奖励
        /// 拿到当前公会等级
        CGuild guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
        // Execution continues past this check, so a missing guild is shown as unranked below.
        CTCheck.CHECK(guild != null);

        // Only a positive rank has a reward row. No guild, or a rank of 0 or below, falls to the
        // else branch, which shows zeros and puts the no-rank text into both the rank label and
        // the reward label.
        if (guild != null && guild.Rank > 0)
        {
            // The row is looked up by the guild's rank, and its szDes is spliced into the reward
            // sentence below.
            CTBLInfo.ST_PVPGuildRankReward stRankReward = CTBLInfo.Inst.GetPVPGuildRankRewardInfoByRank(guild.Rank);
            CTCheck.CHECK(stRankReward != null);
            m_uiLabelMoney.text = string.Empty + stRankReward.nMoney;
            m_uiLabelGold.text = string.Empty + stRankReward.nGold;
            m_uiLabelSoul.text = string.Empty + stRankReward.nSoul;
            m_uiLabelPVPPoint.text = string.Empty + stRankReward.nPVPPoint;
            m_uiLabelCurRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurRank) + guild.Rank;
            m_uiLabelRewardInfo.text = "保持" + stRankReward.szDes + "每位公会成员每周可获得";
        }
        else
        {
            m_uiLabelMoney.text = "0";
            m_uiLabelGold.text = "0";
            m_uiLabelSoul.text = "0";
            m_uiLabelPVPPoint.text = "0";
            m_uiLabelCurRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildNoneRank);
            m_uiLabelRewardInfo.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildNoneRank);
        }
        // Set after both branches, so the rule text appears whether or not the guild is ranked.
        m_uiLabelRuleDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRuleShow);
    }
    #endregion

    #region UI Event
    void OnRankListRepostionOver()
    {
        m_uiScrollRank.ResetPosition();
    }

    void OnRecordListRepostionOver()
    {
        m_uiScrollRecords.ResetPosition();
    }
    #endregion

    #region UI OnClick
    private void OnClickRank(GameObject go)
    {
        SwitchType(EM_INFOTYPE.EM_TYPE_Rank);
    }

    private void OnClickRule(GameObject go)
    {
        SwitchType(EM_INFOTYPE.EM_TYPE_Rule);
    }

    /// <summary>
    /// SwitchType's record case also sends a request of this type, so one click here issues two
    /// record-list requests.
    /// </summary>
    private void OnClickRecord(GameObject go)
    {
        /// Fetch Records Data.
        CTMsg msg = new CTMsg("MsgDuelEventGuild");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RecordList);
        CTMsgProc.Instance.SendTMsg(msg);

        SwitchType(EM_INFOTYPE.EM_TYPE_Record);
    }

    private void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo, false, true);
    }
    #endregion

    #region Notice
    /// 便于战况更新和初始化的时候，通知到界面部分。
    /// AI：PlayerA    Time      PlayerB
    /// 做一个静态链表来记录这个数据。
    public class ST_PVPGuildRecord
    {
        /// <summary>
        /// One battle between guild A and guild B: their levels and current win counts, plus the
        /// season, round and battle it belongs to. nID is the key the record grid uses.
        /// </summary>
        public int nID;
        public int nGuildAID;
        public int nGuildALev;
        public int nGuildACurWin;
        public int nGuildBID;
        public int nGuildBLev;
        public int nGuildBCurWin;
        public int bWin;                /// 0 - Lose ; 1 - Win ; 2 - Draw
        public EM_RecordType emType;
        public int nTime;
        public int nCurSeason;
        public int nCurRound;
        public int nCurBattle;
        public string szGuildAName;
        public string szGuildBName;
    }

    public enum EM_RecordType
    {
        EM_Passive,
        EM_Access,
    }

    /// <summary>
    /// Appends the record as given and does not look for an existing entry with the same nID; the
    /// window's grid changes only when RefreshRecords runs.
    /// </summary>
    public static void SetRecordInfo(ST_PVPGuildRecord info)
    {
        m_listRecords.Add(info);
    }

    /// <summary>
    /// Clears the record grid, sorts the shared list with UIHelpVars.CompareDuelGuildRecord and
    /// clones one slot per record, keyed by record.nID.
    /// </summary>
    public void RefreshRecords()
    {
        m_uiGridRecords.ClearUp();
        m_listRecords.Sort(UIHelpVars.CompareDuelGuildRecord);
        foreach (var record in m_listRecords)
        {
            GameObject targetGO = Instantiate(m_objRecordRoot.objTarget) as GameObject;

            CUIPVPGuildRecordSlot slot = targetGO.GetComponent<CUIPVPGuildRecordSlot>();
            slot.SetRecordInfo(record);
            m_uiGridRecords.AddEle(record.nID, targetGO);
        }
        m_uiGridRecords.repositionNow = true;
        // Same pattern as the rank list: the scroll view is reset once the grid has repositioned.
        m_uiGridRecords.onReposition = OnRecordListRepostionOver;
    }
    #endregion

    #region Net
    #endregion
}
