/*
 * Runs table-driven state machines. A StateMachine holds a current state number and a pending one.
 * On each Trigger it first applies pending transitions (exit the old state, enter the new one),
 * then passes the event to its CSMInstaller. The installer keeps, per state number, lists of
 * switchers and message handlers that an owner registers once through the abstract Install. On a
 * StateUpdate event the switchers test owner facts and may queue the next state; on a Message
 * event the handlers forward matching messages to the owner. Switcher and handler objects come
 * from the CSMDispatcher singleton, which reuses one object per parameter set, so many owners
 * share them.
 */
using UnityEngine;
using System.Collections.Generic;

//! 状态迁移器
public class CSMStateSwitcher
{  
	/// <summary>
	/// Holds a fact id, the target state and which fact result fires the transition. Instances are
	/// normally obtained through CSMDispatcher.GetSwitcher, so equal parameters share one object.
	/// </summary>
	public CSMStateSwitcher(int smFact, int smNextState, bool checkWithTrue)
    {
        m_smFact = smFact;
        m_smNextState = smNextState;
        m_checkWithTrue = checkWithTrue;
    }
    
    public virtual bool Switch(SMOwner smo)
    {
        // Fires when the fact result equals m_checkWithTrue. For example, with checkWithTrue false
        // and CheckFact returning false, the owner's engine gets m_smNextState queued. Returning
        // true stops the installer from trying further switchers for this update.
        if((m_checkWithTrue && smo.CheckFact(m_smFact)) || (!m_checkWithTrue && !smo.CheckFact(m_smFact)))
        {
            smo.SMEngine.SetNextState(m_smNextState);
            return true;
        }
        return false;
    }
    public int m_smFact;
    public int m_smNextState;
    public bool m_checkWithTrue;
}


//! 状态迁移器，针对树结构，它以最近路径向父亲、子树寻找
public class CSMStateTreeSwitcher : CSMStateSwitcher
{  
	/// <summary>
	/// Uses the same test as the base class, but the fact is evaluated through
	/// SMOwner_Tree.CheckFact_Tree with m_doFlag. The owner passed to Switch must therefore be an
	/// SMOwner_Tree, or the cast throws InvalidCastException.
	/// </summary>
	public CSMStateTreeSwitcher(int smFact, int smNextState, bool checkWithTrue, SMOwner_Tree.DoFlag doFlag)
         : base(smFact, smNextState, checkWithTrue)
    {
        m_doFlag = doFlag; 
    }
    
    public override bool Switch(SMOwner smo)
    {
        if((m_checkWithTrue && ((SMOwner_Tree)smo).CheckFact_Tree(m_smFact, m_doFlag)) || (!m_checkWithTrue && !((SMOwner_Tree)smo).CheckFact_Tree(m_smFact, m_doFlag)))
        {
            smo.SMEngine.SetNextState(m_smNextState);
            return true;
        }
        return false;
    }
    
    public SMOwner_Tree.DoFlag m_doFlag;
}

//! 处理类
public class CSMMsgHandler
{
	public CSMMsgHandler(int msgType)
    {
       m_smMsgType = msgType; 
    }
    /// <summary>
    /// Matches on message type only: the value of msg.GetType() is compared with m_smMsgType, and a
    /// match forwards the message and its state tag to the owner's ProcMsg. True means handled and
    /// ends the installer's search.
    /// </summary>
    public virtual bool Handle(SMOwner smo, CSMMsg msg)
    {
        if(msg.GetType() == m_smMsgType)
        {
            smo.ProcMsg(msg, msg.GetMsgState());
            return true;
        }
        return false;
    }
    public int m_smMsgType;
}
public class CSMMsgTreeHandler : CSMMsgHandler
{
    public CSMMsgTreeHandler(int msgType, SMOwner_Tree.DoFlag doFlag)
        : base(msgType)
    {
        m_doFlag = doFlag;
    }
    /// <summary>
    /// Works like the base handler but forwards through ProcMsg_Tree with m_doFlag. The owner must
    /// be an SMOwner_Tree, or the cast throws.
    /// </summary>
    public override bool Handle(SMOwner smo, CSMMsg msg)
    {
        if(msg.GetType() == m_smMsgType)
        {
            ((SMOwner_Tree)smo).ProcMsg_Tree(msg, msg.GetMsgState(), m_doFlag);
            return true;
        }
        return false;
    }
    public SMOwner_Tree.DoFlag m_doFlag;
}
//! 分发器，为了节省内存，每个实例使用单独的分发器，管理实例的所有分发描述
public class CSMDispatcher
{
    // 状态迁移描述
    List<CSMStateSwitcher> m_ss = new List<CSMStateSwitcher>();
    List<CSMStateTreeSwitcher> m_sst = new List<CSMStateTreeSwitcher>();
    // 消息迁移描述
    List<CSMMsgHandler> m_mh = new List<CSMMsgHandler>();
    List<CSMMsgTreeHandler> m_mht = new List<CSMMsgTreeHandler>();
        
    /// <summary>
    /// Guards all four caches. Each Get method searches and appends under this lock, so two callers
    /// asking for the same parameters get one object.
    /// </summary>
    object m_synObj = new object();
    // 私有构造函数
    private CSMDispatcher()
    {
    }

    static CSMDispatcher s_instance = null;
    /// <summary>
    /// Lazily creates the one shared dispatcher. After Release the next Inst call starts with empty
    /// caches, while switchers already installed stay referenced by their installers' lists.
    /// </summary>
    public static CSMDispatcher Inst()
    {
        if(s_instance == null)
        {
            s_instance = new CSMDispatcher();
        }
        return s_instance;
    }

    public static void Release()
    {
        s_instance = null;
    }

    /// <summary>
    /// Returns the cached switcher whose fact, next state and check mode all match, or creates,
    /// caches and returns a new one. Returning from inside the lock releases it. Example:
    /// GetSwitcher(5, 2, true) called twice yields the same instance, which lets CSMInstaller
    /// detect duplicate installs by reference.
    /// </summary>
    public CSMStateSwitcher GetSwitcher(int smFact, int smNextState, bool checkWithTrue)
    {
        CSMStateSwitcher switcher = null;
        lock(m_synObj)
        {
            foreach(CSMStateSwitcher v in m_ss)
            {
                if(v.m_smFact == smFact && v.m_smNextState == smNextState && v.m_checkWithTrue == checkWithTrue)
                {
                    return v;
                }
            } 
            switcher = new CSMStateSwitcher(smFact, smNextState, checkWithTrue);
            m_ss.Add(switcher);
        }
        
        return switcher;
    }
        
    /// <summary>
    /// The tree variant's cache key also includes doFlag, so the same fact and state with two
    /// different flags give two objects.
    /// </summary>
    public CSMStateTreeSwitcher GetTreeSwitcher(int smFact, int smNextState, bool checkWithTrue, SMOwner_Tree.DoFlag doFlag)
    {
        CSMStateTreeSwitcher switcher = null;
        lock(m_synObj)
        {
            foreach(CSMStateTreeSwitcher v in m_sst)
            {
                if(v.m_smFact == smFact && v.m_smNextState == smNextState && v.m_checkWithTrue == checkWithTrue && v.m_doFlag == doFlag)
                {
                    return v;
                }
            } 
            switcher = new CSMStateTreeSwitcher(smFact, smNextState, checkWithTrue, doFlag);
            m_sst.Add(switcher);
        }
        
        return switcher;
    }
    
    /// <summary>
    /// Message handlers are keyed by type alone, giving one shared handler per message type.
    /// </summary>
    public CSMMsgHandler GetHandler(int msgType)
    {
        CSMMsgHandler handler = null;
        lock(m_synObj)
        {
            foreach(CSMMsgHandler v in m_mh)
            {
                if(v.m_smMsgType == msgType)
                {
                    return v;
                }
            }
            handler = new CSMMsgHandler(msgType);
            m_mh.Add(handler);
        }
        
        return handler;
    }
    
    public CSMMsgTreeHandler GetTreeHandler(int msgType, SMOwner_Tree.DoFlag doFlag)
    {
        CSMMsgTreeHandler handler = null;
        lock(m_synObj)
        {
            foreach(CSMMsgTreeHandler v in m_mht)
            {
                if(v.m_smMsgType == msgType && v.m_doFlag == doFlag)
                {
                    return v;
                }
            }
            handler = new CSMMsgTreeHandler(msgType, doFlag);
            m_mht.Add(handler);
        }
        
        return handler;
    }
}

// 安装
public class CSMInstaller
{
    // 持有者
    SMOwner m_smOwner;
    
    // 安装表
    Dictionary<int, List<CSMStateSwitcher>> m_dicStateSwitcher = new Dictionary<int,List<CSMStateSwitcher>>();
    Dictionary<int, List<CSMMsgHandler>> m_dicMsgHandler = new Dictionary<int, List<CSMMsgHandler>>();
    /// <summary>
    /// Holds handlers for messages tagged with state -1; these are consulted whatever the current
    /// state is.
    /// </summary>
    List<CSMMsgHandler> m_lstGlobalMsgHandler = new List<CSMMsgHandler>();
    
    public CSMInstaller(SMOwner smOwner)
    {
        m_smOwner = smOwner;
    }
    
    // 装载状态迁移器
    // smCheckingState 为状态迁移时需要关心是哪个状态，为0时为任何状态都关心
    void InstallSwitcher(int smCheckingState, CSMStateSwitcher switcher)
    {
        // Appends the switcher to the list for smCheckingState, creating the list on first use. A
        // switcher already in that list (same reference) is skipped, so repeated installs do not
        // make it run twice. List order is the order in which Proc tries the switchers.
        List<CSMStateSwitcher> lst = null;
        if(!m_dicStateSwitcher.TryGetValue(smCheckingState, out lst))
        {
            lst = new List<CSMStateSwitcher>();
            m_dicStateSwitcher.Add(smCheckingState, lst);
        }
        else
        {
            foreach(CSMStateSwitcher v in lst)
            {
                if(v == switcher)
                {            
                    return;            
                }
            }
        }
            lst.Add(switcher);
    }
    
    // 装载消息处理者
    // msgState 为处理消息时是哪个状态，-1表示为全局状态
    void InstallHandler(int msgState, CSMMsgHandler handler)
    {        
        // State -1 routes the handler to the global list. Any other value files it under that
        // state, again skipping a reference that is already present.
        if(-1 == msgState)
        {
            if(!m_lstGlobalMsgHandler.Contains(handler))
            {
                m_lstGlobalMsgHandler.Add(handler);
            }
        }
        else
        {
            List<CSMMsgHandler> lst = null;
            if(!m_dicMsgHandler.TryGetValue(msgState, out lst))
            {
                lst = new List<CSMMsgHandler>();
                m_dicMsgHandler.Add(msgState, lst);
            }
            else
            {
                foreach(CSMMsgHandler v in lst)
                {
                    if(v == handler)
                    {            
                        return;            
                    }
                }
            }
            lst.Add(handler);
        }
           
    }
    
    /// <summary>
    /// Installs a positive switcher: it moves to smNextState when smFact holds while the machine is
    /// in smCheckingState.
    /// </summary>
    public void InstallStateSwitcher(int smCheckingState, int smFact, int smNextState)
    {
        CSMStateSwitcher switcher = CSMDispatcher.Inst().GetSwitcher(smFact, smNextState, true);
        CTCheck.CHECK(switcher != null);
        InstallSwitcher(smCheckingState, switcher);
    }
    
    /// <summary>
    /// Installs a negative switcher: it moves to smNextState when the fact does not hold.
    /// </summary>
    public void InstallStateNegativeSwitcher(int smCheckingState, int smFact, int smNextState)
    {
        CSMStateSwitcher switcher = CSMDispatcher.Inst().GetSwitcher(smFact, smNextState, false);
        CTCheck.CHECK(switcher != null);
        InstallSwitcher(smCheckingState, switcher);
    }

    public void InstallStateTreeSwitcher(int smCheckingState, int smFact, int smNextState, bool checkWithTrue = true, SMOwner_Tree.DoFlag doFlag = SMOwner_Tree.DoFlag.DoFlag_Null)
    {
        CSMStateTreeSwitcher switcher = CSMDispatcher.Inst().GetTreeSwitcher(smFact, smNextState, checkWithTrue, doFlag);
        CTCheck.CHECK(switcher != null);
        InstallSwitcher(smCheckingState, switcher);
    }

    public void InstallMsgHandler(int msgState, int msgType)
    {
        CSMMsgHandler handler = CSMDispatcher.Inst().GetHandler(msgType);
        CTCheck.CHECK(handler != null);
        InstallHandler(msgState, handler);
    }
    
    /// <summary>
    /// Global handlers answer messages sent with state -1, whatever the current state.
    /// </summary>
    public void InstallGlobalMsgHandler(int msgType)
    {
        CSMMsgHandler handler = CSMDispatcher.Inst().GetHandler(msgType);
        CTCheck.CHECK(handler != null);
        InstallHandler(-1, handler);
    }
       
    public void InstallMsgTreeHandler(int msgState, int msgType, SMOwner_Tree.DoFlag doFlag = SMOwner_Tree.DoFlag.DoFlag_Null)
    {
        CSMMsgTreeHandler handler = CSMDispatcher.Inst().GetTreeHandler(msgType, doFlag);
        CTCheck.CHECK(handler != null);
        InstallHandler(msgState, handler);
    }
    
    public void InstallGlobalMsgTreeHandler(int msgType, SMOwner_Tree.DoFlag doFlag = SMOwner_Tree.DoFlag.DoFlag_Null)
    {
        CSMMsgTreeHandler handler = CSMDispatcher.Inst().GetTreeHandler(msgType, doFlag);
        CTCheck.CHECK(handler != null);
        InstallHandler(-1, handler);
    }
    
    /// <summary>
    /// Dispatches one event for the current state nState and reports whether something acted.
    /// Messages tagged -1 go to the global handlers; other messages are used only if their tag
    /// equals nState, so a message tagged 4 arriving while the machine is in state 6 is dropped.
    /// StateUpdate tries the switchers filed under nState in install order and stops at the first
    /// that fires. Enter and Exit events match neither branch and return false.
    /// </summary>
    public bool Proc(int nState, StateMachine.EM_SMEvent emEvent, CSMMsg msg)
    {
        if(emEvent == StateMachine.EM_SMEvent.EM_SMEvent_Message)
        {   
            if(msg.GetMsgState() == -1)
            {
                foreach(CSMMsgHandler v in m_lstGlobalMsgHandler)
                {
                    if(v.Handle(m_smOwner, msg))
                    {
                        return true;
                    }
                }
            }
            else
            {
                if(msg.GetMsgState() == nState)
                {
                    List<CSMMsgHandler> lst = null;
                    if(m_dicMsgHandler.TryGetValue(nState, out lst))
                    {
                        foreach(CSMMsgHandler v in lst)
                        {
                            if(v.Handle(m_smOwner, msg))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else if(emEvent == StateMachine.EM_SMEvent.EM_SMEvent_StateUpdate)
        {
            // 状态迁移处理事件
            List<CSMStateSwitcher> lst = null;
            if(m_dicStateSwitcher.TryGetValue(nState, out lst))
            {
                foreach(CSMStateSwitcher v in lst)
                {
                    if(v.Switch(m_smOwner))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Drops the owner and the per-state tables; StateMachine.Destroy calls this.
    /// </summary>
    public void Destroy()
    {
        m_smOwner = null;
        m_dicMsgHandler.Clear();
        m_dicStateSwitcher.Clear();
    }
}


/// <summary>
/// Subclasses supply Install to register switchers and handlers. The owner passed in must also
/// implement ISMUser, because _Proc casts it for the enter, exit and update callbacks.
/// </summary>
public abstract class StateMachine
{
    public enum EM_SMEvent
    {
        EM_SMEvent_INVALID,
        EM_SMEvent_StateUpdate,
        EM_SMEvent_StateEnter,
        EM_SMEvent_StateExit,
        EM_SMEvent_Message,
    }
        
    // 用于状态迁移
    protected bool m_isCurStateFinished = true;
    public bool StateFinish
    {
        get
        {
            return m_isCurStateFinished;
        }
        set
        {
            m_isCurStateFinished = value;
        }
    }
    
    /// <summary>
    /// This limit is passed to CTCheck.CHECK when pushing onto the sub-state stack.
    /// </summary>
    public const int _AI_MAXSTATESTACKSIZE = 30;
    protected bool m_isActive = false;
    protected bool m_isNeedDestroy = false;
    protected bool m_isCurStateFailed = false;   
    // 持有者
    protected SMOwner m_owner;
    protected EM_SMType m_smType;
    
	public StateMachine(SMOwner owner, EM_SMType smType)
    {
        m_owner = owner;
        m_smType = smType;
    }
    
    // 安装
    protected abstract void Install(CSMInstaller installer);
    
    CSMInstaller m_installer = null;
    
    /// <summary>
    /// A call made while already active is ignored. The start state must be positive, since
    /// IsValidState treats 0 and negatives as no state.
    /// </summary>
    public void Active(int actState)
    {
        if(!m_isActive)
        {
            m_isActive = true;
            CTCheck.CHECK(IsValidState(actState));
            Init(actState);
        }
    }
    
    public void Inactive()
    {
        if(m_isActive)
        {
            m_isActive = false;
            Trigger(EM_SMEvent.EM_SMEvent_StateExit);
            m_nCurState = 0;
            m_nNextState = 0;
        }
    }
    
    public bool IsActive()
    {
        return m_isActive;
    }
    
    public EM_SMType GetSMType()
    {
        return m_smType;
    }
    
    /// <summary>
    /// The installer is built and filled only on the first activation and kept afterward, so
    /// Install runs once per machine even across Inactive/Active cycles. Entering the start state
    /// then raises StateEnter through Trigger.
    /// </summary>
    void Init(int nInitState)
    {
        if(m_installer == null)
        {
            m_installer = new CSMInstaller(m_owner);
            // 安装
            Install(m_installer);
        }
        
        m_nCurState = nInitState;
        m_nNextState = 0;
        
        Trigger(EM_SMEvent.EM_SMEvent_StateEnter);
    }

    public void SetNeedDestroy()
    {
        m_isNeedDestroy = true;
    }
    bool IsNeedDestroy()
    {
        return m_isNeedDestroy;
    }
    /// <summary>
    /// Runs from Trigger once SetNeedDestroy has been called, so teardown happens after the current
    /// event finishes. It also destroys the owner and empties the timeout and the sub-state stack.
    /// </summary>
    void Destroy()
    {
        m_isNeedDestroy = false;
        
        Inactive();
        
        m_owner.Destroy();
        m_owner = null;
        
        if(m_installer != null)
        {
            m_installer.Destroy();
            m_installer = null;
        }
        
        m_nCurState = 0;
        m_nNextState = 0;
        m_stateTimeout.Clear();
        m_lstSubState.Clear();
    }
    
    public void Update()
    {
        Trigger(EM_SMEvent.EM_SMEvent_StateUpdate);
    }
    
    // 状态机处理部分
    protected int m_nCurState = 0;
    protected int m_nNextState = 0;
    protected CGameTimeout m_stateTimeout = new CGameTimeout(0, false);
    protected List<int> m_lstSubState = new List<int>();
    
    /// <summary>
    /// Queues a transition, which is applied at the start of the next Trigger. Asking for the
    /// current state is ignored, so it raises no exit/enter pair.
    /// </summary>
    public void SetNextState(int nNextState)
    {
        if(GetState() == nNextState)
        {
            return;
        }
        m_nNextState = nNextState;
    }

    // nNextState为子状态，当完成后会自动弹回
    public void SetSubState(int nNextState)
    {
        CTCheck.CHECK(m_lstSubState.Count <= _AI_MAXSTATESTACKSIZE);
        // Pushes the current state so PopFatherState can return to it. In state 3, SetSubState(7)
        // pushes 3 and queues 7; a later PopFatherState pops 3 and queues it. On an empty stack
        // PopFatherState does nothing.
        m_lstSubState.Add(m_nCurState);
        SetNextState(nNextState);
    }

    public void PopFatherState()
    {
        if(m_lstSubState.Count > 0)
        {
            int nState = m_lstSubState[m_lstSubState.Count - 1];
            m_lstSubState.RemoveAt(m_lstSubState.Count-1);
            SetNextState(nState);
        }
    }
    
    public void ClsAllSubState()
    {
        m_lstSubState.Clear();
    }
    
    
    
    // 发送定时消息
    public void SendMsg(StateMachine smRcv, int msgType, int nDelay = 0, object nInfo = null, int nState = -1)
    {
        // An nState of -1 makes a global message that the receiver handles in any state; a state
        // number limits handling to that state.
        CSMMsgRoute.Inst().SendMsg(m_owner, smRcv.m_owner, msgType, nDelay, nInfo, nState);
    }

    public void SendMsgToFather(int msgType, int nDelay = 0, object nInfo = null, int nState = -1)
    {
        if(m_owner.GetFather() != null)
        {
            CSMMsgRoute.Inst().SendMsg(m_owner, m_owner.GetFather(), msgType, nDelay, nInfo, nState);
        }
    }

    // 发送定时本机全局消息
    public void SendSelfGolbalMsg(int msgType, int nDelay = 0, object nInfo = null)
    {
        CSMMsgRoute.Inst().SendMsg(m_owner, m_owner, msgType, nDelay, nInfo, -1);
    }

    // 发送定时本机局部消息，当其终了后将失效
    public void SendSelfStateMsg(int msgType, int nDelay = 0, object nInfo = null)
    {
        // Tags the message with the current state, so CSMInstaller.Proc drops it if the machine
        // has left that state by the time it arrives.
        CSMMsgRoute.Inst().SendMsg(m_owner, m_owner, msgType, nDelay, nInfo, m_owner.SMEngine.GetState());
    }
    
    public int GetState()
    {
        return m_nCurState;
    }
    
    public int GetNextState()
    {
        return m_nNextState;
    }
    
    public CGameTimeout StateTimeout
    {
        get
        {
            return m_stateTimeout;
        }
    }
        
    // 状态机处理
    public void Trigger(EM_SMEvent emEvent, CSMMsg msg = null)
    {
        if(!IsActive())
        {
            return;
        }
        
        // Applies queued transitions before handling the event, at most 50 per Trigger, so
        // switchers or enter callbacks that keep queuing states cannot loop forever. Each step
        // runs Exit on the old state and Enter on the new one.
        int cnt = 50;
        while(IsValidNextState() && cnt-- > 0)
        {
            ApplyNextState();
        }
        
        if(!_Proc(emEvent, msg))
        {}
        
        // Destruction is deferred to this point so that callbacks may request it in the middle of
        // an event.
        if(IsNeedDestroy())
        {
            Destroy();
        }
    }
    
    protected static bool IsValidState(int nState)
    {
        return nState > 0;
    }
    
    protected bool IsValidNextState()
    {
        return IsValidState(m_nNextState);
    }
    
    /// <summary>
    /// Exit runs while m_nCurState still holds the old state, and Enter runs after it holds the new
    /// one. The pending value is cleared before Enter, so a state can queue a new transition from
    /// its enter callback.
    /// </summary>
    protected void ApplyNextState()
    {
        if(IsValidNextState())
        {         
            _Proc(EM_SMEvent.EM_SMEvent_StateExit, null);
            m_nCurState = m_nNextState;
            m_nNextState = 0;
            _Proc(EM_SMEvent.EM_SMEvent_StateEnter, null);
        }
    }
    
    /// <summary>
    /// Runs the owner's callback for enter, exit or update, then lets the installer's switchers and
    /// handlers see the same event. Entering a state also resets the state timeout and clears
    /// StateFinish.
    /// </summary>
    protected bool _Proc(EM_SMEvent emEvent, CSMMsg msg)
    {
        CTCheck.CHECK(m_owner != null);
                
        switch(emEvent)
        {
            case EM_SMEvent.EM_SMEvent_StateEnter:
                {
                    StateTimeout.Clear();
                    // 清理超时信息，维持一个最大时间
                    StateTimeout.Startup(0);
                    StateFinish = false;
                    ((ISMUser)m_owner).OnStateEnter(m_nCurState);
                    break;
                }
            case EM_SMEvent.EM_SMEvent_StateExit:
                {
                    ((ISMUser)m_owner).OnStateExit(m_nCurState);
                    break;
                }
            case EM_SMEvent.EM_SMEvent_StateUpdate:
                {
                    ((ISMUser)m_owner).OnStateUpdate(m_nCurState);
                    break;
                }
        }
        
        return m_installer.Proc(m_nCurState, emEvent, msg);   
    }
}
