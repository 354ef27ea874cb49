/*
 * Keeps one general's fight numbers current. A synced general reads its server record in LoadData,
 * which rebuilds its skill list and Base part and then tells registered listeners what changed:
 * level or exp, troop, or death flags. A change in the equipment bag arrives through OnSubCompChg
 * and rebuilds the Item part. A local general is filled by calling RefreshFinalPro or
 * RefreshFinalStaticPro directly. Each Regist method calls the new listener once before adding it,
 * so it starts from the current values.
 */
using System.Collections.Generic;
using UnityEngine;

// A general: synced from the server as a record with its equipment bag as a child component, or
// built locally from a General table id and a level. Its fight data is the table values grown
// by level and troop step (Base part) plus the equipment (Item part).
public class CCharactorBaseData : ISynAtomComp
{
    public enum CHAR_TYPE
    {
        CHAR_MONSTER = 3,       // 离线武将为2
    }

    public delegate void OnSoldierChg(int nCharID, int nSoldierID);
    public delegate void OnExpChg(int nCharID);
    public delegate void OnDeathChg(int nCharID, int nType);

    public const int MAXSOLDIERCOUNT = 4;

    /// <summary>
    /// Set only by the synced constructor; LoadData and RefreshSkillInfo read it.
    /// </summary>
    protected CTData m_pData;
    protected CMultiData m_FightData = new CMultiData();
    /// <summary>
    /// One death flag per formation type index. Only LoadData changes these flags, and it fires
    /// m_pdgDeath for each index that flips.
    /// </summary>
    protected bool[] m_arryDeath = new bool[CArmy.MAXTYPECOUNT];
    protected OnSoldierChg m_pdgSoldier;
    protected OnExpChg m_pdgExp;
    protected OnDeathChg m_pdgDeath;

    public int nID;
    public int nTBLID;
    public int nLev;
    public int nExp;
    public int nCharactorType;
    public int nCurSoldier;
    /// <summary>
    /// Starts at one for the owner; CCharactorMgr.DelChar decrements it and drops the general when
    /// it reaches zero.
    /// </summary>
    public int nRefCount = 1;
    public int nSoldierHp;
    public int nSoldierAtk;
    public int nSoldierDef;
    public int nSoldierNum;
    /// <summary>
    /// Troop table ids, read from the record's arrySoldierTBID entries; nCurSoldier is the one
    /// RefreshFinalPro uses.
    /// </summary>
    public int[] m_arrySoldierTBID = new int[MAXSOLDIERCOUNT];
    public List<int> m_listSkill = new List<int>();
    public CBag m_objEquip;

    /// <summary>
    /// Synced general: the sync id is also nID, and the record is keyed by the character message
    /// type. The equipment bag arrives later as a child through SASCCreator.
    /// </summary>
    public CCharactorBaseData(int id) : base(id, (int)EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER)
    {
        nID = id;
        m_pData = new CTData((int)ITMsgProc.EM_TMSGDEF.EM_TDATA_Char, id);
    }

    /// <summary>
    /// Local general from a table id and a level: sync id 0, nID left at 0, no record, and a new
    /// equipment bag of its own with sync id 0.
    /// </summary>
    public CCharactorBaseData(int nTBID, int nLevel) : base(0, (int)EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER)
    {
        nTBLID = nTBID;
        nLev = nLevel;
        m_objEquip = new CBag(0, (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_HERO_EQUIP);
    }

    public override int LoadData(byte[] pData, int nSize)
    {
        int nUsedSize = m_pData.LoadData(pData, nSize);
        // Old values are kept so that listeners fire only for what this record changed.
        int nOldLev = nLev;
        int nOldExp = nExp;
        int nOldSoldier = nCurSoldier;
        nTBLID = m_pData.GetInt("CharTBID");
        nLev = m_pData.GetInt("CharLev");
        nExp = m_pData.GetInt("CharExp");
        nCharactorType = m_pData.GetInt("CharType");
        nCurSoldier = m_pData.GetInt("SoldierTBID");
        for (int i = 0; i < m_arrySoldierTBID.Length; ++i)
        {
            m_arrySoldierTBID[i] = m_pData.GetInt("arrySoldierTBID[" + i + "]");
        }
        // Skills and the Base part are rebuilt before any listener runs, so a callback sees the
        // new numbers.
        RefreshSkillInfo();
        RefreshFinalPro();

        if ((nOldLev != nLev || nOldExp != nExp) && m_pdgExp != null)
        {
            m_pdgExp(nID);
        }
        if (nOldSoldier != nCurSoldier && m_pdgSoldier != null)
        {
            m_pdgSoldier(nID, nCurSoldier);
        }
        // Example: Death[1] going from 0 to 5 sets m_arryDeath[1] and calls m_pdgDeath(nID, 1); a
        // flag that did not change fires nothing.
        for (int i = 0; i < m_arryDeath.Length; ++i)
        {
            bool bDeath = m_pData.GetInt("Death[" + i + "]") != 0;
            if (bDeath != m_arryDeath[i])
            {
                m_arryDeath[i] = bDeath;
                if (m_pdgDeath != null)
                {
                    m_pdgDeath(nID, i);
                }
            }
        }
        return nUsedSize;
    }

    // 子组件只有武将的装备包
    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        CTCheck.CHECK(nRTTI == (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_HERO_EQUIP);
        // The new bag replaces m_objEquip, which is the bag RefreshItemPro sums.
        m_objEquip = new CBag(id, nRTTI);
        return m_objEquip;
    }

    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        CTCheck.CHECK(false);
    }

    public override void OnSubCompChg(int nRTTI, int id)
    {
        // Any change in the equipment bag recomputes the whole Item part from scratch and then the
        // Base part.
        RefreshItemPro();
        RefreshFinalPro();
    }

    public CMultiData GetFightData()
    {
        return m_FightData;
    }

    /// <summary>
    /// nType indexes the per-formation flags, so it must be below CArmy.MAXTYPECOUNT.
    /// </summary>
    public bool GetDeath(int nType)
    {
        return m_arryDeath[nType];
    }

    // 技能组件ID由服务器记录给出
    public void RefreshSkillInfo()
    {
        m_listSkill.Clear();
        for (int i = 0; i < (int)CTConfig.EM_Skill_Loc.EM_SKILL_LOC_NUM; ++i)
        {
            int nSkillID = m_pData.GetInt("SkillID[" + i + "]");
            if (nSkillID != 0)
            {
                m_listSkill.Add(nSkillID);
            }
        }
    }

    // 装备属性: 装备属性序号即CMultiData.EM_DataType
    public void RefreshItemPro()
    {
        // The reset comes first so that equipment that has left the bag no longer counts. Entries
        // that are not found, or are not CEquip, are skipped. Example: two equips that each give
        // 10 to type j make the Item part of j equal to 20.
        m_FightData.ResetData(CMultiData.EM_DataPart.EM_DataPart_Item);
        for (int i = 0; i < m_objEquip.GetItemCount(); ++i)
        {
            CEquip pEquip = CBagObjMgr.Instance.GetBagObj(m_objEquip.FindItem(i)) as CEquip;
            if (pEquip == null)
            {
                continue;
            }
            for (int j = 0; j < (int)CMultiData.EM_DataType.EM_DataType_MAX; ++j)
            {
                CMultiData.EM_DataType emType = (CMultiData.EM_DataType)j;
                m_FightData.SetData(emType, CMultiData.EM_DataPart.EM_DataPart_Item, m_FightData.GetData(emType, CMultiData.EM_DataPart.EM_DataPart_Item) + pEquip.GetProperty(j));
            }
        }
    }

    // Base part from the General table, grown by level; hp and attack are also scaled by the
    // general's force and the troop step. The troop's own values come from the Soldier table.
    public void RefreshFinalPro()
    {
        CTBLInfo.ST_General general = CTBLInfo.Inst.GetGeneralInfo(nTBLID);
        CTBLInfo.ST_Soldier soldier = CTBLInfo.Inst.GetSoliderInfoByID(nCurSoldier);
        CMultiData.EM_DataPart emBase = CMultiData.EM_DataPart.EM_DataPart_Base;
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Str, emBase, general.nForce);
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Int, emBase, general.nWit);
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Ord, emBase, general.nCommand);

        float fStr = m_FightData.GetData(CMultiData.EM_DataType.EM_DataType_Str, CMultiData.EM_DataPart.EM_DataPart_Final);
        // Strength scale: 50 gives sqrt(1) = 1, 100 gives sqrt(2) ≈ 1.41, and 0 gives 0. A troop
        // of step 3 then multiplies it by 1.1.
        float fPercent = Mathf.Sqrt((fStr - 50) / 50.0f + 1.0f);
        // Level 1 uses the table values as they are, and each further level adds one step of the
        // Up values. Example: nHp 100, fHpUp 10, level 5 and fPercent 1 give an HPMax of 140.
        int nLevUp = nLev - 1;
        // Without a Soldier row, the troop values keep what they held before and fPercent gets no
        // step factor.
        if (soldier != null)
        {
            fPercent *= (soldier.nStepLev - 1) * 0.05f + 1;
            nSoldierHp = (int)(soldier.nHp + soldier.fHpUp * nLevUp);
            nSoldierAtk = (int)(soldier.nAttack + soldier.fAtkUp * nLevUp);
            nSoldierDef = (int)(soldier.nDef + soldier.fDefUp * nLevUp);
            nSoldierNum = soldier.nNum;
        }
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_HPMax, emBase, fPercent * (general.nHp + general.fHpUp * nLevUp));
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Att, emBase, fPercent * (general.nAttack + general.fAtkUp * nLevUp));
        // Defence grows by level but is not scaled by fPercent.
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Def, emBase, general.nDef + general.fDefUp * nLevUp);
    }

    // 怪物: 数值由服务器直接给出
    public void RefreshFinalStaticPro(int nHP, int nATK, int nDEF, int nSHP, int nSATK, int nSDEF, int nSNUM)
    {
        // Only the Base part and the troop values are set; Str, Int, Ord and the Item part are
        // left as they are.
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Base, nHP);
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Base, nATK);
        m_FightData.SetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Base, nDEF);
        nSoldierHp = nSHP;
        nSoldierAtk = nSATK;
        nSoldierDef = nSDEF;
        nSoldierNum = nSNUM;
    }

    // 注册时先以当前数值回调一次
    public void RegistSoldireChgDlg(OnSoldierChg dlg)
    {
        dlg(nID, nCurSoldier);
        m_pdgSoldier += dlg;
    }

    public void UnRegistSoldireChgDlg(OnSoldierChg dlg)
    {
        m_pdgSoldier -= dlg;
    }

    public void RegistExpChgDlg(OnExpChg dlg)
    {
        dlg(nID);
        m_pdgExp += dlg;
    }

    public void UnRegistExpChgDlg(OnExpChg dlg)
    {
        m_pdgExp -= dlg;
    }

    public void RegistDeathStatus(OnDeathChg dlg, CArmy.EM_FormationType emType)
    {
        // This first call reports the given formation type rather than a change, so the listener
        // can read GetDeath for that type.
        dlg(nID, (int)emType);
        m_pdgDeath += dlg;
    }

    public void UnRegistDeathStatus(OnDeathChg dlg)
    {
        m_pdgDeath -= dlg;
    }
}
