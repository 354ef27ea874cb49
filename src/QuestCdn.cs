/*
 * Defines quest completion conditions: QuestCdnConst holds a condition's fixed target and
 * comparison, and IQuestCdn subclasses track a live value against it. Values arrive through
 * OnValueChg, which notifies listeners of each change and of each flip between met and unmet.
 * CQuestCdnAttr feeds itself from an attribute provider between ConnectData and DisconnectData,
 * while CQuestCdnVar exposes its second type as a record index.
 */
using UnityEngine;

public class QuestCdnConst
{
    //任务检查的类型（等级，经验，金币等）
    private EM_QuestCdnType     m_emType;
    //检查的附加类型
    private int                 m_nSecType;
    //检查的右值
    private double              m_fRightValue;
    //描述
    private string              m_strDesc;
    //是否是星级任务表的比较
    private bool                m_isStar;

    public QuestCdnConst()
    {
        m_emType = EM_QuestCdnType.EM_QuestCdnType_NULL;
        m_nSecType = 0;
        m_fRightValue = 0.0f;
        m_isStar = false;
    }

    public void SetRightValue( double fRightValue ) { m_fRightValue = fRightValue; }
    public void SetType(EM_QuestCdnType emType, int nSecType) { m_emType = emType; m_nSecType = nSecType; }
    public void SetDesc( string szDesc ) { m_strDesc = szDesc; }
    public void SetStar( bool isStar = true ) { m_isStar = isStar; }

    public string GetDesc() { return m_strDesc; }
    public EM_QuestCdnType GetCdnType() { return m_emType; }
    public int GetSecType() { return m_nSecType; }
    public double GetRightValue() { return m_fRightValue; }

    /// <summary>
    /// Star conditions need an exact match, others a minimum: with a right value of 10, a left
    /// value of 12 passes a normal check but fails a star check, while 10 passes both.
    /// </summary>
    public bool ExecCheck(double fLeftValue)
    {
        if (m_isStar)
        {
            return fLeftValue.Equals(m_fRightValue);
        }
        else
        {
            return fLeftValue >= m_fRightValue;
        }
    }
}

public abstract class IQuestCdn
{
    public delegate void FDOnSuc( bool bAchved, int nIdx );
    public delegate void FDOnValueChg(int nIdx, double fValue);

    //类型
    protected EM_QuestCdnType       m_emType;
    //变量
    protected readonly QuestCdnConst m_pCdnConst;
    //index
    protected int                   m_nIdx;
    //当前的值
    protected double                m_fCurValue;
    //成功了么？
    protected bool                  m_bSuc;

    public FDOnSuc                  m_dlgtSuc;
    public FDOnValueChg             m_dlgtValueChg;

    public IQuestCdn( QuestCdnConst pCdnConst, int nIdx )
    {
        m_pCdnConst = pCdnConst;
        m_nIdx = nIdx;
        m_fCurValue = 0.0f;
        m_bSuc = false;
    }

    public EM_QuestCdnType GetCdnType() { return m_emType; }
    public double GetCurValue() { return m_fCurValue; }
    public void SetCurValue(double fValue) { m_fCurValue = fValue; }

    /// <summary>
    /// Once met, the target is shown instead of the live value, so 12 against a target of 10
    /// displays as 10.
    /// </summary>
    public double GetCurShowValue()
    {
        if (IsSuc())
        {
            return m_pCdnConst.GetRightValue();
        }
        else
        {
            return m_fCurValue;
        }
        
    }

    /// <summary>
    /// Both delegates fire only when the value actually changes. The success delegate runs before
    /// m_bSuc is updated, so a handler calling IsSuc still sees the previous state, and it fires on
    /// losing success as well as on gaining it.
    /// </summary>
    public void OnValueChg(double fCurValue)
    {
        if (m_fCurValue != fCurValue)
        {
            m_fCurValue = fCurValue;
            if (m_dlgtValueChg != null)
                m_dlgtValueChg(m_nIdx, m_fCurValue);

            bool bCheck = m_pCdnConst.ExecCheck(m_fCurValue);
            if (m_bSuc != bCheck)
            {
                if( m_dlgtSuc != null )
                    m_dlgtSuc( bCheck, m_nIdx );

                m_bSuc = bCheck;
            }
        }
    }

    public bool IsSuc() { return m_bSuc; }
    public QuestCdnConst GetConst() { return m_pCdnConst; }
};

//任务条件属性
public class CQuestCdnAttr : IQuestCdn
{
    //是否挂接了数据
    protected bool              m_bConnData;

    //对应的属性及回调的对象
    protected IAttrProvider     m_pAttrProv;

    public CQuestCdnAttr( QuestCdnConst pCdnConst, int nIdx ) : base(pCdnConst, nIdx)
    {
        m_emType = EM_QuestCdnType.EM_QuestCdnType_Attr;
        m_bConnData = false;
    }
    ~CQuestCdnAttr() { DisconnectData(); }

    public bool IsConnData() { return m_bConnData; }
    /// <summary>
    /// Repeated calls do nothing while connected. The initial attribute is pushed through
    /// OnValueChg before subscribing, so the condition reflects it even if it never changes later;
    /// since the current value starts at 0, an initial attribute of 0 fires no delegates.
    /// </summary>
    public void ConnectData( IAttrProvider pAttrProv )
    {
        if (m_bConnData)
            return;

        if (m_pAttrProv == pAttrProv)
            return;

        m_pAttrProv = pAttrProv;
        EM_ATTR_DEFINE emAttr = (EM_ATTR_DEFINE)m_pCdnConst.GetSecType();
        double fValue = m_pAttrProv.GetAttr( emAttr );
        OnValueChg( fValue );
        m_pAttrProv.AttachDlg(emAttr, OnValueChg);

        m_bConnData = true;
    }

    /// <summary>
    /// Does nothing unless connected, and detaches the same handler under the same attribute that
    /// ConnectData used.
    /// </summary>
    public void DisconnectData()
    {
        if (!IsConnData())
            return;

        EM_ATTR_DEFINE emAttr = (EM_ATTR_DEFINE)m_pCdnConst.GetSecType();
        m_pAttrProv.DetachDlg(emAttr, OnValueChg);

        m_bConnData = false;
    }
	
};

//任务条件变量
public class CQuestCdnVar : IQuestCdn
{
    public CQuestCdnVar( QuestCdnConst pCdnConst, int nIdx ) : base( pCdnConst, nIdx )
    {
        m_emType = EM_QuestCdnType.EM_QuestCdnType_Var;
    }
    ~CQuestCdnVar() {}

    /// <summary>
    /// The second type of the condition's constant doubles as the record index here.
    /// </summary>
    public int GetRecIdx() { return m_pCdnConst.GetSecType(); }
};
