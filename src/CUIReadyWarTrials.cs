/*
 * Drives the trials (tower formation) pre-battle screen on the same base class as the PVE screen.
 * ChangeUIStatus switches to the tower formation and binds hero click, press and drag-check
 * callbacks. It also keeps sweep disabled, loads resting heroes, shows the soul value of the
 * current floor and subscribes to the trialsRebirth attribute. Heroes for which GetDeath(6) is
 * true cannot be dragged, and clicking one offers revival while the remaining Rebirth count is
 * above zero. OnBattleStart rejects such heroes or an empty formation, then runs the layout
 * difference check, ending in StartBattle.
 */
using UnityEngine;
using System;

public class CUIReadyWarTrials : CUIReadyWarBase
{
    public GameObject go_Festival;
    public UILabel txt_Festival;
    public UILabel txt_FestivalDes;
    public UILabel txt_Soul;
    public CUIBaseItemSlot[] img_FestivalRewar;

    public UILabel txt_RebirthDes;
    public UILabel txt_RebirthNum;

    /// <summary>
    /// Editor context-menu helper that fills both slot arrays from the child components under this
    /// object.
    /// </summary>
    [ContextMenu("Find Corps")]
    void FindCorps()
    {
        item_RightCorps = gameObject.GetComponentsInChildren<CorpsItem>();
        item_LeftCorps = gameObject.GetComponentsInChildren<CUILayoutItem>();
    }

    /// <summary>
    /// Mirror of ChangeUIStatus. DetachDlg must match the AttachDlg there, so ChgRebirth stops
    /// firing once the panel closes.
    /// </summary>
    void UIMangerClose()
    {
        if (!isOpen) return;
        isOpen = false;
        enabled = isOpen;
        UnRegDelegate();
        go_Festival.SetActive(isOpen);
        CPlayer.Instance.DetachDlg(EM_ATTR_DEFINE.trialsRebirth, ChgRebirth);
        DelHeroListAll();
        // Nulling these lets the null checks in ChangeUIStatus bind new delegates on the next
        // open.
        ForwardBattleStart = null;
        ForwardHeroClick = null;
        ForwardHeroPress = null;
        ChangeUnit = null;
        onCheckDragDropStart = null;
    }

    public void ChangeUIStatus()
    {
        txt_Festival.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_TrialsTitle);
        txt_FestivalDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_TrialsDes);
        isOpen = true;
        enabled = isOpen;
        go_Festival.SetActive(isOpen);
        RegDelegate();
        ReadyWarType = CArmy.EM_FormationType.EM_FormationType_Tower;
        if (ForwardBattleStart == null)
        {
            ForwardBattleStart = new CUIReadyWarBase.ForwardClick(OnBattleStart);
        }
        if (ForwardHeroClick == null)
        {
            ForwardHeroClick = new CUIReadyWarBase.CorpDragStart(HeroClick);
        }
        ChangeUnit = new CUIReadyWarBase.ForwardClick(UpdateCombat);
        onCheckDragDropStart = new CUIReadyWarBase.CheckDragDropStart(CheckDragDropStart);
        // Sweep is never offered on this screen, so the button is disabled and greyed on each
        // open.
        imgBtn_Sweep.isEnabled = false;
        txtSweepDes.color = UIHelpVars.RGB2Color(81,81,81);
        if (ForwardHeroPress == null)
        {
            ForwardHeroPress = new CUIReadyWarBase.CorpPress(HeroPress);
        }
        SynRefresh();
        int[] restHero = CUILayout.FilterRest(CArmy.EM_FormationType.EM_FormationType_Tower);
        if (restHero != null && restHero.Length > 0)
        {
            foreach (int heroID in restHero)
            {
                AddHeroList(heroID, false);
            }
            grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
            grid_HeroList.repositionNow = true;
        }
        // All reward slots are reset to (0, 0).
        foreach (var item in img_FestivalRewar)
        {
            item.SetBaseTBInfo(0, 0);
        }
        txt_Soul.text = CTBLInfo.Inst.GetTrials((int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.trialsFloor)).Soul.ToString();
        CPlayer.Instance.AttachDlg(EM_ATTR_DEFINE.trialsRebirth, ChgRebirth);
        // Called once directly so the label holds a number before any attribute change arrives;
        // the Rebirth getter depends on this.
        ChgRebirth(CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.trialsRebirth));
        txt_RebirthDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RebirthNum);
    }

    /// <summary>
    /// Rejects the press for a dead hero or when the formation is full. On release, it also ends
    /// any drag and hides the drag icon.
    /// </summary>
    public void HeroPress(GameObject go, bool press)
    {
        CUICorpsTip corp = go.GetComponent<CUICorpsTip>();
        CCharactorBaseData charactor = CCharactorMgr.Instance.GetChar(corp.CharID);
        if (charactor.GetDeath(6) || nBattleNum >= CPlayer.Instance.BattleMaxHeros)
        {
            InvalidPress(press);
        }
        if (!press)
        {
            if (bDragStage)
            {
                bDragStage = false;
                img_DragIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returning false for a dead hero stops the base class from starting a drag.
    /// </summary>
    public bool CheckDragDropStart(GameObject go)
    {
        CUICorpsTip corp = go.GetComponent<CUICorpsTip>();
        CCharactorBaseData charactor = CCharactorMgr.Instance.GetChar(corp.CharID);
        return !charactor.GetDeath(6);
    }


    /// <summary>
    /// With no revivals left, it offers more via RebirthAdd. Otherwise, a dead hero's name fills
    /// the revive prompt, and its CharID is passed to the message box.
    /// </summary>
    void HeroClick(GameObject go)
    {
        CUICorpsTip corp = go.GetComponent<CUICorpsTip>();
        CCharactorBaseData charactor = CCharactorMgr.Instance.GetChar(corp.CharID);
        if (Rebirth == 0)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.RebirthAdd, null, CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge));
            return;
        }
        if (charactor.GetDeath(6))
        {
            CTBLInfo.ST_General info = CTBLInfo.Inst.GetGeneralInfo(charactor.nTBLID);
            string strMessage = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RebirthHero), info.strName);
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.RebirthHero, strMessage, null, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default, corp.CharID);
        }
    }

    /// <summary>
    /// Remaining revivals equal the VIP allowance minus those used, floored at 0. For example, an
    /// allowance of 3 with 1 used gives 2; with 5 used it gives 0.
    /// </summary>
    void ChgRebirth(double fCurValue)
    {
        CTBLInfo.ST_VipConfig VipData = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_TRIALSHERO);
        Rebirth = Mathf.Max(0, (int)(VipData.nParam - fCurValue));
    }

    /// <summary>
    /// The value lives only in the label text; the getter parses it back, so the label must always
    /// hold integer text.
    /// </summary>
    public int Rebirth
    {
        get
        {
            return int.Parse(txt_RebirthNum.text);
        }
        set
        {
            txt_RebirthNum.text = value.ToString();
        }
    }
    void UpdateCombat()
    {
        
    }

    /// <summary>
    /// Enemy slot i maps directly to info[i], and entries with nTBID of 0 or less leave the slot
    /// inactive. info must not be longer than item_RightCorps.
    /// </summary>
    public void RefreshArmy(CUIPVPPreview.ST_HeroInfo[] info)
    {
        for (int i = 0; i < item_RightCorps.Length; i++)
        {
            item_RightCorps[i].Active = false;
            item_RightCorps[i].currCamp = CorpsItem.Camp.Monster;
        }
        for (int i = 0; i < info.Length; i++)
        {
            if (info[i].nTBID > 0)
            {
                item_RightCorps[i].Active = true;
                item_RightCorps[i].CorpsBaseData(info[i].nTBID, info[i].nLev, info[i].nCurSoldierID);
            }
        }
    }

    public void SetBattleName(string name)
    {
    }

    /// <summary>
    /// Completion callback of AnalyzeDifferences. It ends the wait and loads the battle scene.
    /// </summary>
    public void StartBattle()
    {
        UIWaitMgr.Cancel();
        CSceneMgr.Instance.LoadScene("BattleTest");
    }

    void OnBattleStart()
    {
        var corps = GetCurrCorps();
        foreach (var heroid in corps)
        {
            // A hero id of 0 marks an empty slot.
            if (heroid == 0) continue;
            var charactor = CCharactorMgr.Instance.GetChar(heroid);
            if (charactor.GetDeath(6))
            {
                CUIScreenTextMgr.Instance.AddLog("请让已阵亡英雄丢入军营中 等待复活");
                return;
            }
        }
        if (nBattleNum == 0)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
            return;
        }

        // Uses CSimpleTimer slot 0, while the PVE screen uses slot 1.
        if (!CSimpleTimer.Instance.Lock(0))
        {
            CSimpleTimer.Instance.Freeze(0);
            UIWaitMgr.WaitTime(Close, 0, 20);
			CUILayout.AnalyzeDifferences(CArmy.EM_FormationType.EM_FormationType_Tower, corps, true, CUILayout.EventTypeEX.ENUM_LayoutToTrials, StartBattle);
        }
    }

    protected override void Close()
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarTrials, false, true);
    }
}
