/*
 * Holds the client-side state of the local player and of per-ID character briefs, built from
 * server sync data. CPlayer is the parent sync component: SASCCreator builds its three bags,
 * characters and skills as the sync layer reports them, sharing characters and skills with
 * CCharactorMgr and CSkillMgr through reference counts, and OnPostDelSubComp drops characters and
 * skill IDs again. SetBaseInfo refreshes the base fields from a message, then notifies listeners
 * and, on a level change, drives analytics, the help trigger and the level-up window. Attribute,
 * help-flag, mirror-player and brief tables are kept alongside for other code to query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brief record for one character ID, parsed from a CTData record; it has no sub-components, so the
/// creation and deletion hooks only raise a check.
/// </summary>
class CPlayerBrief : ISynAtomComp
{
    protected CTData m_pData = null;
    /// <summary>
    /// Called with this brief's ID after every LoadData, once all four properties have been
    /// updated.
    /// </summary>
    public CSynSysBottom.OnSubBriefChg m_pdg = null;    
    public CPlayerBrief(int id) : base(id, (int)CTConfig.EM_DBRecordDef.EM_DBR_CHAR_BRIEF)
    {
        m_pData = new CTData((int)CTConfig.EM_DBRecordDef.EM_DBR_CHAR_BRIEF, id);
    }

    public string Name
    {
        get;
        set;
    }

    public int Lev
    {
        get;
        set;
    }

    public int CharType
    {
        get;
        set;
    }

    public int VipLev
    {
        get;
        set;
    }

    public override int LoadData(byte[] pData, int nSize)
    {
        // The raw bytes go through CTData first, the properties are then read from it by field
        // name, and the byte count CTData used is returned to the caller.
        int nUsedSize = m_pData.LoadData(pData, nSize);
        Name = m_pData.GetString("szName");
        Lev = m_pData.GetInt("nLev");
        CharType = m_pData.GetInt("nCharType");
        VipLev = m_pData.GetInt("nVipLev");
        if (m_pdg != null)
        {
            m_pdg((int)GetID());
        }
        return nUsedSize;
    }

    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        // A brief never owns sub-components, so reaching here is treated as a failed check and
        // yields null.
        CTCheck.CHECK(false);
        return null;
    }

    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        CTCheck.CHECK(false);
        return;
    }
};

class CPlayer : ISynAtomComp, IAttrProvider
{
    /// <summary>
    /// Same ID passed to the constructor; CVipMgr keys its record by this value.
    /// </summary>
    public int m_PlayerID = 0;
#region WM
    //物品背包
    public CBag m_objItemBag = null;
    //装备背包
    public CBag m_objEquipBag = null;
    //材料背包
    public CBag m_objMatBag = null;
#endregion
#region d
    public delegate void OnBaseInfoChg();
    public class ST_BaseInfo
    {
        public int nLev = 0;
        public int dwExp = 0;
        public int nGold = 0;
        public int dwMoney = 0;
        public int nSex = 0;
        public string szName;
        public string szLoginTime;
        public int nSouls = 0;
        public int nMedal = 0;
        public int nCombat = 0;
        public int nStamina = 0;
        public int nDuelNum = 0;
        public int nRefreshDuel = 0;
        public int nArmyID = 0;
        public int nGuildID = 0;
        public int nSupport = 0;
        public bool bIsGM = false;
        public int nRank = 0;
        public int nHisRank = 0;
        public int nVipLevel = 0;
        public int nStaminaBuyCount = 0;
        public int nMoneyBuyCount = 0;
        public int nSoulBuyCount = 0;
        public byte[] byAvatar = new byte[32];
    };

    /// <summary>
    /// Null until the first SetBaseInfo call creates it; BattleMaxHeros reads nLev from it through
    /// Instance.
    /// </summary>
    public ST_BaseInfo m_info;
    protected CTData m_pData;
    /// <summary>
    /// Invoked with no arguments at the end of every SetBaseInfo call; add and remove listeners
    /// through RegisterBaseInfoChgDel and UnRegisterBaseInfoChgDel.
    /// </summary>
    public OnBaseInfoChg m_pdg = null;
#endregion

#region p
    /// <summary>
    /// One multicast slot per attribute ID, sized to EM_ATTR_DEFINE.max; AttachDlg and DetachDlg
    /// only touch slots from EATTR_COUNT up to max - 1, and SetAttr invokes a slot after storing
    /// its value.
    /// </summary>
    protected CAttrChg.FDAttrChg[] m_arryDlgtAttrChg = new CAttrChg.FDAttrChg[(int)EM_ATTR_DEFINE.max];
    //玩家除了装备，天赋，迷宫加成外附加属性
    public BuildInAttr m_addiAttr = new BuildInAttr();
    //最终属性
    public BuildInAttr m_attrPro = new BuildInAttr();
    //镜像数据
    Dictionary<int, ST_Mirroring> m_Mirroring = new Dictionary<int, ST_Mirroring>();
    public class ST_Mirroring
    {
        public int nCharID;
        public int nCharLev;
        public int nCharTBID;
        public int nSoldierTBID;
        public int nPos;
        /// <summary>
        /// The second dimension is 2, the value of MIRROR_TYPE.MIRROR_MAX_COUNT.
        /// </summary>
        public int[,] nEquip = new int[(int)CTConfig.EM_EquipCountDef.ECOUNT_SUM, 2];
        public int[,] nSkill = new int[(int)CTConfig.EM_Skill_Loc.EM_SKILL_LOC_NUM, 2];

        public enum MIRROR_TYPE
        {
            MIRROR_ID,
            MIRROR_LEVEL,
            MIRROR_MAX_COUNT,
        }
        public enum MIRROR_EQUIP
        {
            EQUIP_MAX_COUNT = (int)CTConfig.EM_EquipCountDef.ECOUNT_SUM,
        }
        public enum MIRROR_SKILL
        {
            SKILL_MAX_COUNT = (int)CTConfig.EM_Skill_Loc.EM_SKILL_LOC_NUM,
        }
    }

    public class ST_PlayerSkill
    {
        public enum MIRROR_SKILL
        {
            SKILL_ID,
            SKILL_LEV,
        }
    }

    /// <summary>
    /// Three rows of two columns; ST_PlayerSkill.MIRROR_SKILL gives SKILL_ID the value 0 and
    /// SKILL_LEV the value 1, matching the column range.
    /// </summary>
    public int[,] m_nMirroPlayerSkill = new int[3, 2];
#endregion

#region 风发间厅
    public CIDLCharactorBag m_IdlCharBag = new CIDLCharactorBag();
#endregion

    /// <summary>
    /// Set by the constructor, so the most recently built CPlayer is the one Instance returns; it
    /// is null before any construction and after Destroy.
    /// </summary>
    private static CPlayer m_Instance = null;

    public CPlayer(int nID)
        : base(nID, (int)EM_SAtomCompRTTI.EM_SACRTTI_Player)
    {
        m_PlayerID = nID;
        m_Instance = this;
    }

    public static CPlayer Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public int BattleMaxHeros
    {
        get
        {
            // The hero cap grows by one per level step and is clamped: with base 3, step 10 and
            // max 6, level 25 gives min(3 + 25 / 10, 6) = 5 by integer division. The step setting
            // must be nonzero and m_info must already exist.
            return Math.Min(GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroBase) + CPlayer.Instance.m_info.nLev / GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroLevStep), GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroMax));
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    //属性变化相关
    public void AttachDlg(EM_ATTR_DEFINE emAttr, CAttrChg.FDAttrChg dlg)
    {
        // Only IDs from EATTR_COUNT up to max - 1 are accepted; any other ID is ignored with no
        // log.
        if((int)emAttr >= (int)EM_ATTR_DEFINE.EATTR_COUNT && (int)emAttr < (int)EM_ATTR_DEFINE.max)
        {
            m_arryDlgtAttrChg[(int)emAttr] += dlg;
        }
    }

    public void DetachDlg(EM_ATTR_DEFINE emAttr, CAttrChg.FDAttrChg dlg)
    {
        if ((int)emAttr >= (int)EM_ATTR_DEFINE.EATTR_COUNT && (int)emAttr < (int)EM_ATTR_DEFINE.max)
        {
            m_arryDlgtAttrChg[(int)emAttr] -= dlg;
        }
    }

    public override int LoadData(byte[] pData, int nSize)
    {
        // Reports zero bytes consumed; the base fields are filled by SetBaseInfo from a message
        // instead.
        return 0;
    }

    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        ISynAtomComp pSAC = null;
        // Each branch builds or fetches the component for one RTTI kind, records it where this
        // player tracks it and returns it to the sync layer; unknown kinds fail the check and
        // return null.
        switch ((EM_SAtomCompRTTI)nRTTI)
        {
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_ITEM:
                CBag objItemBag = new CBag(id, nRTTI);
                // Bags are created fresh and held here; GetBagByType returns these fields, which
                // stay null until their RTTI kind arrives.
                m_objItemBag = objItemBag;
                pSAC = objItemBag;
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_EQUIP:
                CBag objEquipBag = new CBag(id, nRTTI);
                m_objEquipBag = objEquipBag;
                pSAC = objEquipBag;
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_MAT:
                CBag objMatBag = new CBag(id, nRTTI);
                m_objMatBag = objMatBag;
                pSAC = objMatBag;
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER:
                {
                    //自己缓存一份 可能会减少一半的同步
                    //已经有了就加ref 没有就创建并加引用
                    CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(id);
                    // A character already known to CCharactorMgr is shared and gains one
                    // reference, otherwise a new one is registered; either way it is added to this
                    // player's bag.
                    if (pChar == null)
                    {
                        pChar = new CCharactorBaseData(id);
                        CCharactorMgr.Instance.AddChar(pChar);
                    }
                    else
                    {
                        pChar.nRefCount++;
                    }
                    m_IdlCharBag.AddChar(pChar);
                    pSAC = pChar;
                }
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTERHERO:
                {
                    //自己缓存一份 可能会减少一半的同步
                    //已经有了就加ref 没有就创建并加引用
                    CCharactorHeroData pChar = CCharactorMgr.Instance.GetChar(id) as CCharactorHeroData;
                    // The manager's entry is cast with as, so an entry that is not a
                    // CCharactorHeroData gives null and takes the creation branch.
                    if (pChar == null)
                    {
                        pChar = new CCharactorHeroData(id);
                        CCharactorMgr.Instance.AddChar(pChar);
                    }
                    else
                    {
                        pChar.nRefCount++;
                    }
                    m_IdlCharBag.AddChar(pChar);
                    pSAC = pChar;
                }
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_SKILL:
                {
                    // A repeat ID only raises the ref count, and its ID goes into m_listSkill
                    // only when missing, so the list holds each ID once.
                    CSkill skill = CSkillMgr.Instance.GetSkill(id);
                    if (skill != null)
                    {
                        skill.nRefCount++;
                        if (!m_listSkill.Contains(id))
                        {
                            m_listSkill.Add(id);
                        }
                    }
                    else
                    {
                        // The CSkill(int) constructor starts nRefCount at 1, so a newly created
                        // skill needs no increment here.
                        skill = new CSkill(id);
                        CSkillMgr.Instance.AddSkill(skill);
                        m_listSkill.Add(id);
                    }
                    pSAC = skill;
                }
                break;
            default:
                CTCheck.CHECK(false); // 未知的 class type 
                break;
        }
        return pSAC;
    }

    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        // For characters both the bag entry and the manager entry are dropped; for skills only the
        // ID list entry is removed here.
        switch ((EM_SAtomCompRTTI)nRTTI)
        {
            case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER:
            case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTERHERO:
                m_IdlCharBag.DelChar(id);
                CCharactorMgr.Instance.DelChar(id);
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_SKILL:
                m_listSkill.Remove(id);
                break;
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_ITEM:
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_EQUIP:
            case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_MAT:
                CTCheck.CHECK(false);//玩家的3个背包不会删除
                break;
            default:
                CTCheck.CHECK(false); // 未知的 class type 
                break;
        }
    }

    public override void OnSubCompChg(int nRTTI, int id)
    {
        // No RTTI kind is handled, so every sub-component change is ignored.
        switch ((EM_SAtomCompRTTI)nRTTI)
        {
            default:
                break;
        }
    } 

    //获得背包 根据类型
    public CBag GetBagByType(int nType)
    {
        // Maps a trade package type to one of the three bags; any other type gives null.
        if(nType == (int)CTConfig.EM_TradePackage.EM_PACK_ITEM)
        {
            return m_objItemBag;
        } else if(nType == (int)CTConfig.EM_TradePackage.EM_PACK_EQUIP)
        {
            return m_objEquipBag;
        } else if(nType == (int)CTConfig.EM_TradePackage.EM_PACK_MATERIAL)
        {
            return m_objMatBag;
        }

        return null;
    }

    //玩家基础数据
    public void SetBaseInfo(CTMsg msg)
    {
        // The info object is created on first use and then reused, so references held by other
        // code stay valid across updates.
        if (m_info == null)
        {
            m_info = new ST_BaseInfo();
        }

        // Old level and stamina are captured before the overwrite so the level-up check below can
        // compare them.
        int nOldLev = m_info.nLev;
        int nOldStamina = m_info.nStamina;

        m_info.szName = msg.GetString("name");
        m_info.nLev = msg.GetInt("Lev");
        m_info.dwExp = msg.GetInt("Exp");
        m_info.dwMoney = msg.GetInt("Money");
        m_info.nGold = msg.GetInt("Gold");
        m_info.nSex = msg.GetInt("Sex");
        m_info.byAvatar = msg.GetBuff("avatar");
        m_info.nRank = msg.GetInt("Rank");
        m_info.nHisRank = msg.GetInt("HisRank");
        m_info.nSouls = msg.GetInt("Soul");
        m_info.nCombat = msg.GetInt("Combat");
        m_info.nMedal = msg.GetInt("Medal");
        m_info.nStamina = msg.GetInt("Stamina");
        m_info.nDuelNum = msg.GetInt("DuelNum");
        m_info.nRefreshDuel = msg.GetInt("RefreshDuel");
        m_info.nArmyID = msg.GetInt("ArmyID");
        m_info.nVipLevel = msg.GetInt("VipLev");
        m_info.nGuildID = msg.GetInt("GuildID");
        m_info.nSupport = msg.GetInt("Support");
        m_info.nStaminaBuyCount = msg.GetInt("StaminaBuyCount");
        m_info.nMoneyBuyCount = msg.GetInt("MoneyBuyCount");
        m_info.nSoulBuyCount = msg.GetInt("SoulBuyCount");
        // Any nonzero IsGM value counts as true.
        m_info.bIsGM = msg.GetInt("IsGM") == 0 ? false : true;

        //通知界面
        if (m_pdg != null)
        {
            // Listeners run after every field is set, whether or not any value changed.
            m_pdg();
        }

        //玩家升级
        if (nOldLev != m_info.nLev)
        {
            // Runs whenever the level differs from the stored one, including the first load where
            // the stored level is still 0.
            ProjectAnalytics.SetLevel(CAccount.Instance.m_AccountID.ToString(), m_info.szName, m_info.nLev);
            OnCheckHelp();

            // A stored level of 0, the value before the first load, skips the level-up window.
            if (nOldLev != 0)
            {
                //等级恢复体力
                int nAddStamina = GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_StaminaLevInit) + GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_StaminaLev) * m_info.nLev;
                // Projected stamina adds init + per-level × new level to the old value: with init
                // 10, per-level 2, new level 5 and old stamina 20, the window gets 20 and 40.
                OnCheckLevUp(nOldLev, m_info.nLev, nOldStamina, nOldStamina + nAddStamina);
            }
            
        }
    }

    //获取属性值
    public double GetAttr(EM_ATTR_DEFINE emAttr)
    {
        // Only IDs above EATTR_COUNT are read from m_attrPro; any other ID logs an error and
        // returns 0.0.
        double fRet = 0.0;
        switch(emAttr)
        {
            default:
                if ((int)emAttr > (int)EM_ATTR_DEFINE.EATTR_COUNT)
                {
                    fRet = m_attrPro.GetValue(emAttr); break;
                } else {
                    UnityEngine.Debug.LogError("错误的属性类型" + emAttr); break;
                }                                                
        }
        return fRet;
    }

    //改变属性
    public void SetAttr(EM_ATTR_DEFINE emAttr, double fValue)
    {
        switch (emAttr)
        {
            default:
                if ((int)emAttr > (int)EM_ATTR_DEFINE.EATTR_COUNT)
                {
                    // The value is cast to uint before storage, dropping any fractional part,
                    // while listeners below still receive fValue unchanged.
                    m_attrPro.SetValue(emAttr, (uint)fValue); break;
                } else {
                    // An invalid ID returns before any listener runs.
                    UnityEngine.Debug.LogError("错误的属性类型" + emAttr); return;
                }
        }

        if(m_arryDlgtAttrChg[(int)emAttr] != null)
        {
            m_arryDlgtAttrChg[(int)emAttr](fValue);
        }
    }

    public void RegisterBaseInfoChgDel(OnBaseInfoChg dlg)
    {
        m_pdg += dlg;
    }

    public void UnRegisterBaseInfoChgDel(OnBaseInfoChg dlg)
    {
        if(m_pdg != null)
        {
            m_pdg -= dlg;
        }        
    }

    public delegate void OnRecordChg();
    public OnRecordChg m_rpdg = null;
    public void RegisterRecordChgDel(OnRecordChg dlg)
    {
        m_rpdg += dlg;
    }

    public void UnRegisterRecordInfoChgDel(OnRecordChg dlg)
    {
        if (m_rpdg != null)
        {
            m_rpdg -= dlg;
        }
    }

    private int m_talkingScriptId = -1;  // NPC对话脚本ID
    /// <summary>
    /// Returns the previous ID so a caller can restore it; -1 means no dialogue script is running,
    /// which IsInTalking checks.
    /// </summary>
    public int SetTalkingScriptId(int id)
    {
        int old = m_talkingScriptId;
        m_talkingScriptId = id;
        return old;
    }
    public int GetTalkingScriptId()
    {
        return m_talkingScriptId;
    }
    public bool IsInTalking()
    {
        return m_talkingScriptId != -1;
    }

    Dictionary<int, CPlayerBrief> m_Brief = new Dictionary<int, CPlayerBrief>();
    /// <summary>
    /// Returns null for an unknown ID.
    /// </summary>
    public CPlayerBrief GetBiref(int id)
    {
        CPlayerBrief brief = null;
        if(m_Brief.TryGetValue(id, out brief))
        {
            return brief;
        }
        return null;
    }

    public void AddBiref(CPlayerBrief brief)
    {
        // Keyed by the brief's ID; Dictionary.Add throws if that ID was already added.
        m_Brief.Add(brief.GetID(), brief);
    }
    /// <summary>
    /// Skill IDs of this player; SASCCreator adds each ID once and OnPostDelSubComp removes it.
    /// </summary>
    public List<int> m_listSkill = new List<int>();

#region 帮助标记
    public int[] m_arryHelpSignVar = new int[BootRookieGuide.MAX_BOOT_VALUE_TYPE];
    public int[] m_arryHelpVar = new int[(int)CTConfig.EM_HelpVar.EM_HV_COUNT];
    public void SetHelpVar(int nID, int nState)
    {
        // IDs outside the array are ignored without error.
        if (nID >= 0 && nID < m_arryHelpVar.Length)
        {
            m_arryHelpVar[nID] = nState;
            CTBLInfo.ST_HelpVar var = CTBLInfo.Inst.GetHelpVar_ID(nID);
            // The state is sent to the server only if the help table has this ID, the state is not
            // EM_SHV_NOT, and it equals that entry's nSave value; the message carries the entry's
            // nSignID as the position.
            if (var != null && (CTConfig.EM_SaveHelpVarSign)nState != CTConfig.EM_SaveHelpVarSign.EM_SHV_NOT && (int)var.nSave == nState)
            {
                CTMsg msg = new CTMsg("MsgSetHelpVar");
                msg.SetInt("nPos", (int)var.nSignID);
                msg.SetInt("nValue", nState);
                CTMsgProc.Instance.SendTMsg(msg);
            }
            // The same int is read as an EM_HelpVarSign here; reaching EM_HHSV_END reports the
            // help step to analytics whether or not it was sent.
            if ((CTConfig.EM_HelpVarSign)nState == CTConfig.EM_HelpVarSign.EM_HHSV_END)
            {
                ProjectAnalytics.Help(nID);
            }
        }
    }

    public int GetHelpVar(int nID)
    {
        if (nID >= 0 && nID < m_arryHelpVar.Length)
        {
            return m_arryHelpVar[nID];
        }

        // Out-of-range IDs read as 0.
        return 0;
    }
    //检测 教学的状态
    public void OnCheckHelp()
    {
        // The level-up help trigger fires only in the SG_Home scene.
        if(CSceneMgr.Instance.m_objCurScene.szSceneName == "SG_Home")
        {
            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
        }
    }
#endregion

    /// <summary>
    /// 升级界面
    /// </summary>
    public void OnCheckLevUp(int oldLev, int nowLev, int preStamina, int nowStamina)
    {
        // Forces the level-up window open, then hands it the before and after values; Init is
        // skipped if the window cannot be fetched.
        if (CSceneMgr.Instance.m_objCurScene.szSceneName != null)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRoleLevUp, null, null);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRoleLevUp);
            if (ui != null)
            {
                ui.GetObj().GetComponent<CUIRoleLevUp>().Init(oldLev, nowLev, preStamina, nowStamina);
            }
        }
    }

#region 镜像玩家
    /// <summary>
    /// 得到角色列表里指定位置的角色ID
    /// </summary>
    public int GetCharIDbyIndex(int idx)
    {
        // Scans mirror entries for the one whose nPos equals idx and returns its character ID, or
        // -1 when idx is rejected or no entry holds that position.
        if (idx < 0 || idx > (int)CTConfig.EM_Char_PackageSize.EM_CHAR_PACKAGE_SIZE)
        {
            return -1;
        }

        foreach (var item in m_Mirroring)
        {
            if (item.Value.nPos == idx)
            {
                return item.Value.nCharID;
            }
        }
        return -1;
    }

    /// <summary>
    /// 添加一个镜像玩家信息
    /// </summary>
    public void AddMirroring(ST_Mirroring mirroring)
    {
        // Keyed by nCharID; Dictionary.Add throws if that character is already mirrored, so remove
        // or clear it first.
        m_Mirroring.Add(mirroring.nCharID, mirroring);
    }

    /// <summary>
    /// 根据CharID 删除镜像玩家
    /// </summary>
    public void DelMirroring(int nCharID)
    {
        m_Mirroring.Remove(nCharID);
    }

    public int GetMirroringCount()
    {
        return m_Mirroring.Count;
    }

    public ST_Mirroring GetMirroringByIndx(int nIndx)
    {
        // Walks the dictionary to the nth entry, so the position follows enumeration order rather
        // than nPos; out-of-range indices give null.
        if (nIndx >= 0 && nIndx < m_Mirroring.Count)
        {
            int i = 0;
            foreach (var item in m_Mirroring)
            {
                if (i++ == nIndx)
                {
                    return item.Value;
                }
            }
        }


        return null;
    }

    /// <summary>
    /// 清空Mirroring
    /// </summary>
    public void ClearMirroing()
    {
        m_Mirroring.Clear();
    }
#endregion
};
