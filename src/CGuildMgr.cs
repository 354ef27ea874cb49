/*
 * Singleton store for guilds that keeps two separate collections: full CGuild objects by ID, and
 * lighter ST_GuildInfo summaries by ID with an ordered ID list for index access. The two
 * collections are filled independently of each other.
 */
using System.Collections.Generic;

// 工会管理器
public class CGuildMgr
{
    // 对应工会信息的类
    public class ST_GuildInfo
    {
        public int nGuildID;
        public int nLev;
        public string strName;
        public string strApplyInfo;
        public int nRank;
        public int nIntegral;
        public int nCurPoint;
        public int nAllPoint;
        public int nHostile;
        public int nIconID;
    }

    protected List<int> m_listGuildID = new List<int>();
    protected Dictionary<int, ST_GuildInfo> m_mGuildInfo = new Dictionary<int, ST_GuildInfo>();
    protected Dictionary<int, CGuild> m_mGuild = new Dictionary<int, CGuild>();

    public CGuildMgr()
    {
    }

    private static CGuildMgr m_Instance = null;
    public static CGuildMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CGuildMgr();
            }
            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate ID, so a guild must be removed before the same ID is
    /// added again.
    /// </summary>
    public void AddGuild(CGuild guild)
    {
        m_mGuild.Add(guild.ID, guild);
    }

    public CGuild GetGuild(int nID)
    {
        CGuild guild = null;
        if (m_mGuild.TryGetValue(nID, out guild))
        {
            return guild;
        }
        return null;
    }

    public void RemoveGuild(int nID)
    {
        m_mGuild.Remove(nID);
    }

    /// <summary>
    /// Re-adding an existing ID replaces its summary and moves it to the end of the order. For
    /// example, with IDs [5, 7, 9], adding 7 again gives [5, 9, 7].
    /// </summary>
    public void AddGuildInfo(CGuildMgr.ST_GuildInfo guildInfo)
    {
        CGuildMgr.ST_GuildInfo guildFind = new ST_GuildInfo();
        if (!m_mGuildInfo.TryGetValue(guildInfo.nGuildID, out guildFind))
        {
            m_mGuildInfo.Add(guildInfo.nGuildID, guildInfo);
            m_listGuildID.Add(guildInfo.nGuildID);
        }
        else
        {
            RemoveGuildInfo(guildInfo.nGuildID);
            m_mGuildInfo.Add(guildInfo.nGuildID, guildInfo);
            m_listGuildID.Add(guildInfo.nGuildID);
        }
    }

    public CGuildMgr.ST_GuildInfo GetGuildInfo(int nGuildID)
    {
        CGuildMgr.ST_GuildInfo guildFind = null;
        if (m_mGuildInfo.TryGetValue(nGuildID, out guildFind))
        {
            return guildFind;
        }
        return null;
    }

    public void RemoveGuildInfo(int nGuildID)
    {
        m_mGuildInfo.Remove(nGuildID);
        m_listGuildID.Remove(nGuildID);
    }
    
    public int GetGuildInfoCount()
    {
        return m_mGuildInfo.Count;
    }

    /// <summary>
    /// The index follows the ordered ID list, and an out-of-range value makes the List indexer
    /// throw.
    /// </summary>
    public CGuildMgr.ST_GuildInfo GetGuildInfoByIndx(int nIndx)
    {
        return GetGuildInfo(m_listGuildID[nIndx]);
    }
}
