using UnityEngine;
using Xunit;

// The way in, typed on the login, create-character and advert windows against the game server stand-in (ServerGame).
[Collection("Engine")]
public class LoginTests
{
    static bool Box(CStringContainer.EMCONTENT emText)
    {
        string strText = CStringContainer.Instance.GetStringContent(emText);
        return ServerGame.Until(delegate() { return ServerGame.MessageBox == strText; }, 10);
    }

    static bool Advert()
    {
        return ServerGame.Until(delegate() { return HostInput.Find("UIAd/Close") != null; });
    }

    static ServerCharacter ServerChar(string strName)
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

    // The gate has taken the session of the character's account, which has not entered the game yet.
    static bool AtGate(ServerCharacter c)
    {
        lock (ServerGame.Server.m_lock)
        {
            ServerSession s = ServerGame.Server.FindSession(c);
            return s != null && !s.m_bEntered;
        }
    }

    // The sign-in service's button signs in; the new account's character is named, the advert shown and closed, and
    // the home screen shows what the server gave it. Signing in again goes straight to the advert with the server's
    // bags and army in the client's managers.
    [Fact]
    public void SignInCreatesCharacterAndReachesHome()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        anysdk.AnySDKUser.s_strAccount = "ucplayer1";
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UICreateChar/Confirm") != null; }));
        ServerGame.Input("type UICreateChar/Name Hero1234");
        ServerGame.Input("click UICreateChar/Confirm");
        Assert.True(Advert());
        Assert.Contains("UIAd/Content: Welcome to the local servers.", HostInput.Show());
        ServerGame.Input("click UIAd/Close");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIHome/PlayerInfo/Name") != null; }));
        string strHome = HostInput.Show();
        Assert.Contains("UIHome/PlayerInfo/Name: Hero1234\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Level: Lv1\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Gold: 123\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Money: 9999\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Stamina: 100/" + GlobalParam.Instance.GetInt(74) + "\n", strHome);

        ServerCharacter c = ServerChar("Hero1234");
        ServerItem item = new ServerItem();
        ServerItem equip = new ServerItem();
        lock (ServerGame.Server.m_lock)
        {
            item.m_nID = ServerGame.Server.NewID();
            item.m_nTBID = 7;
            item.m_nNum = 3;
            c.m_bagItem.m_arrySlot[1] = item;
            equip.m_nID = ServerGame.Server.NewID();
            equip.m_nTBID = 8;
            equip.m_bEquip = true;
            equip.m_nEquipLev = 2;
            c.m_bagEquip.m_arrySlot[0] = equip;
            c.m_nGold = 50;
            c.m_mCoolDown[HomeHandlers.STAMINA_CD].m_end = System.DateTime.Now;
        }
        // a stamina point comes back while the client, with no player yet (as at its first entry), waits at the gate:
        // its sync waits for the entry
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        CPlayer.Destroy();
        string strError = null;
        Application.RegisterLogCallback(delegate(string condition, string stackTrace, LogType type)
        {
            strError = type == LogType.Exception ? condition + "\n" + stackTrace : strError;
        });
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        for (int i = 0; i < 2000 && !AtGate(c); i++)
        {
            ServerGame.Frames(1);
            System.Threading.Thread.Sleep(5);
        }
        System.Threading.Thread.Sleep(1500);
        Assert.True(Advert());
        Application.RegisterLogCallback(null);
        Assert.Null(strError);
        Assert.Equal("SG_Login", ServerGame.Scene);
        Assert.Equal(50, CPlayer.Instance.m_info.nGold);
        Assert.Equal(item.m_nID, CPlayer.Instance.m_objItemBag.FindItem(1));
        Assert.Equal(3, CBagObjMgr.Instance.GetBagObj(item.m_nID).nNum);
        Assert.Equal(2, ((CEquip)CBagObjMgr.Instance.GetBagObj(CPlayer.Instance.m_objEquipBag.FindItem(0))).nEquipLev);
        CArmy army = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        Assert.Equal(6, army.GetCollectCharCount());
        CCharactorBaseData lord = CCharactorMgr.Instance.GetChar(army.GetCharID(2));
        Assert.Equal(6, lord.nTBLID);
        Assert.Equal(CTBLInfo.Inst.GetGeneralInfo(6).listSoldierIDs[2], lord.nCurSoldier);
        Assert.NotNull(lord.m_objEquip);
    }

    // The game's own accounts: an empty account is refused on the window, a registered account with another password
    // or another game version by the server, and with its own it gets in; quick login makes a guest account and the
    // login window offers it next time; binding names the guest.
    [Fact]
    public void RegisterLoginQuickLoginAndBind()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorAccountInput));
        ServerGame.Input("click UIMessageBox/Button");

        ServerGame.Input("click UIistar/Panel/Register");
        ServerGame.Input("type UIRegister/Account gfplayer1");
        ServerGame.Input("type UIRegister/Password secret01");
        ServerGame.Input("type UIRegister/ConfirmPassword secret01");
        ServerGame.Input("click UIRegister/Confirm");
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_RegisterSucc));
        ServerGame.Input("click UIMessageBox/Button");
        Assert.Contains("UIistar/Panel/Account [input]: gfplayer1\n", HostInput.Show());
        ServerGame.Input("type UIistar/Panel/Password secret02");
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo));
        ServerGame.Input("click UIMessageBox/Button");
        ServerGame.Input("type UIistar/Panel/Password secret01");
        ServerGame.Server.m_strVersion = "0.7";
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_VersionMismatch));
        ServerGame.Input("click UIMessageBox/Button");
        ServerGame.Server.m_strVersion = CVersionFile.Instance.m_Version;
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        Assert.True(CUILogin.s_isBinding);

        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        ServerGame.Input("click UIistar/Panel/QuickLogin");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        Assert.False(CUILogin.s_isBinding);
        int nGuest = CAccount.Instance.m_AccountID;
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 1);
        Assert.Contains("UIistar/Panel/Account [input]: guest" + nGuest.ToString("0000000") + "\n", HostInput.Show());
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return ServerGame.Scene == "SG_CreateChar"; }));
        Assert.Equal(nGuest, CAccount.Instance.m_AccountID);

        Assert.True(PlatformSdk.BindAccount("gfbound1", "secret03", "secret03"));
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_BindAccountSucc));
        ServerGame.Input("click UIMessageBox/Button");
        Assert.True(CUILogin.s_isBinding);
        Assert.Equal("gfbound1", LoginUtility.s_userAutoInfo.account);
    }

    // A name that another character has is refused with the duplicate-name box; a rolled name makes the character,
    // of the sex of the name's pool.
    [Fact]
    public void CreateCharacterRefusesTakenName()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        anysdk.AnySDKUser.s_strAccount = "ucplayer2";
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UICreateChar/Confirm") != null; }));
        ServerGame.Input("type UICreateChar/Name Twin1234");
        ServerGame.Input("click UICreateChar/Confirm");
        Assert.True(Advert());
        ServerGame.Input("click UIAd/Close");

        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        anysdk.AnySDKUser.s_strAccount = "ucplayer3";
        ServerGame.Input("click UIistar/Panel/PlatformLogin");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UICreateChar/Confirm") != null; }));
        ServerGame.Input("type UICreateChar/Name Twin1234");
        ServerGame.Input("click UICreateChar/Confirm");
        Assert.True(Box(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_DuplicationChar));
        ServerGame.Input("click UIMessageBox/Button");
        ServerGame.Input("click UICreateChar/Roll");
        string strName = HostInput.Find("UICreateChar/Name").GetComponent<UIInput>().value;
        ServerGame.Input("click UICreateChar/Confirm");
        Assert.True(Advert());
        Assert.Equal(strName, CPlayer.Instance.m_info.szName);
        CTBLLoader names = new CTBLLoader();
        names.LoadFromFile("config/tbl/RandomName");
        names.GoToLineByIndex(0);
        string strFemale;
        names.GetStringByName("Female", out strFemale);
        Assert.Equal(strName.EndsWith(strFemale) ? 0 : 1, ServerChar(strName).m_nSex);
    }

    // A gate given as a number whose last byte is over 127, which closes the connection once the client's greeting is in:
    // the client connects, then takes the close for a network error.
    [Fact]
    public void GateThatClosesIsANetworkError()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        System.Net.IPAddress addr = System.Net.IPAddress.Parse("127.0.0.200");
        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(addr, 0);
        listener.Start();
        ITMsgProc proc = new ITMsgProc();
        proc.AsynConnect(System.BitConverter.ToInt32(addr.GetAddressBytes(), 0), ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        Assert.True(listener.Server.Poll(5000000, System.Net.Sockets.SelectMode.SelectRead));
        using (System.Net.Sockets.TcpClient gate = listener.AcceptTcpClient())
        {
            gate.GetStream().Read(new byte[1024], 0, 1024);
        }
        listener.Stop();
        Assert.True(ServerGame.Until(delegate() { return proc.m_emConnState == ITMsgProc.EM_CONNSTATE.EM_Error; }, 5));
    }

    // isNet 0: the login builds the local player and army (each general with its troop and an equipment bag) and the
    // home screen shows them.
    [Fact]
    public void OfflineLoginReachesHome()
    {
        ServerGame.ToLogin(GameDef.emPlatformType.emPlatformType_GF, 0);
        ServerGame.Input("click UIistar/Panel/Login");
        Assert.True(ServerGame.Until(delegate() { return HostInput.Find("UIHome/PlayerInfo/Name") != null; }));
        string strHome = HostInput.Show();
        Assert.Contains("UIHome/PlayerInfo/Name: Root\n", strHome);
        Assert.Contains("UIHome/PlayerInfo/Gold: 123\n", strHome);
        CCharactorBaseData lord = CCharactorMgr.Instance.GetChar(3);
        Assert.Equal(CTBLInfo.Inst.GetSoliderInfoByID(lord.nCurSoldier).nNum, lord.nSoldierNum);
        Assert.NotNull(lord.m_objEquip);
    }
}
