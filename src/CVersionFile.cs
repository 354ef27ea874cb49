/*
 * Keeps one lazily created instance that maps asset bundle file names to integer versions.
 * DwonLoad adds one fixed entry and starts an asynchronous load. Its callback, OnXTLoad, copies
 * every entry of the loaded FileVersionMgr into the map and sets State to SUCCESS, or to FAILED
 * when the loaded object is not a FileVersionMgr. GetFileVersion answers 1 for any name not in the
 * map, which includes every name before the load finishes. InitIOSResVersion separately reads a
 * version string from the first row of a table file.
 */
using System;
using System.Collections.Generic;

public class CVersionFile
{
    public enum FileState
    {
        NULL,

        SUCCESS,

        FAILED,
    }

    private static CVersionFile m_Instance;
    public FileState State { get; set; }

    private XTGameObject m_Base;
    /// <summary>
    /// 版本管理一次可以从http获得多个文件版本
    /// </summary>
	public string m_Version = "0.6.003.14884.141015a"; //厚更新包的版本号
     /// <summary>
     /// Dictionary.Add throws ArgumentException on a repeated key. A file name listed twice in the
     /// loaded list, or one matching the entry DwonLoad adds, therefore throws inside OnXTLoad.
     /// </summary>
     private Dictionary<string, int> m_Mgr = new Dictionary<string, int>();
    public String m_nIOSResVersion = "0"; // 从文件读取的资源版本号
    private CVersionFile()
    {
        State = FileState.NULL;
    }

    ~CVersionFile()
    {
        m_Base = null;
    }

    public static CVersionFile Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CVersionFile();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    public int GetFileVersion(string strFileName)
    {
        int Version = 1;
        // TryGetValue sets Version to 0 on a miss, so the fallback of 1 has to be returned
        // explicitly.
        if (m_Mgr.TryGetValue(strFileName, out Version))
        {
            return Version;
        }
        return 1;
    }

    public void OnXTLoad(XTGameObject obj)
    {
        FileVersionMgr Mgr = obj.m_PerfabObj as FileVersionMgr;
        if (Mgr != null)
        {
            foreach (FileVersionMgr.FileVersion _ver in Mgr.m_Version)
            {
                m_Mgr.Add(_ver.m_FileName, _ver.m_Version);
            }

            State = FileState.SUCCESS;
        }
        else
        {
            State = FileState.FAILED;
        }
    }

    public void DwonLoad(int nFileVer)
    {
        // A second call on the same instance throws here because the key is already present, and
        // the load below never starts.
        m_Mgr.Add("Version/XTResVer.assetbundle", nFileVer);
        m_Base = XTResouceLoad.Inst.LoadAsync("Version/AssetBundleList.assetbundle", "AssetBundleList", typeof(FileVersionMgr), new XTGameObject.OnLoad(OnXTLoad));
    }

    // 从文件读取的资源版本号
    public void InitIOSResVersion(String szVersionFilePath)
    {
        CTBLLoader TBLLoaderSteam = new CTBLLoader();
        TBLLoaderSteam.LoadFromFileEx(XTAppPath.StreamFiles + "/" + szVersionFilePath);
        // With no lines the field keeps its earlier value, which is "0" on a fresh instance.
        if (TBLLoaderSteam.GetLineCount() > 0)
        {
            TBLLoaderSteam.GoToLineByIndex(0);
            TBLLoaderSteam.GetStringByName("FileVersion", out m_nIOSResVersion);
        }
    }
}
