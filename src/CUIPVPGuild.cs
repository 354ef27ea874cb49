/*
 * Guild-versus-guild panel that shows the player's own guild, the remaining guild duel count and
 * an optional enemy guild. OnLoadComplete draws the own-guild and count labels and registers them
 * for guild and attribute changes, while InitEnemyInfo fills or hides the enemy slot. Update
 * recomputes bDuelCD and the duel button text every frame. OnClickDuel checks the remaining count
 * and then reads that flag, sending MsgDuelEventGuild only when both pass. The rank, rule and
 * record buttons open one shared info UI and pass the wanted view as load data, which
 * OnLoadGuildInfoComplete applies.
 */
using UnityEngine;
using System;

public class CUIPVPGuild : IMonoUIBase
{
    public UIImageButton m_uiBtnRank;
    public UIImageButton m_uiBtnRule;
    public UIImageButton m_uiBtnRecord;
    public UIImageButton m_uiBtnDuel;
    public UILabel m_uiLabelDuel;
    public UIButton m_uiBtnClose;

    public UISprite m_uiSpriteGuildIcon;
    public UILabel m_uiLabelSelfID;
    public UILabel m_uiLabelSelfName;
    public UILabel m_uiLabelSelfLv;
    public UILabel m_uiLabelSelfDes;
    public UILabel m_uiLabelSelfMenbersD;
    public UILabel m_uiLabelSelfAllWinPoint;
    public UILabel m_uiLabelDuelNum;
    public UILabel m_uiLabelCDTime;
    public UILabel m_uiLabelSelfExp;
    public UIProgressBar m_uiLabelSelfExpProgress;

    public GameObject m_objEnemyItem;
    public GameObject m_objNoneItem;
    public UILabel m_uiLabelEnemyID;
    public UILabel m_uiLabelEnemyName;
    public UILabel m_uiLabelEnemyRank;
    public UILabel m_uiLabelEnemyLev;
    public UISprite m_uiSpriteEnemyIcon;

    /// <summary>
    /// Written by Update each frame; true only while guild duels remain and the guild duel cooldown
    /// is active.
    /// </summary>
    protected bool bDuelCD = false;

    void Start()
    {
        UIEventListener.Get(m_uiBtnRank.gameObject).onClick = OnClickRank;
        UIEventListener.Get(m_uiBtnRule.gameObject).onClick = OnClickRule;
        UIEventListener.Get(m_uiBtnRecord.gameObject).onClick = OnClickRecord;
        UIEventListener.Get(m_uiBtnDuel.gameObject).onClick = OnClickDuel;
        UIEventListener.Get(m_uiBtnClose.gameObject).onClick = OnClickClose;
    }

    void Update()
    {
        // The same three states as the arena panel, but on the guild counters. With a limit of 3,
        // a duelguildnum of 3 gives the refresh-count button text, and a duelguildnum of 1 during
        // cooldown shows the remaining time and the refresh-cooldown text.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelguildnum) < GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_GUILD_NUM))
        {
            CCoolDown cd = CCoolDownMgr.Inst.Get((int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVPGUILD);
            if (cd.m_bActive)
            {
                bDuelCD = true;
                m_uiLabelCDTime.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildColdTime) + " " + UIHelpVars.GetLastTimeContent((int)(cd.GetLeftTime()));
                m_uiLabelDuel.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshCDBtn);
            }
            else
            {
                bDuelCD = false;
                m_uiLabelCDTime.text = string.Empty;
                m_uiLabelDuel.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildDuelStart);
            }
        }
        else
        {
            bDuelCD = false;
            m_uiLabelCDTime.text = string.Empty;
            m_uiLabelDuel.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshNumBtn);
        }

    }

    void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild, false);
    }

    void OnClickRank(GameObject go)
    {
        // The info type travels as load data and comes back to OnLoadGuildInfoComplete, which
        // switches the opened UI to that view.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo, OnLoadGuildInfoComplete, CUIPVPGuildInfo.EM_INFOTYPE.EM_TYPE_Rank);
    }

    void OnClickRule(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo, OnLoadGuildInfoComplete, CUIPVPGuildInfo.EM_INFOTYPE.EM_TYPE_Rule);
    }

    void OnClickRecord(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo, OnLoadGuildInfoComplete, CUIPVPGuildInfo.EM_INFOTYPE.EM_TYPE_Record);
    }

    void OnClickDuel(GameObject go)
    {
        // The count is checked before the cooldown, so an exhausted count shows its message box
        // even during cooldown; both boxes use the Rice cost type.
        int nLeftNum = GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_GUILD_NUM) - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelguildnum);
        if (nLeftNum <= 0)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.RefreshGuildPVPNum, null, null, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice);
            return;
        }
        if (bDuelCD)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.RefreshGuildPVPCD, null, null, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice);
            return;
        }

        CTMsg msg = new CTMsg("MsgDuelEventGuild");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_Duel);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    public void OnLoadGuildInfoComplete(UnityEngine.Object obj, object data)
    {
        // data carries the EM_INFOTYPE passed by the rank, rule and record handlers. If the info
        // UI is not found, no view is switched.
        CUIPVPGuildInfo.EM_INFOTYPE emType = (CUIPVPGuildInfo.EM_INFOTYPE)(int)data;
        CUIBase cBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo);
        if (cBase != null)
        {
            CUIPVPGuildInfo cGuildInfo = cBase.GetObj().GetComponent<CUIPVPGuildInfo>();
            cGuildInfo.SwitchType(emType);
        }
    }

    public override void OnLoadComplete(object data)
    {
        InitSelfInfo();
        InitPlayerInfo(0);

        // CTCheck asserts that the guild exists before InitSelfInfo is registered for guild
        // changes.
        CGuild cGuild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
        CTCheck.CHECK(cGuild != null);
        cGuild.RegGuildDlg(InitSelfInfo);
        CPlayer.Instance.AttachDlg(EM_ATTR_DEFINE.duelguildnum, InitPlayerInfo);
    }

    public void InitSelfInfo()
    {
        CGuild cGuild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
        // The level-up table row for the guild's current level supplies the member cap and the
        // experience needed.
        CTBLInfo.CGuildUpInfo tGuildUp = CTBLInfo.Inst.getGuildUpInfo(cGuild.Lev);

        CTCheck.CHECK(cGuild != null);
        m_uiLabelSelfID.text = "ID:" + cGuild.GetID();
        m_uiLabelSelfName.text = "<" + cGuild.Name + ">";
        m_uiLabelSelfLv.text = "LV " + cGuild.Lev;
        m_uiLabelSelfDes.text = cGuild.Notice;
        // Shows the member count over the level's cap, such as 12/20.
        m_uiLabelSelfMenbersD.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildMemberNum) + cGuild.GetMemberCount() + "/" + tGuildUp.nNum;
        m_uiLabelSelfAllWinPoint.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurAllWin) + cGuild.CurPoint;
        Debug.Log(CUIAlliance.IconList[cGuild.nIcon]);
        // nIcon indexes CUIAlliance.IconList to pick the sprite name.
        m_uiSpriteGuildIcon.spriteName = CUIAlliance.IconList[cGuild.nIcon];

        m_uiLabelSelfExp.text = cGuild.Exp + "/" + tGuildUp.nExp;
        // Fraction of the level's required experience, so 150 of 300 gives 0.5.
        m_uiLabelSelfExpProgress.value = (float)cGuild.Exp / (float)tGuildUp.nExp;
    }

    /// <summary>
    /// The parameter is not read; it matches the AttachDlg callback. A limit of 3 with a
    /// duelguildnum of 1 shows 2/3.
    /// </summary>
    public void InitPlayerInfo(double fValue)
    {
        int nLeftNum = GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_GUILD_NUM) - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.duelguildnum);
        m_uiLabelDuelNum.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildDuelCount) + nLeftNum + "/" + GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_GUILD_NUM);
    }

    public void InitEnemyInfo(CGuildMgr.ST_GuildInfo info)
    {
        // A positive nGuildID means an enemy was found; otherwise the placeholder shows and the
        // duel button is hidden, so no duel can be started.
        if (info.nGuildID > 0)
        {
            NGUITools.SetActive(m_objEnemyItem, true);
            NGUITools.SetActive(m_objNoneItem, false);
            NGUITools.SetActive(m_uiBtnDuel.gameObject, true);
            m_uiLabelEnemyID.text = "ID:" + info.nGuildID;
            m_uiLabelEnemyName.text = "<" + info.strName + ">";
            m_uiLabelEnemyLev.text = "LV " + info.nLev;
            m_uiLabelEnemyRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + info.nRank;
            // The enemy icon uses the same IconList lookup as the player's own guild.
            m_uiSpriteEnemyIcon.spriteName = CUIAlliance.IconList[info.nIconID];
        }
        else
        {
            NGUITools.SetActive(m_objEnemyItem, false);
            NGUITools.SetActive(m_objNoneItem, true);
            NGUITools.SetActive(m_uiBtnDuel.gameObject, false);
        }
    }
}
