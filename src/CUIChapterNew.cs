/*
 * Drives a chapter panel whose left and right halves slide in and out with 0.3-second position
 * tweens. It fills the level slots with the current chapter's normal or elite levels, shows the
 * star count against the next reward threshold, and shows a reward popup whose slots can be
 * claimed. currChapterInfo, isNormal and nRank are shared by nearly every method. currChapterInfo
 * must be set, normally through OpenChapter, before Rank, GetQuestVarIdx, ResetCurrChapter or
 * GetChapterReward run. Quest changes arrive through dlgCdnValueChg once UIManagerOpenRefresh has
 * registered it, and Update refreshes the popup each frame while it is open.
 */
using UnityEngine;

public class CUIChapterNew : MonoBehaviour {
	public GameObject go_Right;
	public GameObject go_Left;
	public Vector3 vec3_RightHide;
	public Vector3 vec3_RightShow;
	public Vector3 vec3_LeftHide;
	public Vector3 vec3_LeftShow;
	public UILabel txt_ChapterDes;
	public UILabel txt_Rank;
	public UILabel txt_Difficulty;
	public UIScrollView scrollView;
	public CUIWarLevel[] arry_Level;
	public GameObject go_Change;
	public GameObject go_Reward;
	public GameObject go_Backtrack;
	public GameObject go_RewardEffect;
	public UIImageButton btn_Reward;
	public CUIChapterReward[] array_Reward;
	public GameObject go_UpArrow;
	public GameObject go_DownArrow;
	bool isNormal = true;
	bool isShow = false;
	CTBLInfo.ChapterInfo currChapterInfo = null;
	CUIChapterItem currChapter = null;
	public Transform tranf_EffectParent;
	public EffectRoot effectRoot;
	public GameObject go_Back;
	float fReceiveClickTime = 0.0f;

	int nRank = 0;
	public int Rank {
		get { return nRank; }
		set {
			nRank = value;
			// reward is the index of the next reward to claim, and 3 means every reward is
			// claimed. The pack for that index gives the star threshold, and the chapter's last
			// pack is used when there is none. For example, nRank 12 with m_Line 15 shows "12/15"
			// and keeps the effect hidden.
			int reward = CLevelQuest.GetLeveChapterReward(GetQuestVarIdx());
			var twardPack = CTBLInfo.Inst.GetChapterAwards(currChapterInfo.ID, reward, isNormal);
			if(twardPack == null)
				twardPack = CTBLInfo.Inst.GetChapterLastAwards(currChapterInfo.ID, isNormal);
			if(reward == 3)
				go_RewardEffect.SetActive(false);
			else
				go_RewardEffect.SetActive(nRank >= twardPack.m_Line);
			txt_Rank.text = nRank.ToString() + "/" + twardPack.m_Line;
		}
	}

	public string Difficulty {
		set { txt_Difficulty.text = value; }
	}

	public string ChapterName {
		set { txt_ChapterDes.text = value; }
	}

	public void SetChapterInfo(int chapter) {
		isNormal = true;
		currChapterInfo = CTBLInfo.Inst.GetChapterInfo(chapter);
		txt_ChapterDes.text = currChapterInfo.ChapterDes;
	}

	/// <summary>
	/// Quest-change callback. For QuestCount, nValue is the number of uses already spent, so join
	/// count 5 and nValue 2 show "3/5" on the first slot whose level uses quest index nIdx. Slots
	/// with level ID 0 are skipped.
	/// </summary>
	void dlgCdnValueChg(int idQuest, int nIdx, int nValue) {
		switch((QuestType)idQuest) {
			case QuestType.QuestCount:
				foreach(var each in arry_Level) {
					if(each.nLevelID == 0)
						continue;
					CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(each.nLevelID);
					if(info.nQuestIdx == nIdx) {
						each.txt_JoinCout.text = (info.nJoinCount - nValue).ToString() + "/" + info.nJoinCount;
						break;
					}
				}
				break;
			case QuestType.QuestChapterStar:
				// Star changes for other chapters are ignored.
				if(currChapterInfo != null && currChapterInfo.ID == nIdx) {
					Rank = nValue;
                }
				break;
			case QuestType.QuestChapterReward:
				Rank = CLevelQuest.GetLeveChapterStar(GetQuestVarIdx());
				// A null sender refreshes the popup without playing a sound, and the popup closes
				// once all rewards are claimed.
				GetChapterReward(null);
				break;
		}
	}

	void UIManagerOpenRefresh() {
		// Pairs with UIMangerClose, which unregisters the same method.
		CLevelQuest.Instance.RegUesrDlg(new CLevelQuest.dlgCdnValueChg(dlgCdnValueChg));
	}

	void UIMangerClose() {
		CLevelQuest.Instance.UnregUesrDlg(new CLevelQuest.dlgCdnValueChg(dlgCdnValueChg));
	}

	void Start () {
		scrollView.ScrollBarVal = true;
		scrollView.changeScrollBar = ScrollBarVal;
		UIEventListener listener = UIEventListener.Get(go_Left);
		// go_Left opens the reward popup. Each reward slot receives its own index, which comes
		// back to OnReceive as data.
		listener.onClick = GetChapterReward;
		listener = UIEventListener.Get(go_Change);
		listener.onClick += OnChangeDifficulty;
		listener = UIEventListener.Get(go_Backtrack);
		listener.onClick = OnBacktrack;
		listener = UIEventListener.Get(go_Back);
		listener.onClick =OnBack;
		for(int i=0; i<array_Reward.Length; i++) {
			array_Reward[i].data = i;
			array_Reward[i].onMineClick = OnReceive;
		}
	}

	void OnDelegateRecruitItem(Object obj, object data) {
		GameObject go = (GameObject)obj;
		CUIItemInfo item = go.GetComponent<CUIItemInfo>();
		item.SetItemInfo((int)data);
	}

	void OnBack(GameObject go) {
        CUIChapterControl control = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome).GetObj().GetComponent<CUIChapterControl>();
        control.OnGoHome();
	}

	void OnBacktrack(GameObject go) {
		go_Reward.SetActive(false);
	}

	/// <summary>
	/// Elite progress sits in the second half of quest 4's variables. For example, chapter ID 3
	/// with a variable size of 40 gives 3 for normal and 23 for elite.
	/// </summary>
	int GetQuestVarIdx() {
		return currChapterInfo.ID + (isNormal ? 0 : CRoleQuest.QuestSet.GetQuest(4).GetVarSize()/2);
	}

	/// <summary>
	/// Three cases: a slot short of stars shows its threshold, the next claimable slot sends a
	/// claim request, and a later slot reports it is locked. Already claimed slots that are not
	/// Lack do nothing.
	/// </summary>
	void OnReceive(System.Object data) {
		int index = (int)data;
		int reward = CLevelQuest.GetLeveChapterReward(GetQuestVarIdx());
		CTBLInfo.AwardPack pack = CTBLInfo.Inst.GetChapterAwards(currChapterInfo.ID, index, isNormal);
		if(array_Reward[index].status == CUIChapterReward.Status.Lack) {
			string strWarning = string.Format(CStringContainer.Instance.GetStringContent(
				CStringContainer.EMCONTENT.EMCONTENT_ChapterStarLack), pack.m_Line);
			CUIScreenTextMgr.Instance.AddLog(strWarning);
		}
		else if(index == reward) {
			float newtime = Time.time;
			// Clicks on the claimable slot within 1.1 seconds of the last accepted one are
			// ignored, so only one request goes out per burst.
			if(newtime - fReceiveClickTime > 1.1f) {
				fReceiveClickTime = newtime;
				CSGMediaPlayer.Click();
				UIWaitMgr.WaitTime(null, 1f, 20f);
				CTMsg msg = new CTMsg("MsgChapterAward");
				msg.SetInt("PlayerID", CPlayer.Instance.GetID());
				msg.SetInt("Chapter", currChapterInfo.ID);
				msg.SetInt("Difficulty", isNormal ? 0 : 1);
				CTMsgProc.Instance.SendTMsg(msg);
			}
		}
		else if(index > reward) {
			CSGMediaPlayer.Invalid();
			CReturnCode.Instance.AnalyseCode((int)NetReturnCode.Server_Msg_ChapterUnLock);	//章节奖励未解锁
		}
	}

	void OnChangeDifficulty(GameObject go) {
		// Elite is refused while the chapter's elite levels are locked. The route is redrawn in
		// either case.
		if(CUIChapterControl.GetChapterStatus(currChapterInfo.LevelElite) == CLevelQuest.EM_QuestStatus.Lock) {
			CSGMediaPlayer.Invalid();
			CReturnCode.Instance.AnalyseCode((int)NetReturnCode.Server_Msg_EliteLevelLock);
		}
		else {
			CSGMediaPlayer.Close();
			isNormal = !isNormal;
			ResetCurrChapter(true);
		}
		ShowRoute();
	}

	/// <summary>
	/// A non-null go means a user click, which adds a sound or the already-claimed message. Null
	/// comes from Update and the quest callback.
	/// </summary>
	void GetChapterReward(GameObject go) {
		CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.Click, CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, go);
		int reward = CLevelQuest.GetLeveChapterReward(GetQuestVarIdx());
		if(reward == 3) {
			if(go != null) {
				CSGMediaPlayer.Invalid();
				CReturnCode.Instance.AnalyseCode((int)NetReturnCode.Server_Msg_ChapterReceived);	//您已领取
			}
			else {
				go_Reward.SetActive(false);
			}
		}
		else {
			if(go != null) {
				CSGMediaPlayer.Click();
			}
			go_Reward.SetActive(true);
			CTBLInfo.ChapterAwardPack awardPkg = CTBLInfo.Inst.GetChapterAwardPkg(currChapterInfo.ID, isNormal); 
			// Slots before reward are claimed (Fulfill). Later slots are Receive when nRank
			// reaches their threshold and Lack otherwise. Slots beyond the pack get a null reward.
			for(int i=0; i<array_Reward.Length; i++) {
				if(awardPkg == null || i >= awardPkg.m_AwarPack.Count || awardPkg.m_AwarPack[i] == null) {
					array_Reward[i].SetReward(null);
				}
				else {
					if(i < reward) {
						array_Reward[i].status = CUIChapterReward.Status.Fulfill;
					}
					else {
						if(nRank >= awardPkg.m_AwarPack[i].m_Line) {
							array_Reward[i].status = CUIChapterReward.Status.Receive;
						}
						else {
							array_Reward[i].status = CUIChapterReward.Status.Lack;
						}
					}
					array_Reward[i].SetReward(awardPkg.m_AwarPack[i]);
				}
			}
		}
		// For chapter ID 0, reaching reward 2 or 3 while help var 90 or 100 is not 2 closes the
		// popup, activates that help var, and returns home if the home control is selected.
		if(currChapterInfo.ID == 0 && reward == 2 && CPlayer.Instance.GetHelpVar(90) != 2) {
			go_Reward.SetActive(false);
			CHelpMgr.Instance.ActHelpVar(90);
			CUIChapterControl _control = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome).GetObj().GetComponent<CUIChapterControl>();
			if(_control != null && _control.BeSelect())
				_control.OnGoHome();
		}
		else if(currChapterInfo.ID == 0 && reward == 3 && CPlayer.Instance.GetHelpVar(100) != 2) {
			go_Reward.SetActive(false);
			CHelpMgr.Instance.ActHelpVar(100);
			CUIChapterControl _control = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome).GetObj().GetComponent<CUIChapterControl>();
			if(_control != null && _control.BeSelect())
				_control.OnGoHome();
		}
	}

	/// <summary>
	/// Only the right tween's onFinished runs TweenFinished. Level slots stay logic-locked until
	/// then. The chapter is reloaded, and the scroll reset, only when a different chapter ID is
	/// opened.
	/// </summary>
	public void OpenChapter(CUIChapterItem cChapter) {
		isShow = true;
		TweenPosition _position = TweenPosition.Begin(go_Right, 0.3f, vec3_RightShow);
		_position.onFinished.Clear();
		_position.onFinished.Add(new EventDelegate(TweenFinished));
		TweenPosition.Begin(go_Left, 0.3f, vec3_LeftShow);
		foreach(var each in arry_Level)
			each.LogicLock = true;
		bool resetChapter = false;
		if(currChapterInfo == null || currChapterInfo.ID != cChapter.ChapterID) {
            resetChapter = true;
            SetChapterInfo(cChapter.ChapterID);
            currChapter = cChapter;
		}
        ResetCurrChapter(resetChapter);
	}

	/// <summary>
	/// With isShow false, this hides the whole chapter UI. Otherwise it re-enables the back button
	/// and refreshes the levels.
	/// </summary>
	void TweenFinished() {
		foreach(var each in arry_Level)
			each.LogicLock = false;
		if(isShow == false) {
			CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, false);
		}
		else {
			go_Back.SetActive(isShow);
			CheckLevelStaus();
			CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.SelectChapter, null);
		}
	}

	public void CheckLevelStaus() {
		// A window that never opened a chapter (the offline battle's way home) has none to refresh.
		if(currChapterInfo == null)
			return;
		// The route is drawn before the nodes are reset, because ResetLevelNode starts the unlock
		// animations that the route also plays.
		ShowRoute();
        ResetCurrChapter();
		Rank = CLevelQuest.GetLeveChapterStar(GetQuestVarIdx());
	}

	public void CloseChapter() {
		isShow = false;
		go_Back.SetActive(isShow);
		TweenPosition.Begin(go_Right, 0.3f, vec3_RightHide);
		TweenPosition.Begin(go_Left, 0.3f, vec3_LeftHide);
		foreach(var each in arry_Level)
			each.LogicLock = true;
        // The route is hidden only if the remembered item still belongs to the current chapter.
        if(currChapter != null && currChapter.ChapterID == currChapterInfo.ID) {
		    currChapter.mRoute.SetActive(false);
        }
	}

    public void ResetCurrChapter(bool repos = false) {
        if(isNormal)
            ResetLevelAllNode(currChapterInfo.LevelList, repos);
        else
            ResetLevelAllNode(currChapterInfo.LevelElite, repos);
        // Normal mode puts the elite text in the difficulty label, and elite mode puts the normal
        // text there.
        Difficulty = isNormal ? CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LevelElite) : CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LevelNormal);
    }

	/// <summary>
	/// Slots past the end of levels, or every slot when levels is null, are hidden. Any node that
	/// starts an unlock animation cancels repos, because that node has already scrolled the view to
	/// itself.
	/// </summary>
	public void ResetLevelAllNode(int[] levels, bool repos) {
		for(int i=0; i<arry_Level.Length; i++) {
			if(levels == null || i >= levels.Length) {
				arry_Level[i].gameObject.SetActive(false);
			}
			else {
                if(ResetLevelNode(i, levels[i]) == false)
                    repos = false;
			}
		}
		Rank = CLevelQuest.GetLeveChapterStar(GetQuestVarIdx());
        if(repos)
            scrollView.ResetPosition();
	}

    /// <summary>
    /// Returns false only when the level is playing its unlock animation. In that case the lock
    /// effect starts, the server is told the animation was shown, and the stars and count are
    /// filled in later by EffectOver.
    /// </summary>
    public bool ResetLevelNode(int index, int level) {
        bool exec = true;
        arry_Level[index].gameObject.SetActive(true);
        CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(level);
        arry_Level[index].nLevelID = level;
        arry_Level[index].Name = info.strLevelName;
        CLevelQuest.EM_QuestStatus status = CLevelQuest.GetLevelStatus(info.nQuestIdx);
        if(status == CLevelQuest.EM_QuestStatus.UnLockAni) {
            // Integer index minus 2 over 5, clamped to 0..1. Indices 0 to 2 give 0, index 4 gives
            // 0.4, and index 7 or above gives 1.
            float scale = Mathf.Clamp01((index-2)/5f);
            exec = false;
            scrollView.ResetPosition(scale);
            arry_Level[index].ResultScore = 0;
            
            OnCreateUnlockEffect(index);
            //ask server unlock level
            CTMsg msg = new CTMsg("MsgValue");
            msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_QuestLockAni);
            msg.SetInt("Value", info.nQuestIdx);
            CTMsgProc.Instance.SendTMsg(msg);
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LevelUnlock);
        }
        else {
            arry_Level[index].Lock = (status == CLevelQuest.EM_QuestStatus.Lock);
            if(arry_Level[index].Lock == false) {
                arry_Level[index].ResultScore = CLevelQuest.GetLevelStar(info.nQuestIdx);
                arry_Level[index].txt_JoinCout.text = (info.nJoinCount - CLevelQuest.GetLevelCount(info.nQuestIdx)).ToString() + "/" + info.nJoinCount;
            }
        }
        return exec;
    }

	void ShowRoute() {
		if(currChapter != null && currChapter.ChapterID == currChapterInfo.ID) {
			for(int i=0; i<arry_Level.Length; i++) {
				// Route segment i follows slot i. A level still in its unlock animation plays its
				// segment, and the others are drawn locked or open.
				CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(arry_Level[i].nLevelID);
				CLevelQuest.EM_QuestStatus status = CLevelQuest.GetLevelStatus(info.nQuestIdx);
				if(status == CLevelQuest.EM_QuestStatus.UnLockAni) {
					currChapter.mRoute.PlayRoute(i);
				}
				else {
					currChapter.mRoute.SetRouteStatus(i, status == CLevelQuest.EM_QuestStatus.Lock);
				}
			}
		}
	}

	public void OnCreateUnlockEffect(int index) {
		// Without an effect prefab, the unlocked state is applied at once. Otherwise the effect
		// replaces the lock image, and UIUnlockAni calls EffectOver with the slot index when it
		// completes.
		if(effectRoot == null || effectRoot.m_objEffect == null) {
			EffectOver(index);
			return;
		}
		GameObject effectObj = Instantiate(effectRoot.m_objEffect) as GameObject;
		effectObj.transform.parent = tranf_EffectParent;
		effectObj.transform.localScale = Vector3.one;
		effectObj.transform.position = arry_Level[index].img_Lock.transform.position;
		NGUITools.SetActive(arry_Level[index].img_Lock.gameObject, false);

		UIUnlockAni unlockAni = effectObj.GetComponent<UIUnlockAni>();
		unlockAni.data = index;
		unlockAni.onComplate = EffectOver;
	}

	void EffectOver(System.Object data) {
		CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(arry_Level[(int)data].nLevelID);
		arry_Level[(int)data].Lock = false;
		arry_Level[(int)data].ResultScore = CLevelQuest.GetLevelStar(info.nQuestIdx);
		arry_Level[(int)data].txt_JoinCout.text = (info.nJoinCount - CLevelQuest.GetLevelCount(info.nQuestIdx)).ToString() + "/" + info.nJoinCount;
	}

	void ScrollBarVal(float horizontalVal, float verticalVal) {
		// A value below 0.0011 counts as the top, so only the down arrow shows. A value of 1 or
		// more counts as the bottom, and anything between shows both arrows.
		if(verticalVal < 0.0011f) {
			go_UpArrow.SetActive(false);
			go_DownArrow.SetActive(true);
		}
		else if(verticalVal >= 1f) {
			go_UpArrow.SetActive(true);
			go_DownArrow.SetActive(false);
		}
		else {
			go_UpArrow.SetActive(true);
			go_DownArrow.SetActive(true);
		}
	}

	void Update () {
		// While the popup is open, rank and slot states are rebuilt every frame. If every reward
		// is claimed, this closes the popup.
		if(go_Reward.activeSelf) {
			Rank = CLevelQuest.GetLeveChapterStar(GetQuestVarIdx());
			GetChapterReward(null);
		}
	}
}
