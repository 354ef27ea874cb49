/*
 * Builds and tracks battle roles. CreateRole loads the role's object through FactoryManager from
 * table data, parents and scales it under the object given to SetRoleObjParent, attaches blink and
 * buff components, stores the role in the live list and registers a state-machine owner for it.
 * Update, called from outside, destroys roles that report they need removal, moves them to the
 * dead list and updates the rest. The instance is created lazily on first access.
 */
using System.Collections.Generic;
using UnityEngine;


public class CRoleManager
{
    public enum EM_RoleState
    {
        EM_RoleState_Null,
        EM_RoleState_Stay,
        EM_RoleState_Move,
        EM_RoleState_Attack,
        EM_RoleState_Dead,
        EM_RoleState_Run,
        EM_RoleState_Max
    }

    public enum EM_RoleType
    {
        EM_RoleType_Null,
        EM_RoleType_Soldier,
        EM_RoleType_Hero,
        EM_RoleType_Max
    }

    private static CRoleManager m_Instance = null;
    public static CRoleManager Instance
    {
        get { if (m_Instance == null) {
            m_Instance = new CRoleManager();
            }
            return m_Instance; }
    }

    /// <summary>
    /// Only drops the static reference; roles and their objects are left as they are, and the next
    /// Instance access starts with empty lists.
    /// </summary>
    public static void Destroy()
    {
        m_Instance = null;
    }

    private GameObject m_objParent = null;
    //不要轻易修改m_listRole容量
    private List<CRole> m_listRole = new List<CRole>();
    private List<CRole> m_listDeadRole = new List<CRole>();

    /// <summary>
    /// Heroes read their table row from the general table by pChar.nTBLID, soldiers from the
    /// soldier table by pChar.nCurSoldier. SetRoleObjParent must have been called before, since the
    /// parent's transform is read here.
    /// </summary>
    public CRole CreateRole(CCharactorBaseData pChar, bool bRed, bool bHero, float fScale = 1)
    {
        CRole role = new CRole(pChar, bRed, bHero);

        GameObject objRole = null;
        if (bHero)
        {
            CTBLInfo.ST_General info = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID);
            PartInfo partinfo = FactoryManager.Instance.Load(info.strObjFilePath, info.strObjName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
            objRole = (GameObject)(object)partinfo.data;
            // The bar is made before the role is scaled; its own scale is divided by fScale so
            // that the role's later scaling cancels out.
            role.objHPBar = CreateRoleHPBar(objRole, info, bRed, bHero, fScale).GetComponent<CRoleHPBar>();
        }
        else
        {
            CTBLInfo.ST_Soldier soldigerInfo = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);
            objRole = CreateRoleObj(soldigerInfo, bRed);
            role.objHPBar = CreateRoleHPBar(objRole, soldigerInfo, bRed, bHero, fScale).GetComponent<CRoleHPBar>();
        }
        objRole.transform.parent = m_objParent.transform;
        objRole.transform.localScale = new Vector3(fScale, fScale, fScale);
        role.ObjRole = objRole;
        // Max HP goes first because SetCurHP divides by it and uses the width SetMaxHP records.
        role.objHPBar.SetMaxHP(role.MaxHP);
        role.objHPBar.SetCurHP(role.HP);
        objRole.AddComponent<CBlink>();
        objRole.AddComponent<CBuffManager>().Initialization(role);
        m_listRole.Add(role);
        CSMOwnerMgr.Inst().Create(CSMOwnerMgr.SMO_TYPE.SMO_TYPE_Soldier, EM_SMType.EM_SMType_TestSoldier, role);
        return role;
    }

    /// <summary>
    /// Same build as the other overload, but the table row comes from nTBID for heroes and soldiers
    /// alike, and no HP bar is created, so role.objHPBar is not assigned here.
    /// </summary>
    public CRole CreateRole(CCharactorBaseData pChar, int nTBID, bool bRed, bool bHero, float fScale = 1)
    {
        CRole role = new CRole(pChar, nTBID, bRed, bHero);
        GameObject objRole = null;
        if (bHero)
        {
            CTBLInfo.ST_General info = CTBLInfo.Inst.GetGeneralInfo(nTBID);
            PartInfo partinfo = FactoryManager.Instance.Load(info.strObjFilePath, info.strObjName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
            objRole = (GameObject)(object)partinfo.data;
        }
        else
        {
            CTBLInfo.ST_Soldier info = CTBLInfo.Inst.GetSoliderInfoByID(nTBID);
            objRole = CreateRoleObj(info, bRed);
        }
        objRole.transform.parent = m_objParent.transform;
        objRole.transform.localScale = new Vector3(fScale, fScale, fScale);
        role.ObjRole = objRole;
        objRole.AddComponent<CBlink>();
        objRole.AddComponent<CBuffManager>().Initialization(role);
        m_listRole.Add(role);
        CSMOwnerMgr.Inst().Create(CSMOwnerMgr.SMO_TYPE.SMO_TYPE_Soldier, EM_SMType.EM_SMType_TestSoldier, role);
        return role;
    }

    /// <summary>
    /// Loads the soldier prefab named by the row's object name from the row's file path.
    /// </summary>
    public GameObject CreateRoleObj(CTBLInfo.ST_Soldier info, bool bRed)
    {
        string resName = info.strObjFilePath;
        string animSelect = string.Empty;
        string attachActionSelect = string.Empty;

        attachActionSelect = info.strObjName;
        PartInfo partinfo = FactoryManager.Instance.Load(resName, attachActionSelect, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
        return (GameObject)partinfo.data;
    }

    /// <summary>
    /// Only the red side gets a shadow; for blue roles the method returns null. Soldier shadows
    /// take their table's fShadowScale, hero shadows keep scale 1, and both play the same animation
    /// on the Shadow sorting layer.
    /// </summary>
    public GameObject CreateRoleShadow(GameObject objRole, CTBLInfo.ST_CharInfo info, bool bRed, bool bHero)
    {
        GameObject objShadow = null;
        if (bRed)
        {
            if (!bHero)
            {
                CTBLInfo.ST_Soldier soldier = info as CTBLInfo.ST_Soldier;
                PartInfo partinfo = FactoryManager.Instance.Load("SpriteDatabase/0509/zi", "effect_zi_Sprite", FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
                objShadow = (GameObject)(object)partinfo.data;
                objShadow.transform.parent = objRole.transform;
                objShadow.transform.localPosition = Vector3.zero;
                objShadow.transform.localScale = new Vector3(soldier.fShadowScale, soldier.fShadowScale, soldier.fShadowScale);
                SpriteAtlas spriteAni1 = objShadow.GetComponent<SpriteAtlas>();
                spriteAni1.PlayRoleAni("yingzi", false, 0.5f, true, null);
                SpriteRenderer spriteRander1 = objShadow.GetComponent<SpriteRenderer>();
                spriteRander1.sortingLayerName = "Shadow";
            }
            else
            {
                PartInfo partinfo = FactoryManager.Instance.Load("SpriteDatabase/0509/zi", "effect_zi_Sprite", FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
                objShadow = (GameObject)(object)partinfo.data;
                objShadow.transform.parent = objRole.transform;
                objShadow.transform.localPosition = Vector3.zero;
                objShadow.transform.localScale = new Vector3(1, 1, 1);
                SpriteAtlas spriteAni1 = objShadow.GetComponent<SpriteAtlas>();
                spriteAni1.PlayRoleAni("yingzi", false, 0.5f, true, null);
                SpriteRenderer spriteRander1 = objShadow.GetComponent<SpriteRenderer>();
                spriteRander1.sortingLayerName = "Shadow";
            }
        } 
        return objShadow;
    }

    /// <summary>
    /// The prefab is HPBarRed or HPBarBlue. Soldier bars sit at their table's fHPBarPos height,
    /// hero bars at a fixed 70. With fScale 2 the bar's scale is halved, so once the role is scaled
    /// by 2 the bar keeps its prefab size.
    /// </summary>
    public GameObject CreateRoleHPBar(GameObject objRole, CTBLInfo.ST_CharInfo info, bool bRed, bool bHero, float fScale)
    {
        string colorStr = bRed ? "Red" : "Blue";
        GameObject objHpBar = null;
        if (!bHero)
        {
            CTBLInfo.ST_Soldier soldier = info as CTBLInfo.ST_Soldier;
            PartInfo partinfo = FactoryManager.Instance.Load("Prefab", "HPBar" + colorStr, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
            objHpBar = (GameObject)(object)partinfo.data;
            objHpBar.transform.parent = objRole.transform;
            objHpBar.transform.localPosition = new Vector3(0, soldier.fHPBarPos, 0);
            objHpBar.transform.localScale = objHpBar.transform.localScale * (1.0f / fScale);
            SpriteRenderer spriteRander1 = objHpBar.GetComponent<SpriteRenderer>();

        }
        else
        {
            PartInfo partinfo = FactoryManager.Instance.Load("Prefab", "HPBar" + colorStr, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));
            objHpBar = (GameObject)(object)partinfo.data;
            objHpBar.transform.parent = objRole.transform;
            objHpBar.transform.localPosition = new Vector3(0, 70, 0);
            objHpBar.transform.localScale = objHpBar.transform.localScale * (1.0f / fScale);
            SpriteRenderer spriteRander1 = objHpBar.GetComponent<SpriteRenderer>();
            
        }
        return objHpBar;
    }

    /// <summary>
    /// Moves the role from the live list to the dead list without destroying its object; only
    /// Update calls DestroyObj, and only for roles it removes itself.
    /// </summary>
    public void DeleteRole(CRole role)
    {
        m_listDeadRole.Add(role);
        m_listRole.Remove(role);
    }

    public void Cleanup()
    {
        m_listRole.Clear();
        m_listDeadRole.Clear();
    }

    public int GetCount()
    {
        return m_listRole.Count;
    }

    /// <summary>
    /// Takes the first live role; on an empty list the indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public void Remove()
    {
        CRole role = m_listRole[0];
        DeleteRole(role);
    }

    public void Update()
    {
        // Walking backward means RemoveAt only shifts elements already visited; a forward loop
        // would skip the element after each removal.
        for (int i = m_listRole.Count - 1; i >= 0; --i)
        {
            if (m_listRole[i].IsNeedRemove())
            {
                m_listRole[i].DestroyObj();
                m_listDeadRole.Add(m_listRole[i]);
                m_listRole.RemoveAt(i);
                continue;
            }

            m_listRole[i].Update();
        }
    }

    public void SetRoleObjParent(GameObject  obj) {
        m_objParent = obj;
    }

    /// <summary>
    /// Saber, Rider and Lancer types get skill 500, Archar and Catapult get 501, and any other type
    /// gets 0.
    /// </summary>
    public int GetHeroBaseAttackID(CTBLInfo.EM_CharType emType)
    {
        int nSkillID = 0;
        switch (emType)
        {
            case CTBLInfo.EM_CharType.EM_CharType_Saber:
            case CTBLInfo.EM_CharType.EM_CharType_Rider:
            case CTBLInfo.EM_CharType.EM_CharType_Lancer:
                nSkillID = 500;
                break;
            case CTBLInfo.EM_CharType.EM_CharType_Archar:
            case CTBLInfo.EM_CharType.EM_CharType_Catapult:
                nSkillID = 501;
                break;
        }

        return nSkillID;
    }
}
