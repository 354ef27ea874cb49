// Messages of a formation's state machine. Those it exchanges with its soldiers carry the
// soldier's message number (CStateDefine).
enum EM_AIMsg
{
    EM_AIMsg_FindTarget = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtk,
    EM_AIMsg_Crash = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_LostFormation,
    EM_AIMsg_Formation = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtkAll,
    EM_AIMsg_SeekingEnemy = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_LoseTarget,
    EM_AIMsg_ForceStaryFormation = (int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_ForceFormation,
    EM_AIMsg_AttackFind = 200,
    EM_AIMsg_SeekingForceEnemy,
    EM_AIMsg_ForceRoleSeekingEnemy,
}
