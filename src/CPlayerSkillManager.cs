/*
 * Keeps the local player's skill list and picks out the active skill for each of three quality
 * tiers. Init replaces the list, and the IsSameWith methods compare a skill ID against the chosen
 * slot.
 */
using System.Collections.Generic;

public class CPlayerSkillManager
{
    private CPlayerSkillManager() { }
    private static CPlayerSkillManager _instance = new CPlayerSkillManager();
    public static CPlayerSkillManager Instance { get { return _instance; } }

    public class ST_PlayerSkillData
    {
        public CTBLInfo.ST_PlayerSkill m_pSkillInfo;
        public bool IsActive;
    }
    public ST_PlayerSkillData m_pPlayerSkill1;
    public ST_PlayerSkillData m_pPlayerSkill2;
    public ST_PlayerSkillData m_pPlayerSkill3;

	public List<ST_PlayerSkillData> m_listSelfSkills = new List<ST_PlayerSkillData>();
	
	/// <summary>
	/// Slots are only assigned, never cleared: an active white skill fills slot 1, green slot 2 and
	/// blue slot 3, a later active skill of the same quality overwrites the earlier one, and a tier
	/// with no active skill keeps its previous value.
	/// </summary>
	public void Init(List<ST_PlayerSkillData> listData)
    {
        m_listSelfSkills.Clear();
        m_listSelfSkills.AddRange(listData);
        foreach(var info in m_listSelfSkills)
        {
            if(info.IsActive)
            {
                if (info.m_pSkillInfo.nQuality == (int)CTConfig.EM_Skill_Quality.EM_SKILL_QUALITY_WHITE)
                {
                    m_pPlayerSkill1 = info;
                }
                else if (info.m_pSkillInfo.nQuality == (int)CTConfig.EM_Skill_Quality.EM_SKILL_QUALITY_GREEN)
                {
                    m_pPlayerSkill2 = info;
                }
                else if (info.m_pSkillInfo.nQuality == (int)CTConfig.EM_Skill_Quality.EM_SKILL_QUALITY_BLUE)
                {
                    m_pPlayerSkill3 = info;
                }
            }
        }
    }

    public bool IsSameWith1(int nID)
    {
        // False when the slot is empty.
        return m_pPlayerSkill1 != null && m_pPlayerSkill1.m_pSkillInfo.nSkillID == nID;
    }

    public bool IsSameWith2(int nID)
    {
        return m_pPlayerSkill2 != null && m_pPlayerSkill2.m_pSkillInfo.nSkillID == nID;
    }

    public bool IsSameWith3(int nID)
    {
        return m_pPlayerSkill3 != null && m_pPlayerSkill3.m_pSkillInfo.nSkillID == nID;
    }
}
