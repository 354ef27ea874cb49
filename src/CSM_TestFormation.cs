using UnityEngine;

/// <summary>
/// State machine for a formation. Its owner must be an SMOwner_Tree.
/// </summary>
public class CSM_TestFormation : StateMachine
{
    public CSM_TestFormation(SMOwner_Tree owner,EM_SMType smType) :
        base(owner,smType)
    {
    }

    protected override void Install(CSMInstaller installer)
    {
        // These six global events pass DoFlag_CombineChildren. Stop and RemoveMe below pass
        // DoFlag_Null.
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_SevToReadyRunEnd, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_SevToAttackEndEnd, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_Newborn, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_Hit, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_Dead, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_AddSuperState, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.EM_Event_Stop, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallGlobalMsgTreeHandler((int)EM_SMEvent.SM_Event_RemoveMe, SMOwner_Tree.DoFlag.DoFlag_Null);

        // Tree switchers take (from, event, to, bool, flag), and every row here passes true with
        // DoFlag_Null. Charge takes the role Attack has in the soldier machine. No Dead
        // transitions are wired, so Dead is handled only globally.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Move, (int)EM_SMEvent.EM_Event_MoveEnd, (int)SM_State.EM_State_Idle, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // Disband can be reached from Idle, Charge and MoveDash only.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Disband, (int)SM_State.EM_State_Disband, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Trigger, (int)SM_State.EM_State_Ready, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Idle, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Charge, (int)EM_SMEvent.EM_Event_Disband, (int)SM_State.EM_State_Disband, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Charge, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // Charge ends on SevToAttackEndEnd, the same way Attack does for a single unit.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Charge, (int)EM_SMEvent.EM_Event_SevToAttackEndEnd, (int)SM_State.EM_State_SwitchToIdle, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_TriggerOn, (int)SM_State.EM_State_Charge, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Trigger, (int)SM_State.EM_State_Ready, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_Ready, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_SwitchToIdle, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_AddSuperState, (int)SM_State.EM_State_Charge, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_TriggerOn, (int)SM_State.EM_State_Charge, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_Idle, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_Ready, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // MoveDash leaves on Stop as well as through the negative StartMove2Pos row.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_Disband, (int)SM_State.EM_State_Disband, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_Stop, (int)SM_State.EM_State_SwitchToIdle, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // This is not a tree switcher, so it takes no bool or flag.
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_StartMove2Pos, (int)SM_State.EM_State_SwitchToIdle);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // Hit is wired from both sub-dash states, so a hit during either one leaves it.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDashB, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDashA, (int)EM_SMEvent.EM_Event_Hit, (int)SM_State.EM_State_Hit, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        // DashA and DashB enter the sub-dash states. The negative rows below, on the same events,
        // lead back to MoveDash.
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_DashA, (int)SM_State.EM_State_MoveDashA, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateTreeSwitcher((int)SM_State.EM_State_MoveDash, (int)EM_SMEvent.EM_Event_DashB, (int)SM_State.EM_State_MoveDashB, true, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_MoveDashB, (int)EM_SMEvent.EM_Event_DashB, (int)SM_State.EM_State_MoveDash);
        installer.InstallStateNegativeSwitcher((int)SM_State.EM_State_MoveDashA, (int)EM_SMEvent.EM_Event_DashA, (int)SM_State.EM_State_MoveDash);
    }
}
