/// <summary>
/// Connects a CFormation to the state-machine owner tree. The constructor builds an engine of the
/// given type, gives the formation the same engine, and registers each role as a child. Fact
/// checks, state callbacks and messages are passed on to the formation. With a null formation,
/// CheckFact returns false and the other callbacks do nothing.
/// </summary>
public class CSMFormation : SMOwner_Tree
{
    CFormation m_formation;
    public CSMFormation(CFormation fmt, EM_SMType smType)
    {
        m_formation = fmt;
        SMEngine = SMCreateor.CreateSM(this, smType);
        // The formation must receive the engine before any role is registered.
        m_formation.SMEngine = SMEngine;

        foreach (CRole fs in m_formation)
        {
            CSMOwnerMgr.Inst().AssignChild(this, fs);
        }
    }

    public override bool CheckFact(int nFact)
    {
        if (m_formation != null)
        {
            return m_formation.CheckFact(nFact);
        }

        return false;
    }

    public override void OnStateUpdate(int nState)
    {
        if (m_formation != null)
        {
            m_formation.OnStateUpdate(nState);
        }
    }

    public override void OnStateEnter(int nState)
    {
        if (m_formation != null)
        {
            m_formation.OnStateEnter(nState);
        }
    }

    public override void OnStateExit(int nState)
    {
        if (m_formation != null)
        {
            m_formation.OnStateExit(nState);
        }
    }

    public override void ProcMsg(CSMMsg msg, int nState)
    {
        if (m_formation != null)
        {
            m_formation.ProcMsg(msg, nState);

            // The formation handles the attack message first; only afterwards is the child named
            // by the message's added info removed.
            if (msg.GetType() == (int)CSMMsg.EM_SMMsgType.eAttack && CSMOwnerMgr.Inst().IsChildMsg(msg, m_formation) == true)
            {
                CSMOwnerMgr.Inst().RemoveChild(this, msg.GetInfoAdd());
            }
        }
    }
}
