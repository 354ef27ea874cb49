/// <summary>
/// Client copy of one skill's synced record, shared between owners through nRefCount. LoadData
/// parses the record and, when the level changes, tells registered listeners, refreshes the owning
/// character found by nSubID, and refreshes the general info window if it is open. Listeners
/// receive the owner and skill IDs both when they register and on each level change.
/// </summary>
public class CSkill : ISynAtomComp
{
    protected CTData m_pData = null;
    public delegate void OnSkillChg(int nOwnerID, int nID);
    public OnSkillChg m_pdgSkillChg = null;
    public CSkill(int id, int tbid, int lev)
        : base(id, (int)EM_SAtomCompRTTI.EM_SACRTTI_SKILL)
    {
        nID = id;
        nTBID = tbid;
        nLev = lev;

    }

    public CSkill(int id) : base(id, (int)EM_SAtomCompRTTI.EM_SACRTTI_SKILL)
    {
        nID = id;
        m_pData = new CTData((int)CTConfig.EM_DBRecordDef.EM_DBR_SKILL_DATA, nID);
        // Starts at one reference; CPlayer.SASCCreator increments it for repeats and
        // CSkillMgr.DelSkill counts it down.
        nRefCount = 1;
    }
    
    public CSkill(CTMsg objTMsg) : base(objTMsg.GetInt("id"), (int)EM_SAtomCompRTTI.EM_SACRTTI_SKILL)
    {
        nID = objTMsg.GetInt("id");
        nOwnerID = objTMsg.GetInt("OwnerID");
        nOwnerType = objTMsg.GetInt("OwnerType");
        nSubID = objTMsg.GetInt("SubID");
        nTBID = objTMsg.GetInt("TBID");
        nLev = objTMsg.GetInt("Lev");
        m_pData = new CTData((int)CTConfig.EM_DBRecordDef.EM_DBR_SKILL_DATA, nID);
    }

    public int nID
    {
        get;
        set;
    }

    public int nOwnerID
    {
        get;
        set;
    }

    public int nOwnerType
    {
        get;
        set;
    }

    public int nSubID
    {
        get;
        set;
    }

    public int nTBID
    {
        get;
        set;
    }

    public int nLev
    {
        get;
        set;
    }
    
    public int nRefCount
    {
        get; set;
    }

    public override int LoadData(byte[] pData, int nSize)
    {
        int nOldLev = nLev;

        int nUsedSize = m_pData.LoadData(pData, nSize);

        nID = m_pData.GetInt("id");
        nOwnerID = m_pData.GetInt("OwnerID");
        nOwnerType = m_pData.GetInt("OwnerType");
        nSubID = m_pData.GetInt("SubID");
        nTBID = m_pData.GetInt("TBID");
        nLev = m_pData.GetInt("Lev");
        
        // The level read before parsing is compared afterwards, so a reload with the same level
        // triggers nothing.
        if(nOldLev != nLev)
        {
            if (m_pdgSkillChg != null)
            {
                m_pdgSkillChg(nSubID, nID);
                // The character lookup and refresh run only when a listener exists, and the check
                // expects nSubID to name a loaded character.
                CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nSubID);
                CTCheck.CHECK(pChar != null);
                pChar.RefreshSkillInfo();
                pChar.RefreshFinalPro();
            }

            CUIBase pUIGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
            if (pUIGeneralInfo != null)
            {
                pUIGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>().OnSkillChg();
            }
        }

        return nUsedSize;
    }

    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        return null;
    }

    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        return;
    }

    public override void OnSubCompChg(int nRTTI, int id)
    {
        return;
    }

    public void RegisterSkillChg(OnSkillChg pdg)
    {
        // The new listener is called once immediately with the current IDs before joining the
        // chain, so it starts in sync.
        pdg(nSubID, nID);
        m_pdgSkillChg += pdg;
    }

    public void UnRegisterSkillChg(OnSkillChg pdg)
    {
        m_pdgSkillChg -= pdg;
    }
};
