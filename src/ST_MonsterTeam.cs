/*
 * Loads monster teams keyed by TeamID, each with a skill list and a monster formation. The
 * PlayerSkill cell is unpacked into parallel ID and level lists. The Coordinate cell is unpacked
 * into parallel position and monster lists, so index i in each pair of lists belongs together.
 * GetMonsterTeam returns null for an unknown team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_MonsterTeam
    {
        public int nTeamID;                 //队伍ID

        public List<int> lstSkillID;          //技能ID，最多4个
        public List<int> lstSkillLV;          //技能等级，最多4个

        /// <summary>
        /// lstMstPos[i] is the position of monster lstMonster[i].
        /// </summary>
        public List<int>lstMstPos;          //武将坐标
        public List<int> lstMonster;          //武将编号
    }

    private Dictionary<int, ST_MonsterTeam> m_mapMonsterTeam = new Dictionary<int, ST_MonsterTeam>();

    public void LoadMonsterTeam(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_MonsterTeam team = new ST_MonsterTeam();
            loader.GetIntByName("TeamID", out team.nTeamID);

            string strValue = string.Empty;
            loader.GetStringByName("PlayerSkill", out strValue);
            // Splitting an empty cell gives one empty string, so the list is always made and
            // empty parts are skipped. Cell format "id;lv|id;lv"; the level
            // defaults to 1.
            string[] arrSkills = strValue.Split('|');
            if (arrSkills != null && arrSkills.Length > 0)
            {
                team.lstSkillID = new List<int>();
                team.lstSkillLV = new List<int>();
                foreach (string strSkill in arrSkills)
                {
                    // Example: "501;3|502" gives IDs [501, 502] and levels [3, 1].
                    string[] arrSkill = strSkill.Split(';');
                    if (arrSkill != null && arrSkill[0].Length > 0)
                    {
                        team.lstSkillID.Add(int.Parse(arrSkill[0]));
                        team.lstSkillLV.Add(arrSkill.Length >= 2 ? int.Parse(arrSkill[1]) : 1);
                    }
                }
            }

            loader.GetStringByName("Coordinate", out strValue);
            // Format is "pos;monster|pos;monster". Example: "3;1001|5;1002" gives positions [3, 5]
            // and monsters [1001, 1002].
            string[] arrCoords = strValue.Split('|');
            if (arrCoords != null && arrCoords.Length > 0)
            {
                team.lstMstPos = new List<int>();
                team.lstMonster = new List<int>();
                foreach (string strCoord in arrCoords)
                {
                    string[] arrCoord = strCoord.Split(';');
                    // Parts with fewer than two fields, such as the single empty part from an
                    // empty cell, are skipped, so both lists keep the same length.
                    if (arrCoord != null && arrCoord.Length >= 2)
                    {
                        team.lstMstPos.Add(int.Parse(arrCoord[0]));
                        team.lstMonster.Add(int.Parse(arrCoord[1]));
                    }
                }
            }
            // Add throws if two rows share a TeamID.
            m_mapMonsterTeam.Add(team.nTeamID, team);
        }
    }

    public ST_MonsterTeam GetMonsterTeam(int nID)
    {
        ST_MonsterTeam team = null;
        m_mapMonsterTeam.TryGetValue(nID, out team);
        return team;
    }
}
