using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LoginTests
{
    [Fact]
    public void SignInCreatesCharacterAndReachesHome()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        anysdk.AnySDKUser.s_strAccount = "ucplayer1";
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        LoginUtility.CreateChar("Hero1234", GameDef.EM_Sex.EM_Sex_Male);
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIAd/Close") != null; }));
        System.Console.WriteLine(HostInput.Show());
        GameObject c = HostInput.Find("UIAd/Close");
        UIEventListener l = c.GetComponent<UIEventListener>();
        System.Console.WriteLine("LISTENER " + (l == null ? "none" : (l.onClick == null ? "noclick" : "ok")) + " " + c.transform.parent.GetComponent<CUIADTip>());
        System.Console.WriteLine("CLICK:" + ServerGame.Input("click UIAd/Close"));
        System.Console.WriteLine("SCENE:" + ServerGame.Scene);
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home"; }));
        ServerGame.Frames(30);
        System.Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class RegisterTests
{
    static bool Box(string strText)
    {
        return ServerGame.Until(delegate() { return ServerGame.MessageBox == strText; }, 10);
    }

    [Fact]
    public void RegisterLoginAndQuickLogin()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.Equal("Please enter a valid account.", ServerGame.MessageBox);
        ServerGame.Input("click UIMessageBox/Button");
        System.Console.WriteLine(HostInput.Show());

        Assert.True(PlatformSdk.RegLogin("gfplayer1", "secret01", "secret01", LoginUtility.s_userAutoInfo.serverName, ITMsgProc.EM_RegType.EM_RegType_Manual));
        Assert.True(Box("Registered."));
        ServerGame.Input("click UIMessageBox/Button");
        System.Console.WriteLine(HostInput.Show());
        ServerGame.Input("type UIistar/Panel/Password secret02");
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(Box("Wrong account or password."));
        ServerGame.Input("click UIMessageBox/Button");
        ServerGame.Input("type UIistar/Panel/Password secret01");
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));

        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        System.Console.WriteLine(HostInput.Show());
        ServerGame.Input("click UIistar/Panel/QuickLogin");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        System.Console.WriteLine("GUEST " + LoginUtility.s_userAutoInfo.account + " " + LoginUtility.s_userAutoInfo.accId + " " + LoginUtility.s_userAutoInfo.cookie);
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        System.Console.WriteLine(HostInput.Show());
    }
}

[Collection("Engine")]
public class OfflineTests
{
    [Fact]
    public void OfflineLoginReachesHome()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 0);
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_Home"; }));
        ServerGame.Frames(10);
        System.Console.WriteLine(HostInput.Show());
    }
}
