// What the game server stand-in's arena, guild duel, trials and activity jobs share (see GameServer.cs; the chapter's
// battles take their MonsterTeam from it too): the battle the character was last sent, and MsgBattleAsk built from a
// character's army or from a MonsterTeam row, as CTMsgProc.OnTMsgBattleAsk reads it.
using System.Collections.Generic;

public partial class ServerCharacter
{
    // the battle last sent to the character (MsgBattleAsk Type), its opponent (a character id, or the fight's table
    // id), which its MsgFightWinReq reports on; -1 when none waits
    public int m_nBattleType = -1;
    public int m_nBattleEnemy;
}

public static class PvPServer
{
    public static bool CoolingDown(ServerCharacter c, int nID)
    {
        return c.m_mCoolDown[nID].LeftTime > 0;
    }

    // Pays from the character's gold; false (and nothing paid) when it has too little.
    public static bool PayGold(ServerSession s, int nGold)
    {
        if (s.Char.m_nGold < nGold)
        {
            return false;
        }
        s.Char.m_nGold -= nGold;
        s.Send(LoginHandlers.BaseInfo(s.Char));
        return true;
    }

    // A battle of the type, remembered as the one the character's result will report on.
    public static CTMsg BattleAsk(ServerCharacter c, ITMsgProc.ENUM_BattleType emType, int nEnemy)
    {
        c.m_nBattleType = (int)emType;
        c.m_nBattleEnemy = nEnemy;
        CTMsg msg = new CTMsg("MsgBattleAsk");
        msg.SetInt("Type", (int)emType);
        return msg;
    }

    // The enemy's generals in a formation (an empty one stands in its normal formation), at their level with their
    // troop, their stats as the client's CCharactorBaseData.RefreshFinalPro makes them, and their table skills.
    public static void AddArmy(CTMsg msg, ServerCharacter enemy, CArmy.EM_FormationType emFormation)
    {
        int nFormation = (int)emFormation;
        if (CorpsCount(enemy, nFormation) == 0)
        {
            nFormation = (int)CArmy.EM_FormationType.EM_FormationType_Normal;
        }
        msg.SetInt("PlayerID", enemy.m_nID);
        msg.SetInt("ArmyID", enemy.m_nArmyID);
        msg.SetString("szName", enemy.m_strName);
        msg.SetInt("Combat", enemy.m_nCombat);
        int n = 0;
        for (int nPos = 0; nPos < CArmy.MAXHEROCOUNT; nPos++)
        {
            ServerGeneral g = enemy.GetGeneral(enemy.m_arryFormation[nFormation, nPos]);
            if (g == null)
            {
                continue;
            }
            CCharactorBaseData data = new CCharactorBaseData(g.m_nTBID, g.m_nLev);
            data.nCurSoldier = g.m_nSoldier;
            data.RefreshFinalPro();
            CMultiData fight = data.GetFightData();
            CMultiData.EM_DataPart emFinal = CMultiData.EM_DataPart.EM_DataPart_Final;
            string strCorp = "Corps[" + n++ + "].";
            msg.SetInt(strCorp + "Char", g.m_nID);
            msg.SetInt(strCorp + "Pos", nPos);
            msg.SetInt(strCorp + "GeneralID", g.m_nTBID);
            msg.SetInt(strCorp + "SoldierID", g.m_nSoldier);
            msg.SetInt(strCorp + "GLv", g.m_nLev);
            msg.SetInt(strCorp + "GHp", (int)fight.GetData(CMultiData.EM_DataType.EM_DataType_HPMax, emFinal));
            msg.SetInt(strCorp + "GAtk", (int)fight.GetData(CMultiData.EM_DataType.EM_DataType_Att, emFinal));
            msg.SetInt(strCorp + "GDef", (int)fight.GetData(CMultiData.EM_DataType.EM_DataType_Def, emFinal));
            msg.SetInt(strCorp + "SHp", data.nSoldierHp);
            msg.SetInt(strCorp + "SAtk", data.nSoldierAtk);
            msg.SetInt(strCorp + "SDef", data.nSoldierDef);
            msg.SetInt(strCorp + "SNum", data.nSoldierNum);
            AddSkills(msg, strCorp, CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).listSkillIDs, null);
        }
        msg.SetInt("nCount", n);
    }

    // The corps' general and troop stats times nPercent / 100.
    public static void Strengthen(CTMsg msg, int nPercent)
    {
        string[] arryStat = { "GHp", "GAtk", "GDef", "SHp", "SAtk", "SDef" };
        for (int i = 0; i < msg.GetInt("nCount"); i++)
        {
            foreach (string strStat in arryStat)
            {
                string strName = "Corps[" + i + "]." + strStat;
                msg.SetInt(strName, msg.GetInt(strName) * nPercent / 100);
            }
        }
    }

    public static void ReturnCode(ServerSession s, CReturnCode.Code emCode)
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ReturnCode);
        msg.SetInt("Value", (int)emCode);
        s.Send(msg);
    }

    public static int CorpsCount(ServerCharacter c, int nFormation)
    {
        int n = 0;
        for (int nPos = 0; nPos < CArmy.MAXHEROCOUNT; nPos++)
        {
            if (c.m_arryFormation[nFormation, nPos] != 0)
            {
                n++;
            }
        }
        return n;
    }

    // A MonsterTeam row: its monsters at their places (each a character of its own) and the team's lord skills.
    public static void AddTeam(GameServer server, CTMsg msg, int nTeam)
    {
        CTBLInfo.ST_MonsterTeam team = CTBLInfo.Inst.GetMonsterTeam(nTeam);
        msg.SetInt("SkillCount", team.lstSkillID.Count);
        for (int i = 0; i < team.lstSkillID.Count; i++)
        {
            msg.SetInt("SkillID[" + i + "]", team.lstSkillID[i]);
            msg.SetInt("SkillLV[" + i + "]", team.lstSkillLV[i]);
        }
        for (int i = 0; i < team.lstMonster.Count; i++)
        {
            CTBLInfo.ST_Monster monster = CTBLInfo.Inst.GetMonster(team.lstMonster[i]);
            string strCorp = "Corps[" + i + "].";
            msg.SetInt(strCorp + "Char", server.NewID());
            msg.SetInt(strCorp + "Pos", team.lstMstPos[i]);
            msg.SetInt(strCorp + "GeneralID", monster.nGeneralID);
            msg.SetInt(strCorp + "SoldierID", monster.nSoldierID);
            msg.SetInt(strCorp + "GLv", monster.nGLv);
            msg.SetInt(strCorp + "GHp", monster.nGHp);
            msg.SetInt(strCorp + "GAtk", monster.nGAtk);
            msg.SetInt(strCorp + "GDef", monster.nGDef);
            msg.SetInt(strCorp + "SHp", monster.nSHp);
            msg.SetInt(strCorp + "SAtk", monster.nSAtk);
            msg.SetInt(strCorp + "SDef", monster.nSDef);
            msg.SetInt(strCorp + "SNum", CTBLInfo.Inst.GetSoliderInfoByID(monster.nSoldierID).nNum);
            AddSkills(msg, strCorp, monster.lstSkillID.ToArray(), monster.lstSkillLV);
        }
        msg.SetInt("nCount", team.lstMonster.Count);
    }

    static void AddSkills(CTMsg msg, string strCorp, int[] arrySkill, List<int> listLev)
    {
        msg.SetInt(strCorp + "SkillCount", arrySkill.Length);
        for (int i = 0; i < arrySkill.Length; i++)
        {
            msg.SetInt(strCorp + "SkillID[" + i + "]", arrySkill[i]);
            msg.SetInt(strCorp + "SkillLV[" + i + "]", listLev == null ? 1 : listLev[i]);
        }
    }
}
