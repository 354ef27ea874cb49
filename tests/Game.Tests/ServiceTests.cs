using System;
using UnityEngine;
using Xunit;

// The home screen's services against the game server stand-in: sign-in, shop, VIP and pay, message boxes, help,
// settings, GM tools and chat; a job a test, each on a new character of its own.
static class Service
{
    // The sign-in service's account at the home screen, with a new character named after it the first time; its
    // state on the server.
    public static ServerCharacter Home(string strAccount)
    {
        // an earlier test's windows, which would show its character: a new client has none
        foreach (CClientPreload_UI.UIIdentity id in new CClientPreload_UI.UIIdentity[] { CClientPreload_UI.UIIdentity.UIIdentity_UISignIn,
            CClientPreload_UI.UIIdentity.UIIdentity_UIShop, CClientPreload_UI.UIIdentity.UIIdentity_UIVip, CClientPreload_UI.UIIdentity.UIIdentity_UIVIPDetail,
            CClientPreload_UI.UIIdentity.UIIdentity_UIOption, CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox })
        {
            CUIManager.Instance.SetUIVisiable(id, false);
            CUIManager.Instance.DeleteUI(id);
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay, false);
        return ServerGame.Home(strAccount);
    }

    // Clicks, then runs frames until the server's answer has been handled.
    public static void Click(string strPath, Func<bool> done)
    {
        Assert.Equal("", ServerGame.Input("click " + strPath));
        Assert.True(ServerGame.Until(done, 10), "after click " + strPath);
    }
}

[Collection("Engine")]
public class SignInTests
{
    [Fact]
    public void SignInTodayAndMakeUpAMissedDay()
    {
        SignInHandlers.Now = delegate() { return new DateTime(2024, 5, 8); };
        ServerCharacter c = Service.Home("signer01");
        Service.Click("UIHome/Bookmarks/Top/Signin", delegate() { return HostInput.Find("UISignIn/Grid/DayItem#30") != null; });
        Assert.Equal("Month 5 sign-in", ServerGame.Label("UISignIn/Month"));
        Assert.Null(HostInput.Find("UISignIn/Grid/DayItem#31"));
        ServerGame.Input("click UISignIn/Resign");
        Assert.True(ServerGame.Toast("Make up the earlier days first."));
        Assert.Equal(0, c.m_nResignUsed);

        // today, the 8th: 10 gold
        Service.Click("UISignIn/SignIn", delegate() { return HostInput.Find("UIRewardList/Scroll/Grid/Item") != null; });
        Assert.True(c.m_arrySigned[7]);
        Assert.Equal(133, c.m_nGold);
        Assert.Equal(133, CPlayer.Instance.m_info.nGold);
        Assert.Equal("x10", ServerGame.Label("UIRewardList/Scroll/Grid/Item/Num"));
        Assert.StartsWith("nothing to click", ServerGame.Input("click UISignIn/SignIn"));
        ServerGame.Input("click UIRewardList/Confirm");

        // the 1st, missed: selected, then made up (1000 money); the 3rd can't be before the 2nd
        ServerGame.Input("click UISignIn/Grid/DayItem");
        Assert.NotNull(HostInput.Find("UISignIn/Grid/DayItem/Select"));
        Service.Click("UISignIn/Resign", delegate() { return CPlayer.Instance.m_info.dwMoney == 10999; });
        Assert.True(c.m_arrySigned[0]);
        Assert.Equal(1, c.m_nResignUsed);
        ServerGame.Input("click UISignIn/Grid/DayItem#2");
        ServerGame.Input("click UISignIn/Resign");
        Assert.True(ServerGame.Toast("Make up the earlier days first."));
        Assert.Equal(1, c.m_nResignUsed);

        ServerGame.Input("click UISignIn/Note");
        Assert.Equal("签到说明\n暂无", ServerGame.Label("UINote/Content"));
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class ShopTests
{
    // the item's detail, then its buy: done when the reward list or a message box shows
    static void Buy(string strItem)
    {
        ServerGame.Input("click UIShop/Scroll/Page/PageSlot1/" + strItem);
        Service.Click("UIShop_Detail/Buy", delegate() { return HostInput.Find("UIRewardList") != null || ServerGame.MessageBox != null; });
    }

    [Fact]
    public void BuyRefreshAndRefusals()
    {
        ServerCharacter c = Service.Home("shopper1");
        Service.Click("UIHome/Bookmarks/Top/Shop", delegate() { return HostInput.Find("UIShop/Scroll/Page/PageSlot1/ShopItem7") != null; });
        Assert.EndsWith(" until the shop refreshes", ServerGame.Label("UIShop/Time"));

        // a War Standard for 50 gold at 0.8: 40 gold, as the detail shows
        ServerGame.Input("click UIShop/Scroll/Page/PageSlot1/ShopItem6");
        Assert.Equal("40", ServerGame.Label("UIShop_Detail/Price"));
        ServerGame.Input("click UIShop_Detail/Close");
        Buy("ShopItem6");
        Assert.Equal(83, c.m_nGold);
        Assert.Contains(7, c.m_listShopBought);
        Assert.Equal("War Standard", ServerGame.Label("UIRewardList/Scroll/Grid/Item/Name"));
        Assert.Equal(83, CPlayer.Instance.m_info.nGold);
        Assert.Equal(1, CPlayer.Instance.m_objMatBag.GetItemCountByTBID(2004));
        Assert.NotNull(HostInput.Find("UIShop/Scroll/Page/PageSlot1/ShopItem6/Bought"));
        ServerGame.Input("click UIRewardList/Confirm");
        Buy("ShopItem6");
        Assert.Equal("Already bought.", ServerGame.MessageBox);
        ServerGame.Input("click UIMessageBox/Button");

        // the refresh, 50 gold through the message box: on sale again
        ServerGame.Input("click UIShop/Refresh");
        Service.Click("UIMessageBox/Cost", delegate() { return c.m_nGold == 33 && HostInput.Find("UIShop/Scroll/Page/PageSlot1/ShopItem6/Bought") == null; });
        Assert.Empty(c.m_listShopBought);

        // too little gold: the detail refuses a Recruit Order (100), the server a second refresh
        Buy("ShopItem5");
        Assert.Equal("元宝不足，是否跳转到充值界面", ServerGame.MessageBox);
        ServerGame.Input("click UIMessageBox/Close");
        ServerGame.Input("click UIShop/Refresh");
        Service.Click("UIMessageBox/Cost", delegate() { return ServerGame.MessageBox == "Not enough gold to refresh the shop."; });
        Assert.Equal(33, c.m_nGold);
        Assert.Empty(c.m_listShopBought);
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class VipTests
{
    [Fact]
    public void GiftsFirstPayAndUnpaidOrders()
    {
        ServerCharacter c = Service.Home("vipper01");
        // at VIP 0 the privileges open on their first page, VIP 1 and 2
        Service.Click("UIHome/PlayerInfo/Button_Glod", delegate() { return ServerGame.Label("UIVip/Exp") == "0/100"; });
        ServerGame.Input("click UIVip/TabWelfare");
        Assert.Equal("VIP 1 privileges", ServerGame.Label("UIVip/Welfare/Left/Title"));
        // VIP 2 comes only from paying, which nothing completes: set on both sides for the gifts
        c.m_nVipLev = 2;
        CPlayer.Instance.m_info.nVipLevel = 2;
        Service.Click("UIVip/TabRecharge", delegate() { return HostInput.Find("UIVip/Recharge/Grid/PayItem#4") != null; });
        Assert.Equal("VIP 2", ServerGame.Label("UIVip/Level"));
        Assert.Equal("Top up 600 more to reach VIP 3", ServerGame.Label("UIVip/LevUp"));
        // a recharge cell only says that there is no recharge
        ServerGame.Input("click UIVip/Recharge/Grid/PayItem#2");
        ServerGame.Frames(10);
        Assert.Empty(c.m_mOrder);

        // VIP 1's free gift, then its bought one (120 gold, through the message box)
        ServerGame.Input("click UIVip/TabReward");
        Service.Click("UIVip/Reward/Grid/GiftItem", delegate() { return c.m_arryVipState[0] == 1 && HostInput.Find("UIRewardList") != null; });
        Assert.Equal(3, CPlayer.Instance.m_objMatBag.GetItemCountByTBID(2001));
        Assert.Equal("Taken", ServerGame.Label("UIVip/Reward/Grid/GiftItem/State"));
        ServerGame.Input("click UIRewardList/Confirm");
        ServerGame.Input("click UIVip/Reward/Grid/GiftItem#1");
        Assert.Equal("Buy this VIP gift?", ServerGame.MessageBox);
        Service.Click("UIMessageBox/Cost", delegate() { return c.m_arryVipState[0] == 11 && CPlayer.Instance.m_info.nGold == 3; });
        Assert.Equal("Bought", ServerGame.Label("UIVip/Reward/Grid/GiftItem#1/State"));
        ServerGame.Input("click UIVip/Close");

        // the first top-up, shown as the VIP detail's pay button shows it, filled by the VIP reply
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay, true);
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Label("UIFirstPay/Gifts/Gift#1/Name") == "Gift Pouch"; }));
        Assert.Equal("0/600", ServerGame.Label("UIFirstPay/Exp/Value"));
        // its detail: VIP 2's free gift
        ServerGame.Input("click UIFirstPay/Detail");
        Assert.Equal("VIP 2 gift", ServerGame.Label("UIVIPDetail/GiftLev"));
        Service.Click("UIVIPDetail/Pick", delegate() { return c.m_arryVipState[1] == 1 && ServerGame.Label("UIVIPDetail/Pick/Text") == "Buy"; });
        Assert.Equal("EXP Pill", ServerGame.Label("UIRewardList/Scroll/Grid/Item/Name"));
        ServerGame.Input("click UIVIPDetail/Lower");
        Assert.Equal("Bought", ServerGame.Label("UIVIPDetail/Pick/Text"));
        Assert.StartsWith("nothing to click", ServerGame.Input("click UIVIPDetail/Pick"));

        // paying: an order the server keeps unpaid, the billing stand-in asked and unpaid; a second order after the first's answer
        Assert.True(PlatformSdk.Pay("3", "first top-up"));
        Assert.True(ServerGame.Until(delegate() { return !LoginUtility.s_isPaying; }));
        Assert.True(PlatformSdk.Pay("4", "gold"));
        Assert.True(ServerGame.Until(delegate() { return c.m_mOrder.Count == 2 && !LoginUtility.s_isPaying; }));
        foreach (var order in c.m_mOrder.Values)
        {
            Assert.False(order.Value);
        }
        ServerGame.Frames(30);
        Assert.Equal(3, c.m_nGold);
        Assert.Equal(0, c.m_nVipExp);
        Assert.Equal(3, CPlayer.Instance.m_info.nGold);
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class MessageBoxTests
{
    // a quick buy's box: its text, what it gives and costs; its cost button, done when the server's change arrives
    static void QuickBuy(string strText, string strIncome, string strCost, Func<bool> done)
    {
        Assert.Equal(strText, ServerGame.MessageBox);
        Assert.Equal(strIncome, ServerGame.Label("UIMessageBox/Income"));
        Assert.Equal(strCost, ServerGame.Label("UIMessageBox/Cost/Price"));
        Service.Click("UIMessageBox/Cost", done);
        Assert.True(ServerGame.Toast("Purchase complete."));
        Assert.Null(HostInput.Find("UIWait"));
    }

    [Fact]
    public void QuickBuysWithGoldRefusalAndWaitTimeout()
    {
        ServerCharacter c = Service.Home("buyer001");
        ServerGame.Input("click UIHome/PlayerInfo/BuyStamina");
        QuickBuy("Buy stamina with gold?\r\nBought today: 0", "120", "50", delegate() { return CPlayer.Instance.m_info.nStamina == 220; });
        ServerGame.Input("click UIHome/PlayerInfo/Button_Money");
        QuickBuy("Buy money with gold?\r\nBought today: 0", "15000", "20", delegate() { return CPlayer.Instance.m_info.dwMoney == 24999; });
        ServerGame.Input("click UIHome/PlayerInfo/Button_Money");
        QuickBuy("Buy money with gold?\r\nBought today: 1", "15300", "25", delegate() { return CPlayer.Instance.m_info.dwMoney == 40299; });
        // the soul box as the troops' step-up windows show it
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuySoul, null, null, CUIMessage.EM_MessageIncomeType.Soul, CUIMessage.EM_MessageCostType.Rice);
        QuickBuy("Buy souls with gold?\r\nBought today: 0", "1000", "20", delegate() { return CPlayer.Instance.m_info.nSouls == 1000; });
        Assert.Equal(8, c.m_nGold);
        Assert.Equal(2, c.m_mAttr[(int)EM_ATTR_DEFINE.moneybuycount]);
        Assert.Equal("8", ServerGame.Label("UIHome/PlayerInfo/Gold"));

        // 30 gold for the third money: the box refuses and offers the recharge
        ServerGame.Input("click UIHome/PlayerInfo/Button_Money");
        ServerGame.Input("click UIMessageBox/Cost");
        Assert.Equal("元宝不足，是否跳转到充值界面", ServerGame.MessageBox);
        ServerGame.Input("click UIMessageBox/Button");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIVip/Level") != null; }));
        Assert.Equal(8, c.m_nGold);
        ServerGame.Input("click UIVip/Close");

        // a wait that nothing answers times out: its callback, the toast
        bool bTimeOut = false;
        UIWaitMgr.WaitTime(delegate() { bTimeOut = true; }, 0f, 1f);
        Assert.NotNull(HostInput.Find("UIWait/Root/Spinner"));
        Assert.True(ServerGame.Until(delegate() { return bTimeOut; }));
        Assert.Null(HostInput.Find("UIWait"));
        Assert.True(ServerGame.Toast(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_NetworkTimeout)));
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class HelpTests
{
    [Fact]
    public void HintShownUntilDoneAndKeptByTheServer()
    {
        ServerCharacter c = Service.Home("helper01");
        Service.Click("UIHome/Bookmarks/Top/Signin", delegate() { return HostInput.Find("UISignIn/Grid/DayItem") != null; });
        Assert.Equal("Sign in here every day for a reward.", ServerGame.Label("UIHelpDialog/Clew/Info"));
        Service.Click("UISignIn/SignIn", delegate() { return c.m_arryHelpVar[2] == 2; });
        Assert.Null(HostInput.Find("UIHelpDialog"));
        Assert.Equal(2, CPlayer.Instance.GetHelpVar(110));

        // the same account again: the server's help vars say it is done
        Service.Home("helper01");
        Assert.Equal(2, CPlayer.Instance.GetHelpVar(110));
        Service.Click("UIHome/Bookmarks/Top/Signin", delegate() { return HostInput.Find("UISignIn/Grid/DayItem") != null; });
        Assert.Null(HostInput.Find("UIHelpDialog"));
    }
}

[Collection("Engine")]
public class OptionTests
{
    // The music slider mutes at 0 and sounds again at 1; binding names the device's saved guest login; the device's saved
    // logins are put back after.
    [Fact]
    public void MusicAndBindingAGuest()
    {
        GameDef.UserInfo device = LoginUtility.s_userAutoInfo;
        string strBak = XTAppPath.DataFiles + "bak/";
        System.Collections.Generic.Dictionary<string, byte[]> dicBak = new System.Collections.Generic.Dictionary<string, byte[]>();
        foreach (string strFile in System.IO.Directory.Exists(strBak) ? System.IO.Directory.GetFiles(strBak) : new string[0])
        {
            dicBak[strFile] = System.IO.File.ReadAllBytes(strFile);
        }
        LoginUtility.s_userAutoInfo = new GameDef.UserInfo(1);
        LoginUtility.s_userAutoInfo.serverName = device.serverName;
        try
        {
            Bind();
        }
        finally
        {
            LoginUtility.s_userAutoInfo = device;
            if (System.IO.Directory.Exists(strBak))
            {
                System.IO.Directory.Delete(strBak, true);
            }
            foreach (System.Collections.Generic.KeyValuePair<string, byte[]> kv in dicBak)
            {
                System.IO.Directory.CreateDirectory(strBak);
                System.IO.File.WriteAllBytes(kv.Key, kv.Value);
            }
        }
    }

    static void Bind()
    {
        // a guest account of the game's own, as quick login makes one (here with a name of its own)
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        Assert.True(PlatformSdk.RegLogin("optacct1", "secret01", "secret01", LoginUtility.s_userAutoInfo.serverName, ITMsgProc.EM_RegType.EM_RegType_Auto));
        ServerCharacter c = ServerGame.Enter("optacct1", "0:optacct1");
        ServerGame.Input("click UIHome/BindAccount");
        Assert.Equal("", ServerGame.Input("slide UIOption/Music 0"));
        Assert.True(CAudio.isMute);
        Assert.Contains("UIOption/Music [slider]: 0\n", HostInput.Show());
        ServerGame.Input("slide UIOption/Music 1");
        Assert.False(CAudio.isMute);
        Assert.StartsWith("nothing to click", ServerGame.Input("click UIOption/CDKey"));

        ServerGame.Input("click UIOption/Bind");
        ServerGame.Input("type UIRegister/Account optbound1");
        ServerGame.Input("type UIRegister/Password secret02");
        ServerGame.Input("type UIRegister/ConfirmPassword secret02");
        Service.Click("UIRegister/Confirm", delegate() { return ServerGame.MessageBox == "Account bound."; });
        ServerGame.Input("click UIMessageBox/Button");
        Assert.StartsWith("nothing to click", ServerGame.Input("click UIOption/Bind"));
        Assert.True(c.m_account.m_bBound);
        Assert.Equal("optbound1", c.m_account.m_strName);
        Console.WriteLine(HostInput.Show());
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        Assert.Contains("UIistar/Panel/Account [input]: optbound1\n", HostInput.Show());
    }
}

[Collection("Engine")]
public class GMTests
{
    static void Send(string strCmd, Func<bool> done)
    {
        ServerGame.Input("type UIGMBox/Panel/Command " + strCmd);
        Service.Click("UIGMBox/Panel/Send", done);
    }

    [Fact]
    public void GMBoxCommandsAndGMAccount()
    {
        ServerCharacter c = Service.Home("gmuser01");
        ServerGame.Input("key Return");
        // a test payment reaches the server, which credits nothing
        Send("testpay 6 1", delegate() { return ServerGame.Toast("testpay: no payment; only the billing service confirms one."); });
        Assert.Equal(123, c.m_nGold);
        Assert.Equal(0, c.m_nVipExp);
        Send("Load SG_GMTool", delegate() { return HostInput.Find("UIGMTool/OK") != null; });
        ServerGame.Input("key Return");

        // an account of the served GM list enters at the GM tool
        ServerGame.EnterGM("admin01", "Keeper01");
        Assert.True(CPlayer.Instance.m_info.bIsGM);
        Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class ChatTests
{
    // The world channel, joined at login: a message goes through the server to everyone in the world, the sender too,
    // its undue words starred on the way in; the channel's cooldown holds the next one back.
    [Fact]
    public void WorldChannelMessage()
    {
        Service.Home("chatter1");
        ChatChannel chat = ChatChannel.Instance;
        Assert.True(chat[emChatChannel.emChatChannel_Global]);
        chat.SetChannel(emChatChannel.emChatChannel_Global);
        Assert.True(chat.SendMsg("hello admin"));
        Assert.False(chat.SendMsg("again"));
        Assert.True(ServerGame.Until(delegate() { return chat.GetCurChatQue() != null && chat.GetCurChatQue().ToArray()[chat.GetCurChatQue().Count - 1].strName == "chatter1"; }));
        ChatMsg msg = chat.GetCurChatQue().ToArray()[chat.GetCurChatQue().Count - 1];
        Assert.Equal("hello *****", msg.strMsg);
        Assert.Equal("[ffcc00]chatter1[-] : [ffffff]hello *****[-] [ffffff](" + msg.strTime + ")[-]", msg.strFinal);
    }
}

[Collection("Engine")]
public class RewardTests
{
    // What the server gives in a box: the box's animation, then the reward list with its items and money.
    [Fact]
    public void BoxRewardOpensTheRewardList()
    {
        Service.Home("boxer001");
        CTMsg msg = new CTMsg("MsgShowBoxReward");
        msg.SetInt("Type", (int)CUIReward.ST_RewardPack.EM_TYPE.EM_TYPE_Box);
        msg.SetInt("Money", 500);
        msg.SetInt("Count", 1);
        msg.SetInt("Items[0]", 1006);
        msg.SetInt("ItemNum[0]", 2);
        lock (ServerGame.Server.m_lock)
        {
            ServerGame.Server.InWorld()[0].Send(msg);
        }
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIBoxReward/Box") != null; }));
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIBoxReward") == null && HostInput.Find("UIRewardList/Scroll/Grid/Item#1") != null; }));
        Assert.Equal("Bronze Chest", ServerGame.Label("UIRewardList/Scroll/Grid/Item/Name"));
        Assert.Equal("2", ServerGame.Label("UIRewardList/Scroll/Grid/Item/Num"));
        Assert.Equal("x500", ServerGame.Label("UIRewardList/Scroll/Grid/Item#1/Num"));
    }
}
