using UnityEngine;

/// <summary>
/// State machine for a single unit. Install registers the messages its formation sends it, then
/// the transitions allowed from each state, on the facts and states that CRole handles.
/// </summary>
public class CSM_TestSoldier : StateMachine
{
    public CSM_TestSoldier(SMOwner owner, EM_SMType smType) :
        base(owner, smType)
    {
    }

    protected override void Install(CSMInstaller installer)
    {
        // Messages sent to the unit itself; those its formation passes on to all its units reach
        // CRole.ProcMsg through the formation's tree handlers.
        installer.InstallGlobalMsgHandler((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtk);
        installer.InstallGlobalMsgHandler((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_RoleAtk);
        installer.InstallGlobalMsgHandler((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_LostFormation);
        installer.InstallGlobalMsgHandler((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_ReSetFormation);
        installer.InstallGlobalMsgHandler((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtkAll);

        // Each switcher reads (from state, fact, to state); the first that holds wins. Dead comes
        // first from every fighting state, then the won fight, which stands the unit still.
        int nAwait = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Await;
        int nCharge = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Charge;
        int nAttack = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Attack;
        int nPatrol = (int)CStateDefine.E_SoldierFormationState.E_RoleState_Patrol;
        int nForceMove = (int)CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove;
        int nDead = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Dead;
        int nMove = (int)CStateDefine.E_SoldierFormationState.E_RoleState_Move;
        foreach (int nState in new int[] { nAwait, nCharge, nAttack, nPatrol, nForceMove })
        {
            installer.InstallStateSwitcher(nState, (int)EM_AIFact.EM_AIF_Dead, nDead);
            installer.InstallStateSwitcher(nState, (int)EM_AIFact.EM_AIF_WonFight, nMove);
        }

        // Await picks the target; a target in reach is attacked, any other is charged.
        installer.InstallStateSwitcher(nAwait, (int)EM_AIFact.EM_AIF_InAtkRange, nAttack);
        installer.InstallStateSwitcher(nAwait, (int)EM_AIFact.EM_AIF_CurStateFinished, nCharge);

        // Charge runs at the target until it is in reach; a target busy with another unit is
        // circled instead, and a move that ends short of it picks again.
        installer.InstallStateSwitcher(nCharge, (int)EM_AIFact.EM_AIF_InvalidTarget, nAwait);
        installer.InstallStateSwitcher(nCharge, (int)EM_AIFact.EM_AIF_ChgEnemy, nAwait);
        installer.InstallStateSwitcher(nCharge, (int)EM_AIFact.EM_AIF_InAtkRange, nAttack);
        installer.InstallStateSwitcher(nCharge, (int)EM_AIFact.EM_AIF_EnemyAtk, nPatrol);
        installer.InstallStateSwitcher(nCharge, (int)EM_AIFact.EM_AIF_CurStateFinished, nAwait);

        // Attack lasts while the target is alive, kept and in reach.
        installer.InstallStateSwitcher(nAttack, (int)EM_AIFact.EM_AIF_InvalidTarget, nAwait);
        installer.InstallStateSwitcher(nAttack, (int)EM_AIFact.EM_AIF_ChgEnemy, nAwait);
        installer.InstallStateNegativeSwitcher(nAttack, (int)EM_AIFact.EM_AIF_InAtkRange, nCharge);

        // Patrol ends in an attack once the unit holds an attacker slot, or when the target is
        // free again.
        installer.InstallStateSwitcher(nPatrol, (int)EM_AIFact.EM_AIF_InvalidTarget, nAwait);
        installer.InstallStateSwitcher(nPatrol, (int)EM_AIFact.EM_AIF_PatrolReadyAtk, nAttack);
        installer.InstallStateSwitcher(nPatrol, (int)EM_AIFact.EM_AIF_InAtkRange, nAttack);
        installer.InstallStateNegativeSwitcher(nPatrol, (int)EM_AIFact.EM_AIF_EnemyAtk, nCharge);

        // The formation's forced move lasts until the formation releases its units.
        installer.InstallStateNegativeSwitcher(nForceMove, (int)EM_AIFact.EM_AIF_ForceFormation, nAwait);
    }
}
