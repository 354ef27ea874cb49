/*
 * Groups one hero and its soldiers into a formation for one side and runs that group through a
 * state machine, using the ISMUser callbacks CheckFact, OnStateEnter, OnStateUpdate, OnStateExit
 * and ProcMsg. The constructor spawns and places the soldiers, trims the hero's skills and records
 * each role's offset from a reference point. RefreshFormation later uses those offsets, or
 * computed wedge shapes, to send roles to new positions. Formations pair up through SetTargetFmt,
 * which keeps each target's attacker list in step; those counts then rank targets in SortInSeekFmt
 * and roles in GetSortedRole. m_listRole shrinks as roles die, and once it is empty the formation
 * is fallen: it ignores messages and is no longer a valid target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CFormation : IEnumerable,ISMUser 
{
    /// <summary>
    /// Enemy formation this one is locked on to; null means no lock, which the LockEnemy fact
    /// reports. Change it only through SetTargetFmt so that the old and new targets' attacker lists
    /// stay consistent.
    /// </summary>
    public CFormation               m_targetFmt = null;
    /// <summary>
    /// OnAttack sets ATTACK when this formation opens a fight and ASSIS when its chosen target is
    /// already in ATTACK; the InvalidTarget fact resets it to IDLE.
    /// </summary>
    public enum EM_FORMATION_STATE
    {
        EM_FORMATION_STATE_IDLE,
        EM_FORMATION_STATE_ASSIS,
        EM_FORMATION_STATE_ATTACK
    }
    /// <summary>
    /// Latched by the WonFight fact and never cleared in this class; once set it blocks
    /// StateTimeout and stops MoveToEnemy from choosing new targets.
    /// </summary>
    protected bool                  m_bWinOver = false;
    protected List<SMEvent>         m_listSMEvents = new List<SMEvent>();
    /// <summary>
    /// Skill released on entry to FormationAtkRun and FormationSkillRun; both entries dereference
    /// it, so it must be set before either state is entered with an attackable target.
    /// </summary>
    public CTBLInfo.CSkillInfo      m_pGartherSkill = null;
    public EM_FORMATION_STATE       m_emFormationState = EM_FORMATION_STATE.EM_FORMATION_STATE_IDLE;
    /// <summary>
    /// Pending forced event. While it is not Null, StateTimeout stays false and the ForceFormation
    /// fact stays true; StartFormation sets it and the atk and skill run updates reset it to Null.
    /// </summary>
    public EM_ForceFormationEvent   m_emFormationEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null;
    
    #region 布阵变量
    /// <summary>
    /// SetEmbattlePos lays out only DEFAULT and CATAPULT, and RefreshFormation handles every type
    /// except CATAPULT; other values fall through to a zero position or to no movement.
    /// </summary>
    public enum EM_FORMATION_TYPE
    {
        EM_FORMATION_TYPE_DEFAULT = 0,
        EM_FORMATION_TYPE_PLACE = 1,
        EM_FORMATION_TYPE_TRINGLE = 2,
        EM_FORMATION_TYPE_ENEMYBACK = 3,
        EM_FORMATION_TYPE_ORIGIN = 4,
        EM_FORMATION_TYPE_ENEMYBACKORIGIN = 5,
        EM_FORMATION_TYPE_CATAPULT = 6
    }
    /// <summary>
    /// Layout spacings in position units: fRowDistance is the vertical step between rows,
    /// fLineDistance the horizontal step between columns, and fRowOffset the sideways slant added
    /// per row.
    /// </summary>
    private float                   fRowDistance = 25f;
    private float                   fLineDistance = 30f;
    private float                   fRowOffset = 5f;
    /// <summary>
    /// Overwritten by every role created, in the constructor or in OnSummonSoldier, so a summon
    /// changes what GetSoldierType and the long-range checks report.
    /// </summary>
    public CTBLInfo.EM_CharType     em_charType;
    public CArmyGroup               m_pCurrentGroup = null;
    public CCharactorBaseData       m_pCurrentCharBase = null;
    #endregion

    /// <summary>
    /// Creates nNum soldiers of pChar's current soldier type, but lays them out against m_nMaxNum
    /// (pChar.nSoldierNum), so a smaller count still fills the slots of a full formation.
    /// pGroup.AllHp grows by each new soldier's HP.
    /// </summary>
    public CFormation(CCharactorBaseData pChar, CArmyGroup pGroup, CRole hero, int nNum)
    {
        m_nMaxNum = pChar.nSoldierNum;
        m_Hero = hero;

        m_isRed = pGroup.IsRed;
        m_pCurrentGroup = pGroup;
        m_pCurrentCharBase = pChar;

        // The second argument is the red flag: red formations are laid out toward negative x and
        // blue ones toward positive x.
        SetFirstPos(hero.CurrentPosition, m_isRed);
        for (int i = 0; i < nNum; i++)
        {
            CTBLInfo.ST_Soldier pSoldier = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);

            CRole role = CRoleManager.Instance.CreateRole(pChar, m_isRed, false, 1f);
            em_charType = role.RoleSecondType;
            role.CurrentPosition = SetEmbattlePos(i, m_nMaxNum, m_isRed, vFirstPos, pSoldier.emFormationType);
            role.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
            role.CurrentGroup = pGroup;
            pGroup.AllHp += role.HP;
            if (m_isRed)
            {
                // Negating the x scale mirrors red roles so that they face the other way.
                role.ObjRole.transform.localScale = new Vector3(role.ObjRole.transform.localScale.x * -1, role.ObjRole.transform.localScale.y, role.ObjRole.transform.localScale.z);
            }
            role.SetMyFormation(this);
            role.Forward = hero.Forward;
            
            BattleTest.Instance.AddUnit(em_charType);
        }
        hero.SetMyFormation(this);

        // Keeps only the hero skills whose unlock step is at or below the soldier's step level;
        // for example a skill with nUnlockStep 3 is dropped when nStepLev is 2. The soldier lookup
        // inside the loop does not depend on i.
        List<int> arrSkill = new List<int>();
        for (int i = 0; i < hero.Skills.Length; i++)
        {
            CSkill pskill = CSkillMgr.Instance.GetSkill(hero.Skills[i]);
            CTBLInfo.CSkillInfo pCSkInfo = CTBLInfo.Inst.GetSkillInfo(pskill.nTBID, 1);
            CTBLInfo.ST_Soldier pSoldier = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);
            if (pCSkInfo.nUnlockStep<= pSoldier.nStepLev)
            {
                arrSkill.Add(hero.Skills[i]);
            }
        }
        hero.Skills = arrSkill.ToArray();

        // Reference point for DEFAULT regrouping: the hero's local position while the hero lives,
        // otherwise the mean of the live roles. Each role stores its offset from it, and
        // FormationIndex records its position in m_listRole at this moment.
        vFormationStartPos = this.CalcCentroidPos();
        for (int i = 0; i < m_listRole.Count; i++)
        {
            Vector3 vRelativeFormationPos = m_listRole[i].CurrentPosition - vFormationStartPos;
            m_listRole[i].vRelativeFormationPos = vRelativeFormationPos;
            m_listRole[i].FormationIndex = i;
        }
    }
    /// <summary>
    /// Comparison for List.Sort: formations with fewer attackers come first, and equal counts fall
    /// back to the distance between mean positions, nearer first. With counts 2 and 1 the second
    /// sorts first whatever the distances.
    /// </summary>
    protected int SortInSeekFmt(CFormation node1, CFormation node2)
    {
        if (node1.GetAttackerCount() == node2.GetAttackerCount())
        {
            Vector3 vCentroidPos = this.CalcCentroidPos(false);
            float fDis1 = (node1.CalcCentroidPos(false) - vCentroidPos).magnitude;
            float fDis2 = (node2.CalcCentroidPos(false) - vCentroidPos).magnitude;

            return Comparer<float>.Default.Compare(fDis1, fDis2);
        }
        return Comparer<float>.Default.Compare(node1.GetAttackerCount(), node2.GetAttackerCount());
    }
    public EM_FORMATION_STATE GetFormationState()
    {
        return m_emFormationState;
    }
    /// <summary>
    /// Stores only the state; the target link is made separately through SetTargetFmt.
    /// </summary>
    public void SetFormationState(EM_FORMATION_STATE state, CFormation targetFmt = null)
    {
        m_emFormationState = state;
    }
    
    public void OnAttack(CFormation targetFmt, bool bNotifyRoles = false)
    {
        // If the chosen target is already fighting, this formation only assists. Otherwise both
        // sides switch to ATTACK and target each other, and each becomes an attacker in the
        // other's list.
        if (targetFmt.GetFormationState() == EM_FORMATION_STATE.EM_FORMATION_STATE_ATTACK)
        {
            SetFormationState(EM_FORMATION_STATE.EM_FORMATION_STATE_ASSIS, targetFmt);
        }
        else
        {
            SetFormationState(EM_FORMATION_STATE.EM_FORMATION_STATE_ATTACK, targetFmt);
            targetFmt.SetFormationState(EM_FORMATION_STATE.EM_FORMATION_STATE_ATTACK, this);
            targetFmt.SetTargetFmt(this);
            this.SetTargetFmt(targetFmt);
        }
    }


    public void SetTargetFmt(CFormation targetFmt)
    {
        // Self-targeting and re-assigning the current target are both no-ops, so a repeated call
        // leaves the attacker lists unchanged.
        if (this == targetFmt)
        {
            return;
        }

        if(targetFmt == m_targetFmt)
        {
            return;
        }

        if (m_targetFmt != null)
        {
            // Leaves the old target's attacker list before joining the new one, so a formation is
            // counted as an attacker by one formation at most.
            m_targetFmt.RemoveAttacker(this);
        }

        m_targetFmt = targetFmt;

        if(m_targetFmt != null)
        {
            m_targetFmt.AddAttacker(this);

            // If the new target has no valid target of its own (none, fallen or same side) and
            // both are melee, it is made to target this formation back. The recursion stops after
            // one step: in the inner call this formation already targets the caller and passes
            // IsAtkable.
            if(!m_targetFmt.IsAtkable(m_targetFmt.m_targetFmt))
            {
                if(CTBLInfo.IsLongRange(GetSoldierType()) || CTBLInfo.IsLongRange(m_targetFmt.GetSoldierType()))
                {
                    //Do Nothing
                }
                else
                {
                    //反向赋值
                    m_targetFmt.SetTargetFmt(this);
                }
            }
        }
    }

    public void StartBattle()
    {
        // Activation happens only while the engine is still in state 0; later calls do nothing.
        // Each role's engine is activated with the same argument 1.
        if (SMEngine != null && SMEngine.GetState() == 0)
        {
            SMEngine.Active(1);
            foreach (CRole role in m_listRole)
            {
                if (role.SMEngine != null)
                {
                    role.SMEngine.Active(1);
                }
            }
        }
    }

    public bool GetWinOver()
    {
        return m_bWinOver;
    }

    /// <summary>
    /// Enumerates m_listRole directly, so a role added or removed during a foreach over the
    /// formation, for example by OnRoleDead, makes the enumeration throw InvalidOperationException.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        foreach (CRole role in m_listRole)
        {
            yield return role;
        }
    }

    #region StateMachine
    #region Field and Property
    //0, 初始化; 
    //1, 阵型遇敌; 2, 搜寻添加敌对阵型; 3, 被攻击赋值;  4, 和敌方交战; 
    //5, 阵型听到移动命令; 
    //6, 找到敌方，发信号; 7, 上列将领死亡; 8, 检查攻击对象是否有效; 9，敌方将领死亡; 10，切换到碰撞状态;
    //11, 阵型解散状态; 12, 发信号,该部队解散; 13, 消除状态; 14,检查阵型参数变化;15: 发信号给每个兵移动到指定位置;
    //16: 阵型冲阵, 17: 阵型技能
    public StateMachine                         SMEngine {get; set;}

    public StateMachine GetStateMachine()
    {
        return SMEngine;
    }
    #endregion

    #region I_StateMachine
    /// <summary>
    /// Answers the state machine's condition queries; unknown facts and the fall-through branches
    /// return false. Some branches change state: InvalidTarget resets the layout type and state,
    /// WonFight latches m_bWinOver, and ForceFormation clears the roles' bForceFormation.
    /// </summary>
    public bool CheckFact(int nFact)
    {
        EM_AIFact fact = (EM_AIFact)nFact;

        switch (fact)
        {
            case EM_AIFact.EM_AIF_Start:
                return BattleTest.IsBattleStart();
            case EM_AIFact.EM_AIF_CurStateFinished:  
                return SMEngine.StateFinish; 
            case EM_AIFact.EM_AIF_StateTimeOut:
                if (m_bWinOver)
                {
                    //胜利后不允许time_out;
                    return false;
                }
                // A pending forced event also holds back the timeout, so forced layouts, dashes
                // and skills are not cut short.
                if(m_emFormationEvent != EM_ForceFormationEvent.EM_ForceFormationEvent_Null)
                {
                    return false;
                }
                return SMEngine.StateTimeout.TimeOver();
            case EM_AIFact.EM_AIF_LockEnemy: 
                return m_targetFmt != null; 
            case EM_AIFact.EM_AIF_SeesEnemy:
                if (BattleTest.IsExistsEnemy(this))
                {
                    return true;
                }
                break;
            // Side effect: losing the target resets the layout to PLACE and the formation state to
            // IDLE before reporting true.
            case EM_AIFact.EM_AIF_InvalidTarget:    
                if (!IsAtkable(m_targetFmt))
                {
                    m_emCurFormationType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE;
                    SetFormationState(EM_FORMATION_STATE.EM_FORMATION_STATE_IDLE, null);
                    return true;
                }
                break;
            case  EM_AIFact.EM_AIF_Crash:
                return IsFallen();
            case EM_AIFact.EM_AIF_DeadTarget:
                // Every enemy formation has fallen.
                return BattleTest.IsBattleStart() && !BattleTest.IsExistsEnemy(this);
            case EM_AIFact.EM_AIF_LeaderDead:
                return m_Hero.IsDead();
            case EM_AIFact.EM_AIF_WonFight:
                // A win needs no enemy formation left and the hero alive; it clears the timeout
                // and latches m_bWinOver, which from then on also disables StateTimeout.
                if (CheckFact((int)EM_AIFact.EM_AIF_DeadTarget) && !CheckFact((int)EM_AIFact.EM_AIF_LeaderDead))
                {
                    SMEngine.StateTimeout.Clear();
                    m_bWinOver = true;
                    return true;
                }
                break;
            case EM_AIFact.EM_AIF_ForceFormation:
                // True while an event is pending or some live role is still arranging (see
                // CheckForceFormation).
                if(m_emFormationEvent != EM_ForceFormationEvent.EM_ForceFormationEvent_Null)
                {
                    return true;
                }

                if (CheckForceFormation())
                {
                    return true;
                }

                //时间到，强制是否布阵完毕
                foreach (var tmp in m_listRole)
                {
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    // Reaching here means every live role is out of force-move and in
                    // FormationRun, so all of them get bForceFormation cleared.
                    if (!tmp.GetForceMove() && tmp.SMEngine.GetState() == (int)(EM_AIState.EM_AIS_FormationRun))
                    {
                        tmp.bForceFormation = false;
                    }
                }

                return false;
            case EM_AIFact.EM_AIF_ForceFormation_Event_FormationDash:
                // While the formation is in FormationRun and a role is still arranging, the event
                // is held back; otherwise the fact is true exactly when the pending event is a
                // dash.
                if(SMEngine.GetState() == (int)EM_AIState.EM_AIS_FormationRun)
                {
                    if(CheckForceFormation())
                    {
                        //检查是否全部布阵完毕
                        return false;
                    }
                }
                return m_emFormationEvent == EM_ForceFormationEvent.EM_ForceFormationEvent_FormationDash;

            case EM_AIFact.EM_AIF_ForceFormation_Event_FormationSkill:
                // Same gate as the dash fact, for a pending skill event.
                if (SMEngine.GetState() == (int)EM_AIState.EM_AIS_FormationRun)
                {
                    if (CheckForceFormation())
                    {
                        //检查是否全部布阵完毕
                        return false;
                    }
                }
                return m_emFormationEvent == EM_ForceFormationEvent.EM_ForceFormationEvent_FormationSkill;
        }
        return false;
    }

    /// <summary>
    /// Per-state tick work for the state id passed in; Run drives the engine that calls it.
    /// </summary>
    public void OnStateUpdate(int nState)
    {
        switch (nState)
        {
            case (int)EM_AIState.EM_AIS_NeedDestroy:    //消除状态

                break;

            case (int)EM_AIState.EM_AIS_MoveToEnemy:    //冲锋状态
            
                // With no valid target and no win yet, a new target is chosen from the opposing
                // army: ranged formations take the nearest, melee ones a choice that also weighs
                // attacker counts. The state finishes only once that choice is attackable;
                // otherwise it retries next tick.
                if(!IsAtkable(m_targetFmt))
                {
                    if(!m_bWinOver)
                    {
                        CFormation formation = null;
                        if(CTBLInfo.IsLongRange(GetSoldierType()))
                        {
                            //远程怪锁定最近的敌人
                            formation = BattleTest.GetOppositeArmy(m_isRed).GetNearestIndexFormation(this);
                        }
                        else
                        {
                            //锁定最近的攻击对象
                            formation = BattleTest.GetOppositeArmy(m_isRed).GetNearestAndAtkCountIndexFormation(this);
                        }
                        SetTargetFmt(formation);
                    }

                    if (IsAtkable(m_targetFmt))
                    {
                        SMEngine.StateFinish = true;
                    }
                }
                break;
            case (int)EM_AIState.EM_AIS_Crash:              //碰撞状态
                // After the crash timeout started on entry elapses, the engine is told to move to
                // NeedDestroy.
                if (SMEngine.StateTimeout.TimeOver())
                {
                    SMEngine.SetNeedDestroy();
                }
                break;
            case (int)EM_AIState.EM_AIS_FormationLooking:   //阵型扫描中
                if (GetFormationState() == EM_FORMATION_STATE.EM_FORMATION_STATE_IDLE)
                {
                    CFormation targetFmt = null;
                    List<CFormation> targetFmts = BattleTest.GetOppositeArmy(m_isRed).GetAllFormationByIndexType(this);
                    if (targetFmts.Count > 0)
                    {
                        targetFmts.Sort(SortInSeekFmt);
                        targetFmt = targetFmts[0];
                    }
                }
                // Runs on every tick in this state, so the shout cooldown only counts down while
                // the formation is looking.
                OnShoutRefresh();
                break;
            case (int)EM_AIState.EM_AIS_FormationRun:       //阵型变化中
                break;
            
            case (int)EM_AIState.EM_AIS_FormationSkillRun:       //阵型技能
                // The skill event stays pending while any live role with an attackable target has
                // not been told to force-attack, or is still playing that attack. Only when no
                // such role remains is the event reset to Null, which makes the skill-event fact
                // false.
                foreach (var tmp in m_listRole)
                {
                    if(tmp.IsDead() || !tmp.IsAtkable(tmp.GetTargetRole()))
                    {
                        continue;
                    }
                    if(tmp.m_bForceAtk && !tmp.m_bPlayingAtk)
                    {
                        continue;
                    }
                    return;
                }
                m_emFormationEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null;
                break;
            case (int)EM_AIState.EM_AIS_FormationAtkRun:       //阵型冲阵
                // Same pattern for the dash: the event is reset once every live role with an
                // attackable target is force-attacking and no longer force-moving.
                foreach (var tmp in m_listRole)
                {
                    if (tmp.IsDead() || !tmp.IsAtkable(tmp.GetTargetRole()))
                    {
                        continue;
                    }
                    if (tmp.m_bForceAtk && !tmp.GetForceMove())
                    {
                        continue;
                    }
                    return;
                }
                m_emFormationEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null;
                break;
            default: 
                break;
        }
    }
    
    /// <summary>
    /// One-off setup when a state begins; the state ids are shared with the roles' state machines.
    /// </summary>
    public void OnStateEnter(int nState)
    {
        switch (nState)
        {
            case (int)EM_AIState.EM_AIS_FormationIdle:      //阵型扫描状态
                break;
            case (int)EM_AIState.EM_AIS_FormationLooking:
                SMEngine.SendSelfGolbalMsg((int)EM_AIMsg.EM_AIMsg_FindTarget, 0, m_targetFmt);//即将进入冲锋状态，让士兵与另一方士兵战斗
                break;
            case (int)EM_AIState.EM_AIS_Crash:              //碰撞状态
                // The crash state lasts until this timeout elapses; OnStateUpdate then requests
                // NeedDestroy.
                SMEngine.StateTimeout.Startup(200);
                SMEngine.SendSelfGolbalMsg((int)EM_AIMsg.EM_AIMsg_Crash, 0, this);

                //碰撞时解除了与对方的关联关系
                if (m_targetFmt != null)
                {
                    // Unlinks both ways: NotifyCrash removes the target from this formation's
                    // attacker list and drops the target's lock on this one, and
                    // SetTargetFmt(null) removes this formation from the target's attacker list.
                    m_targetFmt.NotifyCrash(this);
                    SetTargetFmt(null);
                }
                break;
            case (int)EM_AIState.EM_AIS_NeedDestroy:        //销毁状态
                // Survivors regroup around the hero (PLACE) over lerp 1.5. The battle state is
                // then set to a win for this formation's colour and each live role is flagged
                // bWinOver.
                if (!IsFallen())
                {
                    RefreshFormation(EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE, 1.5f);
                }

                BattleTest.Instance.State = m_isRed ? BattleTest.FightState.RED_WIN : BattleTest.FightState.BLUE_WIN;

                foreach (var tmp in m_listRole)
                {
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    tmp.bWinOver = true;
                }
                break;
            case (int)EM_AIState.EM_AIS_FormationRun:       //变阵到某个状态
                if (!IsFallen())
                {
                    // Starts the FormationRun time limit and sends the Formation message carrying
                    // this formation; a fallen formation skips both.
                    SMEngine.StateTimeout.Startup(4000);
                    SMEngine.SendSelfGolbalMsg((int)EM_AIMsg.EM_AIMsg_Formation, 0, this);
                }
                break;
            case (int)EM_AIState.EM_AIS_FormationAtkRun:       //阵型冲阵到目的地
                // The dash shifts the whole formation, keeping its shape, to a point 30 units past
                // the target's centre (ENEMYBACKORIGIN, lerp 4). It then releases m_pGartherSkill
                // from the hero at the hero's current target; the damage is computed once, here.
                // Without a valid target the event is reset so that the dash fact goes false.
                if (!IsFallen() && IsAtkable(m_targetFmt))
                {
                    RefreshFormation(EM_FORMATION_TYPE.EM_FORMATION_TYPE_ENEMYBACKORIGIN, 4);
                    CRole hero = GetHero();
                    float nDmg = CFight.Instance.GetSkillDamage(hero, hero.GetTargetRole(), m_pGartherSkill);
                    CSkillAni skillAni = new CSkillAni()
                    {
                        m_atker = hero,
                        m_target = hero.GetTargetRole(),
                        m_fDamage = nDmg,
                        m_cSkill = m_pGartherSkill
                    };
                    GameObject effect = null;
                    effect = CEffectManager.Instance.GetEffect(m_pGartherSkill.strRlsAnime, m_pGartherSkill.strPath);
                    effect.GetComponent<CSkillAnimation>().InitReleaseNew(skillAni, effect);
                }
                else
                {
                    Debug.LogWarning(this.m_isRed + " Dash Target Lost " + m_vFormationIndex);
                    m_emFormationEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null;
                }

                break;
            case (int)EM_AIState.EM_AIS_FormationSkillRun:       //阵型技能施展
                // Same release as the dash but with no move; without a valid target the pending
                // event is reset.
                if (!IsFallen() && IsAtkable(m_targetFmt))
                {
                    CRole hero = GetHero();
                    float nDmg = CFight.Instance.GetSkillDamage(hero, hero.GetTargetRole(), m_pGartherSkill);
                    CSkillAni skillAni = new CSkillAni()
                    {
                        m_atker = hero,
                        m_target = hero.GetTargetRole(),
                        m_fDamage = nDmg,
                        m_cSkill = m_pGartherSkill
                    };
                    GameObject effect = null;
                    effect = CEffectManager.Instance.GetEffect(m_pGartherSkill.strRlsAnime, m_pGartherSkill.strPath);
                    effect.GetComponent<CSkillAnimation>().InitReleaseNew(skillAni, effect);
                }
                else
                {
                    Debug.LogWarning(this.m_isRed + " Skill Target Lost " + m_vFormationIndex);
                    m_emFormationEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// On leaving a dash or skill state, live roles return to Move and their forced-attack flags
    /// are cleared, so the update checks start fresh next time.
    /// </summary>
    public void OnStateExit(int nState)
    {
        switch (nState)
        {
            case (int)EM_AIState.EM_AIS_FormationRun:       //变阵到某个状态
                break;
            case (int)EM_AIState.EM_AIS_FormationAtkRun:       //阵型冲阵
                foreach (var tmp in m_listRole)
                {
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    tmp.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;
                    tmp.m_bForceAtk = false;
                    tmp.m_bPlayingAtk = false;
                }
                break;
            case (int)EM_AIState.EM_AIS_FormationSkillRun:       //阵型技能
                foreach (var tmp in m_listRole)
                {
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    tmp.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Move;
                    tmp.m_bForceAtk = false;
                    tmp.m_bPlayingAtk = false;
                }
                break;
        }
    }

    public void ProcMsg(CSMMsg msg, int nState)
    {
        // A fallen formation ignores every message.
        if(IsFallen())
        {
            return;
        }

        switch (msg.GetType())
        {
            case (int)EM_AIMsg.EM_AIMsg_SeekingEnemy: //阵型搜寻士兵与另一个兵种战斗
                CRole role = (CRole)msg.GetInfoAdd();
                // A soldier asking for an enemy is given the current target. If that target is no
                // longer attackable, the formation drops it and switches to MoveToEnemy, whose
                // update picks a new one; one that has won stays in NeedDestroy, which records the
                // result once.
                if (IsAtkable(m_targetFmt))
                {
                    //通知士兵可以中战斗了
                    SMEngine.SendMsg(role.SMEngine, (int)EM_AIMsg.EM_AIMsg_FindTarget, 0, m_targetFmt, -1);
                }
                else if (SMEngine.GetState() != (int)EM_AIState.EM_AIS_NeedDestroy)
                {
                    //找敌对阵型
                    SetTargetFmt(null);
                    SMEngine.SetNextState((int)EM_AIState.EM_AIS_MoveToEnemy);
                }
                break;
            case (int)EM_AIMsg.EM_AIMsg_AttackFind: //阵型找到敌对阵型
                // Locks on to the formation in the message and moves to FormationLooking, whose
                // entry sends FindTarget with that target.
                CFormation formation = (CFormation)msg.GetInfoAdd();
                SetTargetFmt(formation);
                SMEngine.SetNextState((int)EM_AIState.EM_AIS_FormationLooking);
                break;
            case (int)EM_AIMsg.EM_AIMsg_Crash:   
                SMEngine.SetNextState((int)EM_AIState.EM_AIS_Crash);
                break;
            case (int)EM_AIMsg.EM_AIMsg_SeekingForceEnemy:
                // Forwarded only when the message comes from one of this formation's own children;
                // it is re-sent with the role so that another formation can supply an enemy.
                if (CSMOwnerMgr.Inst().IsChildMsg(msg, this))
                {
                    CRole roleData = (CRole)msg.GetInfoAdd();

                    //跨阵型寻敌
                    SMEngine.SendSelfGolbalMsg((int)EM_AIMsg.EM_AIMsg_ForceRoleSeekingEnemy, 0, roleData);
                }
                break;
            case (int)EM_AIMsg.EM_AIMsg_ForceStaryFormation:
                // Sets the same layout type and role flags as StartFormation with PLACE, but keeps
                // the pending event, skips RefreshFormation and sends the Formation message
                // instead.
                m_emCurFormationType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE;

                Debug.Log(m_vFormationIndex + " Count:" + m_listRole.Count);
                foreach(var t in m_listRole)
                {
                    if(t.IsDead())
                    {
                        continue;
                    }
                    Debug.Log(m_vFormationIndex);
                    t.bForceFormation = true;
                }
                SMEngine.SetNextState((int)EM_AIState.EM_AIS_FormationRun);
                SMEngine.SendSelfGolbalMsg((int)EM_AIMsg.EM_AIMsg_Formation, 0, this);
                break;

            default:
                break;
        }
    }
    #endregion

    #endregion

    private bool IsSkillMatch(int sID)
    {
        // True when the skill's level-1 table type equals the formation's char type.
        CSkill pskill = CSkillMgr.Instance.GetSkill(sID);
        CTBLInfo.CSkillInfo pCSkInfo = CTBLInfo.Inst.GetSkillInfo(pskill.nTBID, 1);
        return pCSkInfo.emType == em_charType;
    }
    
    public bool HasDie()
    {
        // The hero is in m_listRole beside the nSoldierNum soldiers. It is also true when fewer were
        // built or when recruits push the count above it.
        return m_nMaxNum + 1 != m_listRole.Count;
    }

    public int GetAliveCount()
    {
        return m_listRole.Count;
    }

    //步兵剩余血量的比例
    public float GetHPRate()
    {
        // Mean of each role's HP/MaxHP, so one full role and one at half HP give 0.75; every role
        // weighs the same whatever its MaxHP. An empty list makes the final division 0/0, which
        // gives NaN.
        float rate = 0;
        
        for (int i = 0; i < m_listRole.Count; i++)
        {
            rate += (m_listRole[i].HP / m_listRole[i].MaxHP);
        }
        
        rate /= (float)m_listRole.Count;

        return rate;
    }

    public void Run()
    {
        // Ticks the formation's state machine once; it does nothing before SMEngine is assigned.
        if (SMEngine != null)
        {
            SMEngine.Update();
        }
    }

    //被替代的职业，或者被召回
    public void ReductRole(CRole role)
    {
        // Unhooks the death callback before removing the role, so its later death no longer
        // touches this formation. FormationIndex values and relative offsets of the others are not
        // recomputed.
        if(m_listRole.Contains(role))
        {
            role.m_dlgOnDead -= this.OnRoleDead;
            role.Hero = null;
            m_listRole.Remove(role);
        }
    }

    //被募集或者营救
    public void RecruitRole(CRole role)
    {
        // Hooks OnRoleDead and makes the role follow this formation's hero; the membership check
        // prevents a second subscription. The new role goes last and keeps whatever FormationIndex
        // it had.
        if (!m_listRole.Contains(role))
        {
            role.m_dlgOnDead += this.OnRoleDead;
            role.Hero = GetHero();
            m_listRole.Add(role);
        }
    }
    
    /// <summary>
    /// Soldier count from the character data; it sizes the DEFAULT layout and is the base for
    /// HasDie, with the hero counted on top.
    /// </summary>
    private int                         m_nMaxNum;
    private CRole                       m_Hero;
    private bool                        m_isRed = false;
    /// <summary>
    /// Set in OnRoleDead when m_listRole empties and never cleared in this class; IsAtkable and
    /// ProcMsg then treat the formation as gone.
    /// </summary>
    private bool                        m_isFallen = false;  //士兵已经全部死亡
    public delegate void                DLG_OnPreDestroy(CFormation fmt);
    /// <summary>
    /// Invoked once, with this formation, when the last role is removed by death.
    /// </summary>
    public DLG_OnPreDestroy             m_dlgOnFall = null;
    private Vector3                     vFirstPos = Vector3.zero;
    private Vector3                     vFormationStartPos = Vector3.zero;
    private float                       fSeekEnemyRadius = 400f;
    private int                         m_nRows = 5;
    
    #region API
    private void OnRoleDead(CRole role)
    {
        // Only roles still listed count, so a duplicate death report or a role already removed by
        // ReductRole is ignored. The unit tally is reduced for soldiers only, matching the
        // additions made for soldiers at creation.
        if(m_listRole.Contains(role))
        {
            m_listRole.Remove(role);
            if (!role.bHero)
            {
                BattleTest.Instance.DelUnit(role.RoleSecondType);
            }
            if (m_listRole.Count == 0)
            {
                m_isFallen = true;
                if(m_dlgOnFall != null)
                {
                    m_dlgOnFall(this);
                }
            }
        }
    }

    //如果一方已经销毁，通知另一方取消战斗状态
    private void NotifyCrash(CFormation fmt)
    {
        // Called on the target by a crashing formation: fmt is the crasher, so the crasher forgets
        // this formation as an attacker and this one drops its lock on the crasher.
        fmt.RemoveAttacker(this); 
        if(m_targetFmt == fmt)
        {
            SetTargetFmt(null);
        }
    }

    //获取布阵时的参考基准坐标
    public Vector3 CalcCentroidPos(bool bHere = true)
    {
        // With bHere true and a living hero, the hero's local position is the reference. Otherwise
        // it is the mean of the live roles' local positions: live roles at (0,0,0) and (10,20,0)
        // give (5,10,0). With no live role the result is Vector3.zero.
        if(bHere && m_Hero != null && !m_Hero.IsDead())
        {
            return m_Hero.ObjRole.transform.localPosition;
        }

        int nCount = 0;
        Vector3 vPosition = Vector3.zero;
        for (int i = 0; i < m_listRole.Count; i++)
        {
            if (m_listRole[i].IsDead())
            {
                continue;
            }
            nCount++;
            vPosition += m_listRole[i].ObjRole.transform.localPosition;
        }

        if(nCount > 0)
        {
            vPosition /= nCount;
        }

        return vPosition;
    }

    public CRole GetSortedRole(CRole observer, bool getMin = true)
    {
        // An empty formation yields no target; the log line below only fires for one particular
        // observer.
        if(m_listRole.Count == 0)
        {
            if(observer.m_myFormation.m_vFormationIndex == new Vector2(4, 0) && !m_isRed && observer.FormationIndex == 10)
            {
                Debug.Log("m_listRole.Count = 0");
            }

            return null;
        }

        // Sorts m_listRole itself by RoleCmp, so the list order changes for every user, including
        // the index lookups in GetRoleFreeTarget and the slot numbers in OnShoutRefresh.
        m_listRole.Sort(RoleCmp);

        CRole role = null;
        if (getMin)
        {
            for(int i = 0; i < m_listRole.Count; i++)
            {
                if (!observer.IsAtkable(m_listRole[i]))
                {
                    continue;
                }

                // Soldiers take precedence: the first attackable soldier in scan order wins, and
                // the hero is returned only when no attackable soldier exists. getMin scans from
                // the least-attacked end, otherwise from the most-attacked end.
                if(m_listRole[i].RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero && role == null)
                {
                    role = m_listRole[i];
                }
                else if(m_listRole[i].RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                {
                    role = m_listRole[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = m_listRole.Count - 1; i >= 0; i--)
            {
                if (!observer.IsAtkable(m_listRole[i]))
                {
                    continue;
                }
                if (m_listRole[i].RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero && role == null)
                {
                    role = m_listRole[i];
                }
                else if (m_listRole[i].RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                {
                    role = m_listRole[i];
                    break;
                }
            }
        }
        return role;
    }

    //按既有的位置索引获取目标
    public CRole GetRoleFreeTarget(CRole observer)
    {
        if (m_listRole.Count == 0)
        {
            return null;
        }

        CRole role = null;
        // Prefers the role at the observer's own FormationIndex in this list, pairing slot against
        // slot; if that index is out of range or not attackable, the first attackable role is
        // used.
        int index = observer.FormationIndex;
        if (index < m_listRole.Count && observer.IsAtkable(m_listRole[index]))
        {
            role = m_listRole[index];
        }

        if(role == null)
        {
            for(int i = 0; i < m_listRole.Count; i++)
            {
                if (!observer.IsAtkable(m_listRole[i]))
                {
                    continue;
                }

                role = m_listRole[i];
                break;
            }
        }

        return role;
    }

    /// <summary>
    /// Returns the nearest (getMin) or farthest role to orgRole by raw position, skipping orgRole
    /// itself; dead or unattackable roles are not filtered out. If orgRole is the only role, the
    /// result is null.
    /// </summary>
    public CRole GetRoleByDistance(CRole orgRole, bool getMin = true)
    {
        if(m_listRole.Count == 0)
        {
            return null;
        }

        Vector3 vDis = Vector3.zero;
        CRole role = null;
        foreach (CRole r in m_listRole)
        {
            if(r == orgRole)
            {
                continue;
            }

            Vector3 vSub = r.CurrentPosition - orgRole.CurrentPosition;
            // The zero offset doubles as the "not seeded yet" mark, so the first other role seeds
            // the search.
            if(vDis == Vector3.zero)
            {
                vDis = vSub;
                role = r;
            }
            if (getMin)
            {
                if (vSub.magnitude < vDis.magnitude)
                {
                    vDis = vSub;
                    role = r;
                }
            }
            else
            {
                if (vSub.magnitude > vDis.magnitude)
                {
                    vDis = vSub;
                    role = r;
                }
            }
        }
        return role;
    }

    /// <summary>
    /// Ascending by attacker count, ties broken by enmity list size; for example counts 0 and 2 put
    /// the first role ahead whatever its enmity.
    /// </summary>
    private int RoleCmp(CRole lhs, CRole rhs)
    {
        if (lhs.GetAttackerCount() == rhs.GetAttackerCount())
        {
            return Comparer<int>.Default.Compare(lhs.m_enmityRevertList.GetEnmitySize(), rhs.m_enmityRevertList.GetEnmitySize());
        }
        return Comparer<int>.Default.Compare(lhs.GetAttackerCount(), rhs.GetAttackerCount());
    }

    public bool IsAtkable(CFormation target)
    {
        // A valid target is another formation of the opposite colour, with neither side fallen.
        if(target == null || this == target)
        {
            return false;
        }

        if(m_isRed == target.m_isRed)
        {
            return false;
        }
        
        if(IsFallen() || target.IsFallen())
        {
            return false;
        }

        return true;
    }

    #region Property
    public CRole GetHero() { return m_Hero; }
    public CTBLInfo.EM_CharType GetSoldierType()
    {
        return em_charType;
    }

    public bool IsFallen() { return m_isFallen; }
    public bool IsRed() { return m_isRed; }

    public bool IsInSameSide(CFormation fmt) { return IsRed() == fmt.IsRed(); }

    public List<CRole> GetAllRole() { return m_listRole; }
    #endregion

    /// <summary>
    /// Live members of the formation, hero included; OnRoleDead, RecruitRole and ReductRole change
    /// it and GetSortedRole reorders it.
    /// </summary>
    private List<CRole> m_listRole = new List<CRole>();

    public List<CRole> Roles { get { return m_listRole; } }
    //-------------------HelpFunc-------------------

    //获取第一个士兵的出发位置
    private void SetFirstPos(Vector3 vCore, bool bSelf)
    {
        // bSelf is the red flag. Red moves the hero point 30 units left and blue 30 right, and the
        // first slot is 10 further left and 50 up: from a core at (0,0,0), red gives (-40,50,0)
        // and blue (20,50,0).
        if (bSelf)
        {
            Vector3 vHero = new Vector3(vCore.x - fRowOffset * 6f, vCore.y, vCore.z);
            this.vFirstPos = new Vector3(vHero.x - 2f * fRowOffset, vHero.y + 2f * fRowDistance, vHero.z);
        }
        else
        {
            Vector3 vHero = new Vector3(vCore.x + fRowOffset * 6f, vCore.y, vCore.z);
            this.vFirstPos = new Vector3(vHero.x - 2f * fRowOffset, vHero.y + 2f * fRowDistance, vHero.z);
        }
    }

    //设置每个士兵的出发位置
    private Vector3 SetEmbattlePos(int nIndx, int nMaxNum, bool bSelf, Vector3 vStartPos, EM_FORMATION_TYPE emType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_DEFAULT)
    {
        Vector3 vSelfPos = Vector3.zero;
        switch (emType)
        {
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_DEFAULT:                
                // DEFAULT uses nMaxNum rounded up to an even half as the soldiers per column,
                // centred by nRowCount. For nMaxNum 6: three per column, start shifted by
                // (5,-25,0), and index 4 lands in column 1, row 1, at start +(−25,−25) for red or
                // +(35,−25) for blue.
                int nLineCount = nMaxNum / 2 + nMaxNum % 2;
                int nRowCount = 5 - nLineCount;
                Vector3 vfirstPos = vStartPos - new Vector3(-fRowOffset * ((float)nRowCount / 2f), fRowDistance * ((float)nRowCount / 2f), 0f);

                int left = nIndx / nLineCount;
                int right = nIndx % nLineCount;
            
                vSelfPos = bSelf ? new Vector3(vfirstPos.x - left * fLineDistance + fRowOffset * right, vfirstPos.y - right * fRowDistance, vfirstPos.z) : 
                                            new Vector3(vfirstPos.x + left * fLineDistance + fRowOffset * right, vfirstPos.y - right * fRowDistance, vfirstPos.z);
            
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_CATAPULT:
                int nRowCount2 = 2;
                // CATAPULT alternates two slots: even indices sit at the start point, odd ones 30
                // units back on x (away from the enemy side) and 125 lower on y.
                int right2 = nIndx % nRowCount2;
                vSelfPos = bSelf ? new Vector3(vStartPos.x - right2 * fLineDistance, vStartPos.y - right2 * 5 * fRowDistance, vStartPos.z) :
                                            new Vector3(vStartPos.x + right2 * fLineDistance, vStartPos.y - right2 * 5 * fRowDistance, vStartPos.z);
                break;

        }
        // Any other layout type returns Vector3.zero.
        return vSelfPos;
    }
    #endregion

    //检查强制是否布阵完毕
    public bool CheckForceFormation()
    {
        // True as soon as any live role is still force-moving or is not yet in its FormationRun
        // state; false once every live role has arrived, and also when no live role remains.
        foreach (var tmp in m_listRole)
        {
            if (tmp.IsDead())
            {
                continue;
            }
            if (!tmp.GetForceMove() && tmp.SMEngine.GetState() == (int)(EM_AIState.EM_AIS_FormationRun))
            {
                continue;
            }
            return true;
        }

        return false;
    }

    public Vector2 m_vFormationIndex = new Vector2();

    public enum EM_INDEXTYPE
    {
        EM_INDEXTYPE_NULL = 0,
        EM_INDEXTYPE_UP = 1,
        EM_INDEXTYPE_MIDDLE = 2,
        EM_INDEXTYPE_DOWN = 3,
    }
    public EM_INDEXTYPE m_emIndexType = EM_INDEXTYPE.EM_INDEXTYPE_NULL;
    /// <summary>
    /// Stores the grid cell and classifies the row: rows 0 and 1 are UP, 2 is MIDDLE, 3 and 4 are
    /// DOWN, and any other row is NULL.
    /// </summary>
    public void SetFormationIndex(int nRow, int nLine)
    {
        m_vFormationIndex.x = nRow;
        m_vFormationIndex.y = nLine;

        if (nRow >= 0 && nRow <= 1)
        {
            m_emIndexType = EM_INDEXTYPE.EM_INDEXTYPE_UP;
        }
        else if (nRow == 2)
        {
            m_emIndexType = EM_INDEXTYPE.EM_INDEXTYPE_MIDDLE;
        }
        else if (nRow >= 3 && nRow <= 4)
        {
            m_emIndexType = EM_INDEXTYPE.EM_INDEXTYPE_DOWN;
        }
        else
        {
            m_emIndexType = EM_INDEXTYPE.EM_INDEXTYPE_NULL;
        }
    }

    /// <summary>
    /// Layout chosen by the last StartFormation, ForceStaryFormation or InvalidTarget fact.
    /// </summary>
    public EM_FORMATION_TYPE m_emCurFormationType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE;
    //触发布阵命令
    public void StartFormation(EM_FORMATION_TYPE fType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE, EM_ForceFormationEvent fEvent = EM_ForceFormationEvent.EM_ForceFormationEvent_Null)
    {
        // Records the layout and event, flags every live role for a forced move, switches the
        // machine to FormationRun and sends the roles toward the new layout with lerp 6.
        m_emCurFormationType = fType;
        m_emFormationEvent = fEvent;

        foreach (var tmp in m_listRole)
        {
            if(tmp.IsDead())
            {
                continue;
            }
            tmp.bForceFormation = true;
        }

        //切换阵型状态
        SMEngine.SetNextState((int)EM_AIState.EM_AIS_FormationRun);

        RefreshFormation(m_emCurFormationType, 6);
    }

    /// <summary>
    /// Sends each role toward a slot of the chosen layout through SetMoveForce, with fLerp passed
    /// through. Most branches first break any current move, dead roles included, and skip dead
    /// roles when assigning slots.
    /// </summary>
    public void RefreshFormation(EM_FORMATION_TYPE emType = EM_FORMATION_TYPE.EM_FORMATION_TYPE_DEFAULT, float fLerp = 1f)
    {
        switch (emType)
        {
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_DEFAULT:
                foreach(var tmp in m_listRole)
                {
                    CMoveSimMgr.Inst().BreakMoving(tmp, false);
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    // Returns every live role to the spot recorded at the last layout setup, the
                    // constructor's or OnSummonSoldier's, ignoring where the formation has moved
                    // since.
                    tmp.SetMoveForce( this.vFormationStartPos + tmp.vRelativeFormationPos, fLerp);
                }
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE:
                // Keeps the stored shape but centres it on the current reference point, the hero
                // while alive.
                Vector3 vCentroid = CalcCentroidPos();
                foreach (var tmp in m_listRole)
                {
                    CMoveSimMgr.Inst().BreakMoving(tmp, false);
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    tmp.SetMoveForce(vCentroid + tmp.vRelativeFormationPos, fLerp);
                }
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_TRINGLE:
                // Builds a wedge from the mean position, hero first, then live soldiers in list
                // order: row k holds k+1 members and starts k×30 toward the own side and k×12.5
                // up, each member 5 right and 25 down from the previous. With six members and red,
                // one sits at the centre, two start at (−30,12.5) and three at (−60,25).
                Vector3 vCentreTri = CalcCentroidPos(false);
                List<CRole> listAllTri = new List<CRole>();
                if (!m_Hero.IsDead())
                {
                    listAllTri.Add(m_Hero);
                }
                foreach (var tmp in m_listRole)
                {
                    CMoveSimMgr.Inst().BreakMoving(tmp, false);
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    if(tmp.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                    {
                        listAllTri.Add(tmp);
                    }
                }

                int nCountTri = 0;
                int c = 0;
                while (c < listAllTri.Count)
                {
                    int nDir = m_isRed ? -1 : 1;
                    Vector3 vStartTri = new Vector3(vCentreTri.x + nCountTri * (nDir * fLineDistance), vCentreTri.y + nCountTri * (fRowDistance * 0.5f), vCentreTri.z);
                    for (int i = c; i < c + (nCountTri + 1); i++)
                    {
                        if (i >= listAllTri.Count)
                        {
                            break;
                        }
                        Vector3 location = new Vector3(vStartTri.x + (i - c) * fRowOffset, vStartTri.y - (i - c) * fRowDistance, vStartTri.z);
                        listAllTri[i].SetMoveForce(location, fLerp);
                    }
                    c += nCountTri + 1;
                    nCountTri++;
                }
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_ENEMYBACK:
                // The same wedge, anchored 30 units past the target's centre along the line from
                // this formation's mean to the target's; it needs m_targetFmt set.
                Vector3 vCentreEB = CalcCentroidPos(false);
                Vector3 vTargetCentre = m_targetFmt.CalcCentroidPos(false);
                Vector3 vDirf = (vTargetCentre - vCentreEB).normalized;

                //目标位置
                Vector3 vAft = vTargetCentre + vDirf * 30f;
                
                List<CRole> listAllEB = new List<CRole>();
                if (!m_Hero.IsDead())
                {
                    listAllEB.Add(m_Hero);
                }
                foreach (var tmp in m_listRole)
                {
                    CMoveSimMgr.Inst().BreakMoving(tmp, false);
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    if (tmp.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
                    {
                        listAllEB.Add(tmp);
                    }
                }

                int nCountEB = 0;
                int i2 = 0;
                while (i2 < listAllEB.Count)
                {
                    //左右渐变
                    int nDir = m_isRed ? -1 : 1;
                    Vector3 vStartTri = new Vector3(vAft.x + nCountEB * (nDir * fLineDistance), vAft.y + nCountEB * (fRowDistance * 0.5f), vAft.z);
                    for (int i = i2; i < i2 + (nCountEB + 1); i++)
                    {
                        if (i >= listAllEB.Count)
                        {
                            break;
                        }
                        //上下渐变
                        Vector3 location = new Vector3(vStartTri.x + (i - i2) * fRowOffset, vStartTri.y - (i - i2) * fRowDistance, vStartTri.z);
                        listAllEB[i].SetMoveForce(location, fLerp);
                    }
                    i2 += nCountEB + 1;
                    nCountEB++;
                }
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_ENEMYBACKORIGIN:
                // Shifts every role, dead ones included and without breaking current moves, by the
                // offset that moves the formation's mean to 30 units past the target's centre, so
                // the shape is kept.
                Vector3 vCentreEBO = CalcCentroidPos(false);
                Vector3 vTargetCentreO = m_targetFmt.CalcCentroidPos(false);
                Vector3 vDirfO = (vTargetCentreO - vCentreEBO).normalized;

                //目标位置
                Vector3 vAftO = vTargetCentreO + vDirfO * 30f;
                foreach (var tmp in m_listRole)
                {
                    Vector3 vRelativeEB = tmp.ObjRole.transform.localPosition - vCentreEBO;
                    Vector3 vTargetEB = vAftO + vRelativeEB;
                    tmp.SetMoveForce(vTargetEB, fLerp);
                }
                break;
            case EM_FORMATION_TYPE.EM_FORMATION_TYPE_ORIGIN:
                // Orders each live role to its current position, which halts the formation where
                // it stands.
                foreach (var tmp in m_listRole)
                {
                    CMoveSimMgr.Inst().BreakMoving(tmp, false);
                    if (tmp.IsDead())
                    {
                        continue;
                    }
                    tmp.SetMoveForce(tmp.ObjRole.transform.localPosition, fLerp);
                }
                break;
            default:
                break;
        }
    }

    
    private float fShoutCD = 2.5f;
    private int nShoutRage = 50;

    //阵型治疗呐喊
    public void OnShoutRefresh()
    {
        // Cooldown of 2.5 time units counted down by frame time; while it runs nothing else
        // happens, and every check resets it.
        if(fShoutCD > 0)
        {
            fShoutCD -= Time.deltaTime;
            return;
        }

        // Random.Range over ints excludes its upper bound, so 0–99 is drawn and a shout happens on
        // 31 of 100 checks, from 1 or 2 roles and never more than are alive.
        int nRand = UnityEngine.Random.Range(0, 100);
        if (nRand <= 30)
        {
            //部分成员发喊话
            int nRandCount = UnityEngine.Random.Range(1, 3);
            nRandCount = Mathf.Min(GetAliveCount(), nRandCount);
            for (int i = 0; i < nRandCount; i++)
            {
                // Slots are picked independently, so the same role can shout twice in one check.
                int rndFormationIndex = UnityEngine.Random.Range(0, GetAliveCount());
                CRole role = m_listRole[rndFormationIndex];
                GameObject name = role.ObjRole;
                GameObject effect = null;
                effect = CEffectManager.Instance.GetEffect("effect_zi_Sprite", "SpriteDatabase/0509/zi");
                
                CSkillAnimation skAni = effect.GetComponent<CSkillAnimation>();
                if (skAni == null)
                {
                    skAni = effect.AddComponent<CSkillAnimation>();
                }
                skAni.InitWord(role, effect);
            }
        }



        fShoutCD = 2.5f;
    }

    public void RemoveAttacker(CFormation formation)
    {
        // Removing a formation that is not listed leaves the list unchanged.
        m_listAttacker.Remove(formation);
    }

    public void AddAttacker(CFormation formation)
    {
        // Duplicates are ignored, so an attacker is counted once however often it re-targets this
        // formation.
        foreach(CFormation f in m_listAttacker)
        {
            if(f == formation)
            {
                return;
            }
        }
        m_listAttacker.Add(formation);
    }

    public int GetAttackerCount()
    {
        return m_listAttacker.Count;
    }

    public bool ExistAttacker(CFormation formation)
    {
        foreach (CFormation f in m_listAttacker)
        {
            if (f == formation)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Formations currently targeting this one, maintained by SetTargetFmt and NotifyCrash; its
    /// count drives SortInSeekFmt and target choice.
    /// </summary>
    private List<CFormation> m_listAttacker = new List<CFormation>();

    /// <summary>
    /// Spawns nNum soldiers of type nID around vPos, using nNum as the layout size, and hooks each
    /// into the battle: unit tally, global role list and this formation's current target. Roles
    /// with a state machine are activated with 10 and registered as children of this formation's
    /// owner, so their forced seek messages pass the child check in ProcMsg.
    /// </summary>
    public void OnSummonSoldier(int nID, int nNum, Vector3 vPos, CCharactorBaseData pChar)
    {
        int nRndFormationType = UnityEngine.Random.Range(1, nNum + 1);

        for (int i = 0; i < nNum; i++)
        {
            CTBLInfo.ST_Soldier pSoldier = CTBLInfo.Inst.GetSoliderInfoByID(nID);

            CRole role = CRoleManager.Instance.CreateRole(pChar, nID, m_isRed, false, 1f);
            em_charType = role.RoleSecondType;
            role.CurrentPosition = SetEmbattlePos(i, nNum, m_isRed, vPos, pSoldier.emFormationType);
            role.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Stay;
            role.CurrentGroup = m_pCurrentGroup;
            m_pCurrentGroup.AllHp += role.HP;
            if (m_isRed)
            {
                role.ObjRole.transform.localScale = new Vector3(role.ObjRole.transform.localScale.x * -1, role.ObjRole.transform.localScale.y, role.ObjRole.transform.localScale.z);
            }
            role.SetMyFormation(this);
            role.Forward = GetHero().Forward;

            BattleTest.Instance.AddUnit(em_charType);
            BattleTest.listAllRoles.Add(role.ObjRole);
            role.SetTargetFormation(m_targetFmt);

            if (role.SMEngine != null)
            {
                role.SMEngine.Active(10);
                CSMFormation child = (CSMFormation)CSMOwnerMgr.Inst().GetSMOwnerByUser(this);
                CSMOwnerMgr.Inst().AssignChild(child, role);
            }
        }

        // Recomputes the reference point (hero while alive) and every role's offset and
        // FormationIndex, so older members also get new DEFAULT slots and slot numbers.
        vFormationStartPos = this.CalcCentroidPos(true);
        for (int i = 0; i < m_listRole.Count; i++)
        {
            Vector3 vRelativeFormationPos = m_listRole[i].CurrentPosition - vFormationStartPos;
            m_listRole[i].vRelativeFormationPos = vRelativeFormationPos;
            m_listRole[i].FormationIndex = i;
        }
    }
}
