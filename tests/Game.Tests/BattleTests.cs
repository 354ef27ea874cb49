using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The battle scene fought frame by frame through the game's own AI: the player's army set up as the offline login
// sets it up, the enemy's from a MsgBattleAsk as the server sends it, the result answered by the offline server.
[Collection("Engine")]
public class BattleTests
{
    static List<string> s_listError = new List<string>();

    // The scene "Start" as StartUp leaves it (tables, message layouts, preloaded windows), once for all battle tests.
    static void StartGame()
    {
        if (GameObject.Find("Main") == null)
        {
            string strData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(strData, "Config"));
            File.WriteAllText(Path.Combine(strData, "Config/ServerListCfg.txt"), "Id\tIp\tPort\tDes\n1\t127.0.0.1\t21\tftp_server\n");
            EngineHost.DataFolder = strData;
            CTBLInfo.Destroy();
            HostScenes.Register();
            EngineHost.LoadScene("Start");
            for (int i = 0; i < 10; i++)
            {
                EngineHost.RunFrame();
            }
        }
        s_listError.Clear();
        Application.RegisterLogCallback(delegate(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                s_listError.Add(condition + "\n" + stackTrace);
            }
        });
        CTMsgProc.Instance.m_emConnState = ITMsgProc.EM_CONNSTATE.EM_MockRemote;
    }

    // The player's army in formation 0 as CUILogin.LocalInit builds it: a general of each table id at level nLev, its
    // skills as the server gives them (a CSkill per General table skill).
    static void PlayerArmy(int nLev, int[] arrTBID)
    {
        new CPlayer(1);
        CPlayer.Instance.m_info = new CPlayer.ST_BaseInfo();
        CPlayer.Instance.m_info.nLev = 20;
        CPlayer.Instance.m_info.nArmyID = 1;
        CArmy army = CArmyMgr.Instance.GetArmy(1);
        if (army == null)
        {
            army = new CArmy(1);
            CArmyMgr.Instance.AddArmy(army);
        }
        army.Clear();
        for (int i = 0; i < arrTBID.Length; i++)
        {
            CCharactorBaseData pChar = new CCharactorBaseData(arrTBID[i], nLev);
            pChar.nID = 100 + i;
            CTBLInfo.ST_General general = CTBLInfo.Inst.GetGeneralInfo(arrTBID[i]);
            pChar.nCurSoldier = general.listSoldierIDs[0];
            pChar.RefreshFinalPro();
            for (int j = 0; j < general.listSkillIDs.Length; j++)
            {
                int nSkill = pChar.nID * 10 + j;
                CSkillMgr.Instance.AddSkill(new CSkill(nSkill, general.listSkillIDs[j], 1));
                pChar.m_listSkill.Add(nSkill);
            }
            CCharactorMgr.Instance.AddChar(pChar);
            army.SetCharID(pChar.nID, i, 0);
        }
    }

    // The server's answer to MsgBattle for a chapter level: the enemy corps, one a slot.
    static void BattleAsk(int nLevel, int[] arrTBID, int nHp, int nAtk, int nSHp, int nSAtk)
    {
        CTMsg msg = new CTMsg("MsgBattleAsk");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE);
        msg.SetInt("LevelID", nLevel);
        msg.SetInt("nCount", arrTBID.Length);
        for (int i = 0; i < arrTBID.Length; i++)
        {
            string strCorp = "Corps[" + i + "].";
            CTBLInfo.ST_General general = CTBLInfo.Inst.GetGeneralInfo(arrTBID[i]);
            msg.SetInt(strCorp + "Char", 9000 + i);
            msg.SetInt(strCorp + "Pos", i);
            msg.SetInt(strCorp + "GeneralID", arrTBID[i]);
            msg.SetInt(strCorp + "SoldierID", general.listSoldierIDs[0]);
            msg.SetInt(strCorp + "GLv", 1);
            msg.SetInt(strCorp + "GHp", nHp);
            msg.SetInt(strCorp + "GAtk", nAtk);
            msg.SetInt(strCorp + "GDef", 10);
            msg.SetInt(strCorp + "SHp", nSHp);
            msg.SetInt(strCorp + "SAtk", nSAtk);
            msg.SetInt(strCorp + "SDef", 5);
            msg.SetInt(strCorp + "SNum", 6);
            msg.SetInt(strCorp + "SkillCount", general.listSkillIDs.Length);
            for (int j = 0; j < general.listSkillIDs.Length; j++)
            {
                msg.SetInt(strCorp + "SkillID[" + j + "]", general.listSkillIDs[j]);
                msg.SetInt(strCorp + "SkillLV[" + j + "]", 1);
            }
        }
        CTMsgProc.Instance.ProcTMsg(msg);
    }

    static int RunUntil(Func<bool> done, int nMaxFrames)
    {
        int i = 0;
        for (; i < nMaxFrames && !done() && s_listError.Count == 0; i++)
        {
            EngineHost.RunFrame();
        }
        return i;
    }

    static void Report(int n)
    {
        Console.WriteLine("frames " + n + " state " + (BattleTest.Instance == null ? "-" : BattleTest.Instance.State.ToString()));
        foreach (bool bRed in new bool[] { true, false })
        {
            CArmyGroup g = BattleTest.GetArmyGroup(bRed);
            string str = bRed + " hp " + g.AllHp + "/" + (bRed ? BattleTest.Instance.m_fightUI.MaxHp1P : BattleTest.Instance.m_fightUI.MaxHp2P);
            foreach (CArmyGroup.ST_FormationNode node in g.GetAllFormation())
            {
                str += " [" + node.formation.GetAliveCount() + " fallen " + node.formation.IsFallen() + " st " + (EM_AIState)node.formation.SMEngine.GetState() + "]";
            }
            Console.WriteLine(str);
        }
    }

    static void Fight(int nLev, int[] arrRed)
    {
        PlayerArmy(nLev, arrRed);
        BattleAsk(1, new int[] { 9, 10, 4 }, 300, 30, 80, 8);
        int n = RunUntil(delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose); }, 30 * 300);
        Report(n);
        Assert.True(s_listError.Count == 0, string.Join("\n", s_listError.GetRange(0, Math.Min(3, s_listError.Count)).ToArray()));
    }

    [Fact]
    public void StrongArmyWinsWeakArmyLoses()
    {
        StartGame();
        Fight(20, new int[] { 2, 3, 5 });
        Assert.Equal(BattleTest.FightState.RED_WIN, BattleTest.Instance.State);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose, false);
        Fight(1, new int[] { 15 });
        Assert.Equal(BattleTest.FightState.BLUE_WIN, BattleTest.Instance.State);
    }
}
