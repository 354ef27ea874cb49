/*
 * Loads player skills as a two-level table, skill ID then skill level, with one ST_PlayerSkill per
 * row. GetPlayerSkill looks up a single level and returns null if either key is missing. For each
 * skill, GetPlayerSkillWithQuality takes the level the player owns according to
 * CPlayerSkillManager, or level 1, and groups those entries by quality. ST_PlayerSkill sorts by
 * unlock level, then by skill ID.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public enum EM_PlayerSkillType
    {
        /// <summary>
        /// Numbering starts at 1, so a type value of 0 maps to no named member.
        /// </summary>
        EM_TYPE_DAMAGE = 1,
        EM_TYPE_SELF,
        EM_TYPE_SHORT,
        EM_TYPE_REMOTE,
    }

    public class ST_PlayerSkill : IComparable<ST_PlayerSkill>
    {
        public int nSkillID;
        public int nLevel;
        public string strName;
        public string strIcon;
        public string strPath;                  //资源文件的目录
        public string strRes;                   //资源文件(不包含目录) 没有扩展名 也没有 / \\ 字符
        public float fCDTime;
        public int nAnime;
        public int nAtkCount;
        public int nDamage;
        public int nAudioID;
        public EM_PlayerSkillType nType;
        public int nCount = 0;

        public int nChooseType;         //选择类型
        public int nChooseRange;        //选择范围

        public int[] arrBuffs;
        public int nMoveDistance;
        public int nMaterialID;
        public int nMaterialNum;
        public int nCoinCost;
        public int nUseDistance;        //距离
        public int nUnlockLevel;        //解锁等级
        public int nQuality;            //品质
        public string strComment;

        public float fightingForce;

        /// <summary>
        /// Ascending by nUnlockLevel, with ties broken by nSkillID. Example: (unlock 5, id 20)
        /// sorts before (unlock 5, id 31), which sorts before (unlock 8, id 2).
        /// </summary>
        public int CompareTo(ST_PlayerSkill obj)
        {
            if (nUnlockLevel != obj.nUnlockLevel)
                return nUnlockLevel - obj.nUnlockLevel;
            return nSkillID - obj.nSkillID;
        }
    }

    /// <summary>
    /// Skill ID, then level. A new inner dictionary is created the first time a skill ID appears.
    /// </summary>
    private Dictionary<int, Dictionary<int, ST_PlayerSkill>> m_dicPlayerSkills = new Dictionary<int, Dictionary<int, ST_PlayerSkill>>();

    public void LoadPlayerSkill(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PlayerSkill skill = new ST_PlayerSkill();
            loader.GetIntByName("skillID", out skill.nSkillID);
            loader.GetIntByName("level", out skill.nLevel);
            loader.GetStringByName("name", out skill.strName);
            loader.GetStringByName("icon", out skill.strIcon);
            loader.GetStringByName("path", out skill.strPath);
            loader.GetStringByName("res", out skill.strRes);
            loader.GetFloatByName("cdTime", out skill.fCDTime);
            loader.GetIntByName("anime", out skill.nAnime);
            loader.GetIntByName("atkCount", out skill.nAtkCount);
            loader.GetIntByName("damage", out skill.nDamage);
            loader.GetIntByName("Audio", out skill.nAudioID);

            int nType = 0;
            loader.GetIntByName("type", out nType);
            skill.nType = (EM_PlayerSkillType)nType;

            loader.GetIntByName("chooseType", out skill.nChooseType);
            loader.GetIntByName("chooseRange", out skill.nChooseRange);

            string strBuffs = string.Empty;
            loader.GetStringByName("buffs", out strBuffs);
            // buffs is a ','-separated cell, unlike the '|' used elsewhere. Each part goes through
            // ConvertTool's shared string-to-int converter.
            skill.arrBuffs = Array.ConvertAll<string, int>(strBuffs.Split(','), ConvertTool.Instance.cSTRINGARRAY_2_INTARRAY_CONVERTER);

            loader.GetIntByName("moveDistance", out skill.nMoveDistance);
            loader.GetIntByName("materialID", out skill.nMaterialID);
            loader.GetIntByName("materialNum", out skill.nMaterialNum);
            loader.GetIntByName("coinCost", out skill.nCoinCost);
            loader.GetIntByName("useDistance", out skill.nUseDistance);
            loader.GetIntByName("unlockLevel", out skill.nUnlockLevel);
            loader.GetIntByName("quality", out skill.nQuality);
            loader.GetStringByName("comment", out skill.strComment);
            loader.GetFloatByName("fightingForce", out skill.fightingForce);

            if (!m_dicPlayerSkills.ContainsKey(skill.nSkillID))
                m_dicPlayerSkills.Add(skill.nSkillID, new Dictionary<int, ST_PlayerSkill>());
            // Add throws when the same skill ID and level pair appears twice.
            m_dicPlayerSkills[skill.nSkillID].Add(skill.nLevel, skill);
        }
    }

    public ST_PlayerSkill GetPlayerSkill(int skillId, int level)
    {
        ST_PlayerSkill skill = null;
        Dictionary<int, ST_PlayerSkill> dicLevels = null;
        if (m_dicPlayerSkills.TryGetValue(skillId, out dicLevels))
            dicLevels.TryGetValue(level, out skill);
        return skill;
    }

    public Dictionary<int, List<ST_PlayerSkill>> GetPlayerSkillWithQuality()
    {
        Dictionary<int, List<ST_PlayerSkill>> dicQuality = new Dictionary<int, List<ST_PlayerSkill>>();
        foreach (int nSkillID in m_dicPlayerSkills.Keys)
        {
            int key = nSkillID;
            // Finds the player's owned entry for this skill, if any, by matching skill IDs.
            CPlayerSkillManager.ST_PlayerSkillData skillData = CPlayerSkillManager.Instance.m_listSelfSkills.Find(item => item.m_pSkillInfo.nSkillID == key);
            // Uses the owned level when the player has the skill and level 1 otherwise. Every
            // skill ID therefore needs a row at that level, or the indexer throws
            // KeyNotFoundException.
            ST_PlayerSkill skill = m_dicPlayerSkills[key][skillData != null ? skillData.m_pSkillInfo.nLevel : 1];
            if (!dicQuality.ContainsKey(skill.nQuality))
                dicQuality.Add(skill.nQuality, new List<ST_PlayerSkill>());
            // Entries with the same quality are appended in the order the skill IDs are
            // enumerated.
            dicQuality[skill.nQuality].Add(skill);
        }
        return dicQuality;
    }
}
