/*
 * Runs a step-by-step help guide. Game events reach OnTrigger, which looks up the table help
 * entries for that trigger type and passes the ones whose condition holds to DoShowUIBox.
 * DoShowUIBox opens the help dialog over a named child of the target UI, hooks a click on that
 * child, and holds, so no other step can show until the current one ends. If the target UI has a
 * UIFade, the show waits for its Interval, which Updata polls before OnDoDelay finishes the show.
 * A click, OnProcClick or DragComplete leads to DoBusiness, which marks the step done in CPlayer's
 * help vars, activates the next steps, and shows any whose UI is already visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CHelpMgr {
    #region 协助数据
    /// <summary>
    /// Bundles what the help dialog needs to place itself. It travels as the user data of
    /// EnforceOpenUI and comes back in OnDelegateHelpDialog. Every place that builds it sets
    /// vTargetOffset to zero.
    /// </summary>
    private class CDelegateData {
        public CTBLInfo.ST_HelpVar helpVar;
        public Vector2 vTargetPos;              // 目标点
        public Vector2 vTargetSize;             // 目标大小
        public Vector2 vTargetOffset;           // 附加量   
        public GameObject objTarget;            // 目标物体
    }
    #endregion

    #region 枚举
    // 触发类别
    public enum EM_HelpTrigger {
        Null,           // 无触发类别       
        EnterWorld,     // 进入世界触发
        OpenUI,         // 打开界面触发（可打开 关闭 界面后触发）
        SelectChapter,  // 选中章触发
        Click,          // 点击触发
        Drag,           // 拖拽触发
        CloseUI,        // 关闭界面触发
        DragOver,       // 拖动完后触发
        LevelUp,        // 等级到达触发
        ChapterStar,    // 章节大于多少星触发
        GetStar,        // 获得多少星触发
    }

    // 协助引导状态
    public enum EM_State {
        Wait,           // 等待
        Active,         // 激活
        Done,           // 完成
    }
    #endregion

    #region 变量

    /// <summary>
    /// Delay state for a target UI that has a UIFade. m_pDelayHelpVar waits until Time.time reaches
    /// m_fStartTime plus m_fDeleyTime, and then OnDoDelay shows it.
    /// </summary>
    bool m_bDelay = false;
    CTBLInfo.ST_HelpVar m_pDelayHelpVar;     // 延时后的helpVar
    float m_fDeleyTime = 0.0f;               // 延时时间
    float m_fStartTime = 0.0f;               // 起始计时时间 

    private Queue<CTBLInfo.ST_HelpVar> m_CacheData = new Queue<CTBLInfo.ST_HelpVar>();

    /// <summary>
    /// The step that is showing or has just finished. DoBusiness, PreDrag and DragComplete read its
    /// next IDs, and DoBusiness clears it when no next step can show at once.
    /// </summary>
    CTBLInfo.ST_HelpVar m_pCurHelpVar;
    /// <summary>
    /// True while a help dialog waits on its target. DoShowUIBox does nothing while it is set.
    /// </summary>
    bool m_bHold = false;
    /// <summary>
    /// Kept so the OnClick handler can be removed when a step ends by some path other than a click.
    /// </summary>
    GameObject m_objClickTarget = null;      // 已挂点击的目标
    #endregion

    #region 核心流程
    /** 
    * 构造函数 
    */
    public CHelpMgr() {
        
    }
    /** 
    * 析构函数 
    */
    public static void Destroy() {
        m_Instance = null;
    }
    private static CHelpMgr m_Instance = null;
    public static CHelpMgr Instance {
        get {
            if (m_Instance == null)
                m_Instance = new CHelpMgr();
            return m_Instance;
        }
    }

    // 能否触发 
    bool CanTrigger(CTBLInfo.ST_HelpVar helpVar) {
        // A help var value of 2 means the step is done and blocks it. A value of 1 means an
        // earlier step activated it, and bAutoActive lets a step fire without that. The literals 1
        // and 2 equal the ordinals of EM_State.Active and EM_State.Done.
        if (CPlayer.Instance.GetHelpVar(helpVar.nID) == 2)
            return false;
        if (CPlayer.Instance.GetHelpVar(helpVar.nID) == 1 || helpVar.bAutoActive)
            return true;
        return false ;
    }

    /// <summary>
    /// Lets UI code report clicks directly. When the held step's emProcUI and object name match,
    /// the hooked click handler is removed first so the step is not completed twice, and then the
    /// step completes.
    /// </summary>
    public void OnProcClick(CClientPreload_UI.UIIdentity uiidentity, GameObject go) {
        if (!m_bHold)
            return;
        if (m_pCurHelpVar != null && m_pCurHelpVar.emProcUI == uiidentity && m_pCurHelpVar.strProcObjName == go.name) {
            UnhookClickTarget();
            DoBusiness();
        }
    }

    /// <summary>
    /// When no target is hooked, this only clears the field.
    /// </summary>
    private void UnhookClickTarget() {
        if (m_objClickTarget != null)
            UIEventListener.Get(m_objClickTarget).onClick -= OnClick;
        m_objClickTarget = null;
    }
    /// <summary>
    /// 是否处于协助状态中
    /// </summary>
    /// <returns></returns>
    public bool BeHold() {
        return m_bHold;
    }

    /// <summary>
    /// Marks a step as activated, so CanTrigger accepts it on its next trigger.
    /// </summary>
    public void ActHelpVar(int nID) {
        CPlayer.Instance.SetHelpVar(nID, 1);
    }

    /// <summary>
    /// Points the help dialog at the target of the current step's first next step, so listNextID
    /// must be non-empty and that step must be a Drag step. Unlike DoShowUIBox, the immediate path
    /// neither hooks a click nor sets m_bHold. If the UI fades, OnDoDelay shows the dialog later
    /// and does both.
    /// </summary>
    public void PreDrag() {
        if (m_pCurHelpVar != null) {
            CTBLInfo.ST_HelpVar helpvar = CTBLInfo.Inst.GetHelpVar_ID(m_pCurHelpVar.listNextID[0]);
            CTCheck.CHECK(helpvar.emTriggerType == CHelpMgr.EM_HelpTrigger.Drag);
            CUIBase Base = CUIManager.Instance.GetUI(helpvar.emTargetUI);
            if (Base != null) {
                GameObject UI = Base.GetObj();
                UIFade com = UI.GetComponent<UIFade>();
                if (com == null) {
                    m_bDelay = false;
                    m_fDeleyTime = 0.0f;
                    m_fStartTime = 0.0f;
                }
                else {
                    m_bDelay = true;
                    m_fDeleyTime = com.Interval;
                    m_fStartTime = Time.time;
                }
            }
            else {
                Debug.LogError("CHelpMgr.DoShowUIBox TargetUI=null UI=" + helpvar.emTargetUI);
                return;
            }
            // A null Base returns above, so Base is set below.
            if (!m_bDelay) {
                GameObject objTarget = null;
                Transform[] tArray = Base.GetObj().GetComponentsInChildren<Transform>(true);
                foreach (Transform com in tArray) {
                    if (com.name == helpvar.strTargetName) {
                        objTarget = com.gameObject;
                        break;
                    }
                }
                if (objTarget != null) {
                    CDelegateData data = new CDelegateData();
                    data.helpVar = helpvar;
                    data.vTargetSize = new Vector2(helpvar.nTargetSize_x, helpvar.nTargetSize_y);
                    data.vTargetOffset = Vector2.zero;
                    data.objTarget = objTarget;

                    Debug.Log("CHelpMgr.DoShowUIBox objTarget = " + objTarget);
                    Debug.Log("CHelpMgr.DoShowUIBox objTarget.parent = " + objTarget.transform.parent.gameObject);
                    Debug.Log("CHelpMgr.DoShowUIBox objTarget.pos = " + objTarget.transform.position);
                    Debug.Log("CHelpMgr.DoShowUIBox objTarget.localpos = " + objTarget.transform.localPosition);
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHelpDialog, OnDelegateHelpDialog, data, false);
                }
                m_pDelayHelpVar = null;
            }
            else
                m_pDelayHelpVar = helpvar;
        }
    }

    /// <summary>
    /// On success, the current step is marked done, its first next step (a Drag step) becomes
    /// current and is completed through DoBusiness, and then DragOver steps are triggered. On
    /// failure, the hold is released and the current step's dialog is shown again.
    /// </summary>
    public void DragComplete(bool bSucc) {
        if (m_pCurHelpVar != null) {
            UnhookClickTarget();
            if (bSucc) {
                CPlayer.Instance.SetHelpVar(m_pCurHelpVar.nID, 2);
                CTBLInfo.ST_HelpVar helpvar = CTBLInfo.Inst.GetHelpVar_ID(m_pCurHelpVar.listNextID[0]);
                CTCheck.CHECK(helpvar.emTriggerType == CHelpMgr.EM_HelpTrigger.Drag);
                m_pCurHelpVar = helpvar;
                DoBusiness();
                Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.DragOver);
            }
            else {
                m_bHold = false;
                DoShowUIBox(m_pCurHelpVar);
            }
        }
    }

    #region Onxxxxx
    // 触发检查 
    public void OnTrigger(EM_HelpTrigger emType, object data01 = null, object data02 = null) {
        // Each case checks every table entry for the trigger type and calls DoShowUIBox on those
        // that pass. Once an entry holds, later calls return early from DoShowUIBox. Only OpenUI,
        // CloseUI and Click read data01 and data02.
        switch (emType) {
            case EM_HelpTrigger.EnterWorld: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            // For EnterWorld, nTrggerValue01 is a level that must no longer be
                            // locked.
                            if (CLevelQuest.GetLevelStatus(helpvar.nTrggerValue01) != CLevelQuest.EM_QuestStatus.Lock && CanTrigger(helpvar)) {
                                DoShowUIBox(helpvar);
                            }

                        }
                    }
                }
                break;
            case EM_HelpTrigger.OpenUI: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            // data01 must carry the UI identity as a boxed integer; a null data01
                            // throws on this unboxing cast.
                            CClientPreload_UI.UIIdentity uiidentity = (CClientPreload_UI.UIIdentity)((int)data01);
                            if (uiidentity == helpvar.emTargetUI && CanTrigger(helpvar))
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.SelectChapter: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            if (CanTrigger(helpvar))
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.CloseUI: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            CClientPreload_UI.UIIdentity uiidentity = (CClientPreload_UI.UIIdentity)((int)data01);
                            // CloseUI matches the closed UI against emTrggerValue02, while the
                            // dialog itself still opens on emTargetUI.
                            if (uiidentity == helpvar.emTrggerValue02 && CanTrigger(helpvar))
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.Click: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            CClientPreload_UI.UIIdentity uiidentity = (CClientPreload_UI.UIIdentity)((int)data01);
                            // data02 must be the clicked GameObject. The step fires only when both
                            // the UI and the object name match emProcUI and strProcObjName.
                            GameObject go = data02 as GameObject;
                            if (uiidentity == helpvar.emProcUI && go.name == helpvar.strProcObjName && CanTrigger(helpvar))
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.DragOver: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            if (CanTrigger(helpvar))
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.LevelUp: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        int nPlayerLev = CPlayer.Instance.m_info.nLev;
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            // Fires when the player's level is at least nTrggerValue01, for
                            // example value 10 at level 12. The quest UI is hidden before the
                            // dialog shows.
                            if (CanTrigger(helpvar) && helpvar.nTrggerValue01 <= nPlayerLev) {
                                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest, false, true);
                                DoShowUIBox(helpvar);
                            }
                        }
                    }
                }
                break;
            case EM_HelpTrigger.ChapterStar: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            int nStar = CLevelQuest.GetLeveChapterStar(helpvar.nTrggerValue01);
                            // Here nTrggerValue01 names the chapter, and the star threshold is
                            // fixed at 30.
                            if (CanTrigger(helpvar) && nStar >= 30)
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
            case EM_HelpTrigger.GetStar: {
                    List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(emType);
                    if (listVar != null) {
                        foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                            // Stars come from chapter 0 and are compared with nTrggerValue01, so
                            // 25 stars meets a value of 20.
                            int nStar = CLevelQuest.GetLeveChapterStar(0);
                            if (CanTrigger(helpvar) && nStar >= helpvar.nTrggerValue01)
                                DoShowUIBox(helpvar);
                        }
                    }
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Shows the dialog for one step, either at once or after the target UI's UIFade Interval. The
    /// immediate path finds the first child named strTargetName (inactive children included), opens
    /// the dialog, hooks OnClick on that child, and holds.
    /// </summary>
    void DoShowUIBox(CTBLInfo.ST_HelpVar helpVar) {
        // 如果已有协助，则终止
        if (m_bHold)
            return;
        // Set before the target UI is checked, so it stays set even when the UI is missing and
        // nothing shows.
        m_pCurHelpVar = helpVar;
        CUIBase Base = CUIManager.Instance.GetUI(helpVar.emTargetUI);
        if (Base != null) {
            GameObject UI = Base.GetObj();
            UIFade com = UI.GetComponent<UIFade>();
            if (com == null) {
                m_bDelay = false;
                m_fDeleyTime = 0.0f;
                m_fStartTime = 0.0f;
            }
            else {
                // With a UIFade the show is deferred, and Updata calls OnDoDelay once the Interval
                // has passed.
                m_bDelay = true;
                m_fDeleyTime = com.Interval;
                m_fStartTime = Time.time;
            }
        }
        else {
            Debug.LogError("CHelpMgr.DoShowUIBox TargetUI=null UI=" + helpVar.emTargetUI);
            return;
        }

        if (!m_bDelay) {
            GameObject objTarget = null;
            Transform[] tArray = Base.GetObj().GetComponentsInChildren<Transform>(true);
            foreach (Transform com in tArray) {
                if (com.name == helpVar.strTargetName) {
                    objTarget = com.gameObject;
                    break;
                }
            }

            if (objTarget != null) {
                CDelegateData data = new CDelegateData();
                data.helpVar = helpVar;
                data.vTargetSize = new Vector2(helpVar.nTargetSize_x, helpVar.nTargetSize_y);
                data.vTargetOffset = Vector2.zero;
                data.objTarget = objTarget;

                Debug.Log("CHelpMgr.DoShowUIBox objTarget = " + objTarget);
                Debug.Log("CHelpMgr.DoShowUIBox objTarget.parent = " + objTarget.transform.parent.gameObject);
                Debug.Log("CHelpMgr.DoShowUIBox objTarget.pos = " + objTarget.transform.position);
                Debug.Log("CHelpMgr.DoShowUIBox objTarget.localpos = " + objTarget.transform.localPosition);
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHelpDialog, OnDelegateHelpDialog, data, false);
                // Holding here blocks other steps until a click, OnProcClick or DragComplete ends
                // this one.
                UIEventListener.Get(objTarget).onClick += OnClick;
                m_objClickTarget = objTarget;
                m_bHold = true;
            }
            else
                Debug.LogError("CHelpMgr.DoShowUIBox objTarget=null UI=" + helpVar.emTargetUI);

            m_pDelayHelpVar = null;
        }
        else
            m_pDelayHelpVar = helpVar;
    }

    /// <summary>
    /// Finishes a deferred show after the fade. It looks the target up again, then opens, hooks and
    /// holds just as DoShowUIBox's immediate path does. The delay state is cleared whether or not
    /// the target is found, so Updata stops polling.
    /// </summary>
    void OnDoDelay() {
        GameObject objTarget = null;
        CUIBase Base = CUIManager.Instance.GetUI(m_pDelayHelpVar.emTargetUI);
        if (Base != null) {
            Transform[] tArray = Base.GetObj().GetComponentsInChildren<Transform>(true);
            foreach (Transform com in tArray) {
                if (com.name == m_pDelayHelpVar.strTargetName) {
                    objTarget = com.gameObject;
                    break;
                }
            }
        }
        else
            Debug.LogError("CHelpMgr.DoShowUIBox TargetUI=null UI=" + m_pDelayHelpVar.emTargetUI);


        if (objTarget != null) {
            CDelegateData data = new CDelegateData();
            data.helpVar = m_pDelayHelpVar;
            data.vTargetSize = new Vector2(m_pDelayHelpVar.nTargetSize_x, m_pDelayHelpVar.nTargetSize_y);
            data.vTargetOffset = Vector2.zero;
            data.objTarget = objTarget;

            Debug.Log("CHelpMgr.DoShowUIBox objTarget = " + objTarget);
            Debug.Log("CHelpMgr.DoShowUIBox objTarget.parent = " + objTarget.transform.parent.gameObject);
            Debug.Log("CHelpMgr.DoShowUIBox objTarget.pos = " + objTarget.transform.position);
            Debug.Log("CHelpMgr.DoShowUIBox objTarget.localpos = " + objTarget.transform.localPosition);
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHelpDialog, OnDelegateHelpDialog, data, false);
            UIEventListener.Get(objTarget).onClick += OnClick;
            m_objClickTarget = objTarget;
            m_bHold = true;
        }
        else
            Debug.LogError("CHelpMgr.DoShowUIBox objTarget=null UI=" + m_pDelayHelpVar.emTargetUI);


        m_bDelay = false;
        m_pDelayHelpVar = null;
        m_fDeleyTime = 0.0f;
        m_fStartTime = 0.0f;
    }

    /// <summary>
    /// Removes itself from the clicked object before completing the step, so a single click
    /// completes the step only once.
    /// </summary>
    void OnClick(GameObject go) {
        UIEventListener.Get(go).onClick -= OnClick;
        DoBusiness();
    }

    /// <summary>
    /// Completes m_pCurHelpVar, which must be set. It hides the dialog, marks the step done (2),
    /// and marks every next ID activated (1). It then shows any next OpenUI, CloseUI or Click step
    /// whose target UI is already visible. m_bHold is cleared first so the first of those can show;
    /// once one holds, the rest are skipped.
    /// </summary>
    public void DoBusiness() {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIHelpDialog, false, true);
        CPlayer.Instance.SetHelpVar(m_pCurHelpVar.nID, 2);
        m_bHold = false;
        for (int i = 0; i < m_pCurHelpVar.listNextID.Count; i++) {
            CPlayer.Instance.SetHelpVar(m_pCurHelpVar.listNextID[i], 1);
        }

        // 检查后续协助列表是否已满足条件
        bool bUISuit = false;       // 是否触发UI条件状态
        for (int i = 0; i < m_pCurHelpVar.listNextID.Count; i++) {
            CTBLInfo.ST_HelpVar helpvar = CTBLInfo.Inst.GetHelpVar_ID(m_pCurHelpVar.listNextID[i]);

            if (helpvar == null)
                continue;
            if (helpvar.emTriggerType == CHelpMgr.EM_HelpTrigger.OpenUI || helpvar.emTriggerType == CHelpMgr.EM_HelpTrigger.CloseUI || helpvar.emTriggerType == CHelpMgr.EM_HelpTrigger.Click) {
                CUIBase Base = CUIManager.Instance.GetUI(helpvar.emTargetUI);
                if (Base != null && Base.GetVisiable()) {
                    DoShowUIBox(helpvar);
                    bUISuit = true;
                }
            }
        }
        // 如果无状态 则刷新引导状态
        if (!bUISuit) {
            // When no next step was shown, the guide goes idle until another trigger arrives.
            m_pCurHelpVar = null;
        }
        
    }

    /// <summary>
    /// Callback from EnforceOpenUI that receives the opened dialog object and the CDelegateData
    /// passed in.
    /// </summary>
    private void OnDelegateHelpDialog(UnityEngine.Object obj, object data) {
        GameObject objDialog = (GameObject)obj;
        CDelegateData Data = data as CDelegateData;

        CUIHelpDialog helpDialog = objDialog.GetComponent<CUIHelpDialog>();
        helpDialog.SetCoordinateData(Data.helpVar, Data.vTargetSize, Data.vTargetOffset, Data.objTarget);
    }
    #endregion

    /// <summary>
    /// Must be called every frame to finish delayed shows. For example, with an Interval of 0.5
    /// started at time 10.0, it fires on the first call at or after 10.5.
    /// </summary>
    public void Updata() {
        if (m_bDelay && m_fStartTime != 0) {
            float Now = Time.time;
            if (Now - m_fStartTime >= m_fDeleyTime) {
                OnDoDelay();
            }
        }
    }

    // 手动检测
    public bool DoCheckLevelOrStars() {
        {
            // Uses the same conditions as the EnterWorld, LevelUp and ChapterStar triggers but
            // shows nothing, and returns true as soon as any step would fire.
            List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(EM_HelpTrigger.EnterWorld);
            if (listVar != null) {
                foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                    if (CLevelQuest.GetLevelStatus(helpvar.nTrggerValue01) != CLevelQuest.EM_QuestStatus.Lock && CanTrigger(helpvar))
                        return true;
                }
            }
        }
        {
            List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(EM_HelpTrigger.LevelUp);
            if (listVar != null) {
                int nPlayerLev = CPlayer.Instance.m_info.nLev;
                foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                    if (CanTrigger(helpvar) && helpvar.nTrggerValue01 <= nPlayerLev)
                        return true;
                }
            }
        }
        {
            List<CTBLInfo.ST_HelpVar> listVar = CTBLInfo.Inst.GetHelpVar_Multi(EM_HelpTrigger.ChapterStar);
            if (listVar != null) {
                foreach (CTBLInfo.ST_HelpVar helpvar in listVar) {
                    int nStar = CLevelQuest.GetLeveChapterStar(helpvar.nTrggerValue01);
                    if (CanTrigger(helpvar) && nStar >= 30)
                        return true;
                }
            }
        }
        return false;
    }
}
