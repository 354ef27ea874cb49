// States and messages of a soldier's state machine. A role's ForceMove is the state its
// formation is in while re-forming, so the two machines compare each other's state.
public class CStateDefine
{
    public enum E_SoldierFormationState
    {
        E_FormationState_Await = 1,
        E_FormationState_Charge,
        E_FormationState_Attack,
        E_FormationState_Chase,
        E_FormationState_Arrive,
        E_FormationState_Retreat,
        E_FormationState_Dead,
        E_FormationState_ForceMove,
        E_RoleState_Move,
        E_RoleState_Patrol,
        E_RoleState_ForceMove = (int)EM_AIState.EM_AIS_FormationRun,

        // 消息
        E_FormationState_Event_FormationAtk = 100,
        E_FormationState_Event_RoleAtk,
        E_FormationState_Event_LostFormation,
        E_FormationState_Event_ReSetFormation,
        E_FormationState_Event_FormationAtkAll,
        E_FormationState_Event_LoseTarget,
        E_FormationState_Event_RoleDeath,
        E_FormationState_Event_ForceFormation,
        E_FormationState_Event_ChangeEnmity,
    }
}
