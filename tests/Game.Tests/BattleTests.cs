using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle scene fought frame by frame through the game's own AI: the player's army set up as the offline login
// sets it up, the enemy's from a MsgBattleAsk as the server sends it, the result answered by the offline server.
[Collection("Engine")]
public class BattleTests : System.IDisposable
{
    // The armies these fights leave (the player's, the enemy's) go, as a new run of the game starts without them.
    public void Dispose()
    {
        CArmyMgr.Destroy();
    }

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
            Frames(10, null);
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
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose, false);
    }

    // The player's army in formations 0 and 6 (trials), as CUILogin.LocalInit builds it: a general of each table id at
    // level nLev, with its skills as the server gives them (a CSkill of level 3 per General table skill).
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
            CCharactorBaseData pChar = NewChar(100 + i, arrTBID[i], nLev);
            army.SetCharID(pChar.nID, i, 0);
            army.SetCharID(pChar.nID, i, 6);
        }
    }

    static CCharactorBaseData NewChar(int nID, int nTBID, int nLev)
    {
        CCharactorBaseData pChar = new CCharactorBaseData(nTBID, nLev);
        pChar.nID = nID;
        CTBLInfo.ST_General general = CTBLInfo.Inst.GetGeneralInfo(nTBID);
        pChar.nCurSoldier = general.listSoldierIDs[0];
        pChar.RefreshFinalPro();
        for (int j = 0; j < general.listSkillIDs.Length; j++)
        {
            int nSkill = pChar.nID * 10 + j;
            if (CSkillMgr.Instance.GetSkill(nSkill) != null)
            {
                CSkillMgr.Instance.DelSkill(nSkill);
            }
            CSkillMgr.Instance.AddSkill(new CSkill(nSkill, general.listSkillIDs[j], 3));
            pChar.m_listSkill.Add(nSkill);
        }
        CCharactorMgr.Instance.AddChar(pChar);
        return pChar;
    }

    // The server's answer to MsgBattle: the enemy corps (a general of each table id with its table skills, one a slot)
    // and the enemy lord's skill 1; a trials fight starts as its ready-war window starts it. Returns once the armies
    // stand, and with bStart once the fight started.
    static void BattleAsk(ITMsgProc.ENUM_BattleType emType, int[] arrTBID, int nHp, int nAtk, int nSHp, int nSAtk, bool bStart = true)
    {
        CTMsg msg = new CTMsg("MsgBattleAsk");
        msg.SetInt("Type", (int)emType);
        msg.SetInt("LevelID", 1);
        msg.SetInt("PlayerID", 7);
        msg.SetInt("ArmyID", 7);
        msg.SetInt("SkillCount", 1);
        msg.SetInt("SkillID[0]", 1);
        msg.SetInt("SkillLV[0]", 1);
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
        BattleTest last = BattleTest.Instance;
        CTMsgProc.Instance.ProcTMsg(msg);
        if (emType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials)
        {
            BattleTest.emBattleType = emType;
            CSceneMgr.Instance.LoadScene("BattleTest");
        }
        Frames(30 * 60, delegate() { return BattleTest.Instance != last && (BattleTest.IsBattleStart() || !bStart); });
    }

    // Runs frames until done (or an error is logged); the frames it took.
    static int Frames(int nMax, Func<bool> done)
    {
        int i = 0;
        for (; i < nMax && (done == null || !done()) && s_listError.Count == 0; i++)
        {
            EngineHost.RunFrame();
        }
        return i;
    }

    static void AssertNoError()
    {
        Assert.True(s_listError.Count == 0, string.Join("\n", s_listError.GetRange(0, Math.Min(3, s_listError.Count)).ToArray()));
    }

    static List<CFormation> Formations(bool bRed)
    {
        List<CFormation> list = new List<CFormation>();
        foreach (CArmyGroup.ST_FormationNode node in BattleTest.GetArmyGroup(bRed).GetAllFormation())
        {
            list.Add(node.formation);
        }
        return list;
    }

    // The lord's skill 1 of level 1 (Fire Arrows, on the enemy) in his first slot, as the server's skill sync gives it.
    static CPlayerSkillManager.ST_PlayerSkillData LordSkill()
    {
        CPlayerSkillManager.ST_PlayerSkillData data = new CPlayerSkillManager.ST_PlayerSkillData();
        data.m_pSkillInfo = CTBLInfo.Inst.GetPlayerSkill(1, 1);
        data.IsActive = true;
        CPlayerSkillManager.Instance.Init(new List<CPlayerSkillManager.ST_PlayerSkillData>(new CPlayerSkillManager.ST_PlayerSkillData[] { data }));
        return data;
    }

    // A chapter level fought to its result: the result window opens with the server's answer.
    static void Fight(int nLev, int[] arrRed, int[] arrBlue)
    {
        PlayerArmy(nLev, arrRed);
        BattleAsk(ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE, arrBlue, 300, 30, 80, 8);
        Assert.True(Formations(true).TrueForAll(delegate(CFormation f) { return !f.HasDie(); }));
        Frames(30 * 300, delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose); });
        AssertNoError();
        foreach (CFormation f in Formations(true).Concat(Formations(false)))
        {
            Assert.Equal(f.GetAliveCount() != f.m_pCurrentCharBase.nSoldierNum + 1, f.HasDie());
        }
        Assert.Equal("1024", GameObject.Find("UIWinLose(Clone)/Coin").GetComponent<UILabel>().text);
    }

    // The same level won by a strong army and lost by a weak one, each decided by the fight itself; the enemy lord's
    // skills are installed and cooling, and cast no more at the result window; the monsters' skills are the last
    // battle's no more, a formation that lost units counts as having dead (HasDie), one intact not.
    [Fact]
    public void StrongArmyWinsWeakArmyLoses()
    {
        StartGame();
        Fight(20, new int[] { 2, 3, 5 }, new int[] { 9, 10, 4 });
        Assert.Equal(BattleTest.FightState.RED_WIN, BattleTest.Instance.State);
        Assert.Same(CTBLInfo.Inst.GetPlayerSkill(1, 1), CEnemySkillMgr.Instance.pSkills[0]);
        Assert.True(CEnemySkillMgr.Instance.fCurSkillCD[0] < CEnemySkillMgr.Instance.pSkills[0].fCDTime);
        Assert.Equal(500, CSkillMgr.Instance.GetSkill(-1).nTBID);
        float fHP = BattleTest.GetArmyGroup(true).AllHp;
        Frames((int)(CEnemySkillMgr.Instance.pSkills[0].fCDTime * 3 / EngineHost.FrameTime), null);
        Assert.Equal(fHP, BattleTest.GetArmyGroup(true).AllHp);

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose, false);
        Fight(1, new int[] { 15 }, new int[] { 10, 9, 4 });
        Assert.Equal(BattleTest.FightState.BLUE_WIN, BattleTest.Instance.State);
        Assert.Equal(101, CSkillMgr.Instance.GetSkill(-1).nTBID);
    }

    // A general's skill waits out its cooldown, whose key is the table id of the skill that the general's own skill id
    // names; the level that the general's skill has goes into the general's copy, not into the shared table row.
    [Fact]
    public void HeroSkillCoolsDownUnderItsTableId()
    {
        StartGame();
        CCharactorBaseData pChar = NewChar(300, 2, 5);
        CRole hero = new CRole(pChar, true, true);
        hero.Hero = hero;
        CRole target = new CRole(NewChar(301, 9, 1), false, true);
        hero.ObjRole = new GameObject("Hero");
        hero.ObjRole.AddComponent<SpriteAtlas>();
        target.ObjRole = new GameObject("Target");
        target.ObjRole.transform.localPosition = new Vector3(30f, 0f, 0f);
        hero.Skills = new int[] { pChar.m_listSkill[0] };
        typeof(CRole).GetField("m_targetRole", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hero, target);

        CTBLInfo.CSkillInfo skill = CFight.Instance.SelectSkill(hero, target);
        Assert.Equal(101, skill.idSkill);
        Assert.Equal(3, skill.nLev);
        Assert.Equal(0, CTBLInfo.Inst.GetSkillInfo(101).nLev);
        CFight.Instance.UseSkill(hero, skill, target);
        Assert.Null(CFight.Instance.SelectSkill(hero, target));
        Frames((int)(skill.nCdTime * 1.1f / 1000f / EngineHost.FrameTime), null);
        AssertNoError();
        Assert.Equal(101, CFight.Instance.SelectSkill(hero, target).idSkill);
        UnityEngine.Object.Destroy(hero.ObjRole);
        UnityEngine.Object.Destroy(target.ObjRole);
        AssertNoError();
    }

    // A catapult's stone hurts the units of the target's army around its target, by the damage it was thrown with
    // (thrown while the fight's banner is held up, before any unit acts).
    [Fact]
    public void StoneHitsTheTargetsArmy()
    {
        StartGame();
        PlayerArmy(5, new int[] { 2 });
        CCharactorMgr.Instance.GetChar(100).nCurSoldier = 501;
        CCharactorMgr.Instance.GetChar(100).RefreshFinalPro();
        BattleAsk(ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE, new int[] { 9 }, 300, 30, 80, 8, false);
        Frames(1, null);
        CUIFightLoading loading = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLoading).GetObj().GetComponent<CUIFightLoading>();
        loading.enabled = false;
        CRole thrower = Formations(true)[0].Roles.Find(delegate(CRole r) { return !r.bHero; });
        CRole target = Formations(false)[0].GetHero();
        float fHP = target.HP;
        CSkillAni ani = new CSkillAni();
        ani.m_atker = thrower;
        ani.m_target = target;
        ani.m_fDamage = 50;
        ani.m_cSkill = CTBLInfo.Inst.GetSkillInfo(502);
        GameObject stone = CEffectManager.Instance.GetEffect("Stone", "Effect/Prefab");
        stone.GetComponent<CStone>().ani = ani;
        stone.GetComponent<CStone>().Init();
        Frames(60, delegate() { return !stone.activeSelf; });
        Assert.False(stone.activeSelf);
        Assert.Equal(fHP - 50, target.HP);
        loading.enabled = true;
        AssertNoError();
    }

    // A trials fight whose enemy generals have all fallen is won, though the enemy's soldiers stand.
    [Fact]
    public void TrialsWonWhenEnemyGeneralsFall()
    {
        StartGame();
        PlayerArmy(1, new int[] { 9 });
        // on the trials' first floor, as the server starts a player (the trials' ready-war window shows its soul)
        CPlayer.Instance.SetAttr(EM_ATTR_DEFINE.trialsFloor, 1);
        BattleAsk(ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials, new int[] { 11, 11 }, 300, 30, 900, 60);
        foreach (CFormation f in Formations(false))
        {
            f.GetHero().HP = 0;
        }
        Frames(30 * 300, delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose); });
        AssertNoError();
        Assert.True(Formations(false).Exists(delegate(CFormation f) { return !f.IsFallen(); }));
        Assert.Equal(BattleTest.FightState.RED_WIN, BattleTest.Instance.State);
    }

    // The battle's controls: speed (up to the VIP table's cap), pause, the units' HP bars, and the lord's skills, which
    // the auto button casts on the enemy once their cooldown is over (the enemy lord casts its own on the player).
    [Fact]
    public void ControlsSpeedPauseHPBarsAndLordSkills()
    {
        StartGame();
        PlayerArmy(5, new int[] { 2 });
        CPlayerSkillManager.ST_PlayerSkillData data = LordSkill();
        BattleAsk(ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE, new int[] { 9, 10 }, 900, 20, 400, 5);
        int nWait = 0;
        Assert.Equal("", HostInput.Run("click UIFight/SpeedUp", ref nWait));
        Frames(1, null);
        Assert.Equal(2f, Time.timeScale);
        HostInput.Run("click UIFight/Pause", ref nWait);
        Frames(1, null);
        Assert.Equal(0f, Time.timeScale);
        HostInput.Run("click UIFight/Pause", ref nWait);
        HostInput.Run("click UIFight/HPBar", ref nWait);
        Assert.True(Formations(true)[0].Roles.TrueForAll(delegate(CRole r) { return !r.objHPBar.gameObject.activeSelf; }));

        HostInput.Run("click UIFight/Auto", ref nWait);
        Func<CPlayerSkill> cast = delegate()
        {
            return Array.Find(BattleTest.Instance.m_objParent.GetComponentsInChildren<CPlayerSkill>(), delegate(CPlayerSkill c) { return !c.m_bIsSelf; });
        };
        Frames((int)(data.m_pSkillInfo.fCDTime / 2f / EngineHost.FrameTime) + 30, delegate() { return cast() != null; });
        Assert.NotNull(cast());
        Assert.Same(data.m_pSkillInfo, cast().m_pSkillData);
        AssertNoError();
        CPlayerSkillManager.Instance.Init(new List<CPlayerSkillManager.ST_PlayerSkillData>());
    }

    // A lord skill armed on its button, once cooled down, and cast where the battlefield is tapped (on the first enemy
    // general): each enemy unit that its area covers loses the skill's damage, and its cooldown runs again.
    [Fact]
    public void LordSkillCastByTap()
    {
        StartGame();
        PlayerArmy(5, new int[] { 2 });
        CTBLInfo.ST_PlayerSkill skill = LordSkill().m_pSkillInfo;
        BattleAsk(ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE, new int[] { 9, 10 }, 900, 20, 400, 5);
        CUIFight fight = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFight).GetObj().GetComponent<CUIFight>();
        Frames((int)(skill.fCDTime / EngineHost.FrameTime) + 30, delegate() { return fight.IsSkillInCD(1); });
        int nWait = 0;
        Assert.Equal("", HostInput.Run("click UIFight/Skill1", ref nWait));
        List<CRole> listRole = Formations(false).SelectMany(delegate(CFormation f) { return f.Roles; }).ToList();
        List<Vector3> listPos = listRole.ConvertAll(delegate(CRole r) { return r.ObjRole.transform.localPosition; });
        List<float> listHP = listRole.ConvertAll(delegate(CRole r) { return r.HP; });
        Vector3 v = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(Formations(false)[0]));
        Assert.Equal("", HostInput.Run("tap " + (int)v.x + " " + (int)v.y, ref nWait));
        Frames(20, null);
        Assert.False(fight.IsSkillInCD(1));
        CPlayerSkill cast = Array.Find(BattleTest.Instance.m_objParent.GetComponentsInChildren<CPlayerSkill>(), delegate(CPlayerSkill c) { return !c.m_bIsSelf; });
        Assert.Same(skill, cast.m_pSkillData);
        // the units inside its area when it was cast and still (it hits them as they stand at its attack point)
        int nHit = 0;
        for (int i = 0; i < listRole.Count; i++)
        {
            if (cast.IsInSkill(listPos[i]) && cast.IsInSkill(listRole[i].ObjRole.transform.localPosition))
            {
                Assert.True(listRole[i].HP <= Math.Max(0, listHP[i] - skill.nDamage), listHP[i] + " -> " + listRole[i].HP);
                nHit++;
            }
        }
        Assert.True(nHit > 3, "units hit: " + nHit);
        AssertNoError();
    }
}
