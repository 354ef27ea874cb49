/***************************
 * 打斗相关的算法
 * 
 * ************************/

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton holding battle damage formulas, skill selection and a per-role cooldown table.
/// SelectSkill, GetSkillMaxDistance, isSkillCDOver and UseSkill all share that table. SelectSkill
/// picks a ready skill, UseSkill computes damage, stamps the cooldown and starts the animation or
/// effect, and SkillHited later applies counters, crits and the hit.
/// </summary>
public class CFight
{
    /// <summary>
    /// The nChooseType value that makes SkillHited damage every enemy role within nChooseRange of
    /// the target.
    /// </summary>
    private const int CHOOSE_TYPE_CAMP = 2;

    private CFight()
    {
    }

    private static CFight instance = new CFight();

    public int GetSkillDamage(CRole pAtker, CRole pTarget, CTBLInfo.CSkillInfo pSkill)
    {
        // Skill 509 is resolved with the normal-attack formula instead of the skill formula.
        if (pSkill.idSkill == 509)
        {
            return GetNormalDamage(pAtker, pTarget);
        }
        int nDamage = pSkill.nLev * pSkill.nDamageUp + pSkill.nDamage;
        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(pAtker.Hero.m_nID);
        float intelligence = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Int, CMultiData.EM_DataPart.EM_DataPart_Final);
        float atk = pAtker.Attack;

        // Example: level 2, nDamageUp 10 and nDamage 50 give 70. Intelligence 55 scales it by
        // (50/50+1) = 2, giving 140. Attack 100 with fAtkAddition 0.5 adds 50, so the result is
        // 190.
        nDamage = (int)(((intelligence - 5) / 50f + 1) * nDamage + atk * pSkill.fAtkAddition);

        return nDamage;
    }

    public int GetNormalDamage(CRole pAtker, CRole pTarget)
    {
        //增伤减伤
        float fPer = 1 - pTarget.Def / (pTarget.Def * 1.2f + 100);

        // fPer = 1 - Def/(1.2*Def+100). Def 0 keeps full damage. Def 100 gives about 0.545, so
        // Attack 50 deals Ceil(27.3) = 28. As Def grows, fPer approaches 1/6 without reaching
        // zero.
        return (int)Mathf.Ceil(pAtker.Attack * fPer);

    }

    /// <summary>
    /// 最大发招距离
    /// </summary>
    /// <param name="pAtker"></param>
    /// <param name="pTarget"></param>
    public float GetSkillMaxDistance(CRole pAtker, CRole pTarget)
    {
        // Stays 0 when the role has no skills or none of them is ready.
        float fDistance = 0f;
        if (pAtker.Skills != null)
        {
            foreach (int nSkill in pAtker.Skills)
            {
                CTBLInfo.CSkillInfo pSkill = CTBLInfo.Inst.GetSkillInfo(nSkill, 1);
                // Cooldown times are milliseconds since the game started, truncated to int. A
                // skill is ready if this role never used it or if its last use plus nCdTime has
                // been reached.
                int curTime = (int)(Time.time * 1000);
                if ((!m_mapCdPool.ContainsKey(pAtker) || !m_mapCdPool[pAtker].ContainsKey(nSkill) || m_mapCdPool[pAtker][nSkill] + pSkill.nCdTime <= curTime))
                    fDistance = System.Math.Max(fDistance, pSkill.fDistance);
            }
        }
        return fDistance;
    }

    public CTBLInfo.CSkillInfo SelectSkill(CRole pAtker, CRole pTarget)
    {
        if (pAtker.Skills != null)
        {
            // Maps each usable skill to its weight for the random pick below.
            Dictionary<int, int> mapTemp = new Dictionary<int, int>();
            foreach (int nSkill in pAtker.Skills)
            {
                var tCSkill = CSkillMgr.Instance.GetSkill(nSkill);
                // An m_nID of 0 marks the main general, whose Skills entries are used directly as
                // table ids. Other roles go through the CSkill's nTBID.
                CTBLInfo.CSkillInfo pSkill = CTBLInfo.Inst.GetSkillInfo(( pAtker.m_nID != 0) ? tCSkill.nTBID : nSkill, 1);//用0判断主将
                int curTime = (int)(Time.time * 1000);
                if ((!m_mapCdPool.ContainsKey(pAtker) || !m_mapCdPool[pAtker].ContainsKey(pSkill.idSkill) || m_mapCdPool[pAtker][pSkill.idSkill] + pSkill.nCdTime <= curTime))
                {
                    // Normal attacks qualify at any range. Every other type needs the target
                    // within the skill's fDistance.
                    if (pSkill.nType == ((int)EM_SkillType.EM_SkillType_Normal) || pAtker.CheckDistance(pTarget, pSkill.fDistance))
                    {
                        // Heroes are keyed by CSkill id so the pick can be mapped back to that
                        // CSkill's level. Other roles are keyed by table id.
                        if (pAtker.bHero == true)
                        {
                            mapTemp[nSkill] = pSkill.nWeight;
                        }
                        else
                        {
                            mapTemp[pSkill.idSkill] = pSkill.nWeight;
                        }
                    }
                        
                }
            }

            int selSkiedId;
            selSkiedId = WeightHelper.MakeWeight<int>(mapTemp);
            // A result of 0 is treated as no usable skill.
            if (selSkiedId == 0)
                return null;
            CTBLInfo.CSkillInfo skill;
            if (pAtker.bHero == true)
            {
                //把hero info数据替换掉技能数值，但是并没有传递给role。
                // A copy of the table row takes the hero's skill level.
                skill = CTBLInfo.Inst.GetSkillInfo(CSkillMgr.Instance.GetSkill(selSkiedId).nTBID, 1).Clone();
                skill.nLev               = CSkillMgr.Instance.GetSkill(selSkiedId).nLev;
            } else
            {
                //根据招式ID获取对应招式
                skill = CTBLInfo.Inst.GetSkillInfo(selSkiedId, 1);
            }
            return skill;
        }

        return null;
    }

    /// <summary>
    /// 招式是否处于开启状态
    /// </summary>
    public void Openning()
    {

    }

    /// <summary>
    /// 释放技能
    /// </summary>
    /// <param name="pAtker"></param>
    /// <param name="pSkill"></param>
    public void UseSkill(CRole pAtker, CTBLInfo.CSkillInfo pSkill,CRole pTarget)
    {
        bool bUseSkill = false;
        //攻击力
        float fDamage = pSkill.nType == ((int)EM_SkillType.EM_SkillType_Active) ? GetSkillDamage(pAtker, pTarget, pSkill) : GetNormalDamage(pAtker, pTarget);

        //下次能使用的时间
        if (pSkill.nCdTime > 0)
       {
           // Only skills with a positive nCdTime are recorded, so zero-cooldown skills always
           // count as ready.
           if (!m_mapCdPool.ContainsKey(pAtker))
               m_mapCdPool.Add(pAtker, new Dictionary<int, long>());
           // The cooldown is stored under the table id, the key SelectSkill reads for heroes and
           // soldiers alike.
           m_mapCdPool[pAtker][pSkill.idSkill] = (int)(Time.time * 1000);
       }

       // ani starts as an empty CSkillAni, so it is never null when handed to the attacker at the
       // end.
       CSkillAni ani = new CSkillAni();
       var formation = pAtker.GetMyFormation();
       //播放动画
       if(pSkill.nType == (int)EM_SkillType.EM_SkillType_Normal)
       {	//普通攻击
           ani = new CSkillAni() { m_atker = pAtker, m_target = pTarget, m_fDamage = fDamage, m_cSkill = pSkill };
 

           bUseSkill = true;
       }
       else if (pSkill.nType == (int)EM_SkillType.EM_SkillType_NormalDistance)
       {//远程普通攻击
           GameObject objEffect = null;

           if (pAtker.RoleSecondType == CTBLInfo.EM_CharType.EM_CharType_Catapult && pAtker.bHero == false)
           {
               ani = new CSkillAni() { m_atker = pAtker, m_target = pTarget, m_fDamage = fDamage, m_cSkill = pSkill };
     
               //投石机目标方向
               objEffect = CEffectManager.Instance.GetEffect(pSkill.strRes, pSkill.strPath);
               objEffect.GetComponent<CStone>().ani = ani;
               objEffect.GetComponent<CStone>().Init();
               if (!pTarget.m_isRed)
               {
                   // A negative x mirrors the sprite when the target is on the red side. Stones
                   // use magnitude 0.016 and arrows 0.003.
                   objEffect.transform.localScale = new Vector3(0.016f, 0.016f, 1);
               }
               else
               {
                   objEffect.transform.localScale = new Vector3(-0.016f, 0.016f, 1);
               }
               objEffect.GetComponent<SpriteAtlas>().PlayIndexInAniList(0, 0);
               bUseSkill = true;
           }
           else
           {
               ani = new CSkillAni() { m_atker = pAtker, m_target = pTarget, m_fDamage = fDamage, m_cSkill = pSkill };
              
               //弓箭手
               objEffect = CEffectManager.Instance.GetEffect(pSkill.strRes, pSkill.strPath);
               objEffect.GetComponent<CArchery>().ani = ani;
               objEffect.GetComponent<CArchery>().Init();

               SpriteAtlas pSprite = objEffect.GetComponent<SpriteAtlas>();
               // If the arrow has no SpriteAtlas, its scale and animation are left as they are.
               if (pSprite != null)
               {
                   if (!pTarget.m_isRed)
                   {
                       objEffect.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
                   }
                   else
                   {
                       objEffect.transform.localScale = new Vector3(-0.003f, 0.003f, 0.003f);
                   }
                   pSprite.PlayIndexInAniList(0, 0);
               }
               bUseSkill = true;
           }
       }
       else
       {	//主动技能
           // Enlarges the attacker once. A later ZoomHero call with a factor below 1 undoes it.
           ZoomHero(pAtker, 1.5f);      
           //播放语音
           CSGMediaPlayer.Instance.PlaySoundOnly((CSGMediaPlayer.AudioID)pSkill.nAudio);
           Dictionary<int, int> mapTemp = new Dictionary<int, int>();
           if (pAtker.m_arrSpeak != null)
           {
               for (int i = 0; i < pAtker.m_arrSpeak.Length; i++)
               {
                   // Each speech id gets weight 1, so all are equally likely. The chosen id is
                   // used both as layer and as audio id.
                   mapTemp[pAtker.m_arrSpeak[i]] = 1;
               }
               //播放语音比率
               int selSkiedId = WeightHelper.MakeWeight<int>(mapTemp);
               // The int Range yields 0 to 98, so 35 of 99 values play the line, about 35%.
               int nRandom = UnityEngine.Random.Range(0, 99);
               if (nRandom < 35)
               {
                   CSGMediaPlayer.Instance.PlayHeroSpeak((CSGMediaPlayer.Layer)selSkiedId, (CSGMediaPlayer.AudioID)selSkiedId);
               }

               //播放语音动画
               CTBLInfo.AudioInfo info = CTBLInfo.Inst.GetAudioInfo(selSkiedId);
               if (info != null)
               {
                   CUIDamageTextMgr.Instance.AddSkillShout(info.szDes, pAtker);
               }
           }

           //隊型指揮事件
           if (pSkill.nIsGather != 0)
           {
               // nIsGather 1 gathers at a place and 2 returns to initial positions, both passing
               // the value as the event. 3 returns to origin with the formation-skill event.
               if (pSkill.nIsGather == 1)
               {
                   formation.StartFormation(CFormation.EM_FORMATION_TYPE.EM_FORMATION_TYPE_PLACE, (EM_ForceFormationEvent)pSkill.nIsGather);
               }
               else if(pSkill.nIsGather == 2)//我初始位置
               {
                   formation.StartFormation(CFormation.EM_FORMATION_TYPE.EM_FORMATION_TYPE_ORIGIN, (EM_ForceFormationEvent)pSkill.nIsGather);
               }
               else if (pSkill.nIsGather == 3)//第1个位置
               {
                   formation.StartFormation(CFormation.EM_FORMATION_TYPE.EM_FORMATION_TYPE_ORIGIN, EM_ForceFormationEvent.EM_ForceFormationEvent_FormationSkill);
               }

               formation.m_pGartherSkill = pSkill;
               // The formation keeps the skill in m_pGartherSkill, and the attacker neither plays
               // an attack animation nor gets m_pCurSkillAni here. Values other than 1 to 3 still
               // store the skill but start no formation change.
               bUseSkill = false;
           }
           else
           {
               //发招指向
               ani = new CSkillAni() { m_atker = pAtker, m_target = pAtker.GetTargetRole(), m_fDamage = fDamage, m_cSkill = pSkill };
                
               CSGMediaPlayer.Instance.PlaySoundOnly((CSGMediaPlayer.AudioID)pSkill.nAudio);

               //发招结果
               GameObject objEffect = CEffectManager.Instance.GetEffect(pSkill.strCasAnime, pSkill.strPath);
 
               // This animation aims at pAtker.GetTargetRole(), which may differ from pTarget. The
               // effect is taken from the pool by its cast animation name.
               objEffect.GetComponent<CSkillAnimation>().InitNew(ani, objEffect);
               bUseSkill = true;
           }
       }

       // Only the attack paths reach here with true.
       if (bUseSkill)
       {
           //播放结果
           pAtker.m_pCurSkillAni = ani;
           pAtker.PlayAttackAni();
       }
    }
    /// <summary>
    /// Maps each role to its skill ids and the last use time of each, in milliseconds. Keys are
    /// role references.
    /// </summary>
    private Dictionary<CRole, Dictionary<int, long>> m_mapCdPool = new Dictionary<CRole, Dictionary<int, long>>();

    //获取部队中心
    public static Vector3 getFormationCenter(CFormation formation)
    {
        // While the hero lives, its position nudged 0.01 down on y is the centre. Otherwise the
        // centre is the mean position of the roles the formation enumerates.
        if (!formation.GetHero().IsDead())
        {
            return formation.GetHero().ObjRole.transform.position - new Vector3(0, 0.01f, 0);
        }
        else
        {
            float sumX = 0;
            float sumY = 0;
            float sumZ = 0;
            float fCount = 0;
            foreach (CRole role in formation)
            {
                sumX = sumX + role.ObjRole.transform.position.x;
                sumY = sumY + role.ObjRole.transform.position.y;
                sumZ = sumZ + role.ObjRole.transform.position.z;
                fCount = fCount + 1;
            }

            Vector3 resCenter = Vector3.zero;
            // If the formation enumerates no roles, the hero's position is used anyway.
            if (fCount == 0)
            {
                resCenter = formation.GetHero().ObjRole.transform.position - new Vector3(0, 0.01f, 0);
            }
            else
            {
                resCenter = new Vector3(sumX / fCount, sumY / fCount, sumZ / fCount);
            }
            return resCenter;
        }
    }

    //招式技能
    public enum EM_SkillType
    {
        EM_SkillType_Default = 0,		//无
        EM_SkillType_Active = 1,		//主动
        EM_SkillType_Opening = 2,		//开幕
        EM_SkillType_Passive = 3,		//被动
        EM_SkillType_Normal = 4,		//普通攻击
        EM_SkillType_NormalDistance = 5,		//远程普通攻击
    }

    //设置角色放大缩小
    public static void ZoomHero(CRole role, float times)
    {
        //放大
        if (times >= 1 && !role.Zoom)
        {
            role.Zoom = true;
            // The Zoom flag stops repeated enlargement. From scale 1, a call with 1.5 gives 1.5, a
            // second call changes nothing, and a call with 1/1.5 tweens back to 1 over 0.3
            // seconds.
            role.ObjRole.transform.localScale = new Vector3(role.ObjRole.transform.localScale.x * times, role.ObjRole.transform.localScale.y * times, role.ObjRole.transform.localScale.z * times);
        }
        else if (times < 1 && role.Zoom)
        {
            role.Zoom = false;
            TweenScale.Begin(role.ObjRole, 0.3f, new Vector3(role.ObjRole.transform.localScale.x * times, role.ObjRole.transform.localScale.y * times, role.ObjRole.transform.localScale.z * times));
        }
    }


    /// <summary>
    /// Compares squared distance in x and y only, ignoring z, and uses a strict bound. A distance
    /// of exactly 3 with range 3 is out of range.
    /// </summary>
    public static bool IsInRange(Vector3 aPosition, Vector3 tPosition, float range)
    {
        //判断是否在距离中
        if (Mathf.Pow(aPosition.x - tPosition.x, 2) + Mathf.Pow(aPosition.y - tPosition.y, 2) < Mathf.Pow(range, 2))
        {
            return true;
        }
        return false;
    }

    public void SkillHited(CSkillAni pAni)
    {
        // Counters are applied first and the crit is rolled on that result. The same number then
        // hits every affected role.
        int nDamage = CalcFinalDamage(pAni);
        nDamage = CalcCrit(pAni, nDamage);
        if (pAni.m_cSkill.nChooseType == CHOOSE_TYPE_CAMP)
        {
            // Finds the army group on the target's side.
            CArmyGroup pArmy = BattleTest.GetArmyGroup(pAni.m_target.m_isRed);

            foreach (CArmyGroup.ST_FormationNode sFormation in pArmy.GetAllFormation())
            {
                sFormation.formation.Roles.ForEach(role =>
                {
                    // Compares local positions with an inclusive bound. Each role hit logs the
                    // number at pAni.m_target, not at that role.
                    if (IsInSkill(role.ObjRole.gameObject.transform.localPosition, pAni.m_target.ObjRole.gameObject.transform.localPosition, pAni.m_cSkill.nChooseRange))
                    {
                        role.BeAttacked(pAni.m_atker, nDamage, true);
                        CUIDamageTextMgr.Instance.AddLog(nDamage.ToString(), pAni.m_target, CUIDamageText.DamageMode.Hit);
                    }
                });
            }
        }
        else
        {
            pAni.m_target.BeAttacked(pAni.m_atker, nDamage, true);
            // Damage text is shown only for skill hits, not for normal, ranged normal or skill 509
            // attacks.
            if (pAni.m_cSkill.nType != ((int)EM_SkillType.EM_SkillType_Normal) &&
                pAni.m_cSkill.nType != ((int)EM_SkillType.EM_SkillType_NormalDistance) && pAni.m_cSkill.idSkill != 509)
            {
                CUIDamageTextMgr.Instance.AddLog(nDamage.ToString(), pAni.m_target, CUIDamageText.DamageMode.Hit);
            }
        }
    }

    //判断目标是否在技能内
    public bool IsInSkill(Vector3 position, Vector3 targetPosition, int range)
    {
        return Mathf.Pow(position.x - targetPosition.x, 2) + Mathf.Pow(position.y - targetPosition.y, 2) <= Mathf.Pow(range, 2);
    }

    /// <summary>
    /// 伤害值计算，包括兵种克制
    /// </summary>
    /// <param name="pAni"></param>
    /// <returns></returns>
    public static int CalcFinalDamage(CSkillAni pAni)
    {
        float fDamage = pAni.m_fDamage;
        // Only soldier attackers get counter multipliers. Other attackers keep the damage apart
        // from truncation to int.
        if (pAni.m_atker.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Soldier)
        {
            CCharactorBaseData pAtiker = CCharactorMgr.Instance.GetChar(pAni.m_atker.Hero.m_nID);
            CCharactorBaseData pTarget = CCharactorMgr.Instance.GetChar(pAni.m_target.Hero.m_nID);

            CTBLInfo.ST_Soldier pTblInfo = CTBLInfo.Inst.GetSoliderInfoByID(pAtiker.nCurSoldier);

            Dictionary<int, float> counterMap = new Dictionary<int, float>();
            // strCounter holds pairs separated by '|', each written as soldier id ';' multiplier.
            System.Array.ForEach(
                pTblInfo.strCounter.Split('|'),
                (str) =>
                {
                    string[] kv = str.Split(';');
                    int key = 0;
                    float value = 0.0f;
                    // Pairs that fail to parse are skipped, and a repeated soldier id makes Add
                    // throw.
                    if (int.TryParse(kv[0], out key) && float.TryParse(kv[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    {
                        counterMap.Add(key, value);
                    }
                }

            );

            if (counterMap.ContainsKey(pTarget.nCurSoldier))
            {
                // For example, with the pair 3;1.5 and a target soldier of 3, 100 damage becomes
                // 150.
                fDamage *= counterMap[pTarget.nCurSoldier];
            }
        }
        return (int)fDamage;
    }

    /// <summary>
    /// 调整暴击伤害
    /// </summary>
    /// <param name="pAni"></param>
    /// <param name="fDamage"></param>
    /// <returns></returns>
    public static int CalcCrit(CSkillAni pAni, float fDamage)
    {
        // A crit multiplies by fCritRate. With fCritChance 0.25, about a quarter of hits crit. The
        // result is truncated to int.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < pAni.m_cSkill.fCritChance)
        {
            fDamage *= pAni.m_cSkill.fCritRate;
        }
        return (int)fDamage;
    }

    /// <summary>
    /// 技能攻击效果
    /// </summary>
    public class SkillAni
    {
        public CRole m_atker;            //出招者
        public CRole m_target;        //接收者
        public CTBLInfo.CSkillInfo m_cSkill;      //技能
        public float m_fDamage;          //攻击力
    }

    /// <summary>
    /// 单例句柄
    /// </summary>
    public static CFight Instance
    {
        get { return instance; }
    }
    public bool isSkillCDOver(CRole role, int nSkillID)
    {
        CTBLInfo.CSkillInfo pSkill = CTBLInfo.Inst.GetSkillInfo(nSkillID, 1);
        int curTime = (int)(Time.time * 1000);
        // Example: used at 10000 ms with nCdTime 3000, the skill is ready again from 13000 ms.
        // Here nSkillID is looked up as a table id.
        if ((!m_mapCdPool.ContainsKey(role) || !m_mapCdPool[role].ContainsKey(nSkillID) || m_mapCdPool[role][nSkillID] + pSkill.nCdTime <= curTime))
        {
            return true;
        }
        return false;
    }
}
