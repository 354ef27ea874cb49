using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The arena, guild duels, trials and activities from the home screen against the game server stand-in (ServerGame),
// with a second character on it as the opponent.
[Collection("Engine")]
public class PvPTests
{
    // Waits for the condition; on a timeout fails with what the screen shows.
    static void Wait(Func<bool> done, [CallerLineNumber] int nLine = 0)
    {
        Assert.True(ServerGame.Until(done, 10), "line " + nLine + "\n" + HostInput.Show());
    }

    static void Shown(string strPath, [CallerLineNumber] int nLine = 0)
    {
        Wait(delegate() { return HostInput.Find(strPath) != null; }, nLine);
    }

    // The account's character set up on the server by setup, at the home screen with new arena, guild duel and trials
    // windows (those of an earlier character follow its CPlayer).
    static ServerCharacter Enter(string strAccount, Action<ServerCharacter> setup)
    {
        foreach (CClientPreload_UI.UIIdentity id in new CClientPreload_UI.UIIdentity[] { CClientPreload_UI.UIIdentity.UIIdentity_UIPVP,
            CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRank, CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRankReward,
            CClientPreload_UI.UIIdentity.UIIdentity_UIPVPShop, CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild,
            CClientPreload_UI.UIIdentity.UIIdentity_UIMenuTrials, CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList })
        {
            CUIManager.Instance.SetUIVisiable(id, false);
            CUIManager.Instance.DeleteUI(id);
        }
        ServerCharacter c = ServerGame.Home(strAccount);
        lock (ServerGame.Server.m_lock)
        {
            setup(c);
        }
        return ServerGame.Home(strAccount);
    }

    // The battle that the ready-war window started, fought frame by frame to its result window, then home through it.
    static void Fight()
    {
        Wait(delegate() { return ServerGame.Scene == "BattleTest"; });
        for (int i = 0; i < 30 * 600 && HostInput.Find("UIWinLose/Ok") == null; i++)
        {
            EngineHost.RunFrame();
        }
        Shown("UIWinLose/Ok");
        ServerGame.Input("click UIWinLose/Ok");
        Wait(delegate() { return ServerGame.Scene == "SG_Home"; });
    }

    // The generals of the ready-war window's list dragged into its first places.
    static void Place(string strWindow, int nCount)
    {
        for (int i = 0; i < nCount; i++)
        {
            ServerGame.Input("drag " + strWindow + "/ReadyWar/Heroes/Grid/CorpsTipItem " + strWindow + "/ReadyWar/Mine/C" + i);
        }
    }

    // The character's generals at level 20, alive and out of the formation (the player places them).
    static void Veterans(ServerCharacter c, CArmy.EM_FormationType emFormation)
    {
        foreach (ServerGeneral g in c.m_listGeneral)
        {
            g.m_nLev = 20;
            g.m_arryDeath[(int)emFormation] = false;
        }
        for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
        {
            c.m_arryFormation[(int)emFormation, i] = 0;
        }
    }

    static string Str(CStringContainer.EMCONTENT emText)
    {
        return CStringContainer.Instance.GetStringContent(emText);
    }

    // The path of the first object under strParent whose label at strLabel (below it) reads strText.
    static string Row(string strParent, string strLabel, string strText)
    {
        foreach (Transform t in HostInput.Find(strParent).transform)
        {
            Transform label = t.Find(strLabel);
            if (t.gameObject.activeInHierarchy && label != null && label.GetComponent<UILabel>().text == strText)
            {
                int n = 0;
                foreach (Transform sibling in t.parent)
                {
                    if (sibling == t)
                    {
                        break;
                    }
                    n += sibling.name == t.name && sibling.gameObject.activeInHierarchy ? 1 : 0;
                }
                return strParent + "/" + t.name.Replace("(Clone)", "") + (n > 0 ? "#" + n : "");
            }
        }
        return null;
    }

    static void Box(CStringContainer.EMCONTENT emText, [CallerLineNumber] int nLine = 0)
    {
        Wait(delegate() { return ServerGame.MessageBox != null && ServerGame.MessageBox.StartsWith(Str(emText).Split('{')[0]); }, nLine);
    }

    // The arena: the challengers above the player and the rank list as the server holds them, an opponent's army, the
    // records the server pushes, the duel count bought back and the cooldown cleared through the message box (each for
    // its gold), the rank rewards, the arena shop (its goods, a refresh paid in medals, a good bought and one refused for
    // too few medals), and a duel from the PvP ready-war window won over the better rank: the ranks swapped, the record.
    [Fact]
    public void Arena()
    {
        // the opponent defends with one general
        ServerCharacter rival = Enter("pvprival", delegate(ServerCharacter c)
        {
            for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
            {
                c.m_arryFormation[(int)CArmy.EM_FormationType.EM_FormationType_PVP, i] = i == 0 ? c.m_listGeneral[0].m_nID : 0;
            }
        });
        ServerCharacter me = Enter("pvpplayer", delegate(ServerCharacter c)
        {
            c.m_nLev = 10;
            c.m_nGold = 500;
            c.m_nRank = 0;
            c.m_listPvPShopBought.Clear();
            Veterans(c, CArmy.EM_FormationType.EM_FormationType_PVP);
            c.m_nMedal = 100;
            c.m_mAttr[(int)EM_ATTR_DEFINE.duelnum] = 5;
            c.m_mCoolDown[3].m_bActive = true;
            c.m_mCoolDown[3].m_end = DateTime.Now.AddMinutes(10);
            ServerDuelRecord r = new ServerDuelRecord();
            r.m_nID = 7;
            r.m_strEnemyName = rival.m_strName;
            r.m_nEnemyRank = 9;
            r.m_nRankLerp = -2;
            c.m_listDuelRecord.Clear();
            c.m_listDuelRecord.Add(r);
        });
        Assert.True(rival.m_nRank > 0 && me.m_nRank > rival.m_nRank);
        ServerGame.Input("click UIHome/Bookmarks/Left/PK");
        Shown("UIPVP/Challenger0/Duel");
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPPlayerRank) + "\r\n" + me.m_nRank, ServerGame.Label("UIPVP/Rank"));
        string strRival = Row("UIPVP", "Name", rival.m_strName);
        Assert.NotNull(strRival);
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + "\r\n" + rival.m_nRank, ServerGame.Label(strRival + "/Rank"));

        // the opponent's army
        ServerGame.Input("click " + strRival);
        Wait(delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPPreview); });
        CorpsItem[] corps = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPPreview).GetObj().GetComponent<CUIPVPPreview>().item_Corps;
        Assert.Equal(rival.m_listGeneral[0].m_nTBID, corps[0].m_GeneralID);
        Assert.Equal(0, corps[1].m_GeneralID);
        ServerGame.Input("click UIPVPPreview/Close");

        // the records that the server pushed
        ServerGame.Input("click UIPVP/Record");
        Shown("UIPVPRecord/List/Grid/PVPRecordSlot");
        Assert.Equal(rival.m_strName, ServerGame.Label("UIPVPRecord/List/Grid/PVPRecordSlot/Name"));
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + 9, ServerGame.Label("UIPVPRecord/List/Grid/PVPRecordSlot/Rank"));
        Assert.Equal("2", ServerGame.Label("UIPVPRecord/List/Grid/PVPRecordSlot/RankBoard/Lerp"));
        ServerGame.Input("click UIPVPRecord/Close");

        // the rank list and rewards
        ServerGame.Input("click UIPVP/RankList");
        Shown("UIPVPRank/List/Grid/PVPRankSlot");
        Assert.Equal(me.m_strName, ServerGame.Label(Row("UIPVPRank/List/Grid", "Rank", "" + me.m_nRank) + "/Name"));
        ServerGame.Input("click UIPVPRank/Close");
        ServerGame.Input("click UIPVP/Reward");
        Shown("UIPVPRankReward/List/Grid/PVPRankRewardSlot#19");
        Assert.Equal("" + CTBLInfo.Inst.GetPVPRankRewardInfoByRank(me.m_nRank).nGold, ServerGame.Label("UIPVPRankReward/Reward/Gold"));
        ServerGame.Input("click UIPVPRankReward/Close");

        // no duels left: bought back; then the cooldown cleared
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefreshDuelNum), ServerGame.Label("UIPVP/Refresh/Text"));
        ServerGame.Input("click UIPVP/Refresh");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPLastRefreshDuelNum);
        ServerGame.Input("click UIMessageBox/Cost");
        Wait(delegate() { return ServerGame.Label("UIPVP/PKCount").EndsWith("5/5"); });
        Assert.Equal(500 - GlobalParam.Instance.GetInt(49), me.m_nGold);
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRefreshCD), ServerGame.Label("UIPVP/Refresh/Text"));
        ServerGame.Input("click UIPVP/Refresh");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDoRefreshCD);
        ServerGame.Input("click UIMessageBox/Cost");
        Wait(delegate() { return ServerGame.Label("UIPVP/CDTime") == ""; });
        Assert.Equal(500 - GlobalParam.Instance.GetInt(49) - GlobalParam.Instance.GetInt(48), me.m_nGold);

        // the arena shop
        ServerGame.Input("click UIPVP/Shop");
        Shown("UIPVPShop/Grid/PVPShopItem#5");
        Assert.Equal("100", ServerGame.Label("UIPVPShop/Medal"));
        ServerGame.Input("click UIPVPShop/Refresh");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PvPShopRefresh);
        ServerGame.Input("click UIMessageBox/Cost");
        Wait(delegate() { return ServerGame.Label("UIPVPShop/Medal") == "" + (100 - GlobalParam.Instance.GetInt(75)); });
        CTBLInfo.ST_PvPShopItem good = CTBLInfo.Inst.GetPvPShopItem(1);
        string strGood = Row("UIPVPShop/Grid", "Name", CTBLInfo.Inst.GetBagObjInfo(good.nItemID).m_strName);
        ServerGame.Input("click " + strGood);
        Shown("UIShop_Detail/Buy");
        ServerGame.Input("click UIShop_Detail/Buy");
        int nMedal = 100 - GlobalParam.Instance.GetInt(75) - good.nPrice;
        Wait(delegate() { return HostInput.Find(strGood + "/Bought") != null; });
        Assert.Equal("" + nMedal, ServerGame.Label("UIPVPShop/Medal"));
        Assert.Equal(good.nNum, CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(good.nItemID).m_nBagObjType).GetItemCountByTBID(good.nItemID));
        CTBLInfo.ST_PvPShopItem dear = CTBLInfo.Inst.GetPvPShopItem(2);
        Assert.True(dear.nPrice > nMedal);
        ServerGame.Input("click " + Row("UIPVPShop/Grid", "Name", CTBLInfo.Inst.GetBagObjInfo(dear.nItemID).m_strName));
        ServerGame.Input("click UIShop_Detail/Buy");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PvPShopRefreshNoMedal);
        Assert.Equal(nMedal, me.m_nMedal);
        ServerGame.Input("click UIMessageBox/Button");
        ServerGame.Input("click UIShop_Detail/Close");
        ServerGame.Input("click UIPVPShop/Close");

        // a duel: the PvP ready-war window with the opponent's army, the player's generals placed, the battle, the
        // result (a win over the better rank takes it), the daily duel quest finished, the record and the duels left
        int nMyRank = me.m_nRank;
        int nRivalRank = rival.m_nRank;
        ServerGame.Input("click " + strRival + "/Duel");
        Shown("UIReadyWarPVP/ReadyWar/Start");
        Assert.Equal(rival.m_listGeneral[0].m_nTBID, HostInput.Find("UIReadyWarPVP/ReadyWar/Enemy/C0").GetComponent<CorpsItem>().m_GeneralID);
        Place("UIReadyWarPVP", me.m_listGeneral.Count);
        Assert.Equal(me.m_listGeneral.Count + "/" + CPlayer.Instance.BattleMaxHeros, ServerGame.Label("UIReadyWarPVP/ReadyWar/BattleNum"));
        ServerGame.Input("click UIReadyWarPVP/ReadyWar/Start");
        Fight();
        Wait(delegate() { return CRoleQuest.QuestSet.GetQuest(2002).GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ; });
        Assert.Equal(nRivalRank, me.m_nRank);
        Assert.Equal(nMyRank, rival.m_nRank);
        Shown("UIPVP/Challenger0");
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPPlayerRank) + "\r\n" + nRivalRank, ServerGame.Label("UIPVP/Rank"));
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDuelNum) + "4/5", ServerGame.Label("UIPVP/PKCount"));
        ServerGame.Input("click UIPVP/Record");
        Assert.Equal("" + (nMyRank - nRivalRank), ServerGame.Label(Row("UIPVPRecord/List/Grid", "Rank", Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + nMyRank) + "/RankBoard/Lerp"));
        Assert.Equal(me.m_nID, CUIPVPRecord.m_listRecords.Find(delegate(CUIPVPRecord.ST_DuelRecord r) { return r.nEnemyID == rival.m_nID && r.nWin == 1; }).nPlayerID);
    }

    // A level 3 guild on the server led by the character.
    static ServerGuild Guild(ServerCharacter c)
    {
        ServerGuild g = new ServerGuild();
        g.m_nID = ServerGame.Server.NewID();
        g.m_strName = c.m_strName + " Guild";
        g.m_nLev = 3;
        ServerGuildMember m = new ServerGuildMember();
        m.m_char = c;
        m.m_nStep = (int)CGuild.EM_GuildStep.EM_GuildStep_President;
        g.m_listMember.Add(m);
        ServerGame.Server.m_mGuild.Add(g.m_nID, g);
        c.m_nGuildID = g.m_nID;
        return g;
    }

    // Guild duels from the alliance window: the enemy guild (the one ranked just above), the rank list and a record
    // the server holds, the cooldown cleared from the message box, a duel through the PvP ready-war window won (the
    // guild's win, point and rank, the new record, the last challenge used), the challenges bought back.
    [Fact]
    public void GuildDuel()
    {
        ServerCharacter rival = HomeJob.Enter("gduelrival");
        ServerGuild enemy;
        lock (ServerGame.Server.m_lock)
        {
            enemy = Guild(rival);
            for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
            {
                rival.m_arryFormation[(int)CArmy.EM_FormationType.EM_FormationType_PVP, i] = i == 0 ? rival.m_listGeneral[0].m_nID : 0;
            }
        }
        ServerGuild guild = null;
        ServerCharacter me = Enter("gduelplayer", delegate(ServerCharacter c)
        {
            c.m_nLev = 10;
            c.m_nGold = 500;
            c.m_mAttr[(int)EM_ATTR_DEFINE.duelguildnum] = 2;
            c.m_mAttr[(int)EM_ATTR_DEFINE.refreshduel] = 0;
            c.m_mCoolDown[4].m_bActive = true;
            c.m_mCoolDown[4].m_end = DateTime.Now.AddMinutes(10);
            Veterans(c, CArmy.EM_FormationType.EM_FormationType_PVP);
            guild = Guild(c);
            ServerGuildDuel r = new ServerGuildDuel();
            r.m_nID = 5;
            r.m_enemy = enemy;
            r.m_nEnemyWin = 2;
            guild.m_listDuel.Add(r);
        });
        ServerGame.Input("click UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/PVP");
        Shown("UIPVPGuild/Enemy/Name");
        Assert.Equal("<" + enemy.m_strName + ">", ServerGame.Label("UIPVPGuild/Enemy/Name"));
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPRecordRank) + enemy.m_nRank, ServerGame.Label("UIPVPGuild/Enemy/Rank"));
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildDuelCount) + "1/3", ServerGame.Label("UIPVPGuild/DuelNum"));

        // the rank list and the record
        ServerGame.Input("click UIPVPGuild/Rank");
        Shown("UIPVPGuildInfo/RankTab/List/Grid/PVPGuildRankSlot");
        Assert.Equal("" + guild.m_nRank, ServerGame.Label(Row("UIPVPGuildInfo/RankTab/List/Grid", "Name", "<" + guild.m_strName + ">") + "/Rank"));
        ServerGame.Input("click UIPVPGuildInfo/Record");
        Shown("UIPVPGuildInfo/RecordTab/List/Grid/PVPGuildRecordSlot");
        Assert.Equal("0 : 2", ServerGame.Label("UIPVPGuildInfo/RecordTab/List/Grid/PVPGuildRecordSlot/Score"));
        Assert.Equal(enemy.m_strName, ServerGame.Label("UIPVPGuildInfo/RecordTab/List/Grid/PVPGuildRecordSlot/BName"));
        ServerGame.Input("click UIPVPGuildInfo/Close");

        // the cooldown cleared
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshCDBtn), ServerGame.Label("UIPVPGuild/Duel/Text"));
        ServerGame.Input("click UIPVPGuild/Duel");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshCD);
        ServerGame.Input("click UIMessageBox/Cost");
        Wait(delegate() { return ServerGame.Label("UIPVPGuild/Duel/Text") == Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildDuelStart); });
        Assert.Equal(500 - GlobalParam.Instance.GetInt(58), me.m_nGold);

        // the duel, won against the enemy guild's defender
        ServerGame.Input("click UIPVPGuild/Duel");
        Shown("UIReadyWarPVP/ReadyWar/Start");
        Assert.Equal(rival.m_listGeneral[0].m_nTBID, HostInput.Find("UIReadyWarPVP/ReadyWar/Enemy/C0").GetComponent<CorpsItem>().m_GeneralID);
        Place("UIReadyWarPVP", me.m_listGeneral.Count);
        ServerGame.Input("click UIReadyWarPVP/ReadyWar/Start");
        Fight();
        Shown("UIPVPGuild/DuelNum");
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildDuelCount) + "0/3", ServerGame.Label("UIPVPGuild/DuelNum"));
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurAllWin) + "1", ServerGame.Label("UIPVPGuild/Self/Wins"));
        Assert.Equal(1, guild.m_arryQuestVar[(int)CGuild.EM_GuildQuestType.EM_GuildQuestType_WinPoint]);
        ServerGame.Input("click UIPVPGuild/Record");
        Wait(delegate() { return Row("UIPVPGuildInfo/RecordTab/List/Grid", "Score", "1 : 0") != null; });
        Assert.True(HostInput.Find(Row("UIPVPGuildInfo/RecordTab/List/Grid", "Score", "1 : 0") + "/Win").activeSelf);
        ServerGame.Input("click UIPVPGuildInfo/Rule");
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildCurRank) + "1", ServerGame.Label("UIPVPGuildInfo/RuleTab/Rank"));
        ServerGame.Input("click UIPVPGuildInfo/Close");

        // no challenges left: bought back
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshNumBtn), ServerGame.Label("UIPVPGuild/Duel/Text"));
        ServerGame.Input("click UIPVPGuild/Duel");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshNum);
        ServerGame.Input("click UIMessageBox/Cost");
        Wait(delegate() { return ServerGame.Label("UIPVPGuild/DuelNum").EndsWith("3/3"); });
        Assert.Equal(500 - GlobalParam.Instance.GetInt(58) - GlobalParam.Instance.GetInt(59), me.m_nGold);
        ServerGame.Input("click UIPVPGuild/Close");
    }

    // The trials: the floors from the character's progress, a chest floor won at once (its soul given, the next floor
    // current), the reset from the message box (back to floor 1, the resets counted), a fight floor against another
    // character mirrored (MsgSynMirroring), fought from the ready-war window to a win: the next floor and its soul.
    [Fact]
    public void Trials()
    {
        ServerCharacter rival = Enter("pvprival", delegate(ServerCharacter c) { });
        ServerCharacter me = Enter("pvpplayer", delegate(ServerCharacter c)
        {
            c.m_nLev = 10;
            c.m_nSoul = 0;
            c.m_mAttr[(int)EM_ATTR_DEFINE.trialsFloor] = 4;
            c.m_mAttr[(int)EM_ATTR_DEFINE.trialsReset] = 0;
            Veterans(c, CArmy.EM_FormationType.EM_FormationType_Tower);
        });
        ServerGame.Input("click UIHome/Bookmarks/Left/Adventure_One");
        Shown("UIMenuTrials/Panel/Floor4");
        CUIFloor[] floors = CUIManager.Instance.GetUIScript<CUITrials>(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuTrials).floors;
        Assert.Equal(CUIFloor.Status.Succ, floors[2].mFloorStatus);
        Wait(delegate() { return floors[3].mFloorStatus == CUIFloor.Status.Curr; });
        Assert.Equal(CUIFloor.Status.Lock, floors[4].mFloorStatus);
        Assert.Equal("X" + CTBLInfo.Inst.GetTrials(1).Soul, ServerGame.Label("UIMenuTrials/Panel/Floor1/Soul"));

        // the chest floor
        ServerGame.Input("click UIMenuTrials/Panel/Floor4");
        Wait(delegate() { return floors[4].mFloorStatus == CUIFloor.Status.Curr; });
        Assert.Equal(CUIFloor.Status.Succ, floors[3].mFloorStatus);
        Assert.Equal(CTBLInfo.Inst.GetTrials(4).Soul, me.m_nSoul);
        Assert.Equal(5, ServerGive.GetAttr(me, EM_ATTR_DEFINE.trialsFloor));

        // the reset
        ServerGame.Input("click UIMenuTrials/Reset");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_FloorReset);
        ServerGame.Input("click UIMessageBox/Button");
        Wait(delegate() { return floors[0].mFloorStatus == CUIFloor.Status.Curr; });
        Assert.Equal(string.Format(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_DareCount), 0), ServerGame.Label("UIMenuTrials/DareCount"));
        Assert.Equal(1, ServerGive.GetAttr(me, EM_ATTR_DEFINE.trialsReset));

        // a fight floor (once the chest's click lock of 3 seconds is over): the opponent mirrored, its army against the
        // player's tower formation
        ServerGame.Frames(90);
        ServerGame.Input("click UIMenuTrials/Panel/Floor1");
        Wait(delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarTrials); });
        Assert.True(CPlayer.Instance.GetMirroringCount() > 0);
        Assert.True(HostInput.Find("UIReadyWarTrials/ReadyWar/Enemy/C" + CPlayer.Instance.GetMirroringByIndx(0).nPos).GetComponent<CorpsItem>().m_GeneralID > 0);
        Place("UIReadyWarTrials", me.m_listGeneral.Count);
        ServerGame.Input("click UIReadyWarTrials/ReadyWar/Start");
        Fight();
        Shown("UIMenuTrials/Panel/Floor2");
        Wait(delegate() { return floors[1].mFloorStatus == CUIFloor.Status.Curr; });
        Assert.DoesNotContain("UIMenuTrials/Panel/Floor1 [button]", HostInput.Show());
        Assert.Equal(2, ServerGive.GetAttr(me, EM_ATTR_DEFINE.trialsFloor));
        Assert.Equal(CTBLInfo.Inst.GetTrials(4).Soul + CTBLInfo.Inst.GetTrials(1).Soul, me.m_nSoul);
    }

    // The activities: the list from the server (the daily trials' layout), an activity's fights left and one fought
    // from its ready-war window (with the fight's monsters) to a win, its stamina, count and reward; the limited offers (their goods; one refused for too little
    // money, one bought for gold and sold out), the tiger machine spun for its prize.
    [Fact]
    public void Activities()
    {
        Enter("pvprival", delegate(ServerCharacter c) { });
        ServerCharacter me = Enter("pvpplayer", delegate(ServerCharacter c)
        {
            c.m_nLev = 10;
            c.m_nMoney = 100;
            c.m_nGold = 500;
            c.m_listActivBought.Clear();
            c.m_nStamina = 100;
            c.m_mAttr[(int)EM_ATTR_DEFINE.activity_count_exp] = 0;
            c.m_mAttr[(int)EM_ATTR_DEFINE.activity_count_tiger] = 0;
            foreach (ServerGeneral g in c.m_listGeneral)
            {
                g.m_nLev = 20;
            }
        });
        ServerGame.Input("click UIHome/Bookmarks/Top/Event");
        Shown("UIActivitiy/Activities/Activ#1");
        Assert.Equal(CTBLInfo.Inst.GetActivityInfo(7).strName, ServerGame.Label("UIActivitiy/Detail/Name"));
        string strExp = Row("UIActivitiy/Detail/Four", "Name", CTBLInfo.Inst.GetActivityInfo(1).strName);
        Assert.NotNull(strExp);

        // a fight
        ServerGame.Input("click " + strExp);
        Shown("UIActivity_Detail/Level0");
        int nFights = CTBLInfo.Inst.GetVipConfig(0, CTBLInfo.EM_VipModule.EM_VIP_EXPMONEYACTIV).nParam;
        Assert.Equal(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + nFights + "/" + nFights, ServerGame.Label("UIActivity_Detail/Times"));
        ServerGame.Input("click UIActivity_Detail/Level0");
        Wait(delegate() { return CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarActiv); });
        Assert.Equal(CTBLInfo.Inst.GetActivityInfo(1).strName, ServerGame.Label("UIReadyWarActiv/ReadyWar/Title"));
        CTBLInfo.ST_MonsterTeam team = CTBLInfo.Inst.GetMonsterTeam(CTBLInfo.Inst.GetActivFightInfo(1).nMonsterTeam);
        Assert.Equal(CTBLInfo.Inst.GetMonster(team.lstMonster[0]).nGeneralID, HostInput.Find("UIReadyWarActiv/ReadyWar/Enemy/C" + team.lstMstPos[0]).GetComponent<CorpsItem>().m_GeneralID);
        CTBLInfo.CActivFight fight = CTBLInfo.Inst.GetActivFightInfo(1);
        CBag bag = CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(fight.listReward[0]).m_nBagObjType);
        int nReward = bag.GetItemCountByTBID(fight.listReward[0]);
        ServerGame.Input("click UIReadyWarActiv/ReadyWar/Start");
        Fight();
        Shown(strExp);
        ServerGame.Input("click " + strExp);
        Wait(delegate() { return ServerGame.Label("UIActivity_Detail/Times") == Str(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (nFights - 1) + "/" + nFights; });
        Assert.Equal(100 - fight.nCostStamina, CPlayer.Instance.m_info.nStamina);
        Assert.Equal(nReward + 1, CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(fight.listReward[0]).m_nBagObjType).GetItemCountByTBID(fight.listReward[0]));
        ServerGame.Input("click UIActivity_Detail/Close");

        // the limited offers
        ServerGame.Input("click " + Row("UIActivitiy/Activities", "Name", CTBLInfo.Inst.GetActivityInfo(8).strName));
        ServerGame.Input("click " + Row("UIActivitiy/Detail/Two", "Name", CTBLInfo.Inst.GetActivityInfo(9).strName));
        Wait(delegate() { return ServerGame.Label("UIActivity_Buy/Good1/Price") != ""; });
        CTBLInfo.CShopInfo money = CTBLInfo.Inst.GetShopInfo(2);
        CTBLInfo.CShopInfo gold = CTBLInfo.Inst.GetShopInfo(7);
        Assert.Equal(CTBLInfo.Inst.GetBagObjInfo(money.nItemId).m_strName, ServerGame.Label("UIActivity_Buy/Good0/Name"));
        Assert.Equal("" + Math.Ceiling(money.nPrice * money.fDiscount), ServerGame.Label("UIActivity_Buy/Good0/Price"));
        ServerGame.Input("click UIActivity_Buy/Good0/Buy");
        Box(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyNoMoney);
        ServerGame.Input("click UIMessageBox/Close");
        ServerGame.Input("click UIActivity_Buy/Good1/Buy");
        Wait(delegate() { return ServerGame.Label("UIActivity_Buy/Good1/Buy/Text") == Str(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivityBuySold); });
        Shown("UIRewardList/Scroll/Grid/Item/Name");
        Assert.Contains(CTBLInfo.Inst.GetBagObjInfo(gold.nItemId).m_strName, ServerGame.Label("UIRewardList/Scroll/Grid/Item/Name"));
        ServerGame.Input("click UIRewardList/Confirm");
        Assert.Equal(500 - (int)Math.Ceiling(gold.nPrice * gold.fDiscount), me.m_nGold);
        Assert.Equal(100, me.m_nMoney);
        Assert.Equal(gold.nNum, CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(gold.nItemId).m_nBagObjType).GetItemCountByTBID(gold.nItemId));
        ServerGame.Input("click UIActivity_Buy/Close");

        // the tiger machine
        ServerGame.Input("click " + Row("UIActivitiy/Detail/Two", "Name", CTBLInfo.Inst.GetActivityInfo(10).strName));
        Shown("UIActivity_TigerMachine/Spin");
        int nSpins = CTBLInfo.Inst.GetVipConfig(0, CTBLInfo.EM_VipModule.EM_VIP_TIGERCOUNT).nParam;
        Assert.Equal(string.Format(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivTigerCount), nSpins), ServerGame.Label("UIActivity_TigerMachine/LeftCount"));
        Func<int> prizes = delegate()
        {
            int n = 0;
            for (int i = 1; i <= CTBLInfo.Inst.GetActivTigerCount(); i++)
            {
                int nObj = CTBLInfo.Inst.getAcitvTiger(i).nObjID;
                n += CPlayer.Instance.GetBagByType(CTBLInfo.Inst.GetBagObjInfo(nObj).m_nBagObjType).GetItemCountByTBID(nObj);
            }
            return n;
        };
        int nBefore = prizes();
        ServerGame.Input("click UIActivity_TigerMachine/Spin");
        Wait(delegate() { return ServerGame.Label("UIActivity_TigerMachine/LeftCount") == string.Format(Str(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivTigerCount), nSpins - 1); });
        Assert.Contains(prizes() - nBefore, new int[] { 3, 5, 9 });
        Shown("UIRewardList/Scroll/Grid/Item/Name");
        ServerGame.Input("click UIRewardList/Confirm");
        ServerGame.Input("click UIActivity_TigerMachine/Close");
        ServerGame.Input("click UIActivitiy/Close");
    }
}
