using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

// The game started against the game server stand-in: one server in this process (fresh accounts per test by their
// names), an FTP server whose ServerList.ini names it, and the game at its login window, driven by typed input.
// One boot is shared; each test comes back to the login scene with the channel and isNet it asks for.
static class ServerGame
{
    public static GameServer Server;
    static string s_strFtp;
    static int s_nFtp;
    static bool s_bBooted;

    static string Root([System.Runtime.CompilerServices.CallerFilePath] string strSource = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strSource), "../.."));
    }

    static int StartFtp(int nPort)
    {
        s_strFtp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Process p = Process.Start(new ProcessStartInfo("bash", "examples/Host/ftp-server.sh " + s_strFtp + " " + nPort + " " + nPort)
            { WorkingDirectory = Root(), RedirectStandardOutput = true, UseShellExecute = false });
        string strPort = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        AppDomain.CurrentDomain.ProcessExit += delegate
        {
            Process.Start("bash", "-c 'kill $(cat " + s_strFtp + "/pure-ftpd.pid)'").WaitForExit();
        };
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
            if (s_nFtp == 0)
            {
                s_nFtp = StartFtp(Server.LoginPort);
            }
            string strData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(strData, "Config"));
            File.WriteAllText(Path.Combine(strData, "Config/ServerListCfg.txt"), "Id\tIp\tPort\tDes\n1\t127.0.0.1\t" + s_nFtp + "\tftp_server\n");
            CTBLInfo.Destroy();
            GlobalParam.Destroy();
            CStringContainer.Destroy();
            CServerList.Destroy();
            CGMList.Destroy();
            GameDef.gameAD = string.Empty;
            EngineHost.DataFolder = strData;
            HostScenes.Register();
            EngineHost.LoadScene(HostScenes.FirstScene);
            s_bBooted = true;
        }
        else
        {
            CTMsgProc.Instance.DisConnect();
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
}
