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
        // What the formation sends itself goes on to every unit (DoFlag_CombineChildren); what its
        // units send it stays with the formation.
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_FindTarget, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_Crash, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_Formation, SMOwner_Tree.DoFlag.DoFlag_CombineChildren);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_SeekingEnemy, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_AttackFind, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_SeekingForceEnemy, SMOwner_Tree.DoFlag.DoFlag_Null);
        installer.InstallGlobalMsgTreeHandler((int)EM_AIMsg.EM_AIMsg_ForceStaryFormation, SMOwner_Tree.DoFlag.DoFlag_Null);

        int nMoveToEnemy = (int)EM_AIState.EM_AIS_MoveToEnemy;
        int nLooking = (int)EM_AIState.EM_AIS_FormationLooking;
        int nRun = (int)EM_AIState.EM_AIS_FormationRun;
        int nAtkRun = (int)EM_AIState.EM_AIS_FormationAtkRun;
        int nSkillRun = (int)EM_AIState.EM_AIS_FormationSkillRun;
        int nCrash = (int)EM_AIState.EM_AIS_Crash;
        int nNeedDestroy = (int)EM_AIState.EM_AIS_NeedDestroy;

        // The battle's start sends every formation after the enemy.
        installer.InstallStateTreeSwitcher((int)EM_AIState.EM_AIS_Initialize, (int)EM_AIFact.EM_AIF_Start, nMoveToEnemy);

        // A formation whose units have all fallen crashes, whatever it does; one that sees no
        // standing enemy formation has won (NeedDestroy records the result).
        foreach (int nState in new int[] { nMoveToEnemy, nLooking, nRun, nAtkRun, nSkillRun })
        {
            installer.InstallStateTreeSwitcher(nState, (int)EM_AIFact.EM_AIF_Crash, nCrash);
        }
        foreach (int nState in new int[] { nMoveToEnemy, nLooking })
        {
            installer.InstallStateTreeSwitcher(nState, (int)EM_AIFact.EM_AIF_WonFight, nNeedDestroy);
            installer.InstallStateTreeSwitcher(nState, (int)EM_AIFact.EM_AIF_SeesEnemy, nNeedDestroy, false);
        }

        // MoveToEnemy holds until a target formation is locked; FormationLooking sends the units at
        // it, until it falls.
        installer.InstallStateTreeSwitcher(nMoveToEnemy, (int)EM_AIFact.EM_AIF_CurStateFinished, nLooking);
        installer.InstallStateTreeSwitcher(nLooking, (int)EM_AIFact.EM_AIF_InvalidTarget, nMoveToEnemy);

        // A gathered skill (CFormation.StartFormation) re-forms the units, then dashes or casts once
        // all stand; the formation goes back to its target when its units are released.
        installer.InstallStateTreeSwitcher(nRun, (int)EM_AIFact.EM_AIF_ForceFormation_Event_FormationDash, nAtkRun);
        installer.InstallStateTreeSwitcher(nRun, (int)EM_AIFact.EM_AIF_ForceFormation_Event_FormationSkill, nSkillRun);
        installer.InstallStateTreeSwitcher(nRun, (int)EM_AIFact.EM_AIF_StateTimeOut, nLooking);
        foreach (int nState in new int[] { nRun, nAtkRun, nSkillRun })
        {
            installer.InstallStateTreeSwitcher(nState, (int)EM_AIFact.EM_AIF_ForceFormation, nLooking, false);
        }
    }
}
