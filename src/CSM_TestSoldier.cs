using UnityEngine;

/// <summary>
/// State machine for a single unit. Install registers the global events, then the transitions
/// allowed from each state.
/// </summary>
public class CSM_TestSoldier : StateMachine
{
    public CSM_TestSoldier(SMOwner owner, EM_SMType smType) :
        base(owner, smType)
    {
    }

    protected override void Install(CSMInstaller installer)
    {
        // These events are also wired per state below. Registering an event here does not by
        // itself add a transition.
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_TriggerOn);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_SevToAttackEndEnd);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_TriggerOff);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_AddSuperState);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_Newborn);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_Hit);
        installer.InstallGlobalMsgHandler((int)EM_SMEvent.EM_Event_Dead);

        // Each switcher reads (from state, event, to state). Hit and Dead are wired from nearly
        // every state, so a unit can be hit or killed whatever it is doing. Neither Dead nor Hit
        // is a from-state here, so this machine never leaves them.
        installer.InstallStateSwitcher((int)SM_State.EM_State_Move, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_Idle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Trigger, (int)SM_State.EM_State_Ready);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        // Attack goes to SwitchToIdle on AddSuperState or SevToAttackEndEnd, and moves on to
        // Attck2 on SevToReadyRunEnd.
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_AddSuperState, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_SevToAttackEndEnd, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_SevToReadyRunEnd, (int)SM_State.EM_State_Attck2);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_TriggerOff, (int)SM_State.EM_State_Ready);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attack, (int)EM_SMEvent.EM_Event_Skill, (int)SM_State.EM_State_Skill);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_TriggerOff, (int)SM_State.EM_State_Ready);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_SevToAttackEndEnd, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        // The return from Attck2 to Attack uses the negative form, on the same event that moved
        // Attack into Attck2.
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_SevToReadyRunEnd, (int)SM_State.EM_State_Attack);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Attck2, (int)EM_SMEvent.EM_Event_Skill, (int)SM_State.EM_State_Skill);
        // TriggerOn from SwitchToIdle goes straight back to Attack and skips Ready.
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_TriggerOn, (int)SM_State.EM_State_Attack);
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_TriggerOff, (int)SM_State.EM_State_Ready);
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Trigger, (int)SM_State.EM_State_Ready);
        // Stop here lands in Ready, not Idle. A second Stop from Ready reaches Idle.
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_Ready);
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        // Ready enters Attack on AddSuperState or TriggerOn, the same two events that send Attack
        // or Attck2 onward.
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_AddSuperState, (int)SM_State.EM_State_Attack);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_TriggerOn, (int)SM_State.EM_State_Attack);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_Idle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_SevToReadyRunEnd, (int)SM_State.EM_State_Attck2);
        // Skill falls back to Attck2 when the skill ends or on SevToReadyRunEnd.
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_SkillEnd, (int)SM_State.EM_State_Attck2);
        installer.InstallStateSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_SevToAttackEndEnd, (int)SM_State.EM_State_SwitchToIdle);
        // Skill leaves for SwitchToIdle through the negative form of its own event.
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_Skill, (int)EM_SMEvent.EM_Event_Skill, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_Dead, (int)SM_State.EM_State_Dead);
        // MoveDash has no Stop row. Apart from Dead and Hit, its only exit is this negative
        // switcher on StartMove2Pos.
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit);
    }
}
