/*
 * Drives the preparation panel for a PVE level: it shows rewards, stamina and remaining attempts,
 * the player's formation on the left and the level's monster team on the right, and it starts a
 * battle or a sweep. RefreshLevel sets currLevel and rebuilds the level-specific widgets, then
 * CheckEndter recomputes the labels, the battle button mode (btnMode) and the sweep count
 * (realCount). Every click handler calls CheckEndter first, so it acts on current values.
 * UIManagerOpenRefresh registers change callbacks that lead back to CheckEndter or SynRefresh, and
 * UIMangerClose removes them, so the two calls belong together.
 */
using UnityEngine;
using System;

public class CUIReadyWar : MonoBehaviour
{
	#region Widgt

	public class MinePicture : FactoryManager.PictrueBaseData
	{
		/// <summary>
		/// 供外面使用 判断unknown
		/// </summary>
		public bool isNullIcon;
	}
	public UIButton btn_Close;
	public UILabel txt_LevelTitle;
	public UILabel txt_Stamine;
	public UILabel txt_RewardGlod;
	public UILabel txt_RewardExp;
	public UILabel txt_UerCount;
	
	public UILabel txt_LeftCombat;
	public UILabel txt_RightCombat;

	public UILabel txt_RealSweepCount;

	/// <summary>
	/// Caption of the battle button; ButtonChangeMode rewrites it whenever btnMode changes.
	/// </summary>
	public UILabel txt_MultiButtonDes;

	public UIResultScore rs_Score;
		
	public UIImageButton imgBtn_BattleStart;
	/// <summary>
	/// Both sweep buttons are enabled or disabled together by CheckEndter, which is why OnSweepAll
	/// can test imgBtn_Sweep_one.isEnabled.
	/// </summary>
	public UIImageButtonEX imgBtn_Sweep_one;
	public UIImageButtonEX imgBtn_Sweep_All;


	public GameObject RewarRoot;
	/// <summary>
	/// Filled from the level's drop list; slots beyond the list get SetBaseTBInfo(-1, 0).
	/// </summary>
	public CUIBaseItemSlot[] RewarItem;
	/// <summary>
	/// Indexed by formation slot, as returned by GetHeroIDArryByType.
	/// </summary>
	public CorpsItem[] item_LeftCorps;
	/// <summary>
	/// Indexed by the monster team's position list, not by monster order.
	/// </summary>
	public CorpsItem[] item_RightCorps;

	/// <summary>
	/// Copy of the last formation shown. It stays null until the first SynRefresh, and
	/// UIManagerOpenRefresh seeds it only while it is still null.
	/// </summary>
	private int[] aramData = null;
	#endregion

	#region member

	/// <summary>
	/// Number of sweeps "sweep all" requests. CheckEndter computes it, sets it to 0 when sweeping
	/// is locked and caps it at 20.
	/// </summary>
	private int realCount = 0;

	/// <summary>
	/// Time of the last battle request; OnBattleStart ignores clicks that come within 1.1 seconds
	/// of it.
	/// </summary>
	private float fStartTime;

	/// <summary>
	/// Label prefixes captured in the editor by InitBaseData. They are serialized so they survive
	/// into play mode, where the right label is rebuilt as prefix plus combat value.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	string strPrefixCombat_L = string.Empty;
	[HideInInspector]
	[SerializeField]
	string strPrefixCombat_R = string.Empty;

	/// <summary>
	/// -1 until RefreshLevel stores a level, so the first real call always passes the change check.
	/// </summary>
	private int currLevel = -1;


	Color col_NullIcon = new Color(126.0f / 255.0f, 56.0f / 255.0f, 47.0f / 255.0f);
	int AccountID = 100000;

	#endregion

	#region init

	[ContextMenu("Init BaseData")]
	private void InitBaseData()
	{
		strPrefixCombat_L = txt_LeftCombat.text;
		strPrefixCombat_R = txt_RightCombat.text;
	}

	/// <summary>
	/// Close and sweep handlers replace any existing onClick, while battle start is appended with
	/// += to whatever is already attached.
	/// </summary>
	void Start()
	{
		UIEventListener luiel = null;

		luiel = UIEventListener.Get(btn_Close.gameObject);
		luiel.onClick = OnClose;

		luiel = UIEventListener.Get(imgBtn_BattleStart.gameObject);
		luiel.onClick += OnBattleStart;

		luiel = UIEventListener.Get(imgBtn_Sweep_one.gameObject);
		luiel.onClick = OnSweepOnce;

		luiel = UIEventListener.Get(imgBtn_Sweep_All.gameObject);
		luiel.onClick = OnSweepAll;

	}

	/// <summary>
	/// What the battle button does, chosen by CheckEndter: Normal sends a battle request,
	/// BuyStamina opens the stamina purchase box, and BuyJionCount goes through the attempt-reset
	/// flow.
	/// </summary>
	public enum ButtonMode
	{
		Normal,
		BuyStamina,
		BuyJionCount,
	}
	ButtonMode btnMode = ButtonMode.Normal;

	/// <summary>
	/// Sweeps once. CheckEndter runs first so isEnabled reflects current stamina, attempts and
	/// stars. When enabled, the VIP sweep config must have nParam 1, otherwise an unlock box shows
	/// the required level from GlobalParam. When disabled, Exception reports why.
	/// </summary>
	void OnSweepOnce(GameObject go)
	{
		CheckEndter();

		if (imgBtn_Sweep_one.isEnabled)
		{
			CTBLInfo.ST_VipConfig cfq = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);

			bool isOpen = (cfq.nParam == 1);
			if (!isOpen)
			{
				CSGMediaPlayer.Invalid();	

				string strDes = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweep), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweep));
				string strOK = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);


				CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnLockSweep,
					strDes, strOK, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
				return;
			}

			CSGMediaPlayer.Click();

			CSweepMgr.Instance.SweepStart(currLevel,1);

		}else{
			Exception();
		}


	}

	/// <summary>
	/// Reports the first failing condition in the order CheckEndter tests them: stamina, then
	/// attempts, then star status. If none fails, nothing is reported.
	/// </summary>
	void Exception()
	{
		CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(currLevel);
		// For example, nJoinCount 5 with 5 runs used gives 0, which reports the attempt error as
		// long as stamina is sufficient.
		int nLeftCount = info.nJoinCount - CLevelQuest.GetLevelCount(info.nQuestIdx);


		if (CPlayer.Instance.m_info.nStamina < info.nStamina)
		{
			CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.StaminaInvalid);
		}
		else if (nLeftCount <= 0)
		{
			CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.JionCountInvalid);
		}
		else if (CLevelQuest.GetLevelStatus(info.nQuestIdx) != CLevelQuest.EM_QuestStatus.MaxStar)
		{
			CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.StarInvalid);
		}
	}

	/// <summary>
	/// Same flow as OnSweepOnce but checks the multi-sweep VIP module and requests realCount
	/// sweeps, freshly computed by the CheckEndter call at the top.
	/// </summary>
	void OnSweepAll(GameObject go)
	{
		CheckEndter();

		if (imgBtn_Sweep_one.isEnabled)
		{
			CTBLInfo.ST_VipConfig cfq = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPMULTIOPEN);

			bool isOpen = (cfq.nParam == 1);
			if (!isOpen)
			{
				CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Invalid);

				string strDes = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweepAll), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweepAll));
		
				string strOK = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);

				CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnlockSweepAll,
					strDes, strOK, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
				return;
			}
			CSGMediaPlayer.Click();

			CSweepMgr.Instance.SweepStart(currLevel, realCount);
		}else{
			Exception();
		}

	}

	/// <summary>
	/// Timeout callback for the wait overlay; passing null closes the panel without the close
	/// sound.
	/// </summary>
	void OnWaitOut()
	{
		OnClose(null);
	}


	void OnBattleStart(GameObject go)
	{
		CheckEndter();


		// Net模式则走 多人对战请求， 否则为单机模式
		if (GameObject.Find("Main").GetComponent<CMNGlobalUpdate>().isNet != (int)CMNGlobalUpdate.BVSSTATUS.REQUERST_SERVER)
		{
			// When Main's isNet is not the server-request status, the battle scene loads directly
			// with no request sent.
			CSceneMgr.Instance.LoadScene("BattleTest");
			return;
		}


		// The button mode only applies when the formation does not exceed the player's hero limit.
		if (CheckData())
		{
			switch (btnMode)
			{
				case ButtonMode.Normal:
					{
						float currTime = Time.time;
						// Throttle: a click at 10.0 s sends, a click at 10.8 s is ignored (0.8 ≤
						// 1.1), and a click at 11.2 s sends again.
						if (currTime - fStartTime > 1.1f)
						{
							fStartTime = currTime;

							// OnWaitOut is registered as the wait's timeout callback, so an
							// unanswered request closes the panel.
							UIWaitMgr.WaitTime(new CUIWait.TimeOut(OnWaitOut),1.0f,20.0f);

							// One PVE battle request for currLevel: Count 1 and Sweep 0 mark it as
							// a normal fight.
							CTMsg msg = new CTMsg("MsgBattle");
							msg.SetInt("PlayerID", CPlayer.Instance.m_PlayerID);
							msg.SetInt("LevelID", currLevel);
							msg.SetInt("Count", 1);
							msg.SetInt("PVP", (int)CMNGlobalUpdate.BVSSTATUS.PVE);
							msg.SetInt("Sweep", 0);
							CTMsgProc.Instance.SendTMsg(msg);
						}
					}
					break;
				case ButtonMode.BuyStamina:
					{
						CSGMediaPlayer.Click();


						CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoStamina, null, null, CUIMessage.EM_MessageIncomeType.Stamina, CUIMessage.EM_MessageCostType.Rice, GlobalParam.Instance.GetInt(100));

					}
					break;
				case ButtonMode.BuyJionCount:
					{
						CSGMediaPlayer.Click();

						// nParam 0 means resets are locked for this VIP level; otherwise it is the
						// reset limit compared with the player's used count. For example, with
						// nParam 2, a used count of 2 shows the limit box and a used count of 1
						// opens the purchase box.
						CTBLInfo.ST_VipConfig vipcfq = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_RESETLEVELCOUNT);
						if (vipcfq.nParam == 0)
						{
							// 没有解锁权限
							string strDes = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenResetLvel));

							string strOK = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);

							CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnlockReset,
								strDes, strOK, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);

						}
						else if ((CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.vipResetLevelCount) >= vipcfq.nParam))
						{
							// 已经达到次数
							string strDes = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ResetCount);
							string strOK = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);

							CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ResetJionCount,
								strDes, strOK, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);

						}
						else
						{
							CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(currLevel);
							// 显示当前次数
							CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuyJionCount, null,null,CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice, info.nQuestIdx,GlobalParam.Instance.GetInt(100));
						}

					}
					break;


			}
		}
		else
		{
			// Reached when CheckData finds more heroes in the formation than BattleMaxHeros.
			CSGMediaPlayer.Invalid();
			CReturnCode.Instance.AnalyseCode((int)CReturnCode.ExceptionCode.BettleHeros);

		}
	}
	/// <summary>
	/// go is null only on the OnWaitOut path, which skips the close sound.
	/// </summary>
	void OnClose(GameObject go)
	{
		if (go != null)
		{
			CSGMediaPlayer.Close();
		}
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve, false, true);
	}


	/// <summary>
	/// Removes each callback registered by UIManagerOpenRefresh, looking the army up the same way.
	/// </summary>
	void UIMangerClose()
	{
		CLevelQuest.Instance.UnregQuestCountDlg(OnCountChg);
		CPlayer.Instance.UnRegisterBaseInfoChgDel(OnPlayerInfo);



		CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
		currArmy.UnRegistCharacterChgDlg(OnArmyCharChg);
	}

	/// <summary>
	/// Registers the quest-count, player-info and army-change callbacks. The formation is drawn
	/// here only on the first open; later changes arrive through OnArmyCharChg.
	/// </summary>
	void UIManagerOpenRefresh()
	{
		CLevelQuest.Instance.RegQuestCountDlg(OnCountChg);
		CPlayer.Instance.RegisterBaseInfoChgDel(OnPlayerInfo);

		CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
		currArmy.RegistCharacterChgDlg(OnArmyCharChg, true);

		if (aramData == null)
		{
			SynRefresh(currArmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal));
		}

	}

	/// <summary>
	/// Ignores its arguments and redraws the whole formation.
	/// </summary>
	void OnArmyCharChg(int nArmyID, int nIndx, int nCharID)
	{
		CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);

		SynRefresh(currArmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal));
	}

	/// <summary>
	/// The first call allocates aramData to data's length, and later calls reuse that array. data
	/// therefore must not be longer than the first array or item_LeftCorps. Both branches otherwise
	/// do the same per-slot work.
	/// </summary>
	void SynRefresh(int[] data)
	{
		int count = 0;
		if (aramData == null)
		{
			aramData = new int[data.Length];
			for (int i = 0; i < data.Length; ++i)
			{
				aramData[i] = data[i];

				item_LeftCorps[i].m_charID = data[i];
				item_LeftCorps[i].currCamp = CorpsItem.Camp.Mine;

				// A character ID of 0 marks an empty slot, which is hidden.
				if (data[i] == 0)
				{
					item_LeftCorps[i].Active = false;
				}
				else
				{
					++count;
					item_LeftCorps[i].Active = true;

					CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(data[i]);

					item_LeftCorps[i].CorpsBaseData(charData.nTBLID, charData.nLev, charData.nCurSoldier);
				}
			}
		}
		else
		{
			for (int i = 0; i < data.Length; ++i)
			{
				if (data[i] != 0)
				{
					++count;
				}
				aramData[i] = data[i];

				item_LeftCorps[i].m_charID = data[i];
				item_LeftCorps[i].currCamp = CorpsItem.Camp.Mine;

				if (data[i] == 0)
				{
					item_LeftCorps[i].Active = false;
				}
				else
				{
					item_LeftCorps[i].Active = true;

					CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(data[i]);

					item_LeftCorps[i].CorpsBaseData(charData.nTBLID, charData.nLev, charData.nCurSoldier);
				}
			}
		}

	}


	#endregion

	#region funcBody

	/// <summary>
	/// 刷新当前节点ID
	/// </summary>
	/// <param name="Title">标题</param>
	/// <param name="level">节点ID</param>
	public void RefreshLevel(string Title, int level)
	{
		Debug.Log (Title + "  " + level);
		// Level widgets are rebuilt only when the level changes, but CheckEndter runs on every
		// call because stamina and counts can change between calls.
		CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(level);
		if (currLevel != level)
		{
			currLevel = level;

			txt_LevelTitle.text = Title;

			txt_RewardGlod.text = info.nGlod.ToString();
			txt_RewardExp.text = info.nExp.ToString();

			CTBLInfo.DropInfo dropInfo = CTBLInfo.Inst.GetDropInfo(info.nDrop);
			if (dropInfo != null)
			{
				int count = dropInfo.lstDrop.Count;
				// For example, 2 drops and 4 slots fill slots 0 and 1 and clear slots 2 and 3 with
				// (-1, 0).
				for (int i = 0; i < RewarItem.Length; ++i)
				{
					if (i >= count)
					{
						RewarItem[i].SetBaseTBInfo(-1,0);
						continue;
					}

					int ObjID = dropInfo.lstDrop[i].ObjID;
					int ObjNum = dropInfo.lstDrop[i].ObjNum;

	
					RewarItem[i].SetBaseTBInfo(ObjID,ObjNum);
				}
			}else{

				for (int i = 0; i < RewarItem.Length; ++i)
				{
					RewarItem[i].SetBaseTBInfo(-1,0);
				}
			}

			RefreshRightCorps(ref info);
		}

		CheckEndter();

	}

	/// <summary>
	/// The item ID comes from the GameObject name, so int.Parse throws if the name is not an
	/// integer. The local currLevel shadows the field, which is why the lookup uses this.currLevel.
	/// </summary>
	void InspectItem(GameObject go)
	{
		string name = go.name;
		int itemID = int.Parse(name);

		CTBLInfo.LevelInfo currLevel = CTBLInfo.Inst.GetLevelInfo(this.currLevel);


	}


	/// <summary>
	/// obj must be a GameObject with CUIItemInfo, and data a boxed int; either cast throws
	/// otherwise.
	/// </summary>
	void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
	{
		GameObject go = (GameObject)obj;
		CUIItemInfo iteminfo = go.GetComponent<CUIItemInfo>();
		iteminfo.SetItemInfo((int)data);
	}

	/// <summary>
	/// 刷新右侧怪物列表
	/// </summary>
	/// <param name="info"></param>
	void RefreshRightCorps(ref CTBLInfo.LevelInfo info)
	{

		// Every slot is hidden first, so positions the team does not use stay hidden.
		for (int i = 0; i < item_RightCorps.Length; ++i)
		{
			item_RightCorps[i].Active = false;
			item_RightCorps[i].currCamp = CorpsItem.Camp.Monster;
		}
		CTBLInfo.ST_MonsterTeam currTeam = CTBLInfo.Inst.GetMonsterTeam(info.nMonsterTeamID);

		for (int i = 0; i < currTeam.lstMonster.Count; ++i)
		{
			CTBLInfo.ST_Monster currST_monster = CTBLInfo.Inst.GetMonster(currTeam.lstMonster[i]);

			// lstMstPos is parallel to lstMonster: monsters [A, B] with positions [0, 3] light
			// slots 0 and 3.
			item_RightCorps[currTeam.lstMstPos[i]].Active = true;

			item_RightCorps[currTeam.lstMstPos[i]].CorpsBaseData(currST_monster.nGeneralID, currST_monster.nGLv, currST_monster.nSoldierID);

		}
		txt_RightCombat.text = strPrefixCombat_R + info.nCombat;
	
	}

	/// <summary>
	/// 玩家属性信息已经改变
	/// </summary>
	public void OnPlayerInfo()
	{
		CheckEndter();
	}

	/// <summary>
	/// 副本次数改变
	/// </summary>
	public void OnCountChg(int nIdx, int nValue)
	{
		// Counts for other quests are ignored; only this level's quest index triggers a refresh.
		CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(this.currLevel);
		if (nIdx == info.nQuestIdx)
		{
			CheckEndter();
		}
	}

	/// <summary>
	/// 刷新体力显示
	/// </summary>
	void CheckEndter()
	{
		// isInvalid collects every reason to lock both sweep buttons: short stamina, no attempts
		// left, or fewer than 3 stars.
		bool isInvalid = false;
		string color;

		CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(this.currLevel);

		Debug.Log(currLevel + "  " + (info == null));

		rs_Score.Score = CLevelQuest.GetLevelStar(info.nQuestIdx);
		if (CPlayer.Instance.m_info.nStamina < info.nStamina)
		{
			color = UIHelpVars.Color2Encoding(Color.red);
			isInvalid = true;
		}
		else
		{
			color = UIHelpVars.Color2Encoding(Color.white);
		}
		// For example, 8 stamina against a cost of 10 shows a red "8" followed by a white "/10".
		txt_Stamine.text = color + CPlayer.Instance.m_info.nStamina + UIHelpVars.Color2Encoding(Color.white) + "/" + info.nStamina;



		int nLeftCount = info.nJoinCount - CLevelQuest.GetLevelCount(info.nQuestIdx);
		// A negative remainder is shown as 0.
		if (nLeftCount <= 0)
		{
			nLeftCount = 0;
			color = UIHelpVars.Color2Encoding(Color.red);
			isInvalid = true;
		}
		else
		{
			color = UIHelpVars.Color2Encoding(Color.white);
		}
		txt_UerCount.text = color + nLeftCount + UIHelpVars.Color2Encoding(Color.white) + "/" + info.nJoinCount;


		// Stamina shortage takes priority over exhausted attempts when choosing the button mode.
		if (CPlayer.Instance.m_info.nStamina < info.nStamina)
		{
			ButtonChangeMode(ButtonMode.BuyStamina);

		}		
		else if (nLeftCount <= 0)
		{
			ButtonChangeMode(ButtonMode.BuyJionCount);
		}else{
			ButtonChangeMode(ButtonMode.Normal);
		}

		// Missing stars lock sweeping but do not change the battle button mode.
		if (CLevelQuest.GetLevelStar(info.nQuestIdx) != 3)
		{
			// 没有3星 也锁定扫荡
			isInvalid = true;
		}

		imgBtn_Sweep_one.isEnabled = !isInvalid;		
		imgBtn_Sweep_All.isEnabled = !isInvalid;

		// Integer division rounds down. If info.nStamina is 0, stamina does not limit the count.
		int nSweepByStamin = info.nStamina > 0 ? CPlayer.Instance.m_info.nStamina / info.nStamina : int.MaxValue;


		// The nested Mins take the smallest of the stamina limit, the attempts left and 20. For
		// example, 65 stamina at cost 6 gives 10, with 3 attempts left the result is 3, and at
		// cost 0 with 25 attempts left the result is 20.
		realCount = isInvalid ? 0: Mathf.Min(Mathf.Min(Mathf.Min(nSweepByStamin, nLeftCount), 20));

		txt_RealSweepCount.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SweepCount), realCount);

	}

	/// <summary>
	/// Counts the non-zero IDs in the first MaxArmyHeroInBattle slots, so the array must be at
	/// least that long. It returns true when the count is within BattleMaxHeros, which an empty
	/// formation also passes.
	/// </summary>
	bool CheckData()
	{
		CArmy currArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);

		int[] currHeroData = currArmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);

		int nBattlenum = 0;

		for (int i = 0; i < HeroDefine.MaxArmyHeroInBattle; ++i)
		{
			if (currHeroData[i] != 0)
			{
				++nBattlenum;
			}
		}

		return nBattlenum <= CPlayer.Instance.BattleMaxHeros;
	}

	/// <summary>
	/// Stores the mode OnBattleStart switches on and shows the matching caption.
	/// </summary>
	void ButtonChangeMode(ButtonMode mode)
	{
		btnMode = mode;
		switch (btnMode)
		{
			case ButtonMode.Normal:
				{
					txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BattleStart);


				}
				break;
			case ButtonMode.BuyStamina:
				{
					txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BuyStamina);

				}
				break;
			case ButtonMode.BuyJionCount:
				{
					txt_MultiButtonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ResetJionCount);
				}
				break;
		}

	}

	#endregion
}
