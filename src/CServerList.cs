/*
 * Registry of named server addresses, created lazily as a singleton and dropped by Destroy. Names
 * are unique keys; lookup is by name or by position in the dictionary's enumeration.
 */
using System;
using System.Collections.Generic;

public class CServerList
{
    private Dictionary<string, ServerAddr> m_ServerList = new Dictionary<string, ServerAddr>();

    private CServerList()
    {
    }

    private static CServerList m_Instance = null;

    public static CServerList Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CServerList();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Does nothing; entries stay until Destroy drops the instance.
    /// </summary>
    public void ClearUp()
    {

    }

    ////////////////////////////////////////////
    //public member define
    public class ServerAddr
    {
        public ServerAddr() { }

        public string ServerName;
        public string ServerIP;
        public int ServerPort;
    }

    /// <summary>
    /// 添加服务器地址
    /// </summary>
    /// <param name="name">服务器名字</param>
    /// <param name="ip">服务器IP</param>
    /// <param name="port">服务器端口</param>
    public void AddServerAddr(string name, string ip, int port)
    {
        // The first address added for a name is kept; a later call with the same name is ignored
        // without logging.
        if (!m_ServerList.ContainsKey(name))
        {
            ServerAddr addr = new ServerAddr();
            addr.ServerName = name;
            addr.ServerIP = ip;
            addr.ServerPort = port;
            UnityEngine.Debug.LogWarning(name + " : " + ip + ":" + port);
            XTFile.Instance.Log(name + " : " + ip + ":" + port);
            m_ServerList.Add(name, addr);
        }
    }

    /// <summary>
    /// 通过服务器名字查服务器地址
    /// </summary>
    public ServerAddr GetServerInfoByName(string name)
    {
        ServerAddr addr = null;
        // Null when the name is not registered.
        m_ServerList.TryGetValue(name, out addr);
        return addr;
    }

    /// <summary>
    /// 通过服务器索引查服务器地址
    /// </summary>
    public ServerAddr GetServerInfoByIdx(int idx)
    {
        // Walks the entries to the idx-th one in enumeration order, returning null when idx is
        // negative or no entry is reached.
        if(idx < 0 || idx > m_ServerList.Count)
        {
            return null;
        }

        int i = 0;
        foreach(KeyValuePair<string, ServerAddr> item in m_ServerList)
        {
            if(i++ == idx)
            {
                return item.Value;
            }
        }

        return null;
    }

    public int GetServerCount()
    {
        return m_ServerList.Count;
    }
}
