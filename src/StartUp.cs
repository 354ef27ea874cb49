/*
 * Startup step that keeps the UI camera alive across scenes, makes sure local folders and a
 * default ServerListCfg.txt exist, loads tables, and uses server entry 0 as an FTP source. The
 * UpdateRes coroutine downloads the file named by m_ftpFileName. It parses the file line by line
 * through AnalysisFile into GameDef.gameAD, CGMList and CServerList, and only then loads the Start
 * scene asynchronously. Update pumps LoadManager every frame, and quitting destroys it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class StartUp : MonoBehaviour
{
    public UICamera GlobalCamera;
    FtpCilent m_ftp;

    FillMode mode;
    string m_FtpUser = "get_server_info";
    string m_FtpPWD = "<ftp-password>";
    string m_FtpDir = "/ServerList/";
    string m_ftpFileName = "ServerList.ini";
    string m_ftpItem = "1\t203.0.113.10\t21\tftp_server";

    private string m_AD = string.Empty;

    public enum FillMode
    {
        Unknow,
        Version,
        AD,
        ServerList,
        GMList,
    }
    
	void Start () 
    {
        if (GameDef.setup_gm_edition)
        {
            CTCheck.CHECK(PlatformSdk.GetPlatform() == GameDef.emPlatformType.emPlatformType_GF);
        }


        DontDestroyOnLoad(GlobalCamera.gameObject);

        CUIManager.Instance.SetUICamera(GlobalCamera.camera);

        CheckServerCfg();

        CTBLInfo.Inst.Init();
        string ip = CTBLInfo.Inst.GetServerInfo(0).ip;
        int port = CTBLInfo.Inst.GetServerInfo(0).port;

        Debug.Log(ip + ":" + port);

        // Server entry 0 from the loaded tables supplies the FTP host and port; the downloaded
        // file is later read from XTAppPath.ConfigPath.
        m_ftp =new FtpCilent(ip, port.ToString(), m_FtpDir, XTAppPath.ConfigPath,
                    m_FtpUser, m_FtpPWD);

        StartCoroutine("UpdateRes");
	}

    /// <summary>
    /// Exact header lines switch mode and are not themselves stored. Other lines go to the current
    /// section, and lines before any header fall under Unknow and are dropped.
    /// </summary>
    private void AnalysisFile(string line)
    {
        if (line == "[Version]")
        {
            mode = FillMode.Version;
            return;
        }
        else if (line == "[AD]")
        {
            mode = FillMode.AD;
            return;
        }
        else if (line == "[ServerList]")
        {
            mode = FillMode.ServerList;
            return;
        }
        else if (line == "[GMList]")
        {
            mode = FillMode.GMList;
            return;
        }

        switch (mode)
        {
            case FillMode.Version:
                break;

            case FillMode.AD:
                // AD lines are concatenated with no separator, so their line breaks are lost.
                GameDef.gameAD += line;
                break;
            case FillMode.GMList:
                {
                    line = line.Replace("\r", string.Empty);
                    line = line.Replace("\n", string.Empty);
                    line = line.Replace(" ", string.Empty);
                    if (!System.String.IsNullOrEmpty(line))
                    {
                        CGMList.Instance.AddGMUseID(line);
                    }
                }
               
                break;
            case FillMode.ServerList:
                {
                    // A ServerList line such as 'Main<>host:9000' yields name 'Main', host 'host'
                    // and port 9000. Lines with fewer than two parts are ignored, while a second
                    // part without ':' or with a non-numeric port throws.
                    string[] strServerlist = UserStringSplit(line, "<>");
                    if (strServerlist.Length >= 2)
                    {
                        string[] strSplit = strServerlist[1].Split(':');
                        CServerList.Instance.AddServerAddr(strServerlist[0], strSplit[0], int.Parse(strSplit[1]));
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Splits on each later occurrence of separator. For 'a&lt;&gt;b&lt;&gt;c' it finds index 1,
    /// adds 'a' and moves last to 3; it then finds index 4 and adds 'b', and finally adds the tail
    /// 'c'.
    /// </summary>
    string[] UserStringSplit(string org, string separator)
    {
        int index = 0;
        int last = 0;
        List<string> resultString = new List<string>();
        index = org.IndexOf(separator, last);
        do
        {
            if (index > 0)
            {
                resultString.Add(org.Substring(last, index - last));
                last = index + separator.Length;
            }
            index = org.IndexOf(separator, last);
        } while (index > 0);
        if (last < org.Length)
        {
            resultString.Add(org.Substring(last));
        }
        return resultString.ToArray();
    }

    void CheckServerCfg()
    {
        if (!Directory.Exists(XTAppPath.AssetbundleLocal))
        {
            Directory.CreateDirectory(XTAppPath.AssetbundleLocal);
        }

        if (!Directory.Exists(XTAppPath.LogPath))
        {
            Directory.CreateDirectory(XTAppPath.LogPath);
        }

        if (!Directory.Exists(XTAppPath.ConfigPath))
        {
            Directory.CreateDirectory(XTAppPath.ConfigPath);
        }

        // Only when no such file exists, writes a default tab-separated file in UTF-16 with a
        // header row, a description row, one entry and a blank line.
        if (!File.Exists(XTAppPath.ConfigPath + "ServerListCfg.txt"))
        {
            StreamWriter sw = new StreamWriter(XTAppPath.ConfigPath + "ServerListCfg.txt", false, System.Text.Encoding.Unicode);
            sw.WriteLine("Id\tIp\tPort\tDes");
            sw.WriteLine("//\t\t\t显示描述");
            sw.WriteLine(m_ftpItem);
            sw.WriteLine(string.Empty);
            sw.Close();
        }
    }
        
    public IEnumerator UpdateRes()
    {
        Debug.Log("Start Update");
        m_ftp.StratDownLoad(m_ftpFileName, true ,false);
        // Yields once per frame until the download finishes.
        while (!m_ftp.isDone)
        {
            yield return 1;
        }

        if (!String.IsNullOrEmpty(m_ftp.error))
        {
            m_ftp.Dispose();
            XTFile.Instance.Log("UpdateRes " + m_ftpFileName + " Failed by " + m_ftp.error);
            // On failure the error is logged, the connection state becomes EM_Error, and the Start
            // scene is never loaded.
            CTMsgProc.Instance.m_emConnState = ITMsgProc.EM_CONNSTATE.EM_Error;
            yield break;
        }

        m_ftp.Dispose();
        string serverlistFile =  XTAppPath.ConfigPath + m_ftpFileName;
        FileStream fs = new FileStream(serverlistFile, FileMode.Open);

        StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
        // gameAD is cleared before parsing because AD lines append to it.
        GameDef.gameAD = string.Empty;
        string line = sr.ReadLine();
        while (line != null)
        {
            AnalysisFile(line);
            line = sr.ReadLine();
        }

        Application.LoadLevelAsync("Start");
    }

    void Update()
    {
        LoadManager.Instance.Update();
    }
    void OnApplicationQuit()
    {
        LoadManager.Destroy();
    }
}
