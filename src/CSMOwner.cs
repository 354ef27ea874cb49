/*
 * Base classes for objects driven by a StateMachine held in SMEngine. SMOwner supplies overridable
 * hooks that default to doing nothing: fact checks, state enter, update and exit, and message
 * handling. It also provides a Run that updates the engine and a parent link. SMOwner_Tree adds a
 * list of child owners, plus tree versions of fact checking and message handling that fan out to
 * the children depending on DoFlag bits.
 */
using System;
using System.Collections.Generic;
using System.Collections;

/********************************************************************************/
/********* ISMUser                                                      *********/
/********************************************************************************/
public abstract class SMOwner : ISMUser
{
    //构造函数,提供相关信息给StateMachine
    //1)nState起始状态
    //2)使用nUserData两个参数来针对状态，消息等进行处理，如果不够，可以通过在CSMMsg::m_nInfoAdd上进行扩展
    public SMOwner(int itnType = 0, int itnlevel = -1)
    {
        m_internalType = itnType;
        m_internalLevel = itnlevel;
    }
    
    virtual public bool CheckFact(int nFact) { return false; }
    virtual public void OnStateUpdate(int nState) { }
    virtual public void OnStateEnter(int nState) { }
    virtual public void OnStateExit(int nState) { }
    virtual public void ProcMsg(CSMMsg msg, int nState) { }
    
    public void SetFather(SMOwner father) { m_smFather = father; }
    public SMOwner GetFather() { return m_smFather; }

    virtual public void Run()
    {
        // Owners without an engine are skipped.
        if (null != SMEngine)
            SMEngine.Update();
    }

    virtual public void Destroy()
    {
        SMEngine = null;
        m_smFather = null;
    } 
    
    public  StateMachine SMEngine { get; set; }

    //状态和数据+运行方式
    //假如状态引擎个数=人数，内部类型和等级在这里有效，特别适合使用lua脚本引擎
    protected bool m_bStateFinished;
    private int m_internalType;
    private int m_internalLevel;
    private SMOwner m_smFather = null;
}

public abstract class SMOwner_Tree : SMOwner, IEnumerable, ISMTree
{
    [Flags]
    public enum DoFlag
    {
        DoFlag_Null = 0,
        DoFlag_CombineChildren = 1,
        DoFlag_FalseWithAny = 1 << 2
    }


    //构造函数
    public SMOwner_Tree()
        : base(0, -1)
    {
    }

    //状态机判断
    virtual public bool CheckFact_Tree(int nFact, DoFlag doFlag = 0)
    {
        // Children are consulted only when this owner's own check passed and CombineChildren is
        // set. A failing child turns the result false only when FalseWithAny is set as well.
        // Example: own check true, flags CombineChildren and FalseWithAny, second child false
        // gives false; with CombineChildren alone it gives true.
        bool ret = CheckFact(nFact);
        if (ret && TestFlag.HasFlag(doFlag, DoFlag.DoFlag_CombineChildren))
        {
            bool isFalseWithAny = TestFlag.HasFlag(doFlag, DoFlag.DoFlag_FalseWithAny);
            foreach (SMOwner owner in m_lstSMChild)
            {
                if (!owner.CheckFact(nFact))
                {
                    if (isFalseWithAny)
                    {
                        ret = false;
                        break;
                    }
                }
            }
        }
        return ret;
    }

    //状态机合并子元素跳转
    virtual public void ProcMsg_Tree(CSMMsg msg, int nState, DoFlag doFlag = 0)
    {
        // This owner handles the message first, then each child in list order when CombineChildren
        // is set.
        ProcMsg(msg, nState);
        if (TestFlag.HasFlag(doFlag, DoFlag.DoFlag_CombineChildren))
        {
            foreach (SMOwner owner in m_lstSMChild)
            {
                owner.ProcMsg(msg, nState);
            }
        }
    }

    //树形状态机managment
    public bool AddChild(SMOwner child)
    {
        // Only adding the owner to itself is rejected. The same child can be added twice, and its
        // father is overwritten.
        if (child == this) return false;
        
        child.SetFather(this);
        m_lstSMChild.Add(child);
        return true;
    }

    public bool RemoveChild(SMOwner child = null)
    {
        // A null argument clears all children and returns false. Otherwise the first matching
        // child is removed and true is returned, or false if none matches; the removal inside the
        // foreach is followed at once by a return.
        if (null == child)
            m_lstSMChild.Clear();
        else
        {
            foreach (SMOwner owner in m_lstSMChild)
            {
                if (owner == child)
                {
                    m_lstSMChild.Remove(owner);
                    return true;
                }
            }
        }
        return false;
    }
    public int GetChildNum() { return m_lstSMChild.Count; }

    //子元素轮询
    public IEnumerator GetEnumerator()
    {
        foreach (SMOwner o in m_lstSMChild)
        {
            // After the children, one final null is yielded, so foreach callers see a null element
            // last.
            yield return o;
        }

        yield return null;
    }
    
    //覆盖基类的方法
    public override void Destroy()
    {
        // Children are only dropped from the list, not destroyed.
        RemoveChild(null);
        base.Destroy();
    }

    protected List<SMOwner> m_lstSMChild = new List<SMOwner>();
    protected SMOwner m_smFather = null;
}
