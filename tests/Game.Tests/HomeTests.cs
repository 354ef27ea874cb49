using System;
using UnityEngine;
using Xunit;

// The home screen's jobs against the game server stand-in: each test signs a new account in, has the server make
// its character, reaches the home screen and works its windows by typed input.
static class HomeGame
{
    static int s_nAccount;

    // A new character at the home screen; its state on the server.
    public static ServerCharacter Login()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        string strName = "Home" + (++s_nAccount) + "x" + (DateTime.Now.Ticks % 10000);
        anysdk.AnySDKUser.s_strAccount = strName;
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        LoginUtility.CreateChar(strName, GameDef.EM_Sex.EM_Sex_Male);
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIAd/Close") != null; }));
        ServerGame.Input("click UIAd/Close");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home" && HostInput.Find("UIHome/PlayerInfo") != null; }));
        foreach (ServerCharacter c in ServerGame.Server.m_mChar.Values)
        {
            if (c.m_strName == strName)
            {
                return c;
            }
        }
        return null;
    }

    // What the server does for the test (it holds the server's lock), then the frames that bring its syncs in.
    public static void OnServer(ServerCharacter c, Action<ServerSession> action)
    {
        lock (ServerGame.Server.m_lock)
        {
            action(ServerGame.Server.FindSession(c));
        }
        ServerGame.Frames(10);
    }

    // Typed commands, one a line; then what `show` prints.
    public static string Run(params string[] arryLine)
    {
        foreach (string strLine in arryLine)
        {
            ServerGame.Input(strLine);
        }
        return HostInput.Show();
    }

    // Waits until `show` prints the text.
    public static string Shows(string strText)
    {
        string strShow = null;
        ServerGame.Until(delegate() { strShow = HostInput.Show(); return strShow.Contains(strText); }, 10);
        Assert.Contains(strText, strShow);
        return strShow;
    }
}

[Collection("Engine")]
public class HomeTests
{
    // The player bar, the stamina board while pressed, the attributes window, stamina that the server gives back,
    // and the level-up window when the server syncs a new level.
    [Fact]
    public void PlayerBarAttributesStaminaAndLevelUp()
    {
        ServerCharacter c = HomeGame.Login();
        string strShow = HostInput.Show();
        Assert.Contains("UIHome/PlayerInfo/Level: Lv1", strShow);
        Assert.Contains("UIHome/PlayerInfo/Money: 9999", strShow);
        Assert.Contains("UIHome/PlayerInfo/Gold: 123", strShow);
        Assert.Contains("UIHome/PlayerInfo/Stamina: 100/120", strShow);

        GameObject stamina = HostInput.Find("UIHome/PlayerInfo/Stamina");
        UICamera.Notify(stamina, "OnPress", true);
        ServerGame.Frames(2);
        Assert.Contains("UIStaminaInfo/Cur: 本点体力恢复： 00:0", HostInput.Show());
        UICamera.Notify(stamina, "OnPress", false);

        strShow = HomeGame.Run("click UIHome/PlayerInfo/Button_PayterInfo");
        Assert.Contains("UIPlayerAttrInfo/Exp: 0/30", strShow);
        Assert.Contains("UIPlayerAttrInfo/Money/Value: 9999", strShow);
        HomeGame.Run("click UIPlayerAttrInfo/Close");

        // the stamina cooldown runs out: a point comes back and the next one starts
        HomeGame.OnServer(c, delegate(ServerSession s) { c.m_mCoolDown[HomeHandlers.STAMINA_CD].m_end = DateTime.Now; });
        HomeGame.Shows("UIHome/PlayerInfo/Stamina: 101/120");
        Assert.True(CCoolDownMgr.Inst.Get(HomeHandlers.STAMINA_CD).GetLeftTime() > 300);

        HomeGame.OnServer(c, delegate(ServerSession s) { c.AddExp(40); HomeHandlers.SendBaseInfo(s); });
        strShow = HomeGame.Shows("UIRoleLevUp/Lev: Level 1 -> 2");
        Assert.Contains("UIRoleLevUp/Stamina: Stamina 101 -> 113", strShow);
        Assert.Contains("UIHome/PlayerInfo/Level: Lv2", strShow);
        HomeGame.Run("click UIRoleLevUp/Close", "click UIHome/PlayerInfo/Button_PayterInfo");
        HomeGame.Shows("UIPlayerAttrInfo/Exp: 10/60");
    }
}
