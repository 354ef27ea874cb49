/*
 * Holds the runtime state of one quest built from a CQuestConst template. BuildFromConst creates
 * one condition object per template condition and wires each condition's success and value-change
 * callbacks back to OnCdnSuc and OnCdnValueChg. It keeps every condition in one list in template
 * order, and also in a separate var list and attr list. Each condition's success is stored as a
 * bit in m_flagCdn, and when the set bits match the bits marked in m_flagCdnAllSucc the quest
 * moves from Normal to Succ. Attr conditions get their data through SetAttrOwner, while var
 * conditions are filled from saved binary data by LoadData or zeroed by ResetVar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//任务的实例
public class CQuest
{

    /// <summary>
    /// The state decides what OnSuc may change and whether LoadData reads a completion time; OnSuc
    /// can only move a quest from Normal to Succ.
    /// </summary>
    public enum EM_QUESTSTATE
    {
        EM_QUESTSTATE_Normal,       //正常
        EM_QUESTSTATE_Succ,         //任务完成，未提交
        EM_QUESTSTATE_Done,         //完成，已提交
        EM_QUESTSTATE_NoActive,     //未激活        
    };
    
    //查检点常量定义
    public enum EM_VARTYPE
    {
        /// <summary>
        /// The numeric values 0 to 3 of these members are the type byte LoadData reads before each
        /// saved var value, and they select a payload of 1, 2, 4 or 8 bytes.
        /// </summary>
        EM_VARTYPE_byte,
        EM_VARTYPE_short,
        EM_VARTYPE_int,
        EM_VARTYPE_double,
    };

    //任务的静态属性
    CQuestConst m_pConstInfo;
    //0.任务ID
    int m_idQuest;
    //1.任务完成状态
    EM_QUESTSTATE m_emQuestState;
    //2.任务完成时间
    uint m_tSucTiTime;
    //3.条件数目
    BitArray m_flagCdn = new BitArray(CQuestConst.m_nMaxItemNum, false);       //每个条件成功与否
    /// <summary>
    /// BuildFromConst sets bit i here for each template condition i, so this array marks exactly
    /// which bits of m_flagCdn IsSuc requires; both arrays hold m_nMaxItemNum (512) bits, more than
    /// the 16 attr plus 480 var conditions CreateFromFile can produce.
    /// </summary>
    BitArray m_flagCdnAllSucc = new BitArray(CQuestConst.m_nMaxItemNum, false);//每个条件默认成功与否
    /// <summary>
    /// All conditions in template order, so the index a condition was created with equals its
    /// position here and its bit in the flag arrays.
    /// </summary>
    List<IQuestCdn> m_vCdn = new List<IQuestCdn>();
    /// <summary>
    /// Var conditions only, sorted by CmpQuestCdnVar after building, so a var index used by
    /// GetVarCdn, GetVar and _SetVar is a position in this sorted order, not in m_vCdn.
    /// </summary>
    List<CQuestCdnVar> m_vCdnVar = new List<CQuestCdnVar>();        //一级条件子集
    /// <summary>
    /// Attr conditions only; SetAttrOwner walks this list to connect or disconnect their data
    /// source.
    /// </summary>
    List<CQuestCdnAttr> m_vCdnAttr = new List<CQuestCdnAttr>();     //二级条件子集

    //委托 --任务条件状态改变
    public FDOnCdnValueChg m_dlgtCdnValueChg;

    /// <summary>
    /// Receives the quest ID, the condition's index in m_vCdn and the new value, as passed on by
    /// OnCdnValueChg.
    /// </summary>
    public delegate void FDOnCdnValueChg(int idQuest, int nIdx, double nValue);

    /// <summary>
    /// If pConstInfo is null, BuildFromConst returns early and the quest keeps its field
    /// initializers: no conditions, ID 0 and no template.
    /// </summary>
    public CQuest(CQuestConst pConstInfo)
    {
        BuildFromConst(pConstInfo);
    }

    ~CQuest()
    {
    }

    //条件创建
    public static IQuestCdn CreateCdn(EM_QuestCdnType emType, QuestCdnConst pCdnConst, int nIdx)
    {
        // Any type other than Attr or Var yields null.
        switch (emType)
        {
            case EM_QuestCdnType.EM_QuestCdnType_Attr:
                return new CQuestCdnAttr(pCdnConst, nIdx);
            case EM_QuestCdnType.EM_QuestCdnType_Var:
                return new CQuestCdnVar(pCdnConst, nIdx);
            default:
                return null;
        }
    }

    //响应条件变化
    public void OnCdnValueChg(Int32 nIdx, double fValue)
    {
        // Nothing happens when no handler is attached; otherwise the condition's index and value
        // are passed on together with this quest's ID.
        if (null != m_dlgtCdnValueChg)
        {
            m_dlgtCdnValueChg(GetID(), nIdx, fValue);
        }
    }

    //响应某项条件成功与否
    public void OnCdnSuc(bool bSuc, int nIdx)
    {
        // The bit is updated on both success and failure, but only a success triggers the
        // completion check, so a condition turning false later clears its bit without moving the
        // state back from Succ.
        m_flagCdn.Set(nIdx, bSuc);
        if (bSuc && IsSuc())
        {
            //所有条件成功，则任务成功
            OnSuc();
        }
    }
    //成功一个任务
    public void OnSuc()
    {
        // Only a Normal quest becomes Succ; a quest already in Succ, Done or NoActive keeps its
        // state, so repeated calls only log.
        Debug.Log("----------------------Quest OnSuc----------------------");
        //设置任务成功状态
        if (m_emQuestState == EM_QUESTSTATE.EM_QUESTSTATE_Normal)
            SetState(EM_QUESTSTATE.EM_QUESTSTATE_Succ);
    }

    //判断某个任务是否成功

    public bool IsSuc()
    {
        //有成功的条件集合必须包含完成的条件集合
        for (int i = 0; i < m_flagCdn.Count; ++i)
        {
            // Requires exact equality over all 512 bits: every bit marked in m_flagCdnAllSucc must
            // be set and no other bit may be. With 3 conditions, bits 0 to 2 must be set; with no
            // conditions both arrays are all false and the method returns true.
            if (m_flagCdn.Get(i) != m_flagCdnAllSucc.Get(i))
            {
                return false;
            }
        }
        return true;
    }

    //读取任务ID
    public int GetID()
    {
        return m_idQuest;
    }

    //读取任务条件总数
    public int GetCdnSize()
    {
        return m_vCdn.Count;
    }

    //读取某个任务条件
    public IQuestCdn GetCdn(int nIdx)
    {
        // Out-of-range indexes, negatives included, return null instead of throwing.
        if (nIdx >= 0 && nIdx < GetCdnSize())
        {
            return m_vCdn[nIdx];
        }
        return null;
    }

    //获取某一项事件
    public IQuestCdn GetVarCdn(int nVarIdx)
    {
        if (IsValidVarIdx(nVarIdx))
        {
            return m_vCdnVar[nVarIdx];
        }
        return null;
    }
    //读取任务常量信息
    public CQuestConst GetQuestConst()
    {
        return m_pConstInfo;
    }

    //一级记数的大小排序
    public static int CmpQuestCdnVar(CQuestCdnVar pLeft, CQuestCdnVar pRight)
    {
        //排序
        return Comparer.Default.Compare(pLeft.GetRecIdx(), pRight.GetRecIdx());

    }

    //模板库建立
    //假如从库中来，则快速建立实例，不必一个属性一个属性的重新设置;
    //不管任务成功与否，都会默认初始化所有属性节点
    public bool BuildFromConst(CQuestConst pConstInfo)
    {
        // A null template returns false and leaves the current state untouched; otherwise Reset
        // clears everything first, so a second call rebuilds the quest from scratch.
        if (null == pConstInfo)
        {
            return false;
        }

        //还原默认设置 
        Reset();

        //常量信息
        m_pConstInfo = pConstInfo;

        //初始化任务条件，
        for (int i = 0; i < m_pConstInfo.GetCdnSize(); ++i)
        {
            QuestCdnConst pCdnConst = m_pConstInfo.GetCdn(i);

            // m_vCdn.Count equals i here because each pass adds one condition, so the index given
            // to the condition matches its bit in the flag arrays and the index it reports through
            // the callbacks.
            IQuestCdn pCdn = CreateCdn(pCdnConst.GetCdnType(), pCdnConst, m_vCdn.Count);
            
            // These subscriptions are how each condition reports its success and value changes
            // back to this quest.
            pCdn.m_dlgtSuc += OnCdnSuc;
            pCdn.m_dlgtValueChg += OnCdnValueChg;

            m_vCdn.Add(pCdn);

            // Besides m_vCdn, the condition is also placed in the var or attr sublist by its type.
            if (pCdn.GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Var)
            {
                CQuestCdnVar cPCdnVar = pCdn as CQuestCdnVar;
                m_vCdnVar.Add(cPCdnVar);
            }
            else if (pCdn.GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Attr)
            {
                CQuestCdnAttr cPCdnAttr = pCdn as CQuestCdnAttr;
                m_vCdnAttr.Add(cPCdnAttr);
            }

            //默认条件全部成功
            m_flagCdnAllSucc.Set(i, true);
        }
        //ID
        SetID(m_pConstInfo.GetID());
        
        //对一级属性队列进行排序
        m_vCdnVar.Sort(CmpQuestCdnVar);

        // A template that lists any dependency marks the quest as hidden by dependency.
        int dependNum = pConstInfo.GetDependSize();
        if( dependNum != 0 )
        {
            m_isHideByDepend = true;
        }

        return true;
    }

    //连接到一个二级属性的持有者（任务属性的获取是通过这里的
    public void SetAttrOwner(IAttrProvider pAttrOwner)
    {
        // A null owner disconnects every attr condition, a non-null owner is connected to each
        // one, and var conditions are not touched.
        foreach (var item in m_vCdnAttr)
        {
            if (null != pAttrOwner)
            {
                item.ConnectData(pAttrOwner);
            }
            else
            {
                item.DisconnectData();
            }
        }
    }

    //合法的检查点索引
    public bool IsValidVarIdx(int nVarIdx)
    {
        return nVarIdx >= 0 && nVarIdx < m_vCdnVar.Count;
    }

    //读取检查点总数
    public int GetVarSize()
    {
        return m_vCdnVar.Count;
    }

    //读取任务检查点
    public bool GetVar(int nVarIdx, out double fVal)
    {
        // fVal is 0 whenever false is returned, whether for an out-of-range index or a null entry.
        fVal = 0;
        if (!IsValidVarIdx(nVarIdx))
        {
            return false;
        }

        CQuestCdnVar pCdnVar = m_vCdnVar[nVarIdx];
        if (null == pCdnVar)
        {
            return false;
        }
        fVal = pCdnVar.GetCurValue();
        return true;
    }

    //读取任务状态
    public EM_QUESTSTATE GetState()
    {
        return m_emQuestState;
    }

    //设置任务状态
    public void SetState(EM_QUESTSTATE emState)
    {
        if (m_emQuestState != emState)
        {
            m_emQuestState = emState;
        }
    }
    //读取完成时间
    public uint GetSucTime()
    {
        return m_tSucTiTime;
    }

    //设置完成时间
    public void SetSucTime(uint tSuc)
    {
        m_tSucTiTime = tSuc;
    }


    //重置一级属性
    public void ResetVar()
    {
        // The state goes back to Normal first; each var condition then receives a value change to
        // 0 through _SetVar, while attr conditions and the success bits are not changed here
        // directly.
        SetState(EM_QUESTSTATE.EM_QUESTSTATE_Normal);
        for (int i = 0; i < GetVarSize(); ++i)
        {
            _SetVar(i, 0.0);
        }
    }

    //辨别变量的类型
    public static EM_VARTYPE DiscernVarType(double fVar)
    {
        // A value above its truncation, such as 3.5 (3.5 > 3), is classed double. Whole values are
        // classed by range: 200 gives byte, -5 or 30000 gives short, and 40000 gives int.
        if (fVar > (int)fVar)
        {
            //浮点数不需要排序的
            return EM_VARTYPE.EM_VARTYPE_double;
        }
        else
        {
            if (fVar >= 0 && fVar <= byte.MaxValue)
            {
                //没有负值的char
                return EM_VARTYPE.EM_VARTYPE_byte;
            }
            else if (fVar >= Int16.MinValue && fVar <= Int16.MaxValue)
            {
                //整数32767
                return EM_VARTYPE.EM_VARTYPE_short;
            }
            else
            {
                return EM_VARTYPE.EM_VARTYPE_int;
            }
        }
    }

    //读取二进制数据--任务数据 参考 GameProto中的quest二进制编码
    public void LoadData(ref byte[] pData, ref Int32 nIdx, Int32 nSize, EM_QUESTBUILD emBuild)
    {
        //1,任务状态
        EM_QUESTSTATE emState = (EM_QUESTSTATE)BitConverter.ToInt32(pData, nIdx);
        // nIdx is passed by ref and advanced past each field, so after the call it points just
        // after this quest's record. The record is a 4-byte state, then a 4-byte completion time
        // only when the state is Succ, then a 4-byte entry count, then for each entry one type
        // byte followed by its value.
        nIdx += sizeof(Int32);
        SetState(emState);
        if (GetState() == EM_QUESTSTATE.EM_QUESTSTATE_Succ)
        {
            //2,完成时间
            m_tSucTiTime = BitConverter.ToUInt32(pData, nIdx);
            nIdx += sizeof(UInt32);
        }
        //3,一级条件长度
        Int32 nChkSize = BitConverter.ToInt32(pData, nIdx);
        nIdx += sizeof(Int32);
        for (Int32 i = 0; i < nChkSize; ++i)
        {
            //检查点变长存储，先读1个字节的类型
            EM_VARTYPE emVarType = (EM_VARTYPE)pData[nIdx];
            // The type byte follows EM_VARTYPE order; type 1 (short), for example, is followed by
            // 2 bytes, so that entry takes 3 bytes. A type byte outside 0 to 3 matches no case,
            // leaves fVar at 0 and consumes no payload.
            nIdx += 1;
            double fVar = 0;
            switch (emVarType)
            {
                case EM_VARTYPE.EM_VARTYPE_byte:
                    fVar = (double)pData[nIdx];
                    nIdx += sizeof(byte);
                    break;
                case EM_VARTYPE.EM_VARTYPE_short:
                    // BitConverter reads in the platform's byte order, so the data must have been
                    // written in the same order.
                    fVar = BitConverter.ToInt16(pData, nIdx);
                    nIdx += sizeof(Int16);
                    break;
                case EM_VARTYPE.EM_VARTYPE_int:
                    fVar = BitConverter.ToInt32(pData, nIdx);
                    nIdx += sizeof(Int32);
                    break;
                case EM_VARTYPE.EM_VARTYPE_double:
                    fVar = BitConverter.ToDouble(pData, nIdx);
                    nIdx += sizeof(double);
                    break;
            }

            //根据获取的类型,应用设置
            IQuestCdn pCdnVar = null;
            // With EM_BUILD_Var, entry i goes to the i-th var condition in sorted order; with
            // EM_BUILD_All it goes to the i-th condition in template order, which begins with attr
            // conditions. Any other mode, or an index past the end, leaves pCdnVar null and skips
            // the value while nIdx still advances.
            switch ( emBuild )
            {
                case EM_QUESTBUILD.EM_BUILD_Var:
                    pCdnVar = GetVarCdn(i);
                    break;
                case EM_QUESTBUILD.EM_BUILD_All:
                    pCdnVar = GetCdn(i);
                    break;
            }

            if ( null != pCdnVar )
            {
                pCdnVar.OnValueChg(fVar);
                pCdnVar.SetCurValue(fVar);
            }
        }
    }

    //根据模板重置
    protected void Reset()
    {
        // Both flag arrays keep their 512-bit size and only their contents are cleared, so bit
        // indexes stay valid for the next build.
        m_flagCdn.SetAll(false);
        m_flagCdnAllSucc.SetAll(false);
        m_pConstInfo = null;
        m_idQuest = 0;
        m_emQuestState = EM_QUESTSTATE.EM_QUESTSTATE_Normal;
        m_tSucTiTime = 0;
        m_vCdnVar.Clear();
        m_vCdnAttr.Clear();
        m_vCdn.Clear();
    }
    //设置ID
    protected void SetID(int idQuest)
    {
        m_idQuest = idQuest;
    }
    //不对外暴露
    protected void _SetVar(int nVarIdx, double fValue)
    {
        if (!IsValidVarIdx(nVarIdx))
        {
            //事件索引超出
            return;
        }
        // Only OnValueChg is called here, whereas LoadData also calls SetCurValue.
        CQuestCdnVar pCdnVar = m_vCdnVar[nVarIdx];
        pCdnVar.OnValueChg(fValue);
    }

    //任务隐藏状态
    public bool m_isHideByDepend;

    /// <summary>
    /// Looks up questId in the template's dependency list.
    /// </summary>
    public bool HasDepend(int questId)
    {
        // 调用const的函数
        return m_pConstInfo.HasDepend(questId);
    }

};                                
