/*
 * Holds the client's quest set and current quest type as static state and reacts to quest
 * messages. BuildFromData builds the set from constant data once, loads saved quest and attribute
 * buffers and connects quests to the player. On the first build it also works out which quests
 * stay hidden by unfinished dependencies and sets the home screen prompt. ChgQuestCdnVar,
 * OnQuestSucc, OnQuestDone and OnQuestBroken update a quest and pass the change on through the
 * public delegates. DoneQuest sends a MsgSyncQuestSucc message for a quest in the Succ state.
 */
using System;

internal static class CRoleQuest
{
    //任务列表
    static CQuestSet m_QuestSet;
    //当前的任务类型
    static EM_QUESTTYPE m_CurQuestType;

    /// <summary>
    /// The static constructor runs before first use, so QuestSet is never null and the quest type
    /// starts as NewFish.
    /// </summary>
    static CRoleQuest()
    {
        m_QuestSet = new CQuestSet();
        m_CurQuestType = EM_QUESTTYPE.EM_QUESTTYPE_NewFish;
    }

    //任务列表
    public static CQuestSet QuestSet
    {
        get { return m_QuestSet; }
    }

    //当前的任务类型
    public static EM_QUESTTYPE QuestType
    {
        get { return m_CurQuestType; }
        set { m_CurQuestType = value; }
    }

    //任务的事件
    public delegate void FDOnCdnValueChg(int idQuest, int nIdx, double nValue);
    public delegate void FDOnQuestOpr(int idQuest);

    /// <summary>
    /// Listeners for condition value changes, quest success and reward collection; each may be null
    /// and is tested before it is invoked.
    /// </summary>
    public static FDOnCdnValueChg m_dlgtCdnValueChg;
    public static FDOnQuestOpr m_dlgtQuestDone;
    public static FDOnQuestOpr m_dlgtQuestSuc;

    public delegate void OnQuestBrokenDlg(CQuest quest);
    public static OnQuestBrokenDlg m_dlgQuestBroken;

    //主角属性，成就数据发生改变
    public static void ConnData(CPlayer player)
    {
        //和任务block区域相关的偏好属性
        foreach (CQuest it in QuestSet)
        {
            if (it.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Normal ) //當任務是Recv狀態時,因為reset後,在進block區域時會設定偏好屬性,所以不可以用 ORIGIN的屬性物件
            {
                it.SetAttrOwner(player);
            }
        }
        // Subscribes on every call, so calling ConnData twice makes each change be forwarded
        // twice.
        QuestSet.m_dlgtCdnValueChg += OnQuestValueChg;
    }

    public static void DisconnData(int idQuest)
    {
        // Unknown quest ids are ignored; a found quest loses its attribute owner.
        CQuest pQuest = QuestSet.GetQuest(idQuest);
        if (pQuest != null)
        {
            pQuest.SetAttrOwner(null);
        }
    }

    //主角属性点改变
    static void OnQuestPointChg(double fCurValue)
    {
    }

    /// <summary>
    /// Relays the set's condition changes to m_dlgtCdnValueChg, so outside code listens here rather
    /// than on QuestSet.
    /// </summary>
    private static void OnQuestValueChg(int idQuest, int nIdx, double nValue)
    {
        //将任务的改变放到这通知
        if (m_dlgtCdnValueChg != null)
        {
            m_dlgtCdnValueChg(idQuest, nIdx, nValue);
        }
    }

    //任务完成
    public static void OnQuestSucc(int idQuest)
    {
        // Order: the quest's own OnSuc runs, then it is disconnected from the player, then
        // listeners are told.
        CQuest pQuest = QuestSet.GetQuest(idQuest);
        if (pQuest == null)
        {
            UnityEngine.Debug.LogError("找不到任务" + idQuest);
            return;
        }
        UnityEngine.Debug.Log("OnQuestSucc:" + idQuest);
        pQuest.OnSuc();

        DisconnData(idQuest);

        //将任务的改变放到这通知
        if (m_dlgtQuestSuc != null)
        {
            m_dlgtQuestSuc(idQuest);
        }

        CUIBase ui;
        // The prompt is only switched on here, and only for NewFish or HighEnd quests while the
        // home UI exists; this method never turns it off.
        ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
        if (ui != null)
        {
            //get the component of ui
            CUIMainMenu homeUI = ui.GetObj().GetComponent<CUIMainMenu>();
            //if the quest is main quest or achieve quest
            if (pQuest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_NewFish || pQuest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_HighEnd)
            {
                NGUITools.SetActiveByEnable(homeUI.m_objQuestPrompt,true);
            }
        }
    }

    //数值改变
    public static void ChgQuestCdnVar(CTMsg msg)
    {
        // Reads the quest id, condition index and new value; the float value is widened to double
        // for listeners.
        int nQID = msg.GetInt("idQuest");
        int nIdx = msg.GetInt("nIdx");
        float fValue = msg.GetFloat("fValue");

        CQuest pQuest = m_QuestSet.GetQuest(nQID);
        if (pQuest == null)
        {
            UnityEngine.Debug.LogError("找不到任务" + nQID);
            return;
        }

        // The condition at nIdx is expected to be a CQuestCdnVar, and CTCheck.CHECK is given that
        // test before the value is applied.
        CQuestCdnVar cdn = pQuest.GetCdn(nIdx) as CQuestCdnVar;
        CTCheck.CHECK(cdn != null);

        //同步数值改变
        cdn.OnValueChg(fValue);

        //将任务的改变放到这通知
        if (m_dlgtCdnValueChg != null)
        {
            m_dlgtCdnValueChg(nQID, nIdx, fValue);
        }
    }

    //请求完成任务，领取任务奖励
    public static void DoneQuest(int idQuest)
    {
        CQuest pQuest = QuestSet.GetQuest(idQuest);
        // Only a quest in the Succ state can be claimed; any other state, or an unknown id, sends
        // nothing.
        if (pQuest == null || pQuest.GetState() != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
        {
            return;
        }

        CTMsg msg = new CTMsg("MsgSyncQuestSucc");
        msg.SetInt("questId", idQuest);

        CTMsgProc.Instance.SendTMsg(msg);
    }

    //任务领取奖励完成，播放奖励反馈动画
    public static void OnQuestDone(int idQuest)
    {
        CQuest pQuest = QuestSet.GetQuest(idQuest);
        // Marks the quest Done before notifying listeners and opening the reward UI, which gets
        // idQuest back as data in OnDelegateQuestDone.
        pQuest.SetState(CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done);
        //将任务的改变放到这通知
        if (m_dlgtQuestDone != null)
        {
            m_dlgtQuestDone(idQuest);
        }

        //通知任务领取界面播放动画
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward, OnDelegateQuestDone, idQuest);
    }

    //成功打开任务领取界面
    private static void OnDelegateQuestDone(UnityEngine.Object obj, object data)
    {
        // data is the boxed quest id passed to EnforceOpenUI in OnQuestDone, which is why the cast
        // to int matches.
        UnityEngine.GameObject uiObj = obj as UnityEngine.GameObject;
        CUIQuestReward uiQuestReward = uiObj.GetComponent<CUIQuestReward>();
        uiQuestReward.Init((int)data);
    }

    //任务成功，红点提示
    public static bool HasQuestSucc()
    {
        // Returns on the first quest in the Succ state; an empty set gives false.
        foreach (CQuest it in QuestSet)
        {
            if (it.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
            {
                return true;
            }
        }
        return false;
    }

    //将本地数据建立起来
    public static void BuildFromData(CTMsg msg)
    {
        CPlayer pRole = CPlayer.Instance;

        // bBuild stays false when the set was already built, so the dependency hiding and prompt
        // refresh below run only on the first build.
        bool bBuild = false;
        if (!QuestSet.IsBuild())
        {
            bBuild = QuestSet.BuildFromConst(CQuestConstSet.GetInstance());
            if (!bBuild)
            {
                UnityEngine.Debug.Log("questSet.BuildFromConst(CQuestConstSet.GetInstance())失败");
                return;
            }
        }

        //真实数据读取
        byte[] szData = msg.GetBuff("questData");
        int nDataLen = msg.GetInt("questDataRealLen");
        // A length of zero or less skips loading; only a failed load aborts, and then the player
        // is never connected.
        if (nDataLen > 0 && !QuestSet.LoadData(ref szData, nDataLen, EM_QUESTBUILD.EM_BUILD_All))
        {
            UnityEngine.Debug.Log("questSet.LoadData(ref szData,nDataLen,EM_QUESTBUILD.EM_BUILD_All)失败");
            return;
        }

        //属性
        byte[] szAttr = msg.GetBuff("addiAttr");
        int nAttrLen = msg.GetInt("addiAttrRealLen");
        // Same rule for the attribute buffer: no data is skipped, a failed load aborts before
        // ConnData.
        if (nAttrLen > 0 && !pRole.m_attrPro.LoadData(szAttr, nAttrLen))
        {
            UnityEngine.Debug.LogError("CMaster.Instance.m_addiAttr.LoadData(szAttr, nAttrLen)失败");
            return;
        }

        //数据连接
        ConnData(pRole);

        if (bBuild)
        {//初始化隐藏
            foreach (CQuest it in QuestSet)
            {
                if (it.m_isHideByDepend)
                {
                    bool ifHide = false;
                    // A quest stays hidden if any dependency other than itself is not Done: with
                    // dependencies [5, 7] where 5 is Done and 7 is not, ifHide becomes true at 7.
                    for (int iDepend = 0, nSize2 = it.GetQuestConst().GetDependSize(); iDepend < nSize2; ++iDepend)
                    {
                        int idDepend = it.GetQuestConst().GetDepend(iDepend);
                        //存在异常:任务依赖自己,会导致死循环
                        if (it.GetID() == idDepend)
                        {
                            UnityEngine.Debug.LogError("That quest depends on itself will make an error![qid:" + it.GetID() + "]");
                            continue;
                        }
                        CQuest qPre = QuestSet.GetQuest(idDepend);
                        if (qPre.GetState() != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
                        {//如果依赖任务没完成
                            ifHide = true;
                            break;
                        }
                    }
                    // Quests with no dependencies, or only a self-dependency, become visible.
                    it.m_isHideByDepend = ifHide;
                }
            }
            CUIBase ui;
            ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
            // Unlike OnQuestSucc, this both shows and hides the prompt, following whether any
            // quest is in the Succ state.
            if (ui != null)
            {
                CUIMainMenu homeUI = ui.GetObj().GetComponent<CUIMainMenu>();
                //如果已经完成任务要小红点
                if (CRoleQuest.HasQuestSucc())
                {
                    NGUITools.SetActiveByEnable(homeUI.m_objQuestPrompt, true);
                }
                else
                {
                    NGUITools.SetActiveByEnable(homeUI.m_objQuestPrompt, false);
                }
            }
        }
    }

    public static void OnQuestBroken(CQuest quest)
    {
        // Clears the hidden flag before listeners run, so they see the quest as visible.
        quest.m_isHideByDepend = false;
        if (m_dlgQuestBroken != null)
        {
            m_dlgQuestBroken(quest);
        }
    }
}
