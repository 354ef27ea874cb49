using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// The start as examples/Host runs it: the first scene's StartUp fetches ServerList.ini from the FTP
// server that .ci/run starts (GAME_FTP_PORT), parses it and loads "Start", whose CMNGlobalUpdate
// boots the game and loads SG_Login.
[Collection("Engine")]
public class StartTests
{
    static string NewDataFolder(int nPort)
    {
        string strData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(strData, "Config"));
        File.WriteAllText(Path.Combine(strData, "Config/ServerListCfg.txt"),
            "Id\tIp\tPort\tDes\n1\t127.0.0.1\t" + nPort + "\tftp_server\n");
        return strData;
    }

    static int FtpPort([System.Runtime.CompilerServices.CallerFilePath] string strSource = "")
    {
        string strPort = Environment.GetEnvironmentVariable("GAME_FTP_PORT");
        if (string.IsNullOrEmpty(strPort))
        {
            string strRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strSource), "../.."));
            string strFtp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Process p = Process.Start(new ProcessStartInfo("bash", "examples/Host/ftp-server.sh " + strFtp)
                { WorkingDirectory = strRoot, RedirectStandardOutput = true, UseShellExecute = false });
            strPort = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            // the daemon lives as long as the tests
            AppDomain.CurrentDomain.ProcessExit += delegate
            {
                Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(strFtp, "pure-ftpd.pid")).Trim())).Kill();
            };
            Environment.SetEnvironmentVariable("GAME_FTP_PORT", strPort);
        }
        return int.Parse(strPort);
    }

    static void Boot(int nPort, Func<bool> done)
    {
        // A fresh CTBLInfo.Init also refills the global parameters and strings, which would meet their own rows.
        CTBLInfo.Destroy();
        GlobalParam.Destroy();
        CStringContainer.Destroy();
        EngineHost.DataFolder = NewDataFolder(nPort);
        HostScenes.Register();
        EngineHost.LoadScene(HostScenes.FirstScene);
        Stopwatch sw = Stopwatch.StartNew();
        while (!done() && sw.Elapsed.TotalSeconds < 60)
        {
            EngineHost.RunFrame();
            System.Threading.Thread.Sleep(10);
        }
    }

    [Fact]
    public void StartFetchesServerListAndReachesLogin()
    {
        CServerList.Destroy();
        CGMList.Destroy();
        GameDef.gameAD = string.Empty;
        Boot(FtpPort(), delegate() { return CSceneMgr.Instance.m_objCurScene is LoginTest; });

        Assert.Equal(2, CServerList.Instance.GetServerCount());
        Assert.Equal(10007, CServerList.Instance.GetServerInfoByName("Local 2").ServerPort);
        Assert.True(CGMList.Instance.Exists("gmadmin01"));
        Assert.Equal("Welcome to the local servers.", GameDef.gameAD);
        CMNGlobalUpdate update = GameObject.Find("Main").GetComponent<CMNGlobalUpdate>();
        Assert.Equal(5, CSceneMgr.Instance.m_dicSceneInfo.Count);
        Assert.Equal("SG_Login", CSceneMgr.Instance.m_objCurScene.szSceneName);
        Assert.NotNull(GameObject.FindGameObjectWithTag("AudioSystem"));
        Assert.Same(update.GlobalBattleCamera, CMNGlobalUpdate.pBattleCamera);
    }

    // The login window's server button opens the list of the served servers; picking the second one closes the list
    // and puts its name on the login window and into the login settings.
    [Fact]
    public void LoginWindowPicksTheSecondServer()
    {
        Boot(FtpPort(), delegate() { return LoginUtility.s_uiLogin != null && GameObject.Find("UIistar") != null; });
        int nWait = 0;
        HostInput.Run("click UIistar/Panel/Server", ref nWait);
        EngineHost.RunFrame();
        EngineHost.RunFrame();
        Assert.Contains("UIServerList/Grid/Item#1/Name: Local 2\n", HostInput.Show());

        HostInput.Run("click UIServerList/Grid/Item#1", ref nWait);
        Assert.Equal("Local 2", GameObject.Find("UIistar/Panel/Server/Name").GetComponent<UILabel>().text);
        Assert.Equal("Local 2", LoginUtility.s_userAutoInfo.serverName);
        Assert.False(CUIManager.Instance.IsUIVisible(CClientPreload_UI.UIIdentity.UIIdentity_UIServerList));
    }

    // StartUp stops on a failed download and leaves the connection state at EM_Error.
    [Fact]
    public void FailedDownloadLeavesConnectionInError()
    {
        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int nPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        CTMsgProc.Instance.m_emConnState = ITMsgProc.EM_CONNSTATE.EM_Disconnected;
        Boot(nPort, delegate() { return CTMsgProc.Instance.m_emConnState == ITMsgProc.EM_CONNSTATE.EM_Error; });

        Assert.Equal(ITMsgProc.EM_CONNSTATE.EM_Error, CTMsgProc.Instance.m_emConnState);
        Assert.NotNull(GameObject.Find("StartUp"));
    }
}
