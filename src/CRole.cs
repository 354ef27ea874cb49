/*
 * Models one battle unit, either a hero or a soldier, driven by a state machine (SMEngine) through
 * CheckFact, OnStateEnter, OnStateUpdate, OnStateExit and ProcMsg. Enmity entries and incoming
 * messages propose a target through ChgTargetRole; the Await state promotes it to m_targetRole;
 * Charge moves toward it; Attack arms m_atkTimer, which fires AttackTarget, and SkillOver or
 * ReadyNextAttack re-arms it. Update applies pending animation changes, steps movement, fires due
 * attacks, detects death and then ticks the state machine. Enmity is kept in mirrored pairs: this
 * role's m_enmityList entry for a target matches the target's m_enmityRevertList entry for this
 * role, which lets a dying role reach every role that holds enmity toward it. Damage paths clamp
 * the amount to the HP range and subtract it from both the role and its CurrentGroup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CRole : IMovableObj, ISMUser
{
    /// <summary>
    /// Target this role is currently engaging; m_nextTargetRole holds a proposed replacement that
    /// the Await state promotes.
    /// </summary>
    protected CRole m_targetRole;
    protected CRole m_nextTargetRole;
    /// <summary>
    /// Assign through SetMyFormation so the old and new formations' rosters stay in step; CheckFact
    /// reads its state machine without a null check, so it must be set before facts are evaluated.
    /// </summary>
    public CFormation m_myFormation;
    protected CFormation m_targetFmt;
    /// <summary>
    /// Speed multiplier passed to MoveToForce on entering either force-move state, stored together
    /// with vForceMoveTarget by SetMoveForce.
    /// </summary>
    public float fForceMoveLerp;
    /// <summary>
    /// While true, BeAttacked applies no HP loss but still adds enmity and records melee attackers;
    /// set on entering the role force-move state and cleared on leaving it.
    /// </summary>
    public bool bInvisible;
    /// <summary>
    /// Once set, the EnemyAtk fact is true only while patrolling and PatrolReadyAtk is always
    /// false.
    /// </summary>
    public bool bWinOver;
    public int nBeTargeted;
    /// <summary>
    /// Distance covered since the last MoveTo or MoveToForce; Move ends the trip when it reaches
    /// m_fMoveDistance, the straight-line length measured at the start.
    /// </summary>
    private float m_avgMoveDis;
    private float m_fMoveDistance;
    /// <summary>
    /// One-shot request consumed by Update, which mirrors the x scale once and clears it.
    /// </summary>
    private bool m_chgFwd;
    /// <summary>
    /// Current patrol waypoint around the target: one of the four compass points, or AtkPath for a
    /// reserved attack slot beside it.
    /// </summary>
    protected EM_Patrol m_emCurPatrol;
    /// <summary>
    /// Set by OnPatrolAtkOver on reaching the attack slot and reported by the PatrolReadyAtk fact;
    /// cleared on entering and leaving Patrol.
    /// </summary>
    protected bool m_bPatrolAtk;
    /// <summary>
    /// Set once by Update when HP first drops to zero or below; IsAtkable refuses dead roles on
    /// either side.
    /// </summary>
    private bool m_isDead;
    /// <summary>
    /// Both are set by PlayForceAtkAni; m_bPlayingAtk is cleared again by the ForceAtkOver
    /// animation callback.
    /// </summary>
    public bool m_bForceAtk;
    public bool m_bPlayingAtk;
    /// <summary>
    /// While true, ForceFormation reports true, StateTimeOut, SeesEnemy and InvalidTarget report
    /// false, and the Await update does nothing; leaving either force-move state clears it.
    /// </summary>
    public bool bForceFormation;
    private bool m_bIsHero;
    public int m_nID;
    public int m_nTBLID;
    /// <summary>
    /// Dirty flag raised by the RoleState setter when the value differs from the last one set;
    /// Update consumes it by calling ChgState.
    /// </summary>
    protected bool m_bStateChg;
    /// <summary>
    /// The setter writes this together with m_emRoleState, so the two match after every property
    /// set; writing the field directly bypasses change detection.
    /// </summary>
    protected CRoleManager.EM_RoleState m_emLastRoleState;
    /// <summary>
    /// m_bMove drives Move for ordinary trips, m_bForceMove for forced trips, m_bForceFoward pins
    /// the facing to the side's default, and m_bRMSMove marks movement handed to CMoveSimMgr.
    /// </summary>
    protected bool m_bMove;
    protected bool m_bForceMove;
    protected bool m_bForceFoward;
    protected bool m_bRMSMove;
    /// <summary>
    /// Raised once the Dead or Retreat timeout has run out; polled through IsNeedRemove.
    /// </summary>
    protected bool m_isNeedRemove;
    protected CRoleManager.EM_RoleType m_emRoleType;
    protected CTBLInfo.EM_CharType m_emRoleSecondType;
    protected EM_AttackType m_emAttackType;
    protected float m_fMaxHP;
    /// <summary>
    /// Cap on m_listAttacker (2 for heroes, a table value for soldiers) and the modulus used to
    /// pick an AtkPath slot.
    /// </summary>
    protected int m_nBeAtkNum;
    protected float m_fHP;
    protected float m_fAttack;
    protected float m_fDef;
    protected float m_fMoveSpeed;
    /// <summary>
    /// Multiplies MoveSpeed in every Move step; 1.5 while patrolling, the force lerp during
    /// MoveToForce, and back to 1 after OnForceMoveOver.
    /// </summary>
    public float nMoveSpeedAcce = 1f;
    /// <summary>
    /// Exposed as MoveAcceLerp; 1 while dashing and reset to 0 by EnemyAtk, patrol entry, charge
    /// exit and forced attack animations.
    /// </summary>
    protected float m_fMoveAcce;
    protected float m_fAttackDistance;
    /// <summary>
    /// Stored in seconds; ReadyNextAttack converts it to milliseconds.
    /// </summary>
    protected float m_fAttackInterval;
    protected float m_fSight;
    protected int[] m_arrSkills;
    protected float m_fBodySize;
    protected int m_nSummonID;
    protected int m_nSummonNum;
    /// <summary>
    /// Special skill used during Charge in place of a dash when its cooldown is over; 0 or below
    /// disables it.
    /// </summary>
    protected int m_nSpecialSkillID;
    protected float m_fSpecialSkillDis;
    /// <summary>
    /// Enables the charge-state dash toward a target within 200 units.
    /// </summary>
    protected bool m_bDash;
    protected bool m_bZoom;
    protected CRole m_Hero;
    /// <summary>
    /// m_forward is the facing set by CheckForward; m_lastFwd is the previous step's direction,
    /// which Move compares against to detect overshooting the destination.
    /// </summary>
    private Vector3 m_forward = Vector3.zero;
    private Vector3 m_lastFwd = Vector3.zero;
    /// <summary>
    /// Invoked from OnDead after HP reaches zero.
    /// </summary>
    public DLG_OnDead m_dlgOnDead;
    /// <summary>
    /// Called by StopRoleMove when either kind of movement ends; MoveTo and MoveToForce replace it
    /// each time.
    /// </summary>
    public DLG_OnMoveOver m_dlgOnMoveOver;
    private CTBLInfo.ST_CharInfo m_pCharInfo;
    public CSkillAni m_pCurSkillAni;
    public int[] m_arrSpeak;
    /// <summary>
    /// Base distance of patrol waypoints from the target, jittered by up to 8 units either way.
    /// </summary>
    protected float m_fPatrolRange = 40f;
    /// <summary>
    /// Countdown in seconds for SkillRefresh, reset to 5 each time it fires.
    /// </summary>
    private float fTempSkill = 5f;
    /// <summary>
    /// Cleared on entering the formation force-move state and restored on leaving it.
    /// </summary>
    public bool bCheckSkill = true;
    /// <summary>
    /// Side flag: IsAtkable only allows targets on the other side, and at rest a red role gets a
    /// negative x scale while the other side gets a positive one.
    /// </summary>
    public bool m_isRed = true;
    /// <summary>
    /// Set when a melee hit is recorded by BeAttacked; cleared on entering Move and leaving Attack;
    /// reported by the BeAtk fact.
    /// </summary>
    protected bool m_isBeAtk;
    /// <summary>
    /// Gates the attack timer in Update; set on entering Attack, cleared on leaving it and when a
    /// hit takes HP to zero.
    /// </summary>
    protected bool m_isAttacking;
    protected Vector3 m_vTarget = Vector3.zero;
    protected CRoleManager.EM_RoleState m_emRoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
    protected bool m_bMoveAble = true;
    /// <summary>
    /// Multiplies incoming damage before rounding on every damage path.
    /// </summary>
    protected float m_fDamageRate = 1f;
    /// <summary>
    /// Enmity this role holds toward others; m_enmityRevertList mirrors the enmity others hold
    /// toward this role.
    /// </summary>
    public EnmityList m_enmityList = new EnmityList();
    public EnmityList m_enmityRevertList = new EnmityList();
    /// <summary>
    /// Animation names; m_strAtk has one entry for heroes and two for soldiers, and PlayAttackAni
    /// picks one at random.
    /// </summary>
    protected string m_strIdle = string.Empty;
    protected string m_strWalk = string.Empty;
    protected string m_strRun = string.Empty;
    protected string[] m_strAtk = new string[1] { string.Empty };
    protected string m_strDie = string.Empty;
    protected string m_strAtk_Range = string.Empty;
    public CRoleHPBar objHPBar;
    /// <summary>
    /// Delay until the next automatic attack; Update fires AttackTarget when it times out during
    /// Attack.
    /// </summary>
    public CGameTimeout m_atkTimer = new CGameTimeout();
    /// <summary>
    /// Melee roles currently attacking this one, without duplicates and never more than
    /// m_nBeAtkNum.
    /// </summary>
    private List<CRole> m_listAttacker = new List<CRole>();
    /// <summary>
    /// Up shares the value of Start (0), so values 0 to 3 are the four compass waypoints, End (4)
    /// is the modulus for cycling, and AtkPath lies past End so random picks never yield it.
    /// </summary>
    public enum EM_Patrol
    {
        EM_Patrol_Start,
        EM_Patrol_Up = EM_Patrol_Start,
        EM_Patrol_Right,
        EM_Patrol_Down,
        EM_Patrol_Left,
        EM_Patrol_End,
        EM_Patrol_AtkPath
    }

    public enum EM_ACTIONEFFECT
    {
        EM_ACTIONEFFECT_Run,
    }

    public delegate void DLG_OnDead(CRole role);
    public delegate void DLG_OnMoveOver(Vector3 finalPos);
    protected enum EM_AttackType
    {
        EM_AttackType_Melee,
        EM_AttackType_LongRange
    }

    /// <summary>
    /// Action effects are created lazily on the first ShowActionEffect call and reused afterwards.
    /// </summary>
    private Dictionary<EM_ACTIONEFFECT, GameObject> m_dicActionEffect = new Dictionary<EM_ACTIONEFFECT, GameObject>();

    /// <summary>
    /// Uses the hero's current soldier table id for the soldier branch of InitInfo.
    /// </summary>
    public CRole(CCharactorBaseData pHero, bool bRed, bool bHero)
    {
        InitInfo(pHero, pHero.nCurSoldier, bRed, bHero);
    }

    public CRole(CCharactorBaseData pHero, int nSoldierTBID, bool bRed, bool bHero)
    {
        InitInfo(pHero, nSoldierTBID, bRed, bHero);
    }

    /// <summary>
    /// Vertical tolerance for IsInLine and the y offset of AtkPath slots 2 and 3.
    /// </summary>
    public static float fLineLerp = 6f;
    /// <summary>
    /// Leaves the old formation before joining the new one; passing the current formation does
    /// nothing, so a role is never recruited twice in a row.
    /// </summary>
    public void SetMyFormation(CFormation myFmt)
    {
        if (m_myFormation != myFmt)
        {
            if (m_myFormation != null)
                m_myFormation.ReductRole(this);

            m_myFormation = myFmt;

            if (m_myFormation != null)
                m_myFormation.RecruitRole(this);
        }
    }

    /// <summary>
    /// Ignores the role's own formation, so it can never be set as the target.
    /// </summary>
    public void SetTargetFormation(CFormation fmt)
    {
        if (m_myFormation == fmt)
        {
            return;
        }

        m_targetFmt = fmt;
    }

    public CFormation GetMyFormation()
    {
        return m_myFormation;
    }

    public CRole GetTargetRole()
    {
        return m_targetRole;
    }

    public CFormation GetTargetFormation()
    {
        return m_targetFmt;
    }

    /// <summary>
    /// Sorts enmity, then returns the first attackable soldier it meets; heroes are kept only while
    /// no soldier has been found, each later hero replacing the previous one. Example: [heroA,
    /// heroB] gives heroB, and [heroA, soldierX] gives soldierX.
    /// </summary>
    private CRole SelectEnemyFromSortedEnmityList()
    {
        CRole newTarget = null;
        m_enmityList.SortEnmity();

        foreach (Enmity eny in m_enmityList)
        {
            if (IsAtkable(eny.Role))
            {
                if (eny.Role.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                {
                    newTarget = eny.Role;
                    break;
                }
                else if (eny.Role.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                {
                    if (newTarget == null || newTarget.RoleType != CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                    {
                        newTarget = eny.Role;
                    }
                }
            }
        }
        return newTarget;
    }

    /// <summary>
    /// Answers the state machine's conditions by fact id; any fact not handled, or a case that
    /// reaches its break, yields false.
    /// </summary>
    public bool CheckFact(int nFact)
    {
        EM_AIFact eFact = (EM_AIFact)nFact;
        switch (eFact)
        {
            case EM_AIFact.EM_AIF_ForceFormation:
                {
                    return bForceFormation;
                }
                break;
            case EM_AIFact.EM_AIF_CurStateFinished:
                {
                    return SMEngine.StateFinish;
                }
                break;
            case EM_AIFact.EM_AIF_StateTimeOut:
                {
                    if (bForceFormation)
                    {
                        return false;
                    }
                    return SMEngine.StateTimeout.IsTimeOut();
                }
                break;
            // Suppressed during forced formation moves; otherwise true when any enmity exists or
            // the own formation can attack the target formation.
            case EM_AIFact.EM_AIF_SeesEnemy:
                {
                    if (bForceFormation || m_myFormation.SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove)
                    {
                        return false;
                    }

                    if (GetEnmitySize() != 0)
                    {
                        return true;
                    }

                    if (m_myFormation.IsAtkable(m_targetFmt))
                    {
                        return true;
                    }
                }
                break;
            // True only when a pending target exists, differs from the current one, and is
            // attackable.
            case EM_AIFact.EM_AIF_ChgEnemy:
                {
                    if (m_nextTargetRole != null && m_nextTargetRole != m_targetRole && IsAtkable(m_nextTargetRole))
                    {
                        return true;
                    }
                }
                break;
            case EM_AIFact.EM_AIF_LockEnemy:
                {
                    return m_targetRole != null && IsAtkable(m_targetRole);
                }
                break;
            // Suppressed during forced formation moves; otherwise true when the current target is
            // null, on the same side or dead.
            case EM_AIFact.EM_AIF_InvalidTarget:
                {
                    if (bForceFormation || m_myFormation.SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove)
                    {
                        return false;
                    }

                    if (!IsAtkable(m_targetRole))
                    {
                        return true;
                    }
                }
                break;
            // Long range: distance minus target body must not exceed own range (120 - 20 = 100 ≤
            // 100 is in range). Melee locked by CheckTargetRoleAtk: in range only once already
            // attacking. Otherwise the units must share a row, and the smaller range is compared.
            case EM_AIFact.EM_AIF_InAtkRange:
                {
                    if (IsAtkable(m_targetRole))
                    {
                        if (CTBLInfo.IsLongRange(RoleSecondType))
                        {
                            float distance = (ObjRole.transform.localPosition - m_targetRole.ObjRole.transform.localPosition).magnitude;
                            float offset = distance - m_targetRole.BodySize;
                            if (offset <= AtkDistance)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (CheckTargetRoleAtk())
                            {
                                if (SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_FormationState_Attack)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (m_targetRole.RoleSecondType == CTBLInfo.EM_CharType.EM_CharType_Catapult)
                                {
                                    // Catapults allow only a third of their body size as vertical
                                    // tolerance and subtract their full body size from the
                                    // distance.
                                    if (IsInLine(m_targetRole, m_targetRole.BodySize / 3f))
                                    {
                                        float distance = (ObjRole.transform.localPosition - m_targetRole.ObjRole.transform.localPosition).magnitude;
                                        float threshold = m_targetRole.BodySize;
                                        float atk = Mathf.Min(AtkDistance, m_targetRole.AtkDistance);
                                        float offset = distance - threshold;
                                        if (offset <= atk)
                                        {
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Example: distance 50, bodies 30 and 20, ranges 25 and 40
                                    // give 50 - 20 = 30 > 25, so not yet in range.
                                    if (IsInLine(m_targetRole))
                                    {
                                        float distance = (ObjRole.transform.localPosition - m_targetRole.ObjRole.transform.localPosition).magnitude;
                                        float body = Mathf.Min(BodySize, m_targetRole.BodySize);
                                        float atk = Mathf.Min(AtkDistance, m_targetRole.AtkDistance);
                                        float offset = distance - body;
                                        if (offset <= atk)
                                        {
                                            return true;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                break;
            case EM_AIFact.EM_AIF_BeAtk:
                {
                    return m_isBeAtk;
                }
                break;
            case EM_AIFact.EM_AIF_Dead:
                {
                    return IsDead();
                }
                break;
            case EM_AIFact.EM_AIF_WonFight:
                {
                    return bWinOver;
                }
                break;
            // After a win only patrolling counts; otherwise a CheckTargetRoleAtk hit also zeroes
            // the move acceleration as a side effect.
            case EM_AIFact.EM_AIF_EnemyAtk:
                {
                    if (bWinOver)
                    {
                        if (SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_RoleState_Patrol)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (CheckTargetRoleAtk())
                    {
                        m_fMoveAcce = 0f;
                        return true;
                    }
                }
                break;
            case EM_AIFact.EM_AIF_PatrolReadyAtk:
                {
                    if (bWinOver)
                    {
                        return false;
                    }

                    return m_bPatrolAtk;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Per-tick work of the role's own states; Charge runs its body only when the state timeout
    /// signals the next interval.
    /// </summary>
    public void OnStateUpdate(int nState)
    {
        switch ((CStateDefine.E_SoldierFormationState)nState)
        {
            case CStateDefine.E_SoldierFormationState.E_FormationState_Charge:
                {
                    if (!SMEngine.StateTimeout.ToNextTime())
                    {
                        return;
                    }

                    bool bUseAtk = true;
                    // 使用技能
                    if (m_nSpecialSkillID > 0 && IsAtkable(m_targetRole) && CFight.Instance.isSkillCDOver(this, m_nSpecialSkillID))
                    {
                        // The special skill is looked up at level 1 and replaces the dash for this
                        // tick.
                        var skillInfo = CTBLInfo.Inst.GetSkillInfo(m_nSpecialSkillID, 1);
                        CFight.Instance.UseSkill(this, skillInfo, m_targetRole);
                        bUseAtk = false;
                    }

                    // 冲锋
                    if (m_bDash && m_targetRole != null && RoleState != CRoleManager.EM_RoleState.EM_RoleState_Run && bUseAtk)
                    {
                        // Dash only when the target is within 200 units in local space; Run state
                        // plays the run animation, and m_fMoveAcce of 1 is exposed through
                        // MoveAcceLerp.
                        var realDis = ObjRole.transform.localPosition - m_targetRole.ObjRole.transform.localPosition;
                        if (realDis.magnitude <= 200)
                        {
                            if (!IsActionEffectShow(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run))
                            {
                                ShowActionEffect(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, true);
                            }
                            RoleState = CRoleManager.EM_RoleState.EM_RoleState_Run;
                            m_fMoveAcce = 1;
                        }
                    }


                    // Targets beyond Sight, measured with world positions, lose their enmity
                    // entry; with no target role, every member of the target formation is checked.
                    if (m_targetRole != null)
                    {
                        var dis = m_targetRole.ObjRole.transform.position - ObjRole.transform.position;
                        if (dis.magnitude <= Sight)
                        {

                        }
                        else
                        {
                            if (GetEnmity(m_targetRole) != null)
                            {
                                RemoveEnmity(m_targetRole);
                            }
                        }
                    }
                    else if (m_targetFmt != null)
                    {
                        foreach (CRole hrole in m_targetFmt)
                        {
                            var dis = hrole.ObjRole.transform.position - ObjRole.transform.position;
                            if (dis.magnitude <= Sight)
                            {

                            }
                            else
                            {
                                if (GetEnmity(hrole) != null)
                                {
                                    RemoveEnmity(hrole);
                                }
                            }
                        }
                    }
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Await:
                {
                    if (bForceFormation)
                    {
                        return;
                    }

                    // Once the target formation can't be attacked, the role drops it and reports
                    // the loss to its parent state machine.
                    if (!m_myFormation.IsAtkable(m_targetFmt))
                    {
                        SetTargetFormation(null);
                        SMEngine.SendMsgToFather((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_LoseTarget, 0, this);
                        return;
                    }

                    // 切换目标
                    if (m_nextTargetRole != null && m_nextTargetRole != m_targetRole)
                    {
                        // Promoting a pending target first releases this role's attacker slot on
                        // the old target.
                        if (m_targetRole != null)
                        {
                            m_targetRole.RemoveAttacker(this);
                        }

                        m_targetRole = m_nextTargetRole;
                        m_nextTargetRole = null;
                    }

                    // Only searches when the current target is invalid; a valid target finishes
                    // the state instead.
                    if (!IsAtkable(m_targetRole))
                    {
                        // 选择新目标
                        CRole newTarget = null;
                        if (RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
                        {
                            if (IsAtkable(m_targetFmt.GetHero()))
                            {
                                newTarget = m_targetFmt.GetHero();
                            }
                            else if (!IsAtkable(newTarget))
                            {
                                newTarget = m_targetFmt.GetSortedRole(this, true);
                            }

                        }
                        else if (RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                        {
                            if (!IsAtkable(newTarget))
                            {
                                newTarget = m_targetFmt.GetSortedRole(this, true);
                            }
                        }

                        // A non-forced change only stores the pending target, so the switch itself
                        // happens on the next Await update through the promotion above.
                        if (IsAtkable(newTarget))
                        {
                            ChgTargetRole(newTarget, false);
                        }
                    }
                    else
                    {
                        SMEngine.StateFinish = true;
                    }
                }
                break;
            // Once the timeout started on entry (1000 ms for Dead, 200 ms for Retreat) runs out,
            // the machine is flagged for destruction and the role for removal.
            case CStateDefine.E_SoldierFormationState.E_FormationState_Dead:
            case CStateDefine.E_SoldierFormationState.E_FormationState_Retreat:
                {
                    if (SMEngine.StateTimeout.TimeOver())
                    {
                        SMEngine.SetNeedDestroy();
                        m_isNeedRemove = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Entry actions per state; the timeouts started here pace OnStateUpdate and the StateTimeOut
    /// fact.
    /// </summary>
    public void OnStateEnter(int nState)
    {
        switch ((CStateDefine.E_SoldierFormationState)nState)
        {
            case CStateDefine.E_SoldierFormationState.E_FormationState_Arrive:
                {
                    SMEngine.StateTimeout.Startup(500);
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_RoleState_Move:
                {
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
                    m_bMove = false;
                    m_isBeAtk = false;
                }
                break;
            // A long-range role already within range stays put; otherwise any current walk is
            // stopped and the move is handed to CMoveSimMgr with SM_OnMoveOver finishing the state
            // on arrival.
            case CStateDefine.E_SoldierFormationState.E_FormationState_Charge:
                {
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;

                    SMEngine.StateTimeout.Startup(500);
                    bool isMove = true;
                    if (IsAtkable(m_targetRole))
                    {
                        if (CTBLInfo.IsLongRange(RoleSecondType))
                        {
                            float distance = (ObjRole.transform.localPosition - m_targetRole.ObjRole.transform.localPosition).magnitude;
                            float offset = distance - m_targetRole.BodySize;
                            if (offset <= AtkDistance)
                            {
                                isMove = false;
                            }
                        }
                    }
                    if (isMove)
                    {
                        if (m_targetRole != null)
                        {
                            StopRoleMove();
                            var moveType = MoveToRole(m_targetRole, SM_OnMoveOver);
                            // A Null result means no move could be planned, so the target is
                            // dropped at once and the state finishes.
                            if (moveType == CMoveSimulation.EM_Type.EM_Type_Null)
                            {
                                ChgTargetRole(null, true);
                                SMEngine.StateFinish = true;
                            }
                            else if (moveType == CMoveSimulation.EM_Type.EM_Type_Pair)
                            {
                                m_targetRole.ChgTargetRole(this, true);
                            }
                        }
                    }
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Attack:
                {
                    // The hit sound follows the formation's soldier type, not this role's, and
                    // types not listed play nothing.
                    StopMove();
                    switch (GetMyFormation().GetSoldierType())
                    {
                        // 剑手打击
                        case CTBLInfo.EM_CharType.EM_CharType_Saber:
                            CSGMediaPlayer.Instance.PlayEffectHit(CSGMediaPlayer.Layer.HitBegin,
                                CSGMediaPlayer.AudioID.Hit_Saber);
                            break;
                        case CTBLInfo.EM_CharType.EM_CharType_Rider:
                            CSGMediaPlayer.Instance.PlayEffectHit(CSGMediaPlayer.Layer.Hit_Rider,
                                CSGMediaPlayer.AudioID.Hit_Rider);
                            break;
                        case CTBLInfo.EM_CharType.EM_CharType_Lancer:
                            CSGMediaPlayer.Instance.PlayEffectHit(CSGMediaPlayer.Layer.Hit_Lancer,
                                CSGMediaPlayer.AudioID.Hit_Lancer);
                            break;
                        case CTBLInfo.EM_CharType.EM_CharType_Archar:
                            CSGMediaPlayer.Instance.PlayEffectHit(CSGMediaPlayer.Layer.Hit_Archar,
                                CSGMediaPlayer.AudioID.Hit_Archar);
                            break;
                    }
                    m_isAttacking = true;
                    // The first attack waits 500 ms; later ones use the attack interval.
                    ReadyNextAttack(true);
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Attack;
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Chase:
                {
                    SMEngine.StateTimeout.Startup(100);
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Await:
                {
                    SMEngine.StateTimeout.Startup(500);
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Retreat:
                {
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
                    SMEngine.StateTimeout.Startup(200);
                    ClearEnmity();
                }
                break;
            // NotifyDead must run before ClearEnmity, because it walks a copy of
            // m_enmityRevertList to reach the roles that hold enmity toward this one.
            case CStateDefine.E_SoldierFormationState.E_FormationState_Dead:
                {
                    SMEngine.StateTimeout.Startup(1000);
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Dead;
                    StopMove();
                    NotifyDead();
                    ClearEnmity();
                    // The parent is told of the death only when a state machine is attached.
                    if (SMEngine != null)
                    {
                        SMEngine.SendMsgToFather((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_RoleDeath, 0, this);
                    }
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove:
                {
                    // Stops any current move first so the forced move starts from a clean state;
                    // the role takes no damage while invisible.
                    StopMove();
                    MoveToForce(vForceMoveTarget, fForceMoveLerp);
                    bInvisible = true;
                    ClearEnmity();
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_ForceMove:
                {
                    MoveToForce(vForceMoveTarget, fForceMoveLerp);
                    bCheckSkill = false;
                    bMoveAble = false;
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_RoleState_Patrol:
                {
                    // Picks an attack slot when the target has room for another attacker,
                    // otherwise a random compass waypoint; if the target is not attackable, the
                    // previous waypoint is kept.
                    if (IsDead())
                    {
                        return;
                    }
                    m_bPatrolAtk = false;
                    if (IsAtkable(m_targetRole))
                    {
                        if (m_targetRole.GetAttackerCount() < m_targetRole.m_nBeAtkNum)
                        {
                            m_emCurPatrol = EM_Patrol.EM_Patrol_AtkPath;
                            m_targetRole.AddAttacker(this);
                        }
                        else
                        {
                            // The integer Random.Range excludes its upper bound, so this yields 0
                            // to 3, never End or AtkPath.
                            var index = UnityEngine.Random.Range((int)EM_Patrol.EM_Patrol_Start, (int)EM_Patrol.EM_Patrol_End);
                            m_emCurPatrol = (EM_Patrol)index;
                        }
                    }

                    // MovePatrol does nothing without a target role, and the zeroed acceleration
                    // is what MoveAcceLerp reports.
                    MovePatrol();
                    m_fMoveAcce = 0f;
                }
                break;
        }
    }

    public void OnStateExit(int nState)
    {
        switch ((CStateDefine.E_SoldierFormationState)nState)
        {
            // Passing the target lets StopMove break a paired simulated move on both sides.
            case CStateDefine.E_SoldierFormationState.E_FormationState_Charge:
                {
                    if (IsMoving())
                    {
                        m_fMoveAcce = 0f;
                        StopMove(m_targetRole);
                    }
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Attack:
                {
                    m_isBeAtk = false;
                    m_isAttacking = false;
                    // Clearing the timer stops pending attacks from firing after the state is
                    // left.
                    m_atkTimer.Clear();
                    RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;

                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_ForceMove:
            // a role's own forced move leaves as the formation's does: visible and free again
            case CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove:
                {
                    bForceFormation = false;
                    bInvisible = false;
                    bCheckSkill = true;
                    bMoveAble = true;
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_RoleState_Patrol:
                {
                    m_bPatrolAtk = false;
                    StopMove();
                }
                break;
        }
    }

    /// <summary>
    /// Dead roles ignore every message; formation-wide orders are accepted only when the parent
    /// machine sent them.
    /// </summary>
    public void ProcMsg(CSMMsg msg, int nState)
    {
        if (IsDead())
        {
            return;
        }

        switch ((CStateDefine.E_SoldierFormationState)msg.GetType())
        {
            case CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtk:
                {
                    if (CSMOwnerMgr.Inst().IsFatherMsg(msg, this))
                    {
                        SetTargetFormation((CFormation)msg.GetInfoAdd());
                        SMEngine.SetNextState((int)CStateDefine.E_SoldierFormationState.E_FormationState_Await);
                    }


                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Event_RoleAtk:
                {
                    // Any sender may propose a target; it only becomes pending here.
                    CRole targetRole = (CRole)msg.GetInfoAdd();
                    ChgTargetRole(targetRole, false);
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Event_LostFormation:
                {
                    if (CSMOwnerMgr.Inst().IsFatherMsg(msg, this))
                    {
                        // A dead role ignores the loss; any other role drops its target and enmity
                        // and retreats.
                        if (SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_FormationState_Dead)
                        {
                            return;
                        }
                        else
                        {
                            SetTargetFormation(null);
                            ClearEnmity();
                            SMEngine.SetNextState((int)CStateDefine.E_SoldierFormationState.E_FormationState_Retreat);
                        }
                    }
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Event_ReSetFormation:
                {
                    var fmt = (CFormation)msg.GetInfoAdd();
                    SetTargetFormation(fmt);
                }
                break;
            case CStateDefine.E_SoldierFormationState.E_FormationState_Event_FormationAtkAll:
                {
                    // Sends the role into its own forced move toward vForceMoveTarget.
                    SMEngine.SetNextState((int)CStateDefine.E_SoldierFormationState.E_RoleState_ForceMove);
                }
                break;
        }
    }

    /// <summary>
    /// Called by a dying role on each role that held enmity toward it; a non-forced
    /// ChgTargetRole(null) changes no field, so the dead target is replaced later when Await finds
    /// IsAtkable rejecting it.
    /// </summary>
    private void OnEnmityTargetDead(CRole role)
    {
        if (m_targetRole == role)
        {
            ChgTargetRole(null);
        }
    }

    /// <summary>
    /// Called by a dying role on its own target; frees the attacker slot it held there.
    /// </summary>
    void OnTargetDead(CRole role)
    {
        RemoveAttacker(role);


        if (m_targetRole == role)
        {
            ChgTargetRole(null);
        }
    }

    /// <summary>
    /// Forced: switches at once, releases the attacker slot on the old target and clears any
    /// pending target. Otherwise stores the pending target and adds 1 enmity; it returns false only
    /// when newTarget equals the current pending target.
    /// </summary>
    private bool ChgTargetRole(CRole newTarget, bool forced = false)
    {
        if (forced)
        {
            if (m_targetRole != null)
            {
                m_targetRole.RemoveAttacker(this);
            }

            m_targetRole = newTarget;
            m_nextTargetRole = null;

            return true;
        }

        if (newTarget == m_nextTargetRole)
        {
            return false;
        }

        if (newTarget != null)
        {
            m_nextTargetRole = newTarget;
            AddEnmity(m_nextTargetRole, 1);
        }

        return true;
    }

    /// <summary>
    /// Callback from the movement simulation; any arrival or interruption finishes the current
    /// state.
    /// </summary>
    private void SM_OnMoveOver(bool isArrive)
    {
        if (SMEngine != null)
        {
            SMEngine.StateFinish = true;
        }
    }

    /// <summary>
    /// Heroes combine the general table, final fight data and their current soldier entry; soldiers
    /// use the soldier table, stats carried on pHero, and animation names with a level and step
    /// suffix.
    /// </summary>
    void InitInfo(CCharactorBaseData pHero, int nSoldierTBID, bool bRed, bool bHero)
    {
        if (bHero)
        {
            // 初始化君主
            m_bIsHero = true;
            m_nID = pHero.nID;
            m_nTBLID = pHero.nTBLID;
            CTBLInfo.ST_General GeneralInfo = CTBLInfo.Inst.GetGeneralInfo(pHero.nTBLID);
            m_strIdle = GeneralInfo.strWalk;
            m_strWalk = GeneralInfo.strWalk;
            m_strRun = GeneralInfo.strRun;
            m_strAtk[0] = GeneralInfo.strAtk;
            m_strDie = GeneralInfo.strDie;
            m_strAtk_Range = GeneralInfo.strAtkRange;

            m_fBodySize = GeneralInfo.fBodySize;

            m_emRoleType = CRoleManager.EM_RoleType.EM_RoleType_Hero;
            m_arrSkills = pHero.m_listSkill.ToArray();
            m_arrSpeak = GeneralInfo.listSpeaks;
            // Heroes start at full final HP and accept at most two recorded attackers.
            m_fHP = pHero.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final);
            m_fMaxHP = m_fHP;
            m_nBeAtkNum = 2;
            m_fAttack = pHero.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final);
            m_fDef = pHero.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final);

            CTBLInfo.ST_Soldier stroop = CTBLInfo.Inst.GetSoliderInfoByID(pHero.nCurSoldier);
            m_fMoveSpeed = stroop.fMoveSpeed;
            m_bDash = stroop.bDash;
            m_nSpecialSkillID = stroop.nSpecialSkillID;
            m_fSpecialSkillDis = stroop.fSpecialSkillDis;
            // Long-range troops take their reach from the soldier table; other heroes from the
            // general table.
            if (CTBLInfo.IsLongRange(stroop.emType))
            {
                m_fAttackDistance = stroop.fAtkDistance;
            }
            else
            {
                m_fAttackDistance = GeneralInfo.fAtkDistance;
            }
            m_emRoleSecondType = stroop.emType;
            

            m_arrSkills = new int[pHero.m_listSkill.Count];
            for (int i = 0; i < pHero.m_listSkill.Count; ++i)
            {
                m_arrSkills[i] = pHero.m_listSkill[i];
            }
            // The last skill in the hero's list gets its table id replaced by the base attack for
            // the troop type.
            if (pHero.m_listSkill.Count > 0)
            {
                CSkillMgr.Instance.GetSkill(m_arrSkills[pHero.m_listSkill.Count - 1]).nTBID = CRoleManager.Instance.GetHeroBaseAttackID(m_emRoleSecondType);
            }



            m_fAttackInterval = GeneralInfo.fAtkInterval;
            m_fSight = GeneralInfo.fSight;

            if (CTBLInfo.IsLongRange(stroop.emType))
            {
                m_emAttackType = EM_AttackType.EM_AttackType_LongRange;
            }
            else
            {
                m_emAttackType = EM_AttackType.EM_AttackType_Melee;
            }
        }
        else
        {
            m_bIsHero = false;

            // 初始化兵种
            m_nTBLID = nSoldierTBID;
            // The animation table is looked up by the soldier's advanced type, not its basic type.
            CTBLInfo.ST_Soldier soldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(nSoldierTBID);
            CTBLInfo.ST_Animation aniInfo = CTBLInfo.Inst.GetAnimationByType(soldierInfo.emAdvancedType);
            string lv = string.Empty;
            // Example: animation level 2 and step type 1 give the suffix "_lv2_type1" on every
            // animation name.
            lv = "_lv" + soldierInfo.nAnimLev + "_type" + soldierInfo.nStepType;
            m_strIdle = aniInfo.strIdle + lv;
            m_strWalk = aniInfo.strMove + lv;
            m_strRun = aniInfo.strRun + lv;
            m_strAtk = new string[2];
            m_strAtk[0] = aniInfo.strAttack + lv;
            m_strAtk[1] = aniInfo.strAttack1 + lv;
            m_strDie = aniInfo.strDead + lv;
            m_fBodySize = soldierInfo.fBodySize;
            m_emRoleType = CRoleManager.EM_RoleType.EM_RoleType_Soldier;
            m_emRoleSecondType = soldierInfo.emType;
            // Skill ids come from a '|'-separated string; entries that don't parse become 0, so
            // "101|x" gives [101, 0].
            m_arrSkills = Array.ConvertAll((soldierInfo.strSkills).Split('|'), (str) => { int nSkillID = 0; int.TryParse(str, out nSkillID); return nSkillID; });
            m_fHP = pHero.nSoldierHp;
            m_fMaxHP = m_fHP;
            m_nBeAtkNum = soldierInfo.nBeAtkNum;
            m_fAttack = pHero.nSoldierAtk;
            m_fDef = pHero.nSoldierDef;
            m_fMoveSpeed = soldierInfo.fMoveSpeed;
            m_fAttackDistance = soldierInfo.fAtkDistance;
            m_fAttackInterval = soldierInfo.fAtkInterval;
            m_fSight = soldierInfo.fSight;
            m_emAttackType = EM_AttackType.EM_AttackType_Melee;
            m_nSummonID = soldierInfo.nSummonID;
            m_nSummonNum = soldierInfo.nSummonNum;
            m_bDash = soldierInfo.bDash;
        }

        // 初始化敌我
        m_isRed = bRed;
    }

    /// <summary>
    /// Reads and writes local position, the same space Move and the distance checks use.
    /// </summary>
    public Vector3 CurrentPosition
    {
        get
        {
            return ObjRole.transform.localPosition;
        }
        set
        {
            ObjRole.transform.localPosition = value;
        }
    }

    /// <summary>
    /// vForceMoveTarget is set by SetMoveForce and used when a force-move state is entered.
    /// </summary>
    public Vector3 vRelativeFormationPos { get; set; }
    public Vector3 vForceMoveTarget { get; set; }
    public int FormationIndex { get; set; }

    public CRoleManager.EM_RoleType RoleType
    {
        get
        {
            return m_emRoleType;
        }
    }

    public CTBLInfo.EM_CharType RoleSecondType
    {
        get
        {
            return m_emRoleSecondType;
        }
    }

    /// <summary>
    /// Changes are detected against the last value written, so setting the same state again raises
    /// no animation change.
    /// </summary>
    public CRoleManager.EM_RoleState RoleState
    {
        get
        {
            return m_emRoleState;
        }
        set
        {
            if (m_emLastRoleState != value)
            {
                m_bStateChg = true;
            }
            m_emRoleState = value;
            m_emLastRoleState = m_emRoleState;
        }
    }

    public GameObject ObjRole
    {
        get;
        set;
    }

    /// <summary>
    /// Writing through the property keeps the HP bar in step; every damage path uses it.
    /// </summary>
    public float HP
    {
        get
        {
            return m_fHP;
        }
        set
        {
            m_fHP = value;
            if (objHPBar != null)
            {
                objHPBar.SetCurHP(m_fHP);
            }
        }
    }

    public float Attack
    {
        get
        {
            return m_fAttack;
        }
        set
        {
            m_fAttack = value;
        }
    }

    public float Def
    {
        get
        {
            return m_fDef;
        }
        set
        {
            m_fDef = value;
        }
    }

    public float DamageRate
    {
        get
        {
            return m_fDamageRate;
        }
        set
        {
            m_fDamageRate = value;
        }
    }

    public float MoveSpeed
    {
        get
        {
            return m_fMoveSpeed;
        }
        set
        {
            m_fMoveSpeed = value;
        }
    }

    public float MoveAcceLerp
    {
        get
        {
            return m_fMoveAcce;
        }
    }

    public float AtkDistance
    {
        get
        {
            return m_fAttackDistance;
        }
    }

    public float Sight
    {
        get
        {
            return m_fSight;
        }
    }

    public float BodySize
    {
        get
        {
            return m_fBodySize;
        }
    }

    public bool bMoveAble
    {
        get
        {
            return m_bMoveAble;
        }
        set
        {
            m_bMoveAble = value;
        }
    }

    /// <summary>
    /// Write-only; Update consumes the flag and flips the sprite once.
    /// </summary>
    public bool ChgForward
    {
        set
        {
            m_chgFwd = value;
        }
    }

    public bool Zoom
    {
        get
        {
            return m_bZoom;
        }
        set
        {
            m_bZoom = value;
        }
    }

    public virtual void ChgState()
    {
        // Cleared first, so a state set below (Stay turned into Move) plays on the next Update.
        m_bStateChg = false;
        // Stay under a forced move turns into Move, which raises the change flag again; Run keeps
        // the run effect that Charge may have shown.
        switch (RoleState)
        {
            case CRoleManager.EM_RoleState.EM_RoleState_Stay:
                {
                    ShowActionEffect(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, false);
                    if (!m_bForceMove)
                    {
                        m_bMove = false;
                        SpriteAtlas spriteAltasIdle = ObjRole.GetComponent<SpriteAtlas>();
                        spriteAltasIdle.PlayRoleAni(m_strIdle, true, 1f);
                    }
                    else
                    {
                        RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;
                    }
                }
                break;
            case CRoleManager.EM_RoleState.EM_RoleState_Move:
                {
                    ShowActionEffect(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, false);
                    SpriteAtlas spriteAltasMove = ObjRole.GetComponent<SpriteAtlas>();
                    spriteAltasMove.PlayRoleAni(m_strWalk, true, 0.5f);
                }
                break;
            case CRoleManager.EM_RoleState.EM_RoleState_Attack:
                {
                    ShowActionEffect(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, false);
                    m_bMove = false;
                }
                break;
            case CRoleManager.EM_RoleState.EM_RoleState_Run:
                {
                    SpriteAtlas spriteAltasRun = ObjRole.GetComponent<SpriteAtlas>();
                    spriteAltasRun.PlayRoleAni(m_strRun, true, 0.5f);
                }
                break;
            case CRoleManager.EM_RoleState.EM_RoleState_Dead:
                {
                    ShowActionEffect(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, false);
                    SpriteAtlas spriteAltasDie = ObjRole.GetComponent<SpriteAtlas>();
                    spriteAltasDie.PlayRoleAni(m_strDie, false, 0.5f);
                }
                break;
        }
    }

    /// <summary>
    /// Resets progress, measures the straight-line trip length, and replaces any earlier arrival
    /// callback, so only the newest caller is notified.
    /// </summary>
    public void MoveTo(Vector3 pos, DLG_OnMoveOver onMoveOver = null, bool bFoward = false)
    {
        m_bMove = true;
        m_bForceFoward = bFoward;
        m_vTarget = pos;
        m_avgMoveDis = 0;
        m_fMoveDistance = (m_vTarget - ObjRole.transform.localPosition).magnitude;
        m_dlgOnMoveOver = null;
        if (onMoveOver != null)
        {
            m_dlgOnMoveOver = onMoveOver;
        }


        if (RoleState != CRoleManager.EM_RoleState.EM_RoleState_Move)
        {
            RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;
        }
    }

    /// <summary>
    /// Only stores the target and speed; the force-move state entries start the move.
    /// </summary>
    public void SetMoveForce(Vector3 vTarget, float fLerp)
    {
        vForceMoveTarget = vTarget;
        fForceMoveLerp = fLerp;
    }

    /// <summary>
    /// Clears m_bMove so that only the forced branch runs, and always installs OnForceMoveOver as
    /// the arrival callback.
    /// </summary>
    public void MoveToForce(Vector3 pos, float nAcce = 1f, DLG_OnMoveOver onMoveOver = null, bool bFoward = false)
    {
        m_bForceMove = true;
        m_bForceFoward = bFoward;
        m_bMove = false;
        nMoveSpeedAcce = nAcce;
        m_vTarget = pos;
        m_avgMoveDis = 0;
        m_fMoveDistance = (m_vTarget - ObjRole.transform.localPosition).magnitude;
        m_dlgOnMoveOver = null;
        m_dlgOnMoveOver += OnForceMoveOver;
        if (RoleState != CRoleManager.EM_RoleState.EM_RoleState_Move)
        {
            RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;
        }
    }

    /// <summary>
    /// Acts only while a forced move is still marked active, then restores speed, faces the side's
    /// default direction and returns to Stay.
    /// </summary>
    protected virtual void OnForceMoveOver(Vector3 finalPos)
    {
        if (m_bForceMove)
        {
            m_bMove = false;
            m_bForceMove = false;
            nMoveSpeedAcce = 1f;
            int force = -1;
            if (!m_isRed) force = 1;
            ObjRole.transform.localScale = new Vector3(Mathf.Abs(ObjRole.transform.localScale.x) * force, ObjRole.transform.localScale.y, ObjRole.transform.localScale.z);
            RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
        }
    }

    public bool GetForceMove()
    {
        return m_bForceMove;
    }

    /// <summary>
    /// Long-range on either side, or a target whose own target formation is not this role's
    /// formation, gets a one-sided task; otherwise a paired task, which also marks the target as
    /// simulation-moved.
    /// </summary>
    public CMoveSimulation.EM_Type MoveToRole(CRole target, CMoveSimulation.Dlg_OnMoveOver dlg = null)
    {
        var moveType = CMoveSimulation.EM_Type.EM_Type_Null;

        if (CTBLInfo.IsLongRange(target.RoleSecondType) || CTBLInfo.IsLongRange(RoleSecondType))
        {
            moveType = CMoveSimMgr.Inst().AddSingleTask(this, target, true, dlg);
        }
        else if (m_myFormation == target.m_targetFmt)
        {
            moveType = CMoveSimMgr.Inst().AddTask(this, target, true, dlg);
        }
        else
        {
            moveType = CMoveSimMgr.Inst().AddSingleTask(this, target, true, dlg);
        }

        if (moveType != CMoveSimulation.EM_Type.EM_Type_Null)
        {
            m_bRMSMove = true;
            if (moveType == CMoveSimulation.EM_Type.EM_Type_Pair)
            {
                target.m_bRMSMove = true;
            }
        }
        return moveType;
    }

    /// <summary>
    /// Simulation callback; only clears the flag, leaving state handling to the callback given to
    /// MoveToRole.
    /// </summary>
    public void OnObjMoveOver(bool isArrive)
    {
        m_bRMSMove = false;
    }

    /// <summary>
    /// A target to the left faces the role left with a positive x scale, otherwise right with a
    /// negative one. Example: at x = 100 looking at x = 40 gives left.
    /// </summary>
    public void CheckForward(Vector3 other)
    {
        int force = -1;
        if (CurrentPosition.x > other.x)
        {
            Forward = Vector3.left;
            force = 1;
        }
        else
        {
            Forward = Vector3.right;
        }
        ObjRole.transform.localScale = new Vector3(Mathf.Abs(ObjRole.transform.localScale.x) * force, ObjRole.transform.localScale.y, ObjRole.transform.localScale.z);
    }
    public Vector3 Forward
    {
        get { return m_forward; }
        set { m_forward = value; }
    }

    /// <summary>
    /// One movement step toward m_vTarget, ended by arrival or by overshooting the destination.
    /// </summary>
    void Move()
    {
        Vector3 fwd = m_vTarget - ObjRole.transform.localPosition;

        bool bStopMove = false;

        // A negative dot product means the destination is now behind the last step; the zero
        // vector after a stop yields 0, so the first step always proceeds.
        if (Vector3.Dot(m_lastFwd, fwd) < 0)
        {
            bStopMove = true;
        }
        else
        {
            // 设置朝向
            if (m_bForceFoward)
            {
                // A pinned facing keeps red sprites at negative x scale and the other side at
                // positive.
                int force = 1;
                if (m_isRed)
                {
                    force = -1;
                }
                ObjRole.transform.localScale = new Vector3(Mathf.Abs(ObjRole.transform.localScale.x) * force, ObjRole.transform.localScale.y,
                        ObjRole.transform.localScale.z);
            }
            else
            {
                CheckForward(m_vTarget);
            }

            float moveDis = 0;
            // Example: speed 60, frame 0.02 s and multiplier 1.5 move 1.8 units.
            moveDis = MoveSpeed * Time.deltaTime * nMoveSpeedAcce;
            m_avgMoveDis += moveDis;
            // Arrival is judged on accumulated distance, then the position snaps exactly to the
            // target.
            if (m_fMoveDistance <= m_avgMoveDis)
            {
                ObjRole.transform.localPosition = m_vTarget;
                bStopMove = true;
            }
            else
            {
                Vector3 move = fwd.normalized * moveDis;
                ObjRole.transform.Translate(move, Space.World);
                m_lastFwd = fwd;
            }
        }

        if (bStopMove)
        {
            StopMove();
        }
    }

    /// <summary>
    /// Ends own movement and reports the final world position to the stored callback; flags are
    /// cleared before the callback so it can start a new move, as OnPatrolOver does.
    /// </summary>
    public void StopRoleMove()
    {
        if (m_bMove)
        {
            m_bMove = false;
            m_avgMoveDis = 0;
            m_lastFwd = Vector3.zero;
            if (m_dlgOnMoveOver != null)
            {
                m_dlgOnMoveOver(ObjRole.transform.position);
            }
        }

        // m_bForceMove is cleared only after the callback, because OnForceMoveOver acts only while
        // it is still true.
        if (m_bForceMove)
        {
            m_avgMoveDis = 0;
            m_lastFwd = Vector3.zero;
            if (m_dlgOnMoveOver != null)
            {
                m_dlgOnMoveOver(ObjRole.transform.position);
            }
            m_bForceMove = false;
        }
    }

    /// <summary>
    /// Breaks a simulated move before stopping the role's own movement.
    /// </summary>
    public void StopMove(CRole target = null)
    {
        if (m_bRMSMove)
        {
            m_bRMSMove = false;
            // A long-range role returns right after breaking, without calling StopRoleMove.
            if (CTBLInfo.IsLongRange(RoleSecondType))
            {
                // (a debug log for one soldier of the first formation dropped)
                CMoveSimMgr.Inst().BreakMoving(this);
                return;
            }
            else
            {
                // Only a melee pair is broken as a pair; any other case breaks this role alone.
                if (target != null && !CTBLInfo.IsLongRange(target.RoleSecondType))
                {
                    CMoveSimMgr.Inst().BreakPair(this, target);
                }
                else
                {
                    CMoveSimMgr.Inst().BreakMoving(this);
                }
            }
        }
        StopRoleMove();
    }
    public bool IsNeedRemove()
    {
        return m_isNeedRemove;
    }

    public void DestroyObj()
    {
        ObjRole.SetActive(false);
    }

    /// <summary>
    /// Order per call: animation change, facing flip, movement, due attack, death check, then the
    /// state machine tick, which also runs in the Dead state.
    /// </summary>
    public virtual void Update()
    {
        if (m_bStateChg)
        {
            ChgState();
        }

        // 更新动画
        switch (m_emRoleState)
        {
            case CRoleManager.EM_RoleState.EM_RoleState_Stay:
            case CRoleManager.EM_RoleState.EM_RoleState_Move:
            case CRoleManager.EM_RoleState.EM_RoleState_Attack:
            case CRoleManager.EM_RoleState.EM_RoleState_Run:
                {
                    if (m_chgFwd)
                    {
                        m_chgFwd = false;
                        ObjRole.transform.localScale = new Vector3(ObjRole.transform.localScale.x * -1, ObjRole.transform.localScale.y,
                            ObjRole.transform.localScale.z);
                    }

                    // 移动
                    if (m_bMove || m_bForceMove)
                    {
                        Move();
                    }

                    // The timer is cleared before AttackTarget so the attack chain can start it
                    // again.
                    if (m_isAttacking && m_atkTimer.IsActive() &&  m_atkTimer.IsTimeOut())
                    {
                        m_atkTimer.Clear();
                        AttackTarget(m_targetRole);
                    }

                    // Death is detected here rather than where damage is dealt, so it takes effect
                    // on the next update.
                    if (m_fHP <= 0 && !m_isDead)
                    {
                        m_isDead = true;
                        OnDead();
                    }
                }
                break;
            case CRoleManager.EM_RoleState.EM_RoleState_Dead:
                {

                }
                break;
        }

        // 更新状态
        if (SMEngine != null)
            SMEngine.Update();
    }
    // 死亡需要召唤士兵
    private void OnDead()
    {
        // Summoned soldiers appear at the death position and join this role's formation.
        if (m_nSummonID > 0 && m_nSummonNum > 0)
        {
            GetMyFormation().OnSummonSoldier(m_nSummonID, m_nSummonNum, ObjRole.transform.localPosition, GetMyFormation().m_pCurrentCharBase);
        }

        // A dead hero's id enters the group's list once, and only when a death handler is
        // attached; CurrentGroup must then be set.
        if (m_dlgOnDead != null)
        {
            m_dlgOnDead(this);

            if (m_emRoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
            {
                if (!CurrentGroup.m_listDeadHeros.Contains(m_nID))
                {
                    CurrentGroup.m_listDeadHeros.Add(m_nID);
                }
            }
        }
    }

    /// <summary>
    /// Releases this role from its target's attacker list and removes it from every role that holds
    /// enmity toward it.
    /// </summary>
    private void NotifyDead()
    {
        if (m_targetRole != null)
        {
            m_targetRole.OnTargetDead(this);
        }

        List<Enmity> enmityList = null;
        // A copy is iterated because each RemoveEnmity call removes the matching entry from this
        // role's revert list.
        m_enmityRevertList.CopyList(out enmityList);
        foreach (var eny in enmityList)
        {
            eny.Role.RemoveEnmity(this);
            eny.Role.OnEnmityTargetDead(this);
        }
        enmityList.Clear();
    }

    /// <summary>
    /// Does nothing without a target; the arrival callback either cycles to the next waypoint or
    /// marks the role ready to attack.
    /// </summary>
    public void MovePatrol()
    {
        if (m_targetRole != null)
        {
            nMoveSpeedAcce = 1.5f;
            var tPos = GetPatrolPos(m_emCurPatrol);
            if (m_emCurPatrol == EM_Patrol.EM_Patrol_AtkPath)
            {
                MoveTo(tPos, OnPatrolAtkOver);
            }
            else
            {
                MoveTo(tPos, OnPatrolOver);
            }
        }
    }

    /// <summary>
    /// Compass waypoints sit 32 to 48 units from the target. The AtkPath slot index is the attacker
    /// count modulo the cap, and Patrol entry registers the role just before this runs.
    /// </summary>
    public Vector3 GetPatrolPos(EM_Patrol type)
    {
        Vector3 pos = Vector3.zero;
        float rand = UnityEngine.Random.Range(-8f, 8f);
        float offset = m_fPatrolRange + rand;
        switch (type)
        {
            case EM_Patrol.EM_Patrol_Start:
                {
                    pos = m_targetRole.ObjRole.transform.localPosition + new Vector3(0, offset);
                }
                break;
            case EM_Patrol.EM_Patrol_Right:
                {
                    pos = m_targetRole.ObjRole.transform.localPosition + new Vector3(offset, 0);
                }
                break;
            case EM_Patrol.EM_Patrol_Down:
                {
                    pos = m_targetRole.ObjRole.transform.localPosition + new Vector3(0, -offset);
                }
                break;
            case EM_Patrol.EM_Patrol_Left:
                {
                    pos = m_targetRole.ObjRole.transform.localPosition + new Vector3(-offset, 0);
                }
                break;
            case EM_Patrol.EM_Patrol_AtkPath:
                {
                    // Example: cap 2, the first attacker makes the count 1, so index 1; with
                    // ranges 30 and 40 and bodies 20 and 25, a red role stands at 30 + 10 = 40
                    // units along +x.
                    int index = m_targetRole.GetAttackerCount() % m_targetRole.m_nBeAtkNum;
                    float threshold = Mathf.Min(BodySize, m_targetRole.BodySize);
                    float atk = Mathf.Min(AtkDistance, m_targetRole.AtkDistance);
                    float dir = m_isRed ? 1f : -1f;
                    if (index == 1)
                    {
                        pos = m_targetRole.ObjRole.transform.localPosition + new Vector3((atk + threshold / 2f) * dir, 0);
                    }
                    else if (index == 2)
                    {
                        pos = m_targetRole.ObjRole.transform.localPosition + new Vector3((atk + threshold / 2f) * dir, fLineLerp);
                    }
                    else if (index == 3)
                    {
                        pos = m_targetRole.ObjRole.transform.localPosition + new Vector3((atk + threshold / 2f) * -dir, fLineLerp);
                    }
                    else
                    {
                        pos = m_targetRole.ObjRole.transform.localPosition + new Vector3((atk + threshold / 2f) * dir, 0);
                    }
                }
                break;
        }

        return pos;
    }

    /// <summary>
    /// Red roles step Up, Right, Down, Left and back to Up; the other side steps the opposite way.
    /// Example: red at Left (3) gives (3 + 1) % 4 = 0, Up.
    /// </summary>
    public void OnPatrolOver(Vector3 finalPos)
    {
        if (m_isRed)
        {
            m_emCurPatrol = (EM_Patrol)((1 + (int)m_emCurPatrol) % (int)EM_Patrol.EM_Patrol_End);
        }
        else
        {
            if (m_emCurPatrol == EM_Patrol.EM_Patrol_Start)
            {
                m_emCurPatrol = EM_Patrol.EM_Patrol_Left;
            }
            else
            {
                m_emCurPatrol = (EM_Patrol)((int)m_emCurPatrol - 1);
            }
        }
        MovePatrol();
    }

    public void OnPatrolAtkOver(Vector3 finalPos)
    {
        m_bPatrolAtk = true;
    }

    public bool CheckTargetRoleAtk()
    {
        // True only for a living melee role whose target is attackable, not an archer, not
        // targeting this role, and already attacking with at least one attacker, while this role
        // is charging or patrolling.
        if (IsAtkable(m_targetRole) && !CTBLInfo.IsLongRange(RoleSecondType) && !IsDead())
        {
            // 目标为弓手时不处理
            if(m_targetRole.RoleSecondType == CTBLInfo.EM_CharType.EM_CharType_Archar)
            {
                return false;
            }
            
            // 目标角色都在攻击目标时，不设置角色状态
            if (m_targetRole.GetTargetRole() == this)
            {
                return false;
            }

            // 如果正在冲锋状态，检测到对方停顿爆炸，需要直接打断冲锋
            if (SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_FormationState_Charge)
            {
                if (m_targetRole.SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_FormationState_Attack
                    && m_targetRole.GetAttackerCount() >= 1)
                {
                    return true;
                }        
            }

            // 检测对方没跑路
            else if (SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_RoleState_Patrol)
            {
                if (m_targetRole.SMEngine.GetState() == (int)CStateDefine.E_SoldierFormationState.E_FormationState_Attack
                    && m_targetRole.GetAttackerCount() >= 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsDead()
    {
        return m_isDead;
    }

    /// <summary>
    /// A first entry is created on both sides, with 1 in the target's mirror; every call then
    /// raises this role's value and posts ChangeEnmity to its own machine.
    /// </summary>
    public void AddEnmity(CRole tagRole, int enmity)
    {
        if (m_enmityList.GetEnmity(tagRole) == null)
        {
            m_enmityList.CreateEnmity(tagRole, 0, false);
            tagRole.m_enmityRevertList.CreateEnmity(this, 1, false);
        }
        m_enmityList.AddEnmity(tagRole, enmity);

        if (SMEngine != null)
            SMEngine.SendSelfGolbalMsg((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_ChangeEnmity);
    }

    /// <summary>
    /// Removes the mirrored pair together and posts ChangeEnmity only when an entry existed.
    /// </summary>
    public void RemoveEnmity(CRole tagRole)
    {
        if (m_enmityList.GetEnmity(tagRole) != null)
        {
            m_enmityList.RemoveEnmity(tagRole);
            tagRole.m_enmityRevertList.RemoveEnmity(this);
            if (SMEngine != null)
                SMEngine.SendSelfGolbalMsg((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_ChangeEnmity);
        }
    }

    /// <summary>
    /// Touches only this role's two lists; the matching entries held by other roles are left in
    /// place.
    /// </summary>
    public void ClearEnmity()
    {
        m_enmityRevertList.RemoveEnmity(null);
        m_enmityList.RemoveEnmity(null);
    }

    public Enmity GetEnmity(CRole tagRole)
    {
        return m_enmityList.GetEnmity(tagRole);
    }

    public int GetEnmitySize()
    {
        return m_enmityList.GetEnmitySize();
    }

    /// <summary>
    /// Rejects null, self, same side and a dead party on either side.
    /// </summary>
    public bool IsAtkable(CRole target)
    {
        if (target == null || this == target)
        {
            return false;
        }

        if (m_isRed == target.m_isRed)
        {
            return false;
        }

        if (IsDead() || target.IsDead())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Centre-to-centre distance, inclusive, with no body sizes subtracted.
    /// </summary>
    public bool CheckDistance(CRole target, float distance)
    {
        float realDistance = (ObjRole.transform.localPosition - target.ObjRole.transform.localPosition).magnitude;
        if (realDistance <= distance)
        {
            return true;
        }
        return false;
    }

    public void DoAttack(CRole target)
    {
        AttackTarget(target);
    }

    /// <summary>
    /// When a skill is chosen, the re-arm happens later in SkillOver, which PlayAttackAni registers
    /// as its animation callback; without a skill the timer is re-armed at once.
    /// </summary>
    public void AttackTarget(CRole target)
    {
        if (!IsAtkable(target))
        {
            return;
        }

        CheckForward(target.CurrentPosition);
        
        var skillInfo = CFight.Instance.SelectSkill(this, target);
        if (skillInfo != null)
        {
            CFight.Instance.UseSkill(this, skillInfo, target);
        }
        else
        {
            ReadyNextAttack();
        }

    }

    /// <summary>
    /// Also stops movement. Example: a 1.5 s interval gives 1500 to 1800 ms after random scaling.
    /// </summary>
    public void ReadyNextAttack(bool bFirst = false)
    {
        StopMove();
        {
            if (bFirst)
            {
                m_atkTimer.Startup(500);
            }
            else
            {
                float randLerp = UnityEngine.Random.Range(1f, 1.2f);
                float fNextTime = m_fAttackInterval * 1000 * randLerp;
                m_atkTimer.Startup((int)fNextTime);
            }
        }
    }

    /// <summary>
    /// Normal skills apply their hit only when the animation ends.
    /// </summary>
    public void SkillOver()
    {
        if (m_pCurSkillAni != null)
        {
            if (m_pCurSkillAni.m_cSkill.nType == (int)CFight.EM_SkillType.EM_SkillType_Normal)
            {
                CFight.Instance.SkillHited(m_pCurSkillAni);
            }
            
        }
        ReadyNextAttack();
        m_pCurSkillAni = null;
    }

    public void ForceAtkOver()
    {
        m_bPlayingAtk = false;
    }

    /// <summary>
    /// Melee roles pick a random attack animation; long-range roles use the ranged one.
    /// </summary>
    public void PlayAttackAni()
    {
        if (!IsDead())
        {
            string strAni = string.Empty;
            if (m_emAttackType == EM_AttackType.EM_AttackType_Melee)
            {
                int nRand = UnityEngine.Random.Range(0, m_strAtk.Length);
                strAni = m_strAtk[nRand];
            }
            else if (m_emAttackType == EM_AttackType.EM_AttackType_LongRange)
            {
                strAni = m_strAtk_Range;
            }

            SpriteAtlas spriteAltasMove = ObjRole.GetComponent<SpriteAtlas>();
            spriteAltasMove.PlayRoleAni(strAni, false, 0.5f, true, SkillOver);
        }
    }

    public void PlayForceAtkAni()
    {
        if (!IsDead())
        {
            if (IsAtkable(m_targetRole))
            {
                CheckForward(m_targetRole.CurrentPosition);
            }
            m_fMoveAcce = 0;
            RoleState = CRoleManager.EM_RoleState.EM_RoleState_Attack;
            m_bForceAtk = true;
            m_bPlayingAtk = true;
            SpriteAtlas spriteAltasMove = ObjRole.GetComponent<SpriteAtlas>();
            spriteAltasMove.PlayRoleAni(m_strAtk[0], false, 0.5f, true, ForceAtkOver);
        }
    }

    /// <summary>
    /// Damage is capped by HP and bounded below by HP - MaxHP, so a negative amount heals up to
    /// MaxHP. Example: HP 80, max 100, damage -30 gives min(80, -30) = -30, then max(-20, -30) =
    /// -20, so HP 100.
    /// </summary>
    public void BeAttacked(CRole attacker, float fDamage, bool bRecord = true)
    {
        if (!bInvisible)
        {
            float fRealDamage = Mathf.Min(m_fHP, (float)Math.Round(fDamage * m_fDamageRate));
            fRealDamage = Mathf.Max(m_fHP - m_fMaxHP, fRealDamage);
            HP -= fRealDamage;

            GameObject obj = null;
            obj = CEffectManager.Instance.GetEffect("Effect_army_Sprite", "SpriteDatabase/0509/Effect");
            obj.GetComponent<CSkillAnimation>().InitBlood(this, obj);
            // Without a group the method returns here, before the formation reaction and enmity.
            if (CurrentGroup == null)
            {
                return;
            }
            CurrentGroup.AllHp -= fRealDamage;
            if (m_fHP <= 0f)
            {
                m_isAttacking = false;
            }

            // An attacker's formation not yet attacking switches to assist when either side is
            // long-range; otherwise it starts attacking this role's formation.
            if (attacker.m_myFormation.GetFormationState() != CFormation.EM_FORMATION_STATE.EM_FORMATION_STATE_ATTACK)
            {
                if (CTBLInfo.IsLongRange(attacker.RoleSecondType))
                {
                    attacker.m_myFormation.SetFormationState(CFormation.EM_FORMATION_STATE.EM_FORMATION_STATE_ASSIS);
                }
                else if (CTBLInfo.IsLongRange(RoleSecondType))
                {
                    attacker.m_myFormation.SetFormationState(CFormation.EM_FORMATION_STATE.EM_FORMATION_STATE_ASSIS);
                }
                else
                {
                    attacker.m_myFormation.OnAttack(m_myFormation);
                }
            }
        }

        // Enmity added is the attacker's attack scaled by 0.5 to 1, truncated to an integer; this
        // runs even while invisible.
        float randLerp = UnityEngine.Random.Range(0.5f, 1f);
        float fFinalEnmity = attacker.Attack * randLerp;
        AddEnmity(attacker, (int)fFinalEnmity);

        // Only melee hits with bRecord set mark the role as attacked and take an attacker slot.
        if (!CTBLInfo.IsLongRange(attacker.RoleSecondType) && bRecord)
        {
            m_isBeAtk = true;
            AddAttacker(attacker);
        }
    }

    public void BeSkillAttacked(CTBLInfo.ST_PlayerSkill playerSkill, float fDamage)
    {
        {
            // Same clamp as BeAttacked, but no enmity or attacker record; CurrentGroup must be
            // set.
            float fRealDamage = Mathf.Min(m_fHP, (float)Math.Round(fDamage * m_fDamageRate));
            fRealDamage = Mathf.Max(m_fHP - m_fMaxHP, fRealDamage);
            HP -= fRealDamage;
            CurrentGroup.AllHp -= fRealDamage;

            CBlink spBlink = ObjRole.GetComponent<CBlink>();
            spBlink.Blink(0.5f, 1, 0.2f);
        }
    }
    public void BeSkillDebuffed(CTBLInfo.ST_PlayerSkill playerSkill)
    {
        {
            // Each buff of the skill is added at the skill's level.
            for(int i = 0; i < playerSkill.arrBuffs.Length; ++i)
            {
                ObjRole.GetComponent<CBuffManager>().AddBuff(playerSkill.arrBuffs[i], playerSkill.nLevel);
            }
        }
    }
    public void BeBuffAttacked(CBuffManager.CBuff buff, float fDamage)
    {
        {
            // Same clamp as BeAttacked without effects or enmity; CurrentGroup must be set.
            float fRealDamage = Mathf.Min(m_fHP, (float)Math.Round(fDamage * m_fDamageRate));
            fRealDamage = Mathf.Max(m_fHP - m_fMaxHP, fRealDamage);
            HP -= fRealDamage;
            CurrentGroup.AllHp -= fRealDamage;

        }
    }
    /// <summary>
    /// Covers own and simulated movement, not forced moves.
    /// </summary>
    public bool IsMoving()
    {
        return (m_bMove || m_bRMSMove);
    }

    /// <summary>
    /// Compares vertical positions only; a role is never in line with itself.
    /// </summary>
    public bool IsInLine(IMovableObj other)
    {
        if (other == this)
        {
            return false;
        }

        return Mathf.Abs(CurrentPosition.y - other.CurrentPosition.y) <= fLineLerp;
    }

    public bool IsInLine(IMovableObj other, float fLerp)
    {
        if (other == this)
        {
            return false;
        }

        return Mathf.Abs(CurrentPosition.y - other.CurrentPosition.y) <= fLerp;
    }

    /// <summary>
    /// Long-range roles keep their own range minus body; others use the smaller range minus the
    /// smaller body, e.g. ranges 30 and 40 with bodies 20 and 25 give 10.
    /// </summary>
    public float GetThresholdDistance(IMovableObj other)
    {
        var otherRole = (CRole)other;
        float threshold = 0f;
        if (CTBLInfo.IsLongRange(RoleSecondType))
        {
            threshold = GetTouchOffset(otherRole, true);
        }
        else
        {
            threshold = GetTouchOffset(otherRole);
        }

        return threshold;
    }

    public void Translate(Vector3 fwd)
    {
        ObjRole.transform.Translate(fwd,Space.World);
    }

    float GetTouchOffset(CRole target, bool bSelf = false)
    {
        float offset = 0f;
        
        float minAtk = Mathf.Min(AtkDistance, target.AtkDistance);
        float minBody = Mathf.Min(BodySize, target.BodySize);
        // Asserts that the smaller range is not below the smaller body, so the offset is never
        // negative.
        CTCheck.CHECK(minAtk >= minBody);

        if(bSelf)
        {
            offset = AtkDistance - BodySize;
        }
        else
        {
            offset = minAtk - minBody;
        }
        return offset;
    }

    bool SkillRefresh()
    {
        // test code add auto use skill event
        if (fTempSkill > 0 && RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
        {
            // Heroes only: every 5 seconds of counted time, a ForceFormation event goes to the
            // parent machine.
            fTempSkill -= Time.deltaTime;
            if (fTempSkill <= 0)
            {
                Debug.Log("ForceFormation");
                SMEngine.SendMsgToFather((int)CStateDefine.E_SoldierFormationState.E_FormationState_Event_ForceFormation, 0, this);
                fTempSkill = 5f;
                return true;
            }
        }
        return false;
    }

    public CRole Hero
    {
        get
        {
            return m_Hero;
        }
        set
        {
            m_Hero = value;
        }
    }

    public bool bHero
    {
        get
        {
            return m_bIsHero;
        }
    }

    public CArmyGroup CurrentGroup { get; set; }

    public int[] Skills
    {
        get
        {
            return m_arrSkills;
        }
        set
        {
            m_arrSkills = value;
        }
    }

    public float MaxHP
    {
        get
        {
            return m_fMaxHP;
        }
    }

    public StateMachine SMEngine { get; set; }

    public int SummonID
    {
        get
        {
            return m_nSummonID;
        }
    }

    public int SpecialSkillID
    {
        get
        {
            return m_nSpecialSkillID;
        }
    }

    public void RemoveAttacker(CRole role)
    {
        m_listAttacker.Remove(role);
    }

    /// <summary>
    /// Extra attackers beyond the cap, and duplicates, are ignored without notice.
    /// </summary>
    public void AddAttacker(CRole role)
    {
        if (m_listAttacker.Count >= m_nBeAtkNum)
        {
            return;
        }

        foreach (var attacker in m_listAttacker)
        {
            if (attacker == role)
            {
                return;
            }
        }
        m_listAttacker.Add(role);
    }

    public int GetAttackerCount()
    {
        return m_listAttacker.Count;
    }

    public bool ExistAttacker(CRole role)
    {
        foreach (var attacker in m_listAttacker)
        {
            if (attacker == role)
            {
                return true;
            }
        }
        return false;
    }

    void ShowActionEffect(EM_ACTIONEFFECT effectType, bool bShow)
    {
        GameObject effect = null;
        // The first call creates and tags the effect; only later calls add it to or remove it from
        // BattleTest.listAllRoles.
        if (!m_dicActionEffect.TryGetValue(effectType, out effect))
        {
            effect = CreateActionEffect(effectType);
            if (effect != null)
            {
                effect.tag = "AEEffect";
            }

            if (!bShow)
                BattleTest.listAllRoles.Remove(effect);
        }
        else
        {
            if (bShow)
                BattleTest.listAllRoles.Add(effect);
            else
                BattleTest.listAllRoles.Remove(effect);
        }

        // Long-range roles get no effect, so for them each call tries creation again and returns
        // without toggling anything.
        if (effect != null)
        {
            NGUITools.SetActive(effect, bShow);
        }
    }

    GameObject CreateActionEffect(EM_ACTIONEFFECT effectType)
    {
        GameObject effect = null;
        // Heroes look up their effect under the hero type, but long-range exclusion uses the troop
        // type.
        var charType = m_bIsHero ? CTBLInfo.EM_CharType.EM_CharType_Hero : RoleSecondType;
        switch (effectType)
        {
            case EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run:
                {
                    if (CTBLInfo.IsLongRange(RoleSecondType))
                    {
                        return null;
                    }

                    var info = CTBLInfo.Inst.GetAnimationByType(charType);
                    effect = CEffectManager.Instance.GetEffect(info.strAERes, info.strAEPath);

                    SpriteAtlas spriteAltas = effect.GetComponent<SpriteAtlas>();
                    effect.transform.parent = ObjRole.transform;
                    effect.transform.localScale = new Vector3(-1, 1, 1);
                    // Offsets place the effect per troop type under the role's transform; rider
                    // heroes sit higher and are 1.25 times larger.
                    if (charType == CTBLInfo.EM_CharType.EM_CharType_Lancer)
                    {
                        effect.transform.localPosition = new Vector3(-18, 7, 0);
                    }
                    else if (charType == CTBLInfo.EM_CharType.EM_CharType_Rider)
                    {
                        float y = m_bIsHero ? 25 : 20;
                        float lerp = m_bIsHero ? 1.25f : 1f;
                        effect.transform.localPosition = new Vector3(-27, y, 0);
                        effect.transform.localScale = new Vector3(-lerp, lerp, lerp);
                    }
                    else if (charType == CTBLInfo.EM_CharType.EM_CharType_Saber)
                    {
                        effect.transform.localPosition = new Vector3(-22, 13, 0);
                    }
                    else
                    {
                        effect.transform.localPosition = Vector3.zero;
                    }
                    spriteAltas.Complete = null;
                    spriteAltas.Loop = true;
                    spriteAltas.Play = info.strAERun;

                    m_dicActionEffect.Add(EM_ACTIONEFFECT.EM_ACTIONEFFECT_Run, effect);
                }
                break;
        }
        return effect;
    }

    /// <summary>
    /// False until the effect has been created; afterwards reports the object's own active flag.
    /// </summary>
    public bool IsActionEffectShow(EM_ACTIONEFFECT effectType)
    {
        GameObject effect = null;
        if (!m_dicActionEffect.TryGetValue(effectType, out effect))
        {
            return false;
        }

        return effect.activeSelf;
    }
}
