using System;
using System.IO;

// Files of the player's own folders: the log under XTAppPath.LogPath and config files read
// whole into memory. Log may be called from worker threads.
public class XTFile
{
    private static XTFile m_Instance;
    private readonly object m_lock = new object();

    public static XTFile Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new XTFile();
            }
            return m_Instance;
        }
    }

    public void Log(string strLog)
    {
        lock (m_lock)
        {
            Directory.CreateDirectory(XTAppPath.LogPath);
            File.AppendAllText(XTAppPath.LogPath + "log.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + strLog + Environment.NewLine);
        }
    }

    // 不存在的文件返回null; GetBuffer可用
    public MemoryStream ReadCfgFile(string strFileName)
    {
        if (!File.Exists(strFileName))
        {
            return null;
        }
        byte[] buf = File.ReadAllBytes(strFileName);
        return new MemoryStream(buf, 0, buf.Length, false, true);
    }
}
