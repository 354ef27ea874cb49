//可射击的角色（角色，泡泡）的状态机拥有
public class CSMSoldier : SMOwner
{
    CRole m_soldier;
    /// <summary>
    /// Creates the state machine with this object as its owner and gives the same engine to the
    /// role, so both share one instance.
    /// </summary>
    public CSMSoldier(CRole soldier, EM_SMType smType)
        :base(0,-1)
    {
        m_soldier = soldier;
        SMEngine = SMCreateor.CreateSM(this, smType);
        m_soldier.SMEngine = SMEngine;
    }
    /// <summary>
    /// Each override forwards to the role's ISMUser implementation; with no role, CheckFact reports
    /// false and the other callbacks do nothing.
    /// </summary>
    public override bool CheckFact(int nFact)
    {
        if (m_soldier != null)
        {
            return (m_soldier as ISMUser).CheckFact(nFact);
        }
        return false;
    }

    public override void OnStateUpdate(int nState)
    {
        if (m_soldier != null)
        {
            (m_soldier as ISMUser).OnStateUpdate(nState);
        }
    }

    public override void OnStateEnter(int nState)
    {
        if (m_soldier != null)
        {
            (m_soldier as ISMUser).OnStateEnter(nState);
        }
    }


    public override void OnStateExit(int nState)
    {
        if (m_soldier != null)
        {
            (m_soldier as ISMUser).OnStateExit(nState);
        }
    }

    public override void ProcMsg(CSMMsg msg, int nState)
    {
        if (m_soldier != null)
        {
            (m_soldier as ISMUser).ProcMsg(msg, nState);
        }
    }
}
