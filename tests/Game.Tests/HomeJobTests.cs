using System;
using UnityEngine;
using Xunit;

// The home screen's alliance, guild raid, mail and quest jobs against the game server stand-in, each through its
// windows as a player types it. Characters are signed in one after the other on the shared server, as two runs of
// the game would be; what the client keeps of a character in memory is dropped between them.
static class HomeGame
{
    static readonly CClientPreload_UI.UIIdentity[] s_arryWindow =
    {
        CClientPreload_UI.UIIdentity.UIIdentity_UIHome, CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance,
        CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support,
        CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG,
        CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty, CClientPreload_UI.UIIdentity.UIIdentity_UIMail,
        CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip, CClientPreload_UI.UIIdentity.UIIdentity_UIQuest,
        CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward,
    };

    // A new run of the game: the windows and models of the previous character are gone.
    static void Fresh()
    {
        foreach (CClientPreload_UI.UIIdentity id in s_arryWindow)
        {
            CUIBase ui = CUIManager.Instance.GetUI(id);
            if (ui != null)
            {
                GameObject go = ui.GetObj();
                CUIManager.Instance.DeleteUI(id);
                UnityEngine.Object.Destroy(go);
            }
        }
        CGuildMgr.Destroy();
        CGuildRaid.Destroy();
        CGuildDropItem.Destroy();
        CMailBox.Release();
        ServerGame.Frames(2);
    }

    // Signs the account in (a new one makes its character) and closes the advert: the home screen.
    public static ServerCharacter Enter(string strAccount)
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        Fresh();
        anysdk.AnySDKUser.s_strAccount = strAccount;
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar" || HostInput.Find("UIAd/Close") != null; }));
        if (ServerGame.Scene == "SG_CreateChar")
        {
            ServerGame.Input("type UICreateChar/Name " + strAccount);
            ServerGame.Input("click UICreateChar/Confirm");
            Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIAd/Close") != null; }));
        }
        ServerGame.Input("click UIAd/Close");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIHome") != null; }));
        return Char(strAccount);
    }

    public static ServerCharacter Char(string strName)
    {
        lock (ServerGame.Server.m_lock)
        {
            foreach (ServerCharacter c in ServerGame.Server.m_mChar.Values)
            {
                if (c.m_strName == strName)
                {
                    return c;
                }
            }
        }
        return null;
    }

    // What the server's operator does to a character, told to its client when it is in the game.
    public static void Operate(ServerCharacter c, Action<ServerCharacter> act)
    {
        lock (ServerGame.Server.m_lock)
        {
            act(c);
            ServerSession s = ServerGame.Server.Online(c.m_nID);
            if (s != null)
            {
                s.Send(LoginHandlers.BaseInfo(c));
            }
        }
        ServerGame.Until(delegate() { return CPlayer.Instance.m_info.nLev == c.m_nLev && CPlayer.Instance.m_info.nGold == c.m_nGold; }, 10);
    }

    // The text at the path once it is there.
    public static string Text(string strPath)
    {
        ServerGame.Until(delegate() { return HostInput.Find(strPath) != null; }, 10);
        GameObject go = HostInput.Find(strPath);
        if (go == null)
        {
            return null;
        }
        UIInput input = go.GetComponent<UIInput>();
        return input != null ? input.value : go.GetComponent<UILabel>().text;
    }

    public static bool Shows(string strText)
    {
        return ServerGame.Until(delegate() { return HostInput.Show().Contains(strText); }, 10);
    }

    // A toast line (UIScreenText shows them one after the other) reads strText.
    public static bool Toasted(string strText)
    {
        return ServerGame.Until(delegate()
        {
            for (int i = 0; i < 4; i++)
            {
                GameObject go = HostInput.Find("UIScreenText/Line" + i);
                if (go != null && go.GetComponent<UILabel>().text == strText)
                {
                    return true;
                }
            }
            return false;
        }, 10);
    }

    // Clicks once the object is there and takes a touch (a reply may bring it or enable it).
    public static void Click(string strPath)
    {
        ServerGame.Until(delegate()
        {
            GameObject go = HostInput.Find(strPath);
            return go != null && go.GetComponent<Collider>() != null && go.GetComponent<Collider>().enabled;
        }, 10);
        Assert.Equal("", ServerGame.Input("click " + strPath));
        ServerGame.Frames(5);
    }
}

[Collection("Engine")]
public class AllianceTests
{
    // One founds a guild, the other applies and is taken in, both see each other and the notice that the leader
    // writes; an empty and a taken name are refused.
    [Fact]
    public void FoundApplyAcceptAndNotice()
    {
        ServerCharacter a = HomeGame.Enter("wolfa1");
        HomeGame.Operate(a, delegate(ServerCharacter c) { c.m_nLev = 4; c.m_nGold = 2000; });
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Join/Create");
        HomeGame.Click("UIAlliance_Create/Submit");
        Assert.True(HomeGame.Toasted("Enter a guild name."));
        ServerGame.Input("type UIAlliance_Create/Name Iron Wolves");
        HomeGame.Click("UIAlliance_Create/Submit");
        Assert.True(HomeGame.Shows("UIAlliance/Home/Name: Guild: Iron Wolves"));
        Assert.Equal(1000, a.m_nGold);

        ServerCharacter b = HomeGame.Enter("wolfb1");
        HomeGame.Operate(b, delegate(ServerCharacter c) { c.m_nLev = 4; c.m_nGold = 2000; });
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        Assert.Equal("Iron Wolves", HomeGame.Text("UIAlliance/Join/Grid/JoinItem/Name"));
        HomeGame.Click("UIAlliance/Join/Create");
        ServerGame.Input("type UIAlliance_Create/Name Iron Wolves");
        HomeGame.Click("UIAlliance_Create/Submit");
        Assert.True(HomeGame.Toasted("已经有同样的公会名字了"));
        HomeGame.Click("UIAlliance/Join/Grid/JoinItem/Join");
        Assert.True(HomeGame.Toasted("Application sent."));

        HomeGame.Enter("wolfa1");
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Home/Grand");
        HomeGame.Click("UIAlliance/Grand/Manager");
        HomeGame.Click("UIAlliance_Manager/Tabs/RecruitManage");
        Assert.Equal("wolfb1", HomeGame.Text("UIAlliance_Manager/RecruitManage/Grid/RecruitItem/Name"));
        HomeGame.Click("UIAlliance_Manager/RecruitManage/Grid/RecruitItem/Permit");
        Assert.True(HomeGame.Shows("UIAlliance/Members/Grid/MemberItem/Name: wolfb1"));
        HomeGame.Click("UIAlliance_Manager/Close");
        HomeGame.Click("UIAlliance/Close");
        ServerGame.Input("type UIAlliance/Home/Notice Meet at dawn");
        HomeGame.Click("UIAlliance/Home/NoticeEdit");
        Assert.True(ServerGame.Until(delegate() { return CGuildMgr.Instance.GetGuild(a.m_nGuildID).Notice == "Meet at dawn"; }, 10));

        HomeGame.Enter("wolfb1");
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        Assert.Equal("Meet at dawn", HomeGame.Text("UIAlliance/Home/Notice"));
        HomeGame.Click("UIAlliance/Home/Grand");
        Assert.True(HomeGame.Shows("UIAlliance/Members/Grid/MemberItem/Name: wolfa1"));
        Console.WriteLine(HostInput.Show());
    }
    // Approval turned off lets an applicant in at once; an officer supports a lower member once (who collects it)
    // and promotes and removes him; the daily guild reward is taken once; the guild quests are listed; the leader
    // dissolves the guild.
    [Fact]
    public void SettingsSupportStepsKickRewardDissolve()
    {
        ServerCharacter a = HomeGame.Enter("beara1");
        HomeGame.Operate(a, delegate(ServerCharacter c) { c.m_nLev = 5; c.m_nGold = 2000; });
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Join/Create");
        ServerGame.Input("type UIAlliance_Create/Name Bear Clan");
        HomeGame.Click("UIAlliance_Create/Submit");
        HomeGame.Click("UIAlliance/Home/Grand");
        HomeGame.Click("UIAlliance/Grand/Manager");
        HomeGame.Click("UIAlliance_Manager/RecruitInfo/Verify");
        ServerGame.Input("type UIAlliance_Manager/RecruitInfo/Ad Bears welcome");
        HomeGame.Click("UIAlliance_Manager/RecruitInfo/Edit");
        Assert.True(ServerGame.Until(delegate() { return CGuildMgr.Instance.GetGuild(a.m_nGuildID).RecruitInfo == "Bears welcome"; }, 10));
        Assert.False(ServerGame.Server.m_mGuild[a.m_nGuildID].m_bVerify);

        ServerCharacter b = HomeGame.Enter("bearb1");
        HomeGame.Operate(b, delegate(ServerCharacter c) { c.m_nLev = 4; });
        int nGuildID = a.m_nGuildID;
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Text("UIAlliance/Join/Grid/JoinItem/Name");
        ServerGame.Input("type UIAlliance/Join/Search " + nGuildID);
        HomeGame.Click("UIAlliance/Join/SearchButton");
        Assert.Equal("Bears welcome", HomeGame.Text("UIAlliance/Join/Grid/JoinItem/Info"));
        HomeGame.Click("UIAlliance/Join/Grid/JoinItem/Join");
        Assert.True(HomeGame.Shows("UIAlliance/Home/Name: Guild: Bear Clan"));

        HomeGame.Enter("beara1");
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Home/Lib");
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.getguildreward) == 1; }, 10));
        HomeGame.Click("UIAlliance/Home/Lib");
        Assert.True(HomeGame.Toasted("No guild reward to claim."));
        HomeGame.Click("UIAlliance/Home/Grand");
        HomeGame.Click("UIAlliance/Members/Grid/MemberItem/Support");
        HomeGame.Click("UIAlliance_Support/Panel/Grid/SupportItem/Give");
        Assert.True(ServerGame.Until(delegate() { return b.m_nSupport == 1 && ServerGame.Server.m_mGuild[a.m_nGuildID].m_nExp == 10; }, 10));
        HomeGame.Click("UIAlliance_Support/Panel/Grid/SupportItem/Give");
        Assert.True(HomeGame.Toasted("No support left today."));
        HomeGame.Click("UIAlliance_Support/Close");
        HomeGame.Click("UIAlliance/Grand/Manager");
        HomeGame.Click("UIAlliance_Manager/Tabs/MemberManage");
        HomeGame.Click("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Up");
        Assert.True(HomeGame.Shows("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Step: Deputy"));

        HomeGame.Enter("bearb1");
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Home/NoticeBar");
        Assert.Equal("Donate gold to the guild", HomeGame.Text("UIQuest/Guild/ItemGuild/Info"));
        Assert.EndsWith("0/100", HomeGame.Text("UIQuest/Guild/ItemGuild/Condition"));
        HomeGame.Click("UIQuest/Close");
        HomeGame.Click("UIAlliance/Home/Grand");
        Assert.Equal("Deputy", HomeGame.Text("UIAlliance/Members/Step/Text"));
        HomeGame.Click("UIAlliance/Members/GetSupport");
        HomeGame.Click("UIMessageBox/Button");
        Assert.True(HomeGame.Shows("UIHome/PlayerInfo/Money: 14999"));

        HomeGame.Enter("beara1");
        HomeGame.Click("UIHome/Bookmarks/Left/Alliance");
        HomeGame.Click("UIAlliance/Home/Grand");
        HomeGame.Click("UIAlliance/Grand/Manager");
        HomeGame.Click("UIAlliance_Manager/Tabs/MemberManage");
        HomeGame.Click("UIAlliance_Manager/MemberManage/Grid/MemberItem#1/Kick");
        HomeGame.Click("UIMessageBox/Button");
        Assert.True(ServerGame.Until(delegate() { return b.m_nGuildID == 0 && HostInput.Find("UIAlliance_Manager/MemberManage/Grid/MemberItem#1") == null; }, 10));
        HomeGame.Click("UIAlliance_Manager/Close");
        HomeGame.Click("UIAlliance/Grand/Quit");
        HomeGame.Click("UIMessageBox/Button");
        Assert.True(HomeGame.Shows("UIAlliance/Join/Create [button]"));
        Assert.Equal(0, a.m_nGuildID);
        Assert.False(ServerGame.Server.m_mGuild.ContainsKey(nGuildID));
    }
}

[Collection("Engine")]
public class MailTests
{
    // The row of the grid whose label Title reads strTitle, as a path.
    static string Row(string strGrid, string strTitle)
    {
        for (int i = 0; HostInput.Find(strGrid + "/Item#" + i) != null; i++)
        {
            if (HomeGame.Text(strGrid + "/Item#" + i + "/Title") == strTitle)
            {
                return strGrid + "/Item#" + i;
            }
        }
        return null;
    }

    // Mail that the server sends raises the dot on the main menu; a mail is read, its attachment taken (the gold
    // shows), the others' taken together, the read ones cleared.
    [Fact]
    public void ReadTakeAndClear()
    {
        ServerCharacter c = HomeGame.Enter("postm1");
        MailHandlers.Send(ServerGame.Server, c, "Court gift", "The court sends you gold.", "gold 0 50", "item 1001 2");
        MailHandlers.Send(ServerGame.Server, c, "Pay", "Your pay.", "money 0 300");
        MailHandlers.Send(ServerGame.Server, c, "Welcome", "Welcome, lord.");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIHome/Bookmarks/Top/Mail/New").GetComponent<UISprite>().enabled; }, 10));
        HomeGame.Click("UIHome/Bookmarks/Top/Mail");
        Assert.False(HostInput.Find("UIHome/Bookmarks/Top/Mail/New").GetComponent<UISprite>().enabled);
        Assert.True(ServerGame.Until(delegate() { return Row("UIMail/Grid", "Welcome") != null; }, 10));

        HomeGame.Click(Row("UIMail/Grid", "Court gift"));
        Assert.Equal("The court sends you gold.", HomeGame.Text("UIMailTip/Content"));
        HomeGame.Click("UIMailTip/Close");
        HomeGame.Click(Row("UIMail/Grid", "Court gift") + "/Function");
        Assert.True(HomeGame.Shows("UIHome/PlayerInfo/Gold: 173"));
        Assert.True(ServerGame.Until(delegate() { return CPlayer.Instance.GetBagByType((int)CBag.EUM_BAGTYPE.PlayerItemBag).GetItemCountByTBID(1001) == 2; }, 10));
        HomeGame.Click("UIMail/Receive");
        Assert.True(HomeGame.Shows("UIHome/PlayerInfo/Money: 10299"));
        HomeGame.Click(Row("UIMail/Grid", "Welcome") + "/Function");
        Assert.True(ServerGame.Until(delegate() { return HomeGame.Text(Row("UIMail/Grid", "Welcome") + "/State") == CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Read); }, 10));
        HomeGame.Click("UIMail/ClearRead");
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
    // An achievement's progress moves as its job is done, the finished one is claimed, its rewards show and the
    // achievement that waited on it takes its row.
    [Fact]
    public void FinishClaimAndReward()
    {
        ServerCharacter c = HomeGame.Enter("questq1");
        HomeGame.Click("UIHome/Bookmarks/Top/Mission");
        Assert.Equal("First Blood", HomeGame.Text("UIQuest/Ach/ItemAch/Name"));
        Assert.EndsWith("0/1", HomeGame.Text("UIQuest/Ach/ItemAch/Condition"));
        lock (ServerGame.Server.m_lock)
        {
            QuestHandlers.Count(ServerGame.Server, c, "Battles_won", 1);
        }
        HomeGame.Click("UIQuest/Ach/ItemAch/Get");
        Assert.Equal("500", HomeGame.Text("UIQuestReward/Reward0/Num"));
        Assert.Equal("Small EXP Pill", HomeGame.Text("UIQuestReward/Reward1/Name"));
        Assert.True(HomeGame.Shows("UIHome/PlayerInfo/Money: 10499"));
        HomeGame.Click("UIQuestReward/OK");
        Assert.True(HomeGame.Shows("UIQuest/Ach/ItemAch/Name: Rising Lord"));
        Console.WriteLine(HostInput.Show());
    }
}
