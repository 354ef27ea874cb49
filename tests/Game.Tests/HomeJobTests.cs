/*
 * Plays the home screen's guild, guild raid, mail and quest jobs end to end by pressing and typing
 * through HostInput paths. HomeJob.Enter switches accounts by tearing down the windows and client
 * singletons the last character left and signing the new one in. Operate changes a character
 * straight on the shared server under its lock and pushes the base info to a connected client.
 * Click and Text wait for an object before using it, because replies reach the client over later
 * frames. The test classes share the "Engine" collection, so xUnit runs them one at a time against
 * the same server and client.
 */
using System;
using UnityEngine;
using Xunit;

// The home screen's alliance, guild raid, mail and quest jobs against the game server stand-in, each through its
// windows as a player types it. Characters are signed in one after the other on the shared server, as two runs of
// the game would be; what the client keeps of a character in memory is dropped between them.
static class HomeJob
{
    /// <summary>
    /// Windows these jobs may leave behind; Enter removes each one that exists, including the home
    /// window itself, so the next account builds them afresh from its own data.
    /// </summary>
    static readonly CClientPreload_UI.UIIdentity[] s_arryWindow =
    {
        CClientPreload_UI.UIIdentity.UIIdentity_UIHome, CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance,
        CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support,
        CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG,
        CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty, CClientPreload_UI.UIIdentity.UIIdentity_UIMail,
        CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip, CClientPreload_UI.UIIdentity.UIIdentity_UIQuest,
        CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward,
    };

    // A new run of the game: the windows and models of the previous character are gone; then the account at home.
    public static ServerCharacter Enter(string strAccount)
    {
        foreach (CClientPreload_UI.UIIdentity id in s_arryWindow)
        {
            // GetUI gives null for a window that was never opened, and such windows are passed
            // over.
            CUIBase ui = CUIManager.Instance.GetUI(id);
            if (ui != null)
            {
                // The game object is taken before the window is hidden and removed from the
                // manager, and it is destroyed last.
                GameObject go = ui.GetObj();
                CUIManager.Instance.SetUIVisiable(id, false, false);
                CUIManager.Instance.DeleteUI(id);
                UnityEngine.Object.Destroy(go);
            }
        }
        // The guild, raid, raid drop and mailbox data held by the client are dropped so that the
        // next account's data comes only from the server.
        CGuildMgr.Destroy();
        CGuildRaid.Destroy();
        CGuildDropItem.Destroy();
        CMailBox.Release();
        BattleTest.isLeave = false;
        // Unity's Object.Destroy takes effect at the end of the frame, so two frames pass before
        // the next account is signed in.
        ServerGame.Frames(2);
        return ServerGame.Home(strAccount);
    }

    // What the server's operator does to a character, told to its client when it is in the game.
    public static void Operate(ServerCharacter c, Action<ServerCharacter> act)
    {
        // The action runs under the server's lock so that it does not interleave with the server's
        // own handling. Only a character with a live session is told; an offline one sees the
        // change at its next login.
        lock (ServerGame.Server.m_lock)
        {
            act(c);
            ServerSession s = ServerGame.Server.Online(c.m_nID);
            if (s != null)
            {
                s.Send(LoginHandlers.BaseInfo(c));
            }
        }
        // Only level and gold are compared, so the wait ends at once when the action changed
        // neither. The result of Until is not asserted, so after the limit of 10 the test goes on
        // regardless.
        ServerGame.Until(delegate() { return CPlayer.Instance.m_info.nLev == c.m_nLev && CPlayer.Instance.m_info.nGold == c.m_nGold; }, 10);
    }

    // The text at the path once it is there.
    public static string Text(string strPath)
    {
        // Waits up to the limit of 10 for the object; null is returned if it never appears.
        ServerGame.Until(delegate() { return HostInput.Find(strPath) != null; }, 10);
        GameObject go = HostInput.Find(strPath);
        if (go == null)
        {
            return null;
        }
        UIInput input = go.GetComponent<UIInput>();
        // An input field gives the text typed into it, so a value typed but not yet submitted can
        // be read. An object with neither an input nor a label component ends in a
        // NullReferenceException.
        return input != null ? input.value : go.GetComponent<UILabel>().text;
    }

    // The row (an element named strItem) of the grid whose label strLabel reads strText, as a path.
    public static string Row(string strGrid, string strItem, string strLabel, string strText)
    {
        // Grid rows are named strItem#0, strItem#1 and so on, and the scan stops at the first
        // missing index. Example: with Item#0 titled "Pay" and Item#1 titled "Welcome", asking for
        // "Welcome" returns "UIMail/Grid/Item#1".
        for (int i = 0; HostInput.Find(strGrid + "/" + strItem + "#" + i) != null; i++)
        {
            if (Text(strGrid + "/" + strItem + "#" + i + "/" + strLabel) == strText)
            {
                return strGrid + "/" + strItem + "#" + i;
            }
        }
        // No row's label matched; the caller gets null rather than a path.
        return null;
    }

    // Clicks once the object is there and takes a touch (a reply may bring it or enable it).
    public static void Click(string strPath)
    {
        // A touch needs an enabled Collider on the object, and a reply can add or enable it after
        // the window opens. The wait itself is not asserted; a failed click shows up in the assert
        // on Input's reply.
        ServerGame.Until(delegate()
        {
            GameObject go = HostInput.Find(strPath);
            return go != null && go.GetComponent<Collider>() != null && go.GetComponent<Collider>().enabled;
        }, 10);
        Assert.Equal("", ServerGame.Input("click " + strPath));
        // Five frames after every click let the window it opens or the reply it asks for be
        // handled before the next step.
        ServerGame.Frames(5);
    }
}

/// <summary>
/// Each test plays two accounts against one guild, switching between them with Enter and checking
/// what the other side sees.
/// </summary>
[Collection("Engine")]
public class AllianceTests
{
    // One founds a guild, the other applies and is taken in, both see each other and the notice that the leader
    // writes; an empty and a taken name are refused.
    [Fact]
    public void FoundApplyAcceptAndNotice()
    {
        ServerCharacter a = HomeJob.Enter("wolfa1");
        // Founding takes gold: 2000 given here and 1000 left afterwards, so the guild costs 1000.
        HomeJob.Operate(a, delegate(ServerCharacter c) { c.m_nLev = 4; c.m_nGold = 2000; });
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Join/Create");
        // Submitted with the name still empty, the form is refused with a toast.
        HomeJob.Click("UIAlliance_Create/Submit");
        Assert.True(ServerGame.Toast("Enter a guild name."));
        ServerGame.Input("type UIAlliance_Create/Name Iron Wolves");
        HomeJob.Click("UIAlliance_Create/Submit");
        ServerGame.Shows("UIAlliance/Home/Name: Guild: Iron Wolves");
        Assert.Equal(1000, a.m_nGold);

        ServerCharacter b = HomeJob.Enter("wolfb1");
        HomeJob.Operate(b, delegate(ServerCharacter c) { c.m_nLev = 4; c.m_nGold = 2000; });
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        // The result is thrown away; the call only waits for the join list to load before the
        // search is typed.
        HomeJob.Text("UIAlliance/Join/Grid/JoinItem/Name");
        // The guild is looked up by its server ID typed into the search field.
        ServerGame.Input("type UIAlliance/Join/Search " + a.m_nGuildID);
        HomeJob.Click("UIAlliance/Join/SearchButton");
        Assert.Equal("Iron Wolves", HomeJob.Text("UIAlliance/Join/Grid/JoinItem/Name"));
        HomeJob.Click("UIAlliance/Join/Create");
        ServerGame.Input("type UIAlliance_Create/Name Iron Wolves");
        HomeJob.Click("UIAlliance_Create/Submit");
        // A second guild under a name already in use is refused.
        Assert.True(ServerGame.Toast("已经有同样的公会名字了"));
        HomeJob.Click("UIAlliance/Join/Grid/JoinItem/Join");
        Assert.True(ServerGame.Toast("Application sent."));

        // Back to the founder, whose recruit list now holds the application.
        HomeJob.Enter("wolfa1");
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/Grand");
        HomeJob.Click("UIAlliance/Grand/Manager");
        HomeJob.Click("UIAlliance_Manager/Tabs/RecruitManage");
        Assert.Equal("wolfb1", HomeJob.Text("UIAlliance_Manager/RecruitManage/Grid/RecruitItem/Name"));
        HomeJob.Click("UIAlliance_Manager/RecruitManage/Grid/RecruitItem/Permit");
        ServerGame.Shows("UIAlliance/Members/Grid/MemberItem/Name: wolfb1");
        HomeJob.Click("UIAlliance_Manager/Close");
        HomeJob.Click("UIAlliance/Close");
        ServerGame.Input("type UIAlliance/Home/Notice Meet at dawn");
        HomeJob.Click("UIAlliance/Home/NoticeEdit");
        // The notice counts as saved once the client's guild record carries it, after the server's
        // reply.
        Assert.True(ServerGame.Until(delegate() { return CGuildMgr.Instance.GetGuild(a.m_nGuildID).Notice == "Meet at dawn"; }, 10));

        HomeJob.Enter("wolfb1");
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        Assert.Equal("Meet at dawn", HomeJob.Text("UIAlliance/Home/Notice"));
        HomeJob.Click("UIAlliance/Home/Grand");
        ServerGame.Shows("UIAlliance/Members/Grid/MemberItem/Name: wolfa1");
        // The full UI tree is printed to the test output.
        Console.WriteLine(HostInput.Show());
    }
    // Approval turned off lets an applicant in at once; an officer supports a lower member once (who collects it)
    // and promotes and removes him; the daily guild reward is taken once; a guild quest reached is claimed; the leader
    // dissolves the guild.
    [Fact]
    public void SettingsSupportStepsKickRewardDissolve()
    {
        // The founder is level 5 here, one above the first test's founders.
        ServerCharacter a = HomeJob.Enter("beara1");
        HomeJob.Operate(a, delegate(ServerCharacter c) { c.m_nLev = 5; c.m_nGold = 2000; });
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Join/Create");
        ServerGame.Input("type UIAlliance_Create/Name Bear Clan");
        HomeJob.Click("UIAlliance_Create/Submit");
        HomeJob.Click("UIAlliance/Home/Grand");
        HomeJob.Click("UIAlliance/Grand/Manager");
        // Pressing Verify turns approval off, as the server record's m_bVerify shows further down.
        HomeJob.Click("UIAlliance_Manager/RecruitInfo/Verify");
        ServerGame.Input("type UIAlliance_Manager/RecruitInfo/Ad Bears welcome");
        HomeJob.Click("UIAlliance_Manager/RecruitInfo/Edit");
        Assert.True(ServerGame.Until(delegate() { return CGuildMgr.Instance.GetGuild(a.m_nGuildID).RecruitInfo == "Bears welcome"; }, 10));
        Assert.False(ServerGame.Server.m_mGuild[a.m_nGuildID].m_bVerify);

        ServerCharacter b = HomeJob.Enter("bearb1");
        HomeJob.Operate(b, delegate(ServerCharacter c) { c.m_nLev = 4; });
        // The guild ID is kept because a.m_nGuildID becomes 0 once the leader dissolves the guild
        // at the end.
        int nGuildID = a.m_nGuildID;
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Text("UIAlliance/Join/Grid/JoinItem/Name");
        ServerGame.Input("type UIAlliance/Join/Search " + nGuildID);
        HomeJob.Click("UIAlliance/Join/SearchButton");
        Assert.Equal("Bears welcome", HomeJob.Text("UIAlliance/Join/Grid/JoinItem/Info"));
        HomeJob.Click("UIAlliance/Join/Grid/JoinItem/Join");
        // With approval off, joining goes straight to the guild's home page.
        ServerGame.Shows("UIAlliance/Home/Name: Guild: Bear Clan");

        HomeJob.Enter("beara1");
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/Lib");
        // The daily reward, once taken, sets the player's getguildreward attribute to 1, and the
        // second press is refused.
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.getguildreward) == 1; }, 10));
        HomeJob.Click("UIAlliance/Home/Lib");
        Assert.True(ServerGame.Toast("No guild reward to claim."));
        HomeJob.Click("UIAlliance/Home/Grand");
        HomeJob.Click("UIAlliance/Members/Grid/MemberItem/Support");
        HomeJob.Click("UIAlliance_Support/Panel/Grid/SupportItem/Give");
        // One support given sets b's support count to 1 and brings the guild to level 2; the
        // second press is refused for the day.
        Assert.True(ServerGame.Until(delegate() { return b.m_nSupport == 1 && ServerGame.Server.m_mGuild[a.m_nGuildID].m_nLev == 2; }, 10));
        HomeJob.Click("UIAlliance_Support/Panel/Grid/SupportItem/Give");
        Assert.True(ServerGame.Toast("No support left today."));
        HomeJob.Click("UIAlliance_Support/Close");
        HomeJob.Click("UIAlliance/Grand/Manager");
        HomeJob.Click("UIAlliance_Manager/Tabs/MemberManage");
        // Row #1 is b's: the kick at the end removes that row and clears b's guild ID.
        HomeJob.Click("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Up");
        ServerGame.Shows("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Step: Deputy");

        HomeJob.Enter("bearb1");
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/NoticeBar");
        // The notice bar opens the quest window on the guild tab, where the gold donation quest
        // starts at 0 of 20.
        Assert.Equal("Donate gold to the guild", HomeJob.Text("UIQuest/Guild/ItemGuild/Info"));
        Assert.EndsWith("0/20", HomeJob.Text("UIQuest/Guild/ItemGuild/Condition"));
        lock (ServerGame.Server.m_lock)
        {
            // The quest's counter is set to its goal directly on the server and the guild is
            // pushed to the client; the window is reopened to show it.
            ServerGame.Server.m_mGuild[nGuildID].m_arryQuestVar[(int)CGuild.EM_GuildQuestType.EM_GuildQuestType_Gold] = 20;
            GuildHandlers.SendGuild(ServerGame.Server, ServerGame.Server.m_mGuild[nGuildID]);
        }
        HomeJob.Click("UIQuest/Close");
        HomeJob.Click("UIAlliance/Home/NoticeBar");
        HomeJob.Click("UIQuest/Guild/ItemGuild/Get");
        Assert.Equal("2000", HomeJob.Text("UIQuestReward/Reward0/Num"));
        // The quest's 2000 reward on top of the starting 9999 gives 11999.
        ServerGame.Shows("UIHome/PlayerInfo/Money: 11999");
        HomeJob.Click("UIQuestReward/OK");
        HomeJob.Click("UIQuest/Close");
        HomeJob.Click("UIAlliance/Home/Grand");
        Assert.Equal("Deputy", HomeJob.Text("UIAlliance/Members/Step/Text"));
        HomeJob.Click("UIAlliance/Members/GetSupport");
        HomeJob.Click("UIMessageBox/Button");
        // Collecting the support, confirmed in the message box, adds 5000: 11999 + 5000 = 16999.
        ServerGame.Shows("UIHome/PlayerInfo/Money: 16999");

        HomeJob.Enter("beara1");
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/Grand");
        HomeJob.Click("UIAlliance/Grand/Manager");
        HomeJob.Click("UIAlliance_Manager/Tabs/MemberManage");
        // A kick waits on its message box before it is sent.
        HomeJob.Click("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Kick");
        HomeJob.Click("UIMessageBox/Button");
        Assert.True(ServerGame.Until(delegate() { return b.m_nGuildID == 0 && HostInput.Find("UIAlliance_Manager/MemberManage/Grid/MemberItem#1") == null; }, 10));
        HomeJob.Click("UIAlliance_Manager/Close");
        // The leader leaving is what dissolves the guild: the server's guild table loses it and
        // the client falls back to the join page.
        HomeJob.Click("UIAlliance/Grand/Quit");
        HomeJob.Click("UIMessageBox/Button");
        ServerGame.Shows("UIAlliance/Join/Create [button]");
        Assert.Equal(0, a.m_nGuildID);
        Assert.False(ServerGame.Server.m_mGuild.ContainsKey(nGuildID));
    }
}

[Collection("Engine")]
public class MailTests
{
    // A GM's mail from the GM tool comes with the login, mail that the server sends meanwhile raises the dot on the
    // main menu; a mail is read, its attachments taken (the gold shows), the others' taken together, the read ones
    // cleared.
    [Fact]
    public void ReadTakeAndClear()
    {
        ServerCharacter c = HomeJob.Enter("postm1");
        // The mail is written through the GM tool window, signed in as its own account.
        ServerGame.EnterGM("gmpost1", "gmpost1");
        HomeJob.Click("UIGMTool/Reset");
        // Each line names a GM tool field and, after the first space, the text typed into it.
        foreach (string strLine in new string[] { "PlayerID " + c.m_nID, "Title Court gift", "Content The court sends you gold.",
            "Reward1/ID 3", "Reward1/Num 50", "Reward2/ID 1001", "Reward2/Num 2" })
        {
            ServerGame.Input("type UIGMTool/" + strLine);
        }
        HomeJob.Click("UIGMTool/OK");
        // The mail reaches the character's list on the server; the next Enter brings it in with
        // the login.
        Assert.True(ServerGame.Until(delegate() { return c.m_listMail.Count == 1; }, 10));
        c = HomeJob.Enter("postm1");
        // Mail sent while the character is online is pushed to the client and raises the new-mail
        // dot.
        MailHandlers.Send(ServerGame.Server, c, "Pay", "Your pay.", "money 0 300");
        MailHandlers.Send(ServerGame.Server, c, "Welcome", "Welcome, lord.");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIHome/Bookmarks/Top/Mail/New").GetComponent<UISprite>().enabled; }, 10));
        HomeJob.Click("UIHome/Bookmarks/Top/Mail");
        // Opening the mail window hides the dot.
        Assert.False(HostInput.Find("UIHome/Bookmarks/Top/Mail/New").GetComponent<UISprite>().enabled);
        Assert.True(ServerGame.Until(delegate() { return HomeJob.Row("UIMail/Grid", "Item", "Title", "Welcome") != null; }, 10));

        HomeJob.Click(HomeJob.Row("UIMail/Grid", "Item", "Title", "Court gift"));
        Assert.Equal("The court sends you gold.", HomeJob.Text("UIMailTip/Content"));
        HomeJob.Click("UIMailTip/Close");
        // Function on a mail with attachments takes them; the gold label and the two items of 1001
        // in the item bag show they arrived.
        HomeJob.Click(HomeJob.Row("UIMail/Grid", "Item", "Title", "Court gift") + "/Function");
        ServerGame.Shows("UIHome/PlayerInfo/Gold: 173");
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.GetBagByType((int)CBag.EUM_BAGTYPE.PlayerItemBag).GetItemCountByTBID(1001) == 2; }, 10));
        HomeJob.Click("UIMail/Receive");
        // Receive takes all remaining attachments together: the 300 of "money 0 300" plus the
        // starting 9999 gives 10299.
        ServerGame.Shows("UIHome/PlayerInfo/Money: 10299");
        HomeJob.Click(HomeJob.Row("UIMail/Grid", "Item", "Title", "Welcome") + "/Function");
        // Function on a mail with no attachments marks it read.
        Assert.True(ServerGame.Until(delegate() { return HomeJob.Text(HomeJob.Row("UIMail/Grid", "Item", "Title", "Welcome") + "/State") == CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Read); }, 10));
        HomeJob.Click("UIMail/ClearRead");
        // Every mail has been read by now, so ClearRead empties the grid, and the server's list is
        // checked empty under its lock.
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIMail/Grid/Item") == null; }, 10));
        lock (ServerGame.Server.m_lock)
        {
            Assert.Empty(c.m_listMail);
        }
    }
}

[Collection("Engine")]
public class QuestTests
{
    // An achievement finished as its job is done (a recruit at the tavern) is claimed from the quest window and its
    // reward shows.
    [Fact]
    public void FinishClaimAndReward()
    {
        HomeJob.Enter("questq2");
        HomeJob.Click("UIHome/Bookmarks/Top/Mission");
        // The name is read only to wait for the achievement list to fill.
        HomeJob.Text("UIQuest/Ach/ItemAch/Name");
        // Row finds the Recruiter achievement wherever it sits in the list.
        Assert.EndsWith("0/1", HomeJob.Text(HomeJob.Row("UIQuest/Ach", "ItemAch", "Name", "Recruiter") + "/Condition"));
        HomeJob.Click("UIQuest/Close");
        HomeJob.Click("UIHome/Bookmarks/Bottom/Tavern");
        // One recruit paid with money finishes achievement 1003 on the client.
        HomeJob.Click("UIRecruitMain/MoneyOnce");
        Assert.True(ServerGame.Until(delegate() { return CRoleQuest.QuestSet.GetQuest(1003).GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ; }, 10));
        HomeJob.Click("UIRecruitMain/Return");
        HomeJob.Click("UIHome/Bookmarks/Top/Mission");
        Assert.Equal("Recruiter", HomeJob.Text("UIQuest/Ach/ItemAch/Name"));
        HomeJob.Click("UIQuest/Ach/ItemAch/Get");
        Assert.Equal("1000", HomeJob.Text("UIQuestReward/Reward0/Num"));
        // The 1000 reward on top of the starting 9999 gives 10999.
        ServerGame.Shows("UIHome/PlayerInfo/Money: 10999");
        HomeJob.Click("UIQuestReward/OK");
    }

    // A claimed achievement shows the one that waited on it in its row; the job's count reaches the client.
    [Fact]
    public void ClaimShowsTheDependentQuest()
    {
        ServerCharacter c = HomeJob.Enter("questq1");
        HomeJob.Click("UIHome/Bookmarks/Top/Mission");
        Assert.Equal("First Blood", HomeJob.Text("UIQuest/Ach/ItemAch/Name"));
        Assert.EndsWith("0/1", HomeJob.Text("UIQuest/Ach/ItemAch/Condition"));
        lock (ServerGame.Server.m_lock)
        {
            // The battle won is counted straight on the server, under its lock, without a fight.
            QuestHandlers.Count(ServerGame.Server, c, "Battles_won", 1);
        }
        HomeJob.Click("UIQuest/Ach/ItemAch/Get");
        Assert.Equal("500", HomeJob.Text("UIQuestReward/Reward0/Num"));
        Assert.Equal("Small EXP Pill", HomeJob.Text("UIQuestReward/Reward1/Name"));
        // The 500 reward on top of the starting 9999 gives 10499.
        ServerGame.Shows("UIHome/PlayerInfo/Money: 10499");
        HomeJob.Click("UIQuestReward/OK");
        // Once First Blood is claimed, Rising Lord takes its row.
        ServerGame.Shows("UIQuest/Ach/ItemAch/Name: Rising Lord");
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class RaidTests
{
    // A leader of a level 2 guild with its generals at nGeneralLev, nCorps of them in its formation, the raid Rebel
    // Camp with nKill of its enemies already killed.
    static ServerCharacter Leader(string strAccount, int nGeneralLev, int nKill, int nCorps = CArmy.MAXHEROCOUNT)
    {
        // Enter comes first so that the character exists on the server before it is changed.
        ServerCharacter c = HomeJob.Enter(strAccount);
        GameServer server = ServerGame.Server;
        lock (server.m_lock)
        {
            // The character's level is at least 4, or nGeneralLev when that is higher.
            c.m_nLev = Math.Max(4, nGeneralLev);
            foreach (ServerGeneral g in c.m_listGeneral)
            {
                g.m_nLev = nGeneralLev;
            }
            // Keeps the first nCorps occupied formation slots and empties the rest. Example:
            // nCorps 1 with slots 5, 0, 7, 9 leaves 5, 0, 0, 0; the default MAXHEROCOUNT keeps
            // every slot.
            for (int nPos = 0, nKept = 0; nPos < CArmy.MAXHEROCOUNT; nPos++)
            {
                if (c.m_arryFormation[0, nPos] != 0 && ++nKept > nCorps)
                {
                    c.m_arryFormation[0, nPos] = 0;
                }
            }
            // The guild is built directly in the server's table, at level 2, named after the
            // account, with the character as its president.
            ServerGuild guild = new ServerGuild();
            guild.m_nID = server.NewID();
            guild.m_strName = strAccount;
            guild.m_nLev = 2;
            ServerGuildMember m = new ServerGuildMember();
            m.m_char = c;
            m.m_nStep = (int)CGuild.EM_GuildStep.EM_GuildStep_President;
            guild.m_listMember.Add(m);
            server.m_mGuild.Add(guild.m_nID, guild);
            c.m_nGuildID = guild.m_nID;
            // The first raid's kill count is preset, so a fight meets only the enemies left.
            guild.Raids(server)[0].m_nKill = nKill;
        }
        // Entering again lets the client load the guild and raid that now exist.
        HomeJob.Enter(strAccount);
        return c;
    }

    // The fight from the ready-war window to its result and back home.
    static void Fight()
    {
        HomeJob.Click("UIReadyWarGuildRaid/ReadyWar/Start");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "BattleTest"; }));
        // A whole battle can take up to 120 before its result window shows.
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIWinLose/Ok") != null; }, 120));
        ServerGame.Input("click UIWinLose/Ok");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIHome/Bookmarks/Left/Alliance") != null; }));
    }

    // The raid fought from its ready-war window (the quest window was looked at first) by generals of a level 4
    // character: its last six enemies killed clear it; its drops are rolled for, one roll a drop.
    [Fact]
    public void FightClearAndRoll()
    {
        // With 14 of the 20 enemies killed, the kill label ends in 6[FFFFFF]/20, so it shows the
        // enemies still standing: 20 − 14 = 6.
        ServerCharacter c = Leader("raidr1", 2, 14);
        ServerRaid raid = ServerGame.Server.m_mGuild[c.m_nGuildID].Raids(ServerGame.Server)[0];
        HomeJob.Click("UIHome/Bookmarks/Top/Mission");
        HomeJob.Click("UIQuest/Close");
        // The client holds two raids once the guild raid data has reached it.
        Assert.True(ServerGame.Until(delegate() { return CGuildRaid.Instance.GetRaidCount() == 2; }, 10));
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/PVE");
        Assert.Equal("Rebel Camp", HomeJob.Text("UIGuildHG/Raid/Name"));
        Assert.Equal("3/3", HomeJob.Text("UIGuildHG/Raid/JoinCount"));
        Assert.EndsWith("6[FFFFFF]/20", HomeJob.Text("UIGuildHG/Raid/Kill"));
        HomeJob.Click("UIGuildHG/Raid/Battle");
        Assert.Equal("The rebels gather their army.", HomeJob.Text("UIReadyWarGuildRaid/ReadyWar/Raid/Name"));
        Fight();
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/PVE");
        Assert.Equal("2/3", HomeJob.Text("UIGuildHG/Raid/JoinCount"));
        // A cleared raid's kill label turns red.
        Assert.StartsWith("[FF0000]", HomeJob.Text("UIGuildHG/Raid/Kill"));

        HomeJob.Click("UIGuildHG/Raid/Booty");
        Assert.Equal("Rolls left: 3/3", HomeJob.Text("UIGuildHG_Booty/Roll"));
        // Roll on the third drop; the message box names what was won.
        HomeJob.Click("UIGuildHG_Booty/Panel/Grid/Drop#2/Roll");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.MessageBox != null && ServerGame.MessageBox.Contains("Dragon Blade"); }, 10));
        HomeJob.Click("UIMessageBox/Button");
        ServerGame.Shows("UIGuildHG_Booty/Panel/Grid/Drop#2/Rank: 1");
        Assert.Equal(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HasGet), HomeJob.Text("UIGuildHG_Booty/Panel/Grid/Drop#2/Des"));
        ServerGame.Shows("UIGuildHG_Booty/Roll: Rolls left: 2/3");
        // The server records the roll under the character's ID as the drop's first entry.
        Assert.Equal(c.m_nID, raid.m_listDrop[2].m_listRoll[0].Key);
    }

    // A lost fight (one general alone) leaves the raid's enemies with what they had left: the next fight asks them so.
    [Fact]
    public void LostFightCarriesEnemiesOver()
    {
        // One level 1 general against an untouched raid loses, so the enemies' side wins.
        ServerCharacter c = Leader("raidr2", 1, 0, 1);
        ServerRaid raid = ServerGame.Server.m_mGuild[c.m_nGuildID].Raids(ServerGame.Server)[0];
        Assert.True(ServerGame.Until(delegate() { return CGuildRaid.Instance.GetRaidCount() == 2; }, 10));
        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/PVE");
        HomeJob.Click("UIGuildHG/Raid/Battle");
        Fight();
        Assert.Equal(BattleTest.FightState.BLUE_WIN, BattleTest.Instance.State);
        // Each enemy is either counted as killed or still in the corps table, six in all.
        Assert.Equal(6, raid.m_nKill + raid.m_mCorp.Count);
        // At least one surviving enemy has been damaged below 660.
        Assert.Contains(raid.m_mCorp.Values, delegate(ServerRaidCorp corp) { return corp.m_nHP < 660; });

        HomeJob.Click("UIHome/Bookmarks/Left/Alliance");
        HomeJob.Click("UIAlliance/Home/PVE");
        HomeJob.Click("UIGuildHG/Raid/Battle");
        Assert.NotNull(HomeJob.Text("UIReadyWarGuildRaid/ReadyWar/Raid/Name"));
        System.Collections.Generic.List<int> listHP = new System.Collections.Generic.List<int>();
        // The next fight's enemy army is built from the surviving corps: each stored HP appears as
        // some enemy's base maximum HP.
        CArmy enemy = CArmyMgr.Instance.GetArmy(CTMsgProc.ArmyID);
        for (int i = 0; i < enemy.GetCollectCharCount(); i++)
        {
            CMultiData data = CCharactorMgr.Instance.GetChar(enemy.GetCollectCharID(i)).GetFightData();
            listHP.Add((int)data.GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Base));
        }
        foreach (ServerRaidCorp corp in raid.m_mCorp.Values)
        {
            Assert.Contains(corp.m_nHP, listHP);
        }
        HomeJob.Click("UIReadyWarGuildRaid/ReadyWar/Close");
        // Closing the ready-war window releases the raid, so its fighter count goes back to 0.
        Assert.True(ServerGame.Until(delegate() { return raid.m_nFighter == 0; }, 10));
    }
}
