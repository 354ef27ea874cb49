/*
 * Runs up to three enemy skill slots in a battle. InitSkillInfo loads each slot's table entry and
 * starts its cooldown at full. Update, called each frame, counts cooldowns down and launches at
 * most one ready skill per call. A launch picks a target by skill type, records the slot in
 * SkillReady, adds a CPlayerSkill component to the battle parent object, and passes it BattleTest
 * callbacks plus the slot index that Used returns. Used restarts that slot's cooldown, so the
 * parallel per-slot arrays are the state every method shares. Cooldowns only fall while
 * bStartRefreshCD is true, and InitSkillInfo clears that flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CEnemySkillMgr {
    static Predicate<CArmyGroup.ST_FormationNode> cf;

    /// <summary>
    /// The four arrays are parallel by slot index 0 to 2. A slot is live only when its pSkills
    /// entry is non-null, and fCurSkillCD holds the seconds left before that slot can fire again.
    /// </summary>
    public int[] nSkillID = new int[3];
    public int[] nSkillLev = new int[3];
    public float[] fCurSkillCD = new float[3];
    public CTBLInfo.ST_PlayerSkill[] pSkills = new CTBLInfo.ST_PlayerSkill[3];
    /// <summary>
    /// Gates RefreshSkillCD. InitSkillInfo sets it false, so cooldowns stay frozen until other code
    /// sets it true.
    /// </summary>
    public bool bStartRefreshCD;

    CEnemySkillMgr()
    {

    }

    private static CEnemySkillMgr m_pIns = null;
    public static CEnemySkillMgr Instance
    {
        get{
            if(m_pIns == null)
                m_pIns = new CEnemySkillMgr();
            return m_pIns;
        }
    }

    /// <summary>
    /// Slot index of the skill being launched. Update sets it just before calling Used, which reads
    /// it and then puts it back to 0.
    /// </summary>
    public int SkillReady { get; set; }

    /// <summary>
    /// Fills slots 0 to 2 from the first nCount entries of both arrays, so each array needs at
    /// least min(nCount, 3) elements. With nCount 2, slots 0 and 1 are loaded and slot 2 is
    /// cleared. Each loaded slot starts with its full fCDTime, so no skill fires at the very start
    /// of a fight.
    /// </summary>
    public void InitSkillInfo(int[] SkillsID, int[] SkillsLev, int nCount)
    {
        for(int i = 0; i < 3; ++ i)
        {
            if (i < nCount)
            {
                nSkillID[i] = SkillsID[i];
                nSkillLev[i] = SkillsLev[i];
                pSkills[i] = CTBLInfo.Inst.GetPlayerSkill(nSkillID[i], nSkillLev[i]);

                if(pSkills[i] != null)
                    fCurSkillCD[i] = pSkills[i].fCDTime;
                else
                {
                    // A skill missing from the table leaves pSkills null, which keeps the slot out
                    // of IsSkillInCD and RefreshSkillCD even though its ID and level stay stored.
                    UnityEngine.Debug.LogError("None Enemy Skill" + i + ":" + nSkillID[i] + "  Lev:" + nSkillLev[i]);
                    fCurSkillCD[i] = 0.0f;
                }
            }
            else
            {
                nSkillID[i] = 0;
                nSkillLev[i] = 0;
                pSkills[i] = null;
                fCurSkillCD[i] = 0.0f;
            }
        }
        // Cooldown counting starts paused after every load.
        bStartRefreshCD = false;
    }

    /// <summary>
    /// Called once per frame while the fight runs. It ticks cooldowns, then fires at most one ready
    /// skill, choosing a target by the skill type.
    /// </summary>
    public void Update()
    {
        // RefreshSkillCD runs before the readiness test, so a cooldown that reaches zero or below
        // on this frame can fire in the same call.
        bool haveSkill = pSkills[0] != null || pSkills[1] != null || pSkills[2] != null;
        if (haveSkill)
            RefreshSkillCD();
        // IsSkillInCD returns true when a slot holds a skill whose cooldown has run out, so
        // SkillInCd means at least one skill can fire now.
        bool SkillInCd = IsSkillInCD(0) || IsSkillInCD(1) || IsSkillInCD(2);
        UnityEngine.Debug.Log("EnemySkill" + SkillInCd);
        if (SkillInCd)
        {
            if(!haveSkill)
                return;
            CTBLInfo.ST_PlayerSkill skillUse = null;
            int nSelect = 0;
            // Each later check overwrites nSelect, so the highest ready slot wins. For example,
            // with slots 0 and 2 ready, nSelect ends as 2.
            if (IsSkillInCD(0))
                nSelect = 0;
            if (IsSkillInCD(1))
                nSelect = 1;
            if (IsSkillInCD(2))
                nSelect = 2;

            skillUse = pSkills[nSelect];

            if (skillUse != null)
            {
                // ownNodes is taken from GetArmyGroup(false) and is used for self skills. enemyNodes is
                // taken from GetArmyGroup(true) and is used for offensive skills.
                List<CArmyGroup.ST_FormationNode> ownNodes = BattleTest.GetArmyGroup(false).GetAllFormation();
                List<CArmyGroup.ST_FormationNode> enemyNodes = BattleTest.GetArmyGroup(true).GetAllFormation();
                switch (skillUse.nType)
                {
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_DAMAGE:
                        {
                            //搜寻对方团队中兵力最多者 

                            //如遇兵力形同，则取血量最低者 

                            CFormation formation = null;
                            int nMaxAlive = 0;
                            // The target is the formation with the most living units. A tie goes
                            // to the lower HP rate. Because nMaxAlive starts at 0, formations with no
                            // one alive are never picked.
                            float hp = 1.0f;
                            for (int i = 0; i < enemyNodes.Count; i++)
                            {
                                int nAlive = enemyNodes[i].formation.GetAliveCount();
                                // Example: alive counts 5, 8, 8 with HP rates 0.9, 0.7, 0.4 pick
                                // the third formation. On an equal count and an equal rate, the
                                // earlier formation stays chosen.
                                if (nAlive > nMaxAlive)
                                {
                                    nMaxAlive = nAlive;
                                    hp = enemyNodes[i].formation.GetHPRate();
                                    formation = enemyNodes[i].formation;
                                }
                                else if (nAlive == nMaxAlive)
                                {
                                    float hpRate = enemyNodes[i].formation.GetHPRate();
                                    if (hpRate < hp)
                                    {
                                        hp = hpRate;
                                        formation = enemyNodes[i].formation;
                                    }
                                }
                            }
                            // When no formation qualifies, nothing is launched and the cooldown is
                            // not restarted, so the same slot is tried again next frame.
                            if (formation != null)
                            {
                                // SkillReady must be set before Used() runs inside the argument
                                // list below, because Used reads it to choose which cooldown to
                                // restart and returns it as the slot index.
                                this.SkillReady = nSelect;
                                // Every launch adds a new CPlayerSkill component to the parent
                                // object, and the target's formation center is passed to it in
                                // screen space.
                                CPlayerSkill player = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                                Vector3 vScreenPos = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(formation));
                                player.InitializationEnemy(BattleTest.Instance.m_objParent, new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnRangeSkill), new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnDebuff),this.Used(), vScreenPos);
                            }
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_SELF:
                        {
                            //搜寻血量最少，且当前队伍应有人员已战死者 

                            CFormation formation = null;
                            // Only formations where HasDie() is true are considered. Among them,
                            // the one with the most living units wins, and a tie goes to the lower
                            // HP rate. A formation with no one alive is never chosen, because
                            // nMaxAlive starts at 0.
                            int nMaxAlive = 0;
                            float hp = 1.0f;
                            for (int i = 0; i < ownNodes.Count; i++)
                            {
                                int nAlive = ownNodes[i].formation.GetAliveCount();
                                if (ownNodes[i].formation.HasDie())
                                {
                                    if (nAlive > nMaxAlive)
                                    {
                                        nMaxAlive = nAlive;
                                        hp = ownNodes[i].formation.GetHPRate();
                                        formation = ownNodes[i].formation;
                                    }
                                    else if (nAlive == nMaxAlive)
                                    {
                                        float hpRate = ownNodes[i].formation.GetHPRate();
                                        if (hpRate < hp)
                                        {
                                            hp = hpRate;
                                            formation = ownNodes[i].formation;
                                        }
                                    }
                                }
                            }
                            if (formation != null)
                            {
                                this.SkillReady = nSelect;
                                CPlayerSkill player = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                                Vector3 vScreenPos = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(formation));
                                player.InitializationEnemy(BattleTest.Instance.m_objParent, new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnRangeSkill), new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnDebuff),this.Used(), vScreenPos);
                            }
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_SHORT:
                        {
                            //对方团队中若还有远程者，则攻击之 
                            //如没剩余其他远程者则随机找寻阵型攻击 
                            CFormation target = null;
                            // Long-range formations are preferred. If there are none, any
                            // formation can be chosen. An empty enemyNodes makes targets empty, and
                            // then no skill is fired this frame.
                            CArmyGroup.ST_FormationNode[] targets = Array.FindAll<CArmyGroup.ST_FormationNode>(enemyNodes.ToArray(), (CArmyGroup.ST_FormationNode formation) =>
                            {
                                return CTBLInfo.IsLongRange(formation.formation.em_charType);
                            });
                            if (targets.Length == 0)
                                targets = enemyNodes.ToArray();
                            if (targets.Length == 0)
                                break;
                            // Random.Range with ints excludes the upper bound, so with 3 targets
                            // nPick is 0, 1 or 2.
                            int nPick = UnityEngine.Random.Range(0, targets.Length);
                            target = targets[nPick].formation;
                            this.SkillReady = nSelect;
                            CPlayerSkill player = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                            Vector3 vScreenPos = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(target));
                            // This case and the remote case pass OnCall as the first handler,
                            // where the damage and self cases pass OnRangeSkill.
                            player.InitializationEnemy(BattleTest.Instance.m_objParent, new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnCall), new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnDebuff),this.Used(), vScreenPos);
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_REMOTE:
                        {
                            //搜寻对方团队中心（关口值最大者） 
                            //后退一个技能距离，上下浮动0-5%像素
                            //通知战斗场景，产生怪物

                            Vector3 vLeftmost = Vector3.right * float.MaxValue;
                            // Finds the enemy formation centroid with the smallest x. Starting x
                            // at float.MaxValue lets the first centroid win the first comparison.
                            foreach (CArmyGroup.ST_FormationNode node in enemyNodes)
                            {
                                Vector3 vCentroid = node.formation.CalcCentroidPos(false);
                                if (vCentroid.x < vLeftmost.x)
                                {
                                    vLeftmost = vCentroid;
                                }
                            }
                            // The point moves back along -x by 86% of the skill's use distance and
                            // shifts in y by up to 5% of it either way. With nUseDistance 100,
                            // that is x minus 86 and a y offset between -5 and 5.
                            float fBack = skillUse.nUseDistance * 0.86f;
                            float fJitterY = skillUse.nUseDistance * UnityEngine.Random.Range(-0.05f, 0.05f);
                            vLeftmost.x -= fBack;
                            vLeftmost.y += fJitterY;
                            this.SkillReady = nSelect;
                            CPlayerSkill player = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                            // Like the other cases, the world-space point is converted to screen space.
                            player.InitializationEnemy(BattleTest.Instance.m_objParent, new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnCall), new CPlayerSkill.OnAtkHandler(BattleTest.Instance.OnDebuff), this.Used(), Camera.main.WorldToScreenPoint(vLeftmost));
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Counts each live slot's cooldown down by the frame time, and only while bStartRefreshCD is
    /// true. A value can dip below zero for one frame; the next call clamps it to 0, and
    /// IsSkillInCD treats both values as ready.
    /// </summary>
    void RefreshSkillCD()
    {
        if (!bStartRefreshCD)
            return;
        for(int i = 0; i < 3; ++ i)
        {
            if(pSkills[i] != null)
            {
                if (fCurSkillCD[i] > 0.0f)
                {
                    fCurSkillCD[i] -= Time.deltaTime;
                    float fProgress = fCurSkillCD[i] / pSkills[i].fCDTime;
                }
                else
                    fCurSkillCD[i] = 0.0f;
            }
        }
    }

    /// <summary>
    /// Consumes SkillReady. It returns the slot index, restarts that slot's cooldown to its full
    /// fCDTime, and resets SkillReady to 0.
    /// </summary>
    public int Used()
    {
        UnityEngine.Debug.Log("EnemyMgr UseSKill:" + SkillReady);
        int nUsedIdx = SkillReady;
        ActiveSkillCD(SkillReady);
        SkillReady = 0;
        return nUsedIdx;
        
    }

    /// <summary>
    /// A slot with no skill is left unchanged.
    /// </summary>
    void ActiveSkillCD(int nIdx)
    {
        if(pSkills[nIdx] != null)
            fCurSkillCD[nIdx] = pSkills[nIdx].fCDTime;
    }

    /// <summary>
    /// True when slot nIdx holds a skill and its cooldown has run out. nIdx must be 0 to 2.
    /// </summary>
    public bool IsSkillInCD(int nIdx)
    {
        return (fCurSkillCD[nIdx] <= 0.0f) && (pSkills[nIdx] != null);
    }
}
