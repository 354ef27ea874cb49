/*
 * Guild raid version of the formation screen, using the Normal formation. ChangeUIStatus opens it:
 * it copies raid status from the guild UI when that UI is visible, fills the raid name and reward
 * slots, syncs the slots and lists idle heroes, and UIMangerClose reverses this. Battle start
 * submits the layout changes with StartBattle as the callback, which loads the battle scene. Close
 * sends an unlock request for the current raid and hides the panel.
 */
#define ENABLE_DEBUG
using UnityEngine;

/// <summary>
/// UI RaidWar 跳转逻辑
/// </summary>
public class CUIReadyWarGuildRaid : CUIReadyWarBase
{
	public UILabel txt_RaidName;
	public UILabel txt_Kill;
	public UILabel txt_Status;
	public UISprite img_Status;
	public CUIBaseItemSlot[] img_FestivalRewar;

	public UILabel txt_BattleNum;

	/// <summary>
	/// Editor context-menu helper that collects both slot arrays from child objects.
	/// </summary>
	[ContextMenu("Find Corps")]
	void FindCorps()
	{
		item_RightCorps = gameObject.GetComponentsInChildren<CorpsItem>();
		item_LeftCorps = gameObject.GetComponentsInChildren<CUILayoutItem>();
	}

	/// <summary>
	/// Guarded by isOpen so repeated closes do nothing. It disables the component, unregisters
	/// handlers, empties the hero grid and clears the hooks.
	/// </summary>
	private void UIMangerClose()
	{
		if (!isOpen)
		{ return; }
		
		isOpen = false;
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
		RegDelegate();
		this.ReadyWarType = CArmy.EM_FormationType.EM_FormationType_Normal;
		
		// A battle-start hook assigned elsewhere is kept; the default is used only when none is
		// set.
		if (ForwardBattleStart == null)
		{
			ForwardBattleStart = OnBattleStart;
		}
		
		ChangeUnit = UpdateCombat;
		CUIBase coruptSpaceUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG);
		if (coruptSpaceUI != null && coruptSpaceUI.GetVisiable())
		{
			CUIGuildHunder coruptSpaceScript = coruptSpaceUI.GetObj().GetComponent<CUIGuildHunder>();
			
			txt_Kill.text = coruptSpaceScript.raid.m_Kill.text;
			img_Status.atlas = coruptSpaceScript.raid.m_imgStatus.atlas;
			img_Status.spriteName = coruptSpaceScript.raid.m_imgStatus.spriteName;
			txt_Status.text = coruptSpaceScript.raid.m_txtStatus.text;
		}

		CTBLInfo.Raid stRaidInfo = CTBLInfo.Inst.GetRaidInfo(CMNGlobalUpdate.BattleValueEx.CurrGuildRaid) ;
		if (stRaidInfo != null)
		{
			txt_RaidName.text = stRaidInfo.SRaidName;
			for (int i = 0; i < img_FestivalRewar.Length; i++)
			{
				// Reward slots past the drop count get 0. For example, 3 drops and 4 slots leave
				// the fourth slot set to 0.
				img_FestivalRewar[i].SetBaseTBInfo((i < stRaidInfo.Drop.Count) ? stRaidInfo.Drop[i] : 0, 0);
			}
		}

		CArmy HeroArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
		SynRefresh();

		// Heroes outside the Normal formation are added unsorted, then the grid is sorted and
		// repositioned once.
		int[] restHeros = CUILayout.FilterRest(CArmy.EM_FormationType.EM_FormationType_Normal);
		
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

	private void UpdateCombat()
	{
		// Shows filled slots over the limit, for example "3/5".
		txt_BattleNum.text = nBattleNum + "/" + CPlayer.Instance.BattleMaxHeros;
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
		UIWaitMgr.WaitTime(null, 0f, 20f);
		UIWaitMgr.Cancel();
		
		CSceneMgr.Instance.LoadScene("BattleTest");
	}
	
	/// <summary>
	/// Needs at least one hero. The CSimpleTimer lock at index 0 lets only one submission through;
	/// it is then frozen for 1 s, Close is registered with UIWaitMgr, and the layout changes are
	/// sent with StartBattle as the callback.
	/// </summary>
	private void OnBattleStart()
	{
		int[] data = GetCurrCorps();
		
		if (nBattleNum == 0)
		{
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
			return;
		}
		
		if (!CSimpleTimer.Instance.Lock(0))
		{
			CSimpleTimer.Instance.Freeze(0, 1f, false);
		    UIWaitMgr.WaitTime(Close, 0f, 20f);
			CUILayout.AnalyzeDifferences(CArmy.EM_FormationType.EM_FormationType_Normal, data, true, CUILayout.EventTypeEX.ENUM_LayoutToGuildRaid, StartBattle);
		}
	}
	
	/// <summary>
	/// Sends an unlock request carrying the current guild raid value, then hides this panel.
	/// </summary>
	protected override void Close()
	{
		CTMsg msg = new CTMsg("MsgValue");
		msg.SetInt("Type", (int)CTMsgProc.ENUM_ResultType.ENUM_ResultType_UnlockReq);
		msg.SetInt("Value", CMNGlobalUpdate.BattleValueEx.CurrGuildRaid);
		CTMsgProc.Instance.SendTMsg(msg);
		
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarGuildRaid, false, true);
	}
}
