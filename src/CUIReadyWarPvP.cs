/*
 * PvP version of the formation screen, using the PVP formation. Sweep is disabled, and heroes for
 * whom GetDeath(1) is true cannot be dragged in (CheckDragDropStart); while held, they mark the
 * slots invalid (HeroPress). Battle start submits the layout changes with StartBattle as the
 * callback, which sends a duel battle-start message. Close asks for confirmation in guild PvP and
 * otherwise hides the panel.
 */
using UnityEngine;

public class CUIReadyWarPvP : CUIReadyWarBase
{
	public UILabel m_uiLabelHeroCount;
	
	[ContextMenu("Find Corps")]
	void FindCorps()
	{
		item_RightCorps = gameObject.GetComponentsInChildren<CorpsItem>();
		item_LeftCorps = gameObject.GetComponentsInChildren<CUILayoutItem>();
	}
	
	/// <summary>
	/// Guarded by isOpen so repeated closes do nothing. It also ends any drag before unregistering
	/// handlers, emptying the grid and clearing the hooks.
	/// </summary>
	private void UIMangerClose()
	{
		if (!isOpen)
		{ return; }
		
		isOpen = false;
		bDragStage = false;
		enabled = isOpen;
		UnRegDelegate();
		DelHeroListAll();
		ForwardBattleStart = null;
		ForwardHeroClick = null;
		ForwardHeroPress = null;
		ChangeUnit = null;
		onCheckDragDropStart = null;
	}
	
	public void ChangeUIStatus()
	{
		isOpen = true;
		enabled = isOpen;
		bDragStage = false;
		RegDelegate();
	 
		this.ReadyWarType = CArmy.EM_FormationType.EM_FormationType_PVP;
		
		if (ForwardBattleStart == null)
		{
			ForwardBattleStart = OnBattleStart;
		}
		
		ChangeUnit = UpdateCombat;
		onCheckDragDropStart = CheckDragDropStart;
		
		//sweep
		imgBtn_Sweep.isEnabled = false;
		// The sweep button is disabled and its label greyed for PvP.
		txtSweepDes.color = UIHelpVars.RGB2Color(81, 81, 81);
		
		// A hero-press hook assigned elsewhere is kept; otherwise HeroPress replaces the base
		// handling.
		if (ForwardHeroPress == null)
		{
			ForwardHeroPress = HeroPress;
		}
		
		SynRefresh();
		
		int[] restHeros = CUILayout.FilterRest(CArmy.EM_FormationType.EM_FormationType_PVP);
		
		if (restHeros != null && restHeros.Length != 0)
		{
			foreach (int hero in restHeros)
			{
				AddHeroList(hero, false);
			}
			grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
			grid_HeroList.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Marks the slots invalid while a dead hero is held or while the formation is full, and ends
	/// drag state on release.
	/// </summary>
	public void HeroPress(GameObject go, bool press)
	{
		CUICorpsTip corpTip = go.GetComponent<CUICorpsTip>();
		CCharactorBaseData charInfo = CCharactorMgr.Instance.GetChar(corpTip.CharID);
		if (charInfo.GetDeath(1) || nBattleNum >= CPlayer.Instance.BattleMaxHeros)
		{
			InvalidPress(press);
		}
		
		if (!press && bDragStage == true)
		{
			this.bDragStage = false;
			img_DragIcon.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returning false for a dead hero makes DragDropStart cancel the drag.
	/// </summary>
	public bool CheckDragDropStart(GameObject go)
	{
		CUICorpsTip corpTip = go.GetComponent<CUICorpsTip>();
		CCharactorBaseData charInfo = CCharactorMgr.Instance.GetChar(corpTip.CharID);
		
		return !charInfo.GetDeath(1);
	}
	
	private void UpdateCombat()
	{
		// Shows filled slots over the limit, for example "2/5".
		m_uiLabelHeroCount.text = string.Empty + nBattleNum + "/" + CPlayer.Instance.BattleMaxHeros;
	}
	
	/// <summary>
	/// Hides every enemy slot, then shows entry i in slot i wherever nTBID is above 0.
	/// </summary>
	public void RefreshArmy(CUIPVPPreview.ST_HeroInfo[] info)
	{
		for (int i = 0; i < item_RightCorps.Length; ++ i)
		{
			item_RightCorps[i].Active = false;
			item_RightCorps[i].currCamp = CorpsItem.Camp.Monster;
		}
		
		for (int i = 0; i < info.Length; ++i)
		{
			if (info[i].nTBID > 0)
			{
				item_RightCorps[i].Active = true;
				item_RightCorps[i].CorpsBaseData(info[i].nTBID, info[i].nLev, info[i].nCurSoldierID);
			}
		}
	}
	
	public void StartBattle()
	{
		// Sends the duel battle-start event tagged with the current battle type.
		CTMsg msg = new CTMsg("MsgDuelEvent");
		msg.SetInt("Type", (int)CTMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_BattleStart);
		
		msg.SetInt("ID_A", (int)BattleTest.emBattleType);
		CTMsgProc.Instance.SendTMsg(msg);
	}
	
	private void OnBattleStart()
	{
		int[] data = GetCurrCorps();
		if (nBattleNum == 0)
		{
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
			return;
		}
		
		// The CSimpleTimer lock at index 0 lets only one submission through. CloseStart is
		// registered with UIWaitMgr so the panel hides without the guild PvP confirmation.
		if (!CSimpleTimer.Instance.Lock(0))
		{
			CSimpleTimer.Instance.Freeze(0, 1f, false);
			UIWaitMgr.WaitTime(CloseStart, 0f, 20f);
			CUILayout.AnalyzeDifferences(CArmy.EM_FormationType.EM_FormationType_PVP, data, true, CUILayout.EventTypeEX.ENUM_LayoutToPVP, StartBattle);
		}
	}
	
	protected override void Close()
	{
		// Guild PvP asks for confirmation through a message box instead of hiding the panel
		// directly.
		if ( BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild)
		{
			CUIMessageBoxMgr.Instance.ShowMsgBox( CUIMessage.EM_MessageType.CloseGuildPVPReady,
			                                     string.Empty,
			                                     string.Empty,
			                                     CUIMessage.EM_MessageIncomeType.Default,
			                                     CUIMessage.EM_MessageCostType.Default); 
		}
		else
		{
			CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPVP, false, true);
		}
	}

	private void CloseStart()
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPVP, false, true);
	}
}
