/*
 * Lazily created registry of shared skills keyed by nID, with reference-counted removal.
 */
using System.Collections.Generic;

public class CSkillMgr
{
    public CSkillMgr()
    {
    }

    private static CSkillMgr m_Instance = null;

    public static CSkillMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CSkillMgr();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    private Dictionary<int, CSkill> m_mSkill = new Dictionary<int, CSkill>();

    public void AddSkill(CSkill skill)
    {
        // A skill whose ID is already present is not replaced.
        if(!m_mSkill.ContainsKey(skill.nID))
        {
            m_mSkill.Add(skill.nID, skill);
        }
    }

    public CSkill GetSkill(int nID)
    {
        CSkill skill = null;
        if (m_mSkill.TryGetValue(nID, out skill))
        {
            return skill;
        }

        return null;
    }

    public void DelSkill(int nID)
    {
        CSkill skill = GetSkill(nID);
        // Deletion counts references down: a skill at 2 drops to 1 and stays, and at 1 it is
        // removed. The ID must be registered.
        if(skill.nRefCount > 1)
        {
            skill.nRefCount--;
        } else
        {
            m_mSkill.Remove(nID);
        }
    }
}
