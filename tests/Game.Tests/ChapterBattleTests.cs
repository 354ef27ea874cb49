using UnityEngine;
using Xunit;

// The chapter map's levels fought and swept, typed on the windows against the game server stand-in (ServerGame), and
// the offline battle.
[Collection("Engine")]
public class ChapterBattleTests : System.IDisposable
{
    // The armies these fights leave (the player's, the enemy's) go, as a new run of the game starts without them.
    public void Dispose()
    {
        CArmyMgr.Destroy();
    }

    // The first chapter, from the map (a chapter left open goes back first; the map takes a touch once it stands still).
    static void ToChapter()
    {
        if (HostInput.Find("UIChapter/Back") != null)
        {
            ServerGame.Input("click UIChapter/Back");
            Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIChapter/Back") == null; }));
        }
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Input("click UIHome/Map/Panel/Chapter0") == ""; }));
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIChapter/Back") != null; }));
    }

    // The first chapter's first level, from the map to its ready-war window.
    static void ToReadyWar()
    {
        ToChapter();
        ServerGame.Input("click UIChapter/Right/Levels/Level0");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIReadyWarPve/ReadyWar/Start") != null; }));
    }

    static int Stars(string strPath)
    {
        int n = 0;
        foreach (string strStar in new string[] { "/Star1", "/Star2", "/Star3" })
        {
            n += HostInput.Find(strPath + strStar) != null ? 1 : 0;
        }
        return n;
    }

    // The first level, opened from the map, fought from its ready-war window to its result: the result window shows the
    // money and experience that the server gave, its close goes home to the chapter, where the level shows its stars,
    // the next level is open and the home screen shows the money, the stamina taken and the chapter's stars.
    [Fact]
    public void LevelFoughtFromTheChapterMap()
    {
        ServerGame.Home("fighter1");
        ToReadyWar();
        ServerGame.Input("click UIReadyWarPve/ReadyWar/Start");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIWinLose/Ok") != null; }, 120));
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(1);
        string strResult = HostInput.Show();
        Assert.Contains("UIWinLose/Coin: " + level.nGlod + "\n", strResult);
        Assert.Contains("UIWinLose/Exp: " + level.nExp + "\n", strResult);
        int nStar = Stars("UIWinLose/Score");
        Assert.InRange(nStar, 1, 3);

        ServerGame.Input("click UIWinLose/Ok");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIChapter/Back") != null; }));
        string strHome = HostInput.Show();
        Assert.Contains("UIHome/PlayerInfo/Money: " + (9999 + level.nGlod) + "\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Stamina: " + (100 - level.nStamina) + "/", strHome);
        Assert.Contains("UIHome/Map/Panel/Chapter0/Rank: " + nStar + "/60\n", strHome);
        Assert.Equal(nStar, Stars("UIChapter/Right/Levels/Level0/Score"));
        Assert.Contains("UIChapter/Right/Levels/Level0/Count: " + (level.nJoinCount - 1) + "/" + level.nJoinCount + "\n", strHome);
        Assert.Contains("UIChapter/Right/Levels/Level1/Count: ", strHome);
        Assert.DoesNotContain("UIChapter/Right/Levels/Level2/Count: ", strHome);
    }

    // A win that raises the lord to the level an achievement asks for ("Rising Lord", level 5) finishes it at once.
    [Fact]
    public void LevelReachedInBattleFinishesItsAchievement()
    {
        ServerCharacter c = ServerGame.Home("riser1");
        lock (ServerGame.Server.m_lock)
        {
            c.m_nLev = 4;
            c.m_nExp = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp1).nLevExp[4] - 1;
        }
        ServerGame.Home("riser1");
        ToReadyWar();
        ServerGame.Input("click UIReadyWarPve/ReadyWar/Start");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIWinLose/Ok") != null; }, 120));
        Assert.True(ServerGame.Until(delegate() { return CRoleQuest.QuestSet.GetQuest(1002).GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ; }));
        ServerGame.Input("click UIWinLose/Ok");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIWinLose/Ok") == null; }));
    }

    // A cleared level swept once gives its rewards (the sweep's result window); with the stamina left below the level's
    // cost, the ready-war window refuses the next sweep.
    [Fact]
    public void SweepGivesRewardsAndRefusesBeyondStamina()
    {
        ServerCharacter c = ServerGame.Home("sweeper1");
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(1);
        // at VIP 0 the sweep is locked, and the lock box's button leads on to the top-up prompt
        ToReadyWar();
        ServerGame.Input("click UIReadyWarPve/ReadyWar/PVE/Sweep");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.MessageBox != null; }));
        ServerGame.Input("click UIMessageBox/Button");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.MessageBox == "元宝不足，是否跳转到充值界面"; }));
        ServerGame.Input("click UIMessageBox/Close");
        ServerGame.Input("click UIReadyWarPve/ReadyWar/Close");
        ServerGame.Input("click UIChapter/Back");
        lock (ServerGame.Server.m_lock)
        {
            c.m_nVipLev = 1;
            c.m_nStamina = level.nStamina * 2 - 1;
            c.m_mQuestVar[(int)QuestType.QuestStatus][level.nQuestIdx] = (int)CLevelQuest.EM_QuestStatus.MaxStar;
            c.m_mQuestVar[(int)QuestType.QuestStar] = new System.Collections.Generic.Dictionary<int, int>();
            c.m_mQuestVar[(int)QuestType.QuestStar][level.nQuestIdx] = 3;
        }
        ServerGame.Home("sweeper1");
        ToReadyWar();
        ServerGame.Input("click UIReadyWarPve/ReadyWar/PVE/Sweep");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UISweepTip/Single") != null; }));
        ServerGame.Input("click UISweepTip/Single");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UISweep/Ok") != null; }));
        string strSweep = HostInput.Show();
        Assert.Contains("UISweep/Money: " + level.nGlod + "\n", strSweep);
        Assert.Contains("UISweep/Exp: " + level.nExp + "\n", strSweep);
        Assert.Equal(9999 + level.nGlod, CPlayer.Instance.m_info.dwMoney);
        Assert.Equal(level.nStamina - 1, CPlayer.Instance.m_info.nStamina);

        ServerGame.Input("click UISweep/Ok");
        ServerGame.Input("click UIReadyWarPve/ReadyWar/PVE/Sweep");
        Assert.True(ServerGame.Toast(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_StaminaInvalid)));
        Assert.Null(HostInput.Find("UISweepTip/Single"));
    }

    // A chapter's first star reward claimed from its window once the chapter's stars reach the reward's line: its items
    // come into the bags and it shows received; the next reward, whose line the stars don't reach, is refused with the
    // window's own message.
    [Fact]
    public void ChapterStarRewardClaimed()
    {
        ServerCharacter c = ServerGame.Home("chest1");
        CTBLInfo.AwardPack pack = CTBLInfo.Inst.GetChapterAwards(0, 0, true);
        lock (ServerGame.Server.m_lock)
        {
            c.m_mQuestVar[(int)QuestType.QuestChapterStar] = new System.Collections.Generic.Dictionary<int, int>();
            c.m_mQuestVar[(int)QuestType.QuestChapterStar][0] = pack.m_Line;
        }
        ServerGame.Home("chest1");
        ToChapter();
        int[] arrBefore = pack.m_Awards.ConvertAll(delegate(CTBLInfo.Award a) { return Count(a.BagID); }).ToArray();
        ServerGame.Input("click UIChapter/Left");
        ServerGame.Input("click UIChapter/Reward/Pack0/Get");
        Assert.True(ServerGame.Toast(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ChapterAward)));
        for (int i = 0; i < arrBefore.Length; i++)
        {
            Assert.Equal(arrBefore[i] + pack.m_Awards[i].BagNum, Count(pack.m_Awards[i].BagID));
        }
        Assert.Equal(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HaveReceived), ServerGame.Label("UIChapter/Reward/Pack0/Get/Label"));

        ServerGame.Input("click UIChapter/Reward/Pack1/Get");
        Assert.True(ServerGame.Toast(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ChapterStarLack)));
        Assert.Equal(1, c.GetQuestVar(QuestType.QuestChapterReward, 0));
        ServerGame.Input("click UIChapter/Reward/Close");
    }

    static int Count(int nTBID)
    {
        return CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(nTBID).m_nBagObjType).GetItemCountByTBID(nTBID);
    }

    // Offline (isNet 0, the game's own accounts; a run without armies): the login builds the local player and army; a
    // battle started as the offline ready-war starts it (CUIReadyWar.OnBattleStart) runs to its result, which the
    // game's own offline server (CTMsgRemoteProc) answers, and the result window's close goes home.
    [Fact]
    public void OfflineBattleRunsToItsResult()
    {
        CArmyMgr.Destroy();
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 0);
        ServerGame.Input("type UIistar/Panel/Account offline1");
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home"; }));
        CSceneMgr.Instance.LoadScene("BattleTest");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIWinLose/Ok") != null; }, 60));
        Assert.Equal(BattleTest.FightState.RED_WIN, BattleTest.Instance.State);
        string strResult = HostInput.Show();
        Assert.Contains("UIWinLose/Coin: 1024\n", strResult);
        Assert.Contains("UIWinLose/Exp: 512\n", strResult);
        ServerGame.Input("click UIWinLose/Ok");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIHome/PlayerInfo/Name") != null; }));
    }
}
