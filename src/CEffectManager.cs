/*
 * Pools battle effect GameObjects by prefab name. Before a fight, InitReadyLoad,
 * InitBeastReadyLoad and the AddEffectReadyLoad overloads record how many instances of each
 * resource to prepare. Entries are keyed by resource name, so repeated requests add to one count.
 * ReadyLoad then creates them all through FactoryManager: effects are parked inactive in the free
 * list, and beasts are created active with a CBeast component. During the fight GetEffect hands
 * out a free instance of the requested name or loads a new one, Desotry returns it to the free
 * list, and both keep BattleTest.listAllRoles in step with the active set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效管理
/// </summary>
public class CEffectManager
{
    /// <summary>
    /// One pooled instance, holding the name that GetEffect requests are matched against and the
    /// object itself. nAddi is never set in this class.
    /// </summary>
    public class CEffectObejct
    {
        public string szPrefabName;
        public GameObject objEffect;
        public int nAddi;
    }

    /// <summary>
    /// A pending preload: the resource path and name, plus how many copies ReadyLoad should create.
    /// </summary>
    public class ST_ReadyLoadObj
    {
        public string szPath;
        public string szName;
        public int nCount;
        public int nAddi;
    }

    /// <summary>
    /// The nChooseType value for which a gather skill preloads a single instance instead of one per
    /// role.
    /// </summary>
    private const int CHOOSE_TYPE_SINGLE_EFFECT = 64;

    /// <summary>
    /// Inactive instances waiting for reuse. ReadyLoad and Desotry fill it, and GetEffect drains
    /// it.
    /// </summary>
    private List<CEffectObejct> m_lstFreeObject = new List<CEffectObejct>();
    /// <summary>
    /// Instances handed out by GetEffect. Desotry finds objects here by reference.
    /// </summary>
    private List<CEffectObejct> m_lstActive = new List<CEffectObejct>();

    /// <summary>
    /// Beasts created by ReadyLoad. They are kept apart from the free list, so GetEffect never
    /// hands them out.
    /// </summary>
    private List<CEffectObejct> m_lstBeastsObject = new List<CEffectObejct>();

    /// <summary>
    /// Preload plan keyed by resource name. When two skills share a prefab they add to one entry's
    /// count, and the path recorded first is kept.
    /// </summary>
    protected Dictionary<string, ST_ReadyLoadObj> m_dicEffectReadyLoadObj = new Dictionary<string,ST_ReadyLoadObj>();
    /// <summary>
    /// Beasts chosen for preloading. The same row can appear more than once.
    /// </summary>
    protected List<CTBLInfo.ST_Beasts> m_listBeast = new List<CTBLInfo.ST_Beasts>();

    private CEffectManager()
    {
    }

    private static CEffectManager m_Instance = null;
    /// <summary>
    /// Created lazily on first access. After Destroy, the next access builds a fresh, empty
    /// manager.
    /// </summary>
    public static CEffectManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new CEffectManager();
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Only drops the manager's references. The GameObjects themselves are neither deactivated nor
    /// destroyed here.
    /// </summary>
    public void Clear()
    {
        m_dicEffectReadyLoadObj.Clear();
        m_listBeast.Clear();
        m_lstFreeObject.Clear();
        m_lstActive.Clear();
        m_lstBeastsObject.Clear();
    }

    /// <summary>
    /// 取得空闲的prefab
    /// </summary>
    /// <param name="szName">prefab名称</param>
    /// <param name="szPath">prefab路径</param>
    public GameObject GetEffect(string szName, string szPath)
    {
        // The first free instance whose name matches exactly is reused. Equals compares names
        // case-sensitively.
        for (int i = 0; i < m_lstFreeObject.Count; i++)
        {
            if (m_lstFreeObject[i].szPrefabName.Equals(szName))
            {
                var pGameObject = m_lstFreeObject[i].objEffect;
                pGameObject.tag = "Untagged";
                pGameObject.SetActive(true);
                BattleTest.listAllRoles.Add(pGameObject);

                // Moving the entry to the active list before returning is what lets Desotry find
                // it again.
                m_lstActive.Add(m_lstFreeObject[i]);
                m_lstFreeObject.Remove(m_lstFreeObject[i]);

                return pGameObject;
            }
        }

        // On a pool miss a fresh instance is loaded and tracked as active. After Desotry it joins
        // the free list, so the pool grows by one.
        var pInfo = FactoryManager.Instance.Load(szPath, szName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
        GameObject objEffect = (GameObject)pInfo.data;

        objEffect.tag = "Untagged";

        CEffectObejct pEffect = new CEffectObejct();
        pEffect.szPrefabName = szName;
        pEffect.objEffect = objEffect;
        m_lstActive.Add(pEffect);

        BattleTest.listAllRoles.Add(objEffect);

        return objEffect;
    }

    /// <summary>
    /// 回收prefab
    /// </summary>
    /// <param name="gameObject">prefab对象</param>
    public void Desotry(GameObject gameObject)
    {
        // Matches by object reference, so an object that did not come from GetEffect is ignored.
        for (int i = 0; i < m_lstActive.Count; i++)
        {
            if (m_lstActive[i].objEffect == gameObject)
            {        
                BattleTest.listAllRoles.Remove(m_lstActive[i].objEffect);
                m_lstActive[i].objEffect.SetActive(false);

                m_lstFreeObject.Add(m_lstActive[i]);

                // Removing while iterating is only workable here because the loop breaks right
                // afterwards.
                m_lstActive.Remove(m_lstActive[i]);
                break;
            }
        }
    }





    //参战的换日军队后,写入资源预读取列表
    public void InitReadyLoad(CArmyGroup army, float fLerp = 1.0f)
    {

        // For each formation this collects the hero's skills, each role's animation, summon and
        // special skill, and fixed buff and stun sprites into the preload plan.
        foreach (CArmyGroup.ST_FormationNode sNode in army.GetAllFormation())
        {


            CRole hero = sNode.formation.GetHero();
            //主将的主动技能
            int[] arrSkill = hero.Skills;
            // Reads the role at index 1, so each formation needs at least two roles. When that
            // role is a long-range non-hero, its last skill is preloaded once per role in the
            // formation.
            if (CTBLInfo.IsLongRange(sNode.formation.GetAllRole()[1].RoleSecondType)
                && (sNode.formation.GetAllRole()[1].bHero == false))
            {
                int posLastInd = sNode.formation.GetAllRole()[1].Skills.Length - 1;
                CTBLInfo.CSkillInfo info = CTBLInfo.Inst.GetSkillInfo(sNode.formation.GetAllRole()[1].Skills[posLastInd], 1);
                AddEffectReadyLoad(info, sNode.formation.GetAllRole().Count);
            }
            foreach (int nSkillID in arrSkill)
            {
                CSkill pSkill = CSkillMgr.Instance.GetSkill(nSkillID);
                CTBLInfo.CSkillInfo info = CTBLInfo.Inst.GetSkillInfo(pSkill.nTBID, 1);
                // Particle skills are found by their cast animation and others by strRes. A skill
                // with an empty path, or a non-particle skill with an empty resource, gets nothing
                // preloaded.
                string szRes = info.bPartical ? info.strCasAnime : info.strRes;
                if (!info.bPartical)
                {
                    if (info.strPath.Equals(string.Empty) || szRes.Equals(string.Empty))
                        continue;
                }
                else
                {
                    if (info.strPath.Equals(string.Empty))
                        continue;
                }
                // Non-gather skills need one instance. Gather skills need one per role scaled by
                // fLerp and truncated, for example 7 roles at 0.5 gives 3, unless nChooseType
                // selects the single-effect case.
                if (info.nIsGather == 0)
                {
                    AddEffectReadyLoad(info, 1);
                }
                else
                {
                    if (info.nChooseType == CHOOSE_TYPE_SINGLE_EFFECT)
                        AddEffectReadyLoad(info, 1);
                    else
                        AddEffectReadyLoad(info, (int)(sNode.formation.GetAllRole().Count * fLerp));
                }

            }
            //后续会查重，不用特意查重了
            //增加兵种的特效
            foreach (CRole role in sNode.formation.GetAllRole())
            {
                // Heroes use the hero animation row, and every other role uses its secondary type.
                CTBLInfo.EM_CharType type = role.bHero ? CTBLInfo.EM_CharType.EM_CharType_Hero : role.RoleSecondType;
                CTBLInfo.ST_Animation info = CTBLInfo.Inst.GetAnimationByType(type);
                AddEffectReadyLoad(info, 1);
                //buff特效
                AddEffectReadyLoad("Effect_army_Sprite", "SpriteDatabase/0509/Effect", 3);
                //载入兵种Prefab src
                if (role.SummonID > 0)
                {
                    // The summon's prefab is loaded through the factory and the returned instance
                    // is destroyed at once, so no copy stays in any pool.
                    CTBLInfo.ST_Soldier prefab = CTBLInfo.Inst.GetSoliderInfoByID(role.SummonID);
                    string szName = string.Empty;
                    szName = prefab.strObjName;
                    PartInfo pInfo = FactoryManager.Instance.Load(prefab.strObjFilePath, szName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
                    GameObject.Destroy((GameObject)pInfo.data);
                }
                //特殊技能
                if (role.SpecialSkillID > 0)
                {
                    CTBLInfo.CSkillInfo skillInfo = CTBLInfo.Inst.GetSkillInfo(role.SpecialSkillID, 1);
                    string szRes = skillInfo.bPartical ? skillInfo.strCasAnime : skillInfo.strRes;
                    // Here both path and resource must be non-empty, even for particle skills.
                    // Since this block is last in the loop, continue simply ends this role's
                    // iteration.
                    if (skillInfo.strPath.Equals(string.Empty) || szRes.Equals(string.Empty))
                        continue;
                    if (skillInfo.nIsGather == 0)
                    {
                        AddEffectReadyLoad(skillInfo, 1);
                    }
                    else
                    {
                        if (skillInfo.nChooseType == CHOOSE_TYPE_SINGLE_EFFECT)
                            AddEffectReadyLoad(skillInfo, 1);
                        else
                            AddEffectReadyLoad(skillInfo, (int)(sNode.formation.GetAllRole().Count * fLerp));
                    }
                }

            }
            //眩晕特效
            AddEffectReadyLoad("effect_zi_Sprite", "SpriteDatabase/0509/zi", 2);

        }
    }

    //参战的怪兽队后, 写入资源预读取列表
    public void InitBeastReadyLoad(int nCount = 5)
    {
        CTBLInfo.ST_Beasts[] beasts =  CTBLInfo.Inst.GetAllBeast();

        // Picks nCount beasts at random with replacement. The int overload of Random.Range
        // excludes its upper bound, so each index lies within the table.
        for (int i = 0; i < nCount; i++)
        {
            int nRandom = Random.Range(0, beasts.Length);
            AddBeastReadLoad(beasts[nRandom], 1);
        }
    }

    /// <summary>
    /// Adds up to three entries per skill: the cast resource, the release animation and the hit
    /// animation, each under its own name. For example, a skill with cast A and hit B, called with
    /// nCount 3, raises A and B by 3 each.
    /// </summary>
    public void AddEffectReadyLoad(CTBLInfo.CSkillInfo info, int nCount = 1)
    {

        ST_ReadyLoadObj casEntry = null;

        string szRes = string.Empty;
        if (info.bPartical)
        {
            szRes = info.strCasAnime;
        }
        else
        {
            szRes = info.strRes;
        }

        if (!szRes.Equals(string.Empty))
        {
            if (m_dicEffectReadyLoadObj.TryGetValue(szRes, out casEntry))
            {
                casEntry.nCount += nCount;
            }
            else
            {
                casEntry = new ST_ReadyLoadObj();
                casEntry.szPath = info.strPath;
                casEntry.szName = szRes;
                casEntry.nCount = nCount;
                m_dicEffectReadyLoadObj.Add(casEntry.szName, casEntry);
            }
        }

        if (!info.strRlsAnime.Equals(string.Empty))
        {
            ST_ReadyLoadObj rlsEntry = null;

            if (m_dicEffectReadyLoadObj.TryGetValue(info.strRlsAnime, out rlsEntry))
            {
                rlsEntry.nCount += nCount;
            }
            else
            {
                rlsEntry = new ST_ReadyLoadObj();
                rlsEntry.szPath = info.strPath;
                rlsEntry.szName = info.strRlsAnime;
                rlsEntry.nCount = 1;
                m_dicEffectReadyLoadObj.Add(rlsEntry.szName, rlsEntry);
            }
        }
        if (!info.strHitAnime.Equals(string.Empty))
        {
            ST_ReadyLoadObj hitEntry = null;

            if (m_dicEffectReadyLoadObj.TryGetValue(info.strHitAnime, out hitEntry))
            {
                hitEntry.nCount += nCount;
            }
            else
            {
                hitEntry = new ST_ReadyLoadObj();
                hitEntry.szPath = info.strPath;
                hitEntry.szName = info.strHitAnime;
                hitEntry.nCount = nCount;
                m_dicEffectReadyLoadObj.Add(hitEntry.szName, hitEntry);
            }
        }
    }

    /// <summary>
    /// Role animation preload, keyed by strAERes and loaded from strAEPath.
    /// </summary>
    public void AddEffectReadyLoad(CTBLInfo.ST_Animation info, int nCount = 1)
    {

        ST_ReadyLoadObj pObj = null;

         if (m_dicEffectReadyLoadObj.TryGetValue(info.strAERes, out pObj))
        {
            pObj.nCount += nCount;
        }
        else
        {
            pObj = new ST_ReadyLoadObj();
            pObj.szPath = info.strAEPath;
            pObj.szName = info.strAERes;
            pObj.nCount = nCount;
            m_dicEffectReadyLoadObj.Add(pObj.szName, pObj);
        }
    }

    /// <summary>
    /// For fixed sprites named by the caller. A repeated name adds to the count and keeps the first
    /// path.
    /// </summary>
    public void AddEffectReadyLoad(string szRes, string szPath, int nCount = 1)
    {

        ST_ReadyLoadObj pObj = null;

        if (m_dicEffectReadyLoadObj.TryGetValue(szRes, out pObj))
        {
            pObj.nCount += nCount;
        }
        else
        {
            pObj = new ST_ReadyLoadObj();
            pObj.szPath = szPath;
            pObj.szName = szRes;
            pObj.nCount = nCount;
            m_dicEffectReadyLoadObj.Add(pObj.szName, pObj);
        }
    }

    /// <summary>
    /// 添加怪兽
    /// </summary>
    /// <param name="pInfo"></param>
    /// <param name="nCount"></param>
    public void AddBeastReadLoad(CTBLInfo.ST_Beasts pInfo, int nCount = 1)
    {
        // Each call appends one entry, so ReadyLoad creates one beast per call, duplicates
        // included.
        m_listBeast.Add(pInfo);
    }

    public void ReadyLoad()
    {

        // Must run after the Init and Add calls. The plan is not cleared here, so a second call
        // creates the whole set again.
        foreach (ST_ReadyLoadObj sReadyLoadObj in m_dicEffectReadyLoadObj.Values)
        {
            for (int i = 0; i < sReadyLoadObj.nCount; i++)
            {
                var pInfo = FactoryManager.Instance.Load(sReadyLoadObj.szPath, sReadyLoadObj.szName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
                GameObject objEffect = (GameObject)pInfo.data;

                CEffectObejct pEffect = new CEffectObejct();
                pEffect.szPrefabName = sReadyLoadObj.szName;
                pEffect.objEffect = objEffect;
                // Preloaded effects stay inactive until GetEffect activates them.
                objEffect.SetActive(false);

                m_lstFreeObject.Add(pEffect);
            }
        }

        //加载怪兽
        foreach (CTBLInfo.ST_Beasts pBeast in m_listBeast)
        {
            var pInfo = FactoryManager.Instance.Load(pBeast.szPath, pBeast.szName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
            GameObject objEffect = (GameObject)pInfo.data;

            CEffectObejct pEffect = new CEffectObejct();
            pEffect.szPrefabName = pBeast.szName;
            pEffect.objEffect = objEffect;
            // Beasts are active as soon as they load and are initialised from their table id. A
            // CBeast component is added if the prefab lacks one.
            objEffect.SetActive(true);

            CBeast pScript = objEffect.GetComponent<CBeast>();
            if (pScript == null)
                pScript = objEffect.AddComponent<CBeast>();

            //初始化怪兽
            pScript.SetInfo(pBeast.nID);
            m_lstBeastsObject.Add(pEffect);
        }
    }
}
