/*
 * Activity-event version of the battle preparation panel, built on CUIReadyWarBase. ChangeUIStatus
 * opens it: it fills the activity title, detail and rewards from the current activity IDs,
 * disables sweeping, installs its callbacks into the base delegate fields and lists heroes outside
 * the formation. UIMangerClose reverses this by clearing those delegates. OnBattleStart checks the
 * hero count and locks a timer key, then has CUILayout compare the formation and hand control to
 * StartBattle.
 */
using System;
using UnityEngine;

public class CUIReadyWarActiv : CUIReadyWarBase
{
	public UILabel m_uiLabelHeroCount;			// 当前战斗部队人数

	public UILabel m_uiLabelActivTitle;
	public UILabel m_uiLabelActivDetail;

	/// <summary>
	/// Filled from the activity fight's reward list; slots beyond the list get (0, 0).
	/// </summary>
	public CUIBaseItemSlot[] img_FestivalRewar;

	CTBLInfo.EM_CharType type = CTBLInfo.EM_CharType.EM_CharType_Null;

	[ContextMenu("Find Corps")]
	private void FindCorps()
	{
		item_RightCorps = this.gameObject.GetComponentsInChildren<CorpsItem>();
		item_LeftCorps = this.gameObject.GetComponentsInChildren<CUILayoutItem>();
	}


	#region base
	void UIMangerClose()
	{
		// A second call while already closed returns at once.
		if (!isOpen)
		{
			return;
		}

		isOpen = false;
		bDragStage = false;
		this.enabled = isOpen;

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
		this.enabled = isOpen;
		bDragStage = false;

		RegDelegate();

		CTBLInfo.CActivity nowActivity = CTBLInfo.Inst.GetActivityInfo(CMNGlobalUpdate.BattleValueEx.CurrActivID);
		m_uiLabelActivTitle.text = nowActivity.strName;
		m_uiLabelActivDetail.text = nowActivity.strComment;

		CTBLInfo.CActivFight infoFight = CTBLInfo.Inst.GetActivFightInfo(CMNGlobalUpdate.BattleValueEx.CurrActivFightID);
		for (int i = 0; i < img_FestivalRewar.Length; ++i)
		{
			if (infoFight.listReward.Count > i)
			{
				img_FestivalRewar[i].SetBaseTBInfo(infoFight.listReward[i],0);
			}
			else
			{
                img_FestivalRewar[i].SetBaseTBInfo(0, 0);
			}

		}

		ReadyWarType = CArmy.EM_FormationType.EM_FormationType_Normal;

		// ForwardBattleStart and ForwardHeroPress are kept if already set, while ChangeUnit and
		// the drag check are replaced on every open.
		if (ForwardBattleStart == null)
		{
			ForwardBattleStart = new CUIReadyWarBase.ForwardClick(OnBattleStart);
		}
		ChangeUnit = new CUIReadyWarBase.ForwardClick(UpdateCombat);
		onCheckDragDropStart = new CUIReadyWarBase.CheckDragDropStart(CheckDragDropStart);


		// Activities have no sweep, so the button is disabled and its text greyed.
		imgBtn_Sweep.isEnabled = false;
		txtSweepDes.color = UIHelpVars.RGB2Color(81, 81, 81);

		if (ForwardHeroPress == null)
		{
			ForwardHeroPress = new CUIReadyWarBase.CorpPress(HeroPress);
		}
		SynRefresh();

		// 排除战斗人数
		int[] formation = CUILayout.FilterRest(ReadyWarType);

		// Heroes not in the formation are added to the list, sorted, and the grid is repositioned
		// once.
		if (formation != null && formation.Length > 0)
		{
			foreach (int i in formation)
			{
				AddHeroList(i);
			}

			grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);

			grid_HeroList.repositionNow = true;
		}

	}



	/// <summary>
	/// Dead heroes or a full formation turn the press into an invalid press; releasing after a drag
	/// also hides the drag icon. The two checks are independent.
	/// </summary>
	public void HeroPress(GameObject go,bool press)
	{
		CUICorpsTip tip = go.GetComponent<CUICorpsTip>();
		CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(tip.CharID);

		// 判定另外情况
		if (charData.GetDeath((int)ReadyWarType) || nBattleNum >= CPlayer.Instance.BattleMaxHeros)
		{
			InvalidPress(press);
		}


		//快速拖动 后 设置隐藏 
		if (!press && bDragStage)
		{
			bDragStage = false;
			img_DragIcon.gameObject.SetActive(false);
		}


	}

	public bool CheckDragDropStart(GameObject go)
	{
		CUICorpsTip tip = go.GetComponent<CUICorpsTip>();
		CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(tip.CharID);

		// Dead heroes for this formation type cannot be dragged.
		return !charData.GetDeath((int)ReadyWarType);
	}

	/// <summary>
	/// 更新战斗力显示数字
	/// </summary>
	private void UpdateCombat()
	{
		// For example, 3 heroes with a limit of 5 shows "3/5".
		m_uiLabelHeroCount.text = string.Empty + nBattleNum + "/" + CPlayer.Instance.BattleMaxHeros;
	}

	/// <summary>
	/// info index equals slot index; entries with nTBID ≤ 0 stay hidden, and info must not be
	/// longer than item_RightCorps.
	/// </summary>
	public void RefreshArmy(CUIPVPPreview.ST_HeroInfo[] info)
	{
		for (int i = 0; i < item_RightCorps.Length; ++i)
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

	/// <summary>
	/// 换界面，战斗Start
	/// </summary>
	public void StartBattle()
	{
		// Removes the wait overlay started by OnBattleStart before loading the scene.
		UIWaitMgr.Cancel();
		CSceneMgr.Instance.LoadScene("BattleTest");
	}
	private void OnBattleStart()
	{
		int[] CurrData = GetCurrCorps();


		// An empty formation only shows a message.
		if (nBattleNum == 0)
		{
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
			return;
		}

		// The request proceeds only when Lock returns false for the Normal key, and Freeze is then
		// set on the same key.
		if (!CSimpleTimer.Instance.Lock((int)CArmy.EM_FormationType.EM_FormationType_Normal))
		{
			CSimpleTimer.Instance.Freeze((int)CArmy.EM_FormationType.EM_FormationType_Normal, 1f, false);

			// Close is the timeout callback if no reply arrives.
			UIWaitMgr.WaitTime(new CUIWait.TimeOut(this.Close), 0f, 20.0f);

			// StartBattle is passed as the callback that loads the battle scene.
			CUILayout.AnalyzeDifferences(ReadyWarType, CurrData, true, CUILayout.EventTypeEX.ENUM_LayoutToActiv, StartBattle);

		}

	}

	protected override void Close()
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarActiv, false, true);
	}

	#endregion
}
