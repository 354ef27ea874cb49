/*
 * Drives the PVE pre-battle screen, where the player picks a level, arranges heroes and starts a
 * battle or a sweep. ChangeUIStatus opens the panel: it hooks click callbacks into the base class,
 * subscribes to quest-count and player-info changes, and fills the hero list with resting heroes.
 * RefreshLevel loads the chosen level's rewards and enemy formation. CheckEndter then recolours
 * the stamina and attempt labels, enables or disables sweep, and sets the ButtonMode that decides
 * what OnBattleStart does. UIMangerClose undoes every registration, so each open must be paired
 * with a close.
 */
using UnityEngine;
using System;

public class CUIReadyWarPve : CUIReadyWarBase
{
    /// <summary>
    /// Selects what the shared main button does. CheckEndter picks the mode, and a stamina shortage
    /// takes priority over running out of attempts.
    /// </summary>
    public enum ButtonMode
    {
        Normal,
        BuyStamina,
        BuyJionCount,
    }
    public GameObject go_PVE;
    public UILabel txt_MultiButtonDes;
    public UILabel txt_LevelTitle;
    public UILabel txt_Stamine;
    public UILabel txt_RewardGlod;
    public UILabel txt_RewardExp;
    public UILabel txt_RewardSoul;
    public UILabel txt_UerCount;
    public UILabel txt_BattleNumDes;
    public UILabel txt_BattleNum;
    public UIResultScore rs_Score;
    public CUIBaseItemSlot[] img_PveRewar;
    /// <summary>
    /// Read by OnBattleStart's switch and written only through ButtonChangeMode.
    /// </summary>
    private ButtonMode btnMode = ButtonMode.Normal;

    /// <summary>
    /// Starts at -1 so that the first RefreshLevel call always sees a change and fills the level
    /// labels.
    /// </summary>
    private int currLevel = -1;

    /// <summary>
    /// Reverses ChangeUIStatus. The isOpen guard makes a second call do nothing.
    /// </summary>
    void UIMangerClose()
    {
        if (!isOpen) return;
        isOpen = false;
        enabled = isOpen;
        UnRegDelegate();
        go_PVE.SetActive(isOpen);
        // Must match the registrations in ChangeUIStatus; otherwise OnCountChg and CheckEndter
        // keep running for a hidden panel.
        CLevelQuest.Instance.UnregQuestCountDlg(OnCountChg);
        CPlayer.Instance.UnRegisterBaseInfoChgDel(CheckEndter);
        // Clearing these lets the null checks in ChangeUIStatus bind fresh delegates on the next
        // open.
        ForwardBattleStart = null;
        ForwardSweep = null;
        ChangeUnit = null;
        DelHeroListAll();
    }

    public void ChangeUIStatus()
    {
        isOpen = true;
        enabled = isOpen;
        go_PVE.SetActive(isOpen);
        RegDelegate();
        ReadyWarType = CArmy.EM_FormationType.EM_FormationType_Normal;
        // The forward callbacks are bound only when null, while ChangeUnit is rebound on every
        // open.
        if (ForwardBattleStart == null)
        {
            ForwardBattleStart = new CUIReadyWarBase.ForwardClick(OnBattleStart);
        }
        if (ForwardSweep == null)
        {
            ForwardSweep = new CUIReadyWarBase.ForwardClick(OnReqSweep);
        }
        ChangeUnit = new CUIReadyWarBase.ForwardClick(UpdateCombat);       
        CLevelQuest.Instance.RegQuestCountDlg(OnCountChg);
        CPlayer.Instance.RegisterBaseInfoChgDel(CheckEndter);
        CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        SynRefresh();
        // Resting heroes for the normal formation go into the list unsorted. Sorting with
        // CompareHeroList and setting repositionNow then make the grid lay them out again in
        // order.
        int[] restHero = CUILayout.FilterRest(CArmy.EM_FormationType.EM_FormationType_Normal);
        if (restHero != null && restHero.Length > 0)
        {
            foreach (int heroID in restHero)
            {
                AddHeroList(heroID, false);
            }
            grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
            grid_HeroList.repositionNow = true;
        }
        txt_BattleNumDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BattleNum);
    }


    /// <summary>
    /// Bound as ChangeUnit. It shows the placed hero count against the cap, e.g. 3 of 5 gives
    /// "3/5".
    /// </summary>
    private void UpdateCombat()
    {       
        txt_BattleNum.text = nBattleNum + "/" + CPlayer.Instance.BattleMaxHeros;
    }

    /// <summary>
    /// With the sweep button enabled, the VIP sweep entry must have nParam 1; otherwise an unlock
    /// message shows the required level from the OpenSweep parameter. On success, currLevel travels
    /// to SweepTip as the callback data.
    /// </summary>
    private void OnReqSweep()
    {
        if (imgBtn_Sweep.isEnabled)
        {
            CTBLInfo.ST_VipConfig Mainconf = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
            if (Mainconf.nParam != 1)
            {
                CSGMediaPlayer.Invalid();
                string strMessage = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweep), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweep));
                string strBtnMessage = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnLockSweep,strMessage, strBtnMessage);
                return;
            }
            CSGMediaPlayer.Click();
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISweepTip,SweepTip,currLevel);
        }
        else
        {
            // A disabled button still reacts, so the player learns why sweep is unavailable.
            Exception();
        }
    }

    /// <summary>
    /// Shows the VIP unlock message when sweep is locked. It then reports only the first failed
    /// condition: stamina, then remaining attempts, then full stars. The VIP message and one of
    /// these codes can both appear, because no return follows the message.
    /// </summary>
    private void Exception()
    {
        CTBLInfo.ST_VipConfig Mainconf = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
        if (Mainconf.nParam != 1)
        {
            CSGMediaPlayer.Invalid();
            string strMessage = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweep), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweep));
            string strBtnMessage = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnLockSweep,  strMessage, strBtnMessage);
        }
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(currLevel);
        // Remaining attempts equal the allowed joins minus those used, e.g. 5 allowed and 5 used
        // gives 0, which reports JionCountInvalid.
        int leftNumber = level.nJoinCount - CLevelQuest.GetLevelCount(level.nQuestIdx);
        if (CPlayer.Instance.m_info.nStamina < level.nStamina)
        {
            CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.StaminaInvalid);
        }
        else if(leftNumber<=0)
        {
            CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.JionCountInvalid);
        }
        else if (CLevelQuest.GetLevelStatus(level.nQuestIdx) != CLevelQuest.EM_QuestStatus.MaxStar)
        {
            CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.StarInvalid);
        }
    }

    /// <summary>
    /// Callback after the sweep tip UI opens. data is the boxed currLevel from OnReqSweep, so the
    /// int cast depends on that caller.
    /// </summary>
    private void SweepTip(UnityEngine.Object obj,object data)
    {
        if (obj != null)
        {
            CUISweepTip ui = ((GameObject)obj).GetComponent<CUISweepTip>();
            ui.SweepLevel((int)data);
        }
    }

    /// <summary>
    /// Counts the non-zero hero ids in the first 20 entries of the normal formation and passes if
    /// the count does not exceed BattleMaxHeros. It assumes the army exists and its array holds at
    /// least 20 entries.
    /// </summary>
    private bool CheckData()
    {
        CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        int[] heroIds = currArmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);
        int nCount = 0;
        for (int i = 0; i < 20; i++)
        {
            if (heroIds[i] != 0) nCount++;
        }
        return nCount <= CPlayer.Instance.BattleMaxHeros;
    }    

    /// <summary>
    /// Runs as the completion callback of AnalyzeDifferences in OnBattleStart. It sends one normal,
    /// non-sweep PVE battle request for currLevel and then reports the mission start to
    /// TalkingData.
    /// </summary>
    public void BattlePVE()
    {
        CTMsg msg = new CTMsg("MsgBattle");
        msg.SetInt("PlayerID", CPlayer.Instance.m_PlayerID);                    //Player
        msg.SetInt("LevelID", currLevel);                                       //Level
        msg.SetInt("Count", 1);
        msg.SetInt("PVP", 0);                                                   //PVE
        msg.SetInt("Sweep", 0);                                                 //正常模式        
        CTMsgProc.Instance.SendTMsg(msg);
        TalkingData.Instance.MissionStart(currLevel.ToString());
    }
    private void OnBattleStart()
    {
        // Refreshes btnMode from current stamina and attempts before the switch reads it.
        CheckEndter();
        if (CheckData())
        {
            switch (btnMode)
            {
                case ButtonMode.Normal:
                    // CSimpleTimer slot 1 guards against repeated starts. When it is not locked,
                    // it is frozen, a wait is started with Close, and the layout difference check
                    // runs with BattlePVE as its follow-up.
                    if (!CSimpleTimer.Instance.Lock(1))
                    {
                        CSimpleTimer.Instance.Freeze(1);
                        UIWaitMgr.WaitTime(Close, 0, 20);
						CUILayout.AnalyzeDifferences(CArmy.EM_FormationType.EM_FormationType_Normal, GetCurrCorps(), true, CUILayout.EventTypeEX.ENUM_LayoutToPVE, BattlePVE);
                    }
                    break;
                case ButtonMode.BuyStamina:
                    // Opens a stamina purchase box paid in Rice, with GlobalParam 100 passed as
                    // the final argument.
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoStamina, null, null, CUIMessage.EM_MessageIncomeType.Stamina, CUIMessage.EM_MessageCostType.Rice, GlobalParam.Instance.GetInt(100));
                    break;
                case ButtonMode.BuyJionCount:
                    // nParam of the reset-count VIP entry caps the resets; 0 means the feature is
                    // still locked. Once the rlc attribute reaches the cap, a reset-count message
                    // appears instead of the purchase box for this level's quest index.
                    CTBLInfo.ST_VipConfig Mainconf = CTBLInfo.Inst.GetVipConfig( CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_RESETLEVELCOUNT);
                    if (Mainconf.nParam == 0)
                    {
                        string strMessageEx = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenResetLvel));
                        string strBtnMessageEx = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnlockReset, strMessageEx, strBtnMessageEx);
                        return;
                    }
                    if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.rlc) >= Mainconf.nParam)
                    {
                        string strMessage = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ResetCount);
                        string strBtnMessage = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ResetJionCount, strMessage, strBtnMessage);
                        return;
                    }
                    CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(currLevel);
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuyJionCount, null, null, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice, level.nQuestIdx, GlobalParam.Instance.GetInt(100));
                    break;
            }
        }
        else
        {
            // The formation holds more heroes than BattleMaxHeros allows.
            CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.BettleHeros);
        }
    }

    /// <summary>
    /// Titles, rewards and enemies are rebuilt only when the level changes, but CheckEndter always
    /// runs, so re-selecting the same level still refreshes stamina and attempt state.
    /// </summary>
    public void RefreshLevel(string Title,int level)
    {
        CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(level);
        if (currLevel != level)
        {
            currLevel = level;
            txt_LevelTitle.text = Title;
            txt_RewardGlod.text = info.nGlod.ToString();
            txt_RewardExp.text = info.nExp.ToString();
            txt_RewardSoul.text = info.nSoul.ToString();
            var drop = CTBLInfo.Inst.GetDropInfo(info.nDrop);
            if (drop != null)
            {
                int len = drop.lstDrop.Count;
                // Slot i shows drop entry i, and slots past the drop list are cleared with (-1,
                // 0). For example, 4 slots and 2 drops clear slots 2 and 3.
                for (int i = 0; i < img_PveRewar.Length; i++)
                {
                    if (i >= len)
                    {
                        img_PveRewar[i].SetBaseTBInfo(-1, 0);
                    }
                    else
                    {
                        img_PveRewar[i].SetBaseTBInfo(drop.lstDrop[i].ObjID, drop.lstDrop[i].ObjNum);
                    }
                }
            }
            else
            {
                for (int i = 0; i < img_PveRewar.Length; i++)
                {
                    img_PveRewar[i].SetBaseTBInfo(-1, 0);
                }
            }

            RefreshRightCorps(ref info);
        }
        CheckEndter();
    }

    /// <summary>
    /// Resets every enemy slot to an inactive monster, then activates the slot given by
    /// lstMstPos[i] for monster i. lstMstPos runs parallel to lstMonster, and its values must be
    /// valid indexes into item_RightCorps.
    /// </summary>
    void RefreshRightCorps(ref CTBLInfo.LevelInfo info)
    {
        for (int i = 0; i < item_RightCorps.Length; i++)
        {
            item_RightCorps[i].Active = false;
            item_RightCorps[i].currCamp = CorpsItem.Camp.Monster;
        }
        var monsters = CTBLInfo.Inst.GetMonsterTeam(info.nMonsterTeamID);
        for (int i = 0; i < monsters.lstMonster.Count; i++)
        {
            var unit = CTBLInfo.Inst.GetMonster(monsters.lstMonster[i]);
            item_RightCorps[monsters.lstMstPos[i]].Active = true;
            item_RightCorps[monsters.lstMstPos[i]].CorpsBaseData(unit.nGeneralID, 
                unit.nGLv,
                unit.nSoldierID);
        }
        SetRightCombat(info.nCombat.ToString());
    }

    /// <summary>
    /// Registered with CLevelQuest. It reacts only when the changed quest index belongs to the
    /// displayed level.
    /// </summary>
    public void OnCountChg(int nIdx,int nValue)
    {
        CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(currLevel);
        if (nIdx == info.nQuestIdx)
        {
            CheckEndter();
        }
    }

    /// <summary>
    /// bStatus collects every reason to disable sweep: too little stamina, no attempts left, fewer
    /// than 3 stars, or a VIP sweep nParam of 0. For example, stamina 4 against a need of 6 shows a
    /// red "4/6", selects BuyStamina and disables sweep.
    /// </summary>
    void CheckEndter()
    {
        bool bStatus = false;
        string strColor;
        CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(currLevel);
        rs_Score.Score = CLevelQuest.GetLevelStar(info.nQuestIdx);
        if (CPlayer.Instance.m_info.nStamina < info.nStamina)
        {
            strColor = UIHelpVars.Color2Encoding(Color.red);
            bStatus = true;
        }
        else
        {
            strColor = UIHelpVars.Color2Encoding(Color.white);
        }
        txt_Stamine.text = strColor + CPlayer.Instance.m_info.nStamina + UIHelpVars.Color2Encoding(Color.white) + "/" + info.nStamina;
        int leftNumber = info.nJoinCount - CLevelQuest.GetLevelCount(info.nQuestIdx);
        if (leftNumber <= 0)
        {
            // Clamped so the label never shows a negative value, e.g. 3 allowed and 5 used shows
            // "0/3".
            leftNumber = 0;
            strColor = UIHelpVars.Color2Encoding(Color.red);
            bStatus = true;
        }
        else
        {
            strColor = UIHelpVars.Color2Encoding(Color.white);
        }
        txt_UerCount.text = strColor + leftNumber + UIHelpVars.Color2Encoding(Color.white) + "/" + info.nJoinCount;
        // Mirrors the label checks, so stamina wins over attempts when both fail.
        if (CPlayer.Instance.m_info.nStamina < info.nStamina)
        {
            ButtonChangeMode(ButtonMode.BuyStamina);
        }
        else if(leftNumber<=0)
        {
            ButtonChangeMode(ButtonMode.BuyJionCount);
        }
        else
        {
            ButtonChangeMode(ButtonMode.Normal);
        }
        CTBLInfo.ST_VipConfig Mainconf = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
        if (CLevelQuest.GetLevelStar(info.nQuestIdx) != 3||Mainconf.nParam == 0)
        {
            bStatus = true;
        }
        imgBtn_Sweep.isEnabled = !bStatus;
        // Grey text marks the disabled sweep button.
        txtSweepDes.color = bStatus ? UIHelpVars.RGB2Color(81, 81, 81) : Color.white;
    }

    /// <summary>
    /// Stores the mode for OnBattleStart and swaps the button caption to match.
    /// </summary>
    void ButtonChangeMode(ButtonMode mode)
    {
        btnMode = mode;
        switch (btnMode)
        {
            case ButtonMode.Normal:
                txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BattleStart);
                break;
            case ButtonMode.BuyStamina:
                txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BuyStamina);
                break;
            case ButtonMode.BuyJionCount:
                txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ResetJionCount);
                break;
        }
    }
    /// <summary>
    /// Hides this panel through the UI manager; it also serves as the callback handed to the wait
    /// helper before a battle.
    /// </summary>
    protected override void Close()
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve, false, true);
    }
}
