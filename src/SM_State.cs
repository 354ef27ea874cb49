// States of the test soldier and formation state machines (CSM_TestSoldier, CSM_TestFormation);
// a valid state is above 0.
public enum SM_State
{
    EM_State_Idle = 1,
    EM_State_Ready,
    EM_State_Move,
    EM_State_MoveDash,
    EM_State_MoveDashA,
    EM_State_MoveDashB,
    EM_State_Charge,
    EM_State_Attack,
    EM_State_Attck2,
    EM_State_Skill,
    EM_State_SwitchToIdle,
    EM_State_Hit,
    EM_State_Dead,
    EM_State_Disband,
}
