using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

// The game started against the game server stand-in: one server in this process (fresh accounts per test by their
// names), an FTP server whose ServerList.ini names it (for the boot only), and the game at its login window, driven
// by typed input. One boot is shared; each test comes back to the login scene with the channel and isNet it asks for.
static class ServerGame
{
    public static GameServer Server;
    static bool s_bBooted;

    static string Root([System.Runtime.CompilerServices.CallerFilePath] string strSource = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strSource), "../.."));
    }

    static int StartFtp(string strFtp, int nPort)
    {
        Process p = Process.Start(new ProcessStartInfo("bash", "examples/Host/ftp-server.sh " + strFtp + " " + nPort + " " + nPort)
            { WorkingDirectory = Root(), RedirectStandardOutput = true, UseShellExecute = false });
        string strPort = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        // the daemon may still be starting
        Until(delegate()
        {
            try
            {
                new System.Net.Sockets.TcpClient("127.0.0.1", int.Parse(strPort)).Close();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }, 10);
        return int.Parse(strPort);
    }

    // The login window of the given channel; isNet 0 plays offline.
    public static void ToLogin(GameDef.emPlatformType emPlatform, int nIsNet)
    {
        AndroidSdk.m_Platform = emPlatform;
        HostScenes.IsNet = nIsNet;
        LoginUtility.s_uiLogin = null;
        if (Server == null)
        {
            Server = new GameServer(0, 0);
            Server.Start();
        }
        CServerList.ServerAddr addr = CServerList.Instance.GetServerInfoByIdx(0);
        if (!s_bBooted || addr == null || addr.ServerPort != Server.LoginPort)
        {
            string strFtp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            int nFtp = StartFtp(strFtp, Server.LoginPort);
            string strData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(strData, "Config"));
            File.WriteAllText(Path.Combine(strData, "Config/ServerListCfg.txt"), "Id\tIp\tPort\tDes\n1\t127.0.0.1\t" + nFtp + "\tftp_server\n");
            CTBLInfo.Destroy();
            GlobalParam.Destroy();
            CStringContainer.Destroy();
            CServerList.Destroy();
            CGMList.Destroy();
            GameDef.gameAD = string.Empty;
            // an earlier boot's global updater (StartTests boot on their own) would run the game's managers once more a frame
            foreach (CMNGlobalUpdate main in UnityEngine.Object.FindObjectsOfType<CMNGlobalUpdate>())
            {
                UnityEngine.Object.Destroy(main.gameObject);
            }
            EngineHost.DataFolder = strData;
            HostScenes.Register();
            EngineHost.LoadScene(HostScenes.FirstScene);
            Until(delegate() { return LoginUtility.s_uiLogin != null; });
            Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(strFtp, "pure-ftpd.pid")).Trim())).Kill();
            s_bBooted = true;
        }
        else
        {
            // what the last test left open is dismissed
            Until(delegate() { return CSceneMgr.Instance.m_listSceneTask.Count == 0; });
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAd, false, false);
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, false);
            CTMsgProc.Instance.DisConnect();
            // an offline client has fought no server battle: an earlier test's enemy army (the offline login makes its
            // own) and battle type are gone
            if (nIsNet == 0)
            {
                CArmyMgr.Instance.DelArmy(CTMsgProc.ArmyID);
                BattleTest.emBattleType = ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE;
            }
            GameObject.Find("Main").GetComponent<CMNGlobalUpdate>().isNet = nIsNet;
            CSceneMgr.Instance.LoadScene("SG_Login");
        }
        Until(delegate() { return LoginUtility.s_uiLogin != null; });
        Frames(20);
    }

    // Runs frames until done, then a few more, as a player would see it before touching it.
    public static bool Until(Func<bool> done, double fSeconds = 30)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!done())
        {
            if (sw.Elapsed.TotalSeconds > fSeconds)
            {
                return false;
            }
            EngineHost.RunFrame();
            System.Threading.Thread.Sleep(5);
        }
        Frames(3);
        return true;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.RunFrame();
        }
    }

    // A typed command (HostInput); what it prints.
    public static string Input(string strLine)
    {
        int nWait = 0;
        string strOut = HostInput.Run(strLine, ref nWait);
        Frames(Math.Max(nWait, 1));
        return strOut;
    }

    public static string Scene
    {
        get { return CSceneMgr.Instance.m_objCurScene == null ? null : CSceneMgr.Instance.m_objCurScene.szSceneName; }
    }

    // The message box's text while it is shown.
    public static string MessageBox
    {
        get
        {
            GameObject box = HostInput.Find("UIMessageBox/Message");
            return box == null ? null : box.GetComponent<UILabel>().text;
        }
    }

    // The sign-in service's account at the home screen, with a new character named after it the first time; its
    // state on the server.
    public static ServerCharacter Home(string strAccount)
    {
        ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
        anysdk.AnySDKUser.s_strAccount = strAccount;
        Input("click UIistar/Panel/PlatformLogin");
        return Enter(strAccount, "1:" + strAccount);
    }

    // An account of the served GM list signed in with a new character of the given name: it enters at the GM tool.
    public static void EnterGM(string strAccount, string strName)
    {
        string strIni = Path.GetTempFileName();
        File.WriteAllText(strIni, "[ServerList]\n[GMList]\n" + strAccount + "\n");
        Server.m_strGMList = strIni;
        try
        {
            ToLogin(GameDef.emPlatformType.emPlatformType_UC, 1);
            anysdk.AnySDKUser.s_strAccount = strAccount;
            Input("click UIistar/Panel/PlatformLogin");
            Xunit.Assert.True(Until(delegate() { return Scene == "SG_CreateChar"; }));
            LoginUtility.CreateChar(strName, GameDef.EM_Sex.EM_Sex_Male);
            Xunit.Assert.True(Until(delegate() { return HostInput.Find("UIGMTool/OK") != null; }));
        }
        finally
        {
            Server.m_strGMList = null;
        }
    }

    // After the login: the character made when there is none, the advert closed, the home screen.
    public static ServerCharacter Enter(string strAccount, string strKey)
    {
        Xunit.Assert.True(Until(delegate() { return Scene == "SG_CreateChar" || HostInput.Find("UIAd/Close") != null; }),
            "connection " + CTMsgProc.Instance.m_emConnState + " " + CTMsgProc.Instance.StrError + "\n" + HostInput.Show());
        if (Scene == "SG_CreateChar")
        {
            LoginUtility.CreateChar(strAccount, GameDef.EM_Sex.EM_Sex_Male);
            Xunit.Assert.True(Until(delegate() { return HostInput.Find("UIAd/Close") != null; }));
        }
        Input("click UIAd/Close");
        Xunit.Assert.True(Until(delegate() { return Scene == "SG_Home"; }));
        Frames(10);
        return Server.m_mAccount[strKey].m_char;
    }

    // Waits until `show` prints the text.
    public static string Shows(string strText)
    {
        string strShow = null;
        Until(delegate() { strShow = HostInput.Show(); return strShow.Contains(strText); }, 10);
        Xunit.Assert.Contains(strText, strShow);
        return strShow;
    }

    // A toast (CUIScreenTextMgr) with the text, among the lines shown.
    public static bool Toast(string strText)
    {
        return Until(delegate()
        {
            GameObject go = HostInput.Find("UIScreenText");
            return go != null && Array.Exists(go.GetComponentsInChildren<UILabel>(), delegate(UILabel l) { return l.text == strText; });
        }, 5);
    }

    public static string Label(string strPath)
    {
        GameObject go = HostInput.Find(strPath);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }
}
