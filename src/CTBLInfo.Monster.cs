/*
 * Loads monster definitions keyed by ID. Each has general and soldier IDs, base stats for both,
 * and a skill list. The Skill cell is unpacked into two parallel lists, so lstSkillID[i] pairs
 * with lstSkillLV[i]. GetMonster returns null for an unknown ID.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_Monster
    {
        public int nID;						//怪物ID
        public int nGeneralID;              //武将ID
        public int nSoldierID;				//兵种ID
        public int nGLv;					//武将等级
        public int nGHp;					//武将基础生命
        public int nGAtk;					//武将基础攻击
        public int nGDef;					//武将基础防御
        public int nSHp;					//兵种基础生命
        public int nSAtk;					//兵种基础攻击
        public int nSDef;					//兵种基础防御
        public List<int> lstSkillID;		//技能ID，最多4个
        public List<int> lstSkillLV;		//技能等级，最多4个
    }

    private Dictionary<int, ST_Monster> m_dicMonster = new Dictionary<int, ST_Monster>();

    private void LoadMonster(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_Monster monster = new ST_Monster();
            loader.GetIntByName("ID", out monster.nID);
            loader.GetIntByName("GeneralID", out monster.nGeneralID);
            loader.GetIntByName("SoldierID", out monster.nSoldierID);
            loader.GetIntByName("GLv", out monster.nGLv);
            loader.GetIntByName("GHp", out monster.nGHp);
            loader.GetIntByName("GAtk", out monster.nGAtk);
            loader.GetIntByName("GDef", out monster.nGDef);
            loader.GetIntByName("SHp", out monster.nSHp);
            loader.GetIntByName("SAtk", out monster.nSAtk);
            loader.GetIntByName("SDef", out monster.nSDef);

            string strSkills = string.Empty;
            loader.GetStringByName("Skill", out strSkills);
            // Splitting an empty cell gives one empty string, which is skipped, so a monster with
            // no Skill cell gets empty lists. Format "id;lv|id", where the level defaults to 1.
            string[] arrSkills = strSkills.Split('|');
            if (arrSkills != null && arrSkills.Length > 0)
            {
                monster.lstSkillID = new List<int>();
                monster.lstSkillLV = new List<int>();
                foreach (string strSkill in arrSkills)
                {
                    // Example: "3001;2|3002" yields IDs [3001, 3002] and levels [2, 1].
                    string[] arrSkill = strSkill.Split(';');
                    if (arrSkill[0].Length > 0)
                    {
                        // int.Parse throws a FormatException on a non-numeric ID or level.
                        monster.lstSkillID.Add(int.Parse(arrSkill[0]));
                        monster.lstSkillLV.Add(arrSkill.Length >= 2 ? int.Parse(arrSkill[1]) : 1);
                    }
                }
            }
            // Add throws if two rows share an ID.
            m_dicMonster.Add(monster.nID, monster);
        }
    }

    public ST_Monster GetMonster(int id)
    {
        ST_Monster monster = null;
        m_dicMonster.TryGetValue(id, out monster);
        return monster;
    }
}
