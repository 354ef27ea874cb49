/*
 * Singleton cache of guild raid positions keyed by raid ID, updated from network messages by
 * Refresh. Each update is written into the same CRaid instance, so objects returned earlier by
 * GetRaid or GetAllRaid reflect later refreshes. Registered listeners receive the raid ID after
 * each update.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRaid
{
    public int ID;

    public int GuildID;

    public int RaidDesID;

    public int Kill;

    public int RollCount;

    public bool PickPro;
}

public class CGuildRaid
{
    public delegate void ChangeRaid(int raidID);
    ChangeRaid changeRaid;
    private Dictionary<int, CRaid> m_dicGuildRaid = new Dictionary<int, CRaid>();


    private CGuildRaid()
	{
	}
	
    static CGuildRaid m_Instance = null;
    public static CGuildRaid Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new CGuildRaid();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy() 
	{
		m_Instance = null;
	}


    public void ClearUp()
    {
        m_dicGuildRaid.Clear();
    }

    /// <summary>
    /// 刷新阵地数据
    /// </summary>
    /// <param name="msg"></param>
    public void Refresh(CTMsg msg)
    {
        int raid = msg.GetInt("RaidID");
        // A raid ID of zero or below is ignored entirely: nothing is stored and no listener runs.
        if (raid <= 0)return;
        int guildId = msg.GetInt("GuildID");
        int RaidDesId = msg.GetInt("RaidDesID");
        int kill = msg.GetInt("Kill");
        int pickPro = msg.GetInt("PickPro");
        int count = msg.GetInt("RollCount");

        // Existing entries are updated in place rather than replaced.
        if (!m_dicGuildRaid.ContainsKey(raid))
            m_dicGuildRaid.Add(raid,new CRaid());

        m_dicGuildRaid[raid].ID = raid;
        m_dicGuildRaid[raid].GuildID = guildId;
        m_dicGuildRaid[raid].RaidDesID = RaidDesId;
        m_dicGuildRaid[raid].Kill = kill;
        // Any nonzero value counts as true.
        m_dicGuildRaid[raid].PickPro = (pickPro == 0) ? false : true;
        m_dicGuildRaid[raid].RollCount = count;
        
        if (changeRaid != null)
            changeRaid(raid);

        Debug.LogWarning(raid + "  " + guildId + "  " + RaidDesId + "  "+kill +"  " + pickPro+ "  " + count);

    }
    
    /// <summary>
    /// 注册阵地回调
    /// </summary>
    /// <param name="cb"></param>
    public void RegChangeDlg(ChangeRaid cb)
    {
        changeRaid += cb;
    }

    /// <summary>
    /// 反注册阵地回调
    /// </summary>
    /// <param name="cb"></param>
    public void UnRegChangeDlg(ChangeRaid cb)
    {
        changeRaid -= cb;
    }

    /// <summary>
    /// 获取阵地数量
    /// </summary>
    /// <returns></returns>
    public int GetRaidCount()
    {
        return m_dicGuildRaid.Count;
           
    }

    /// <summary>
    /// Null, rather than an empty array, is returned when no raids are cached; array order follows
    /// dictionary enumeration.
    /// </summary>
    public CRaid [] GetAllRaid()
    {
        if (m_dicGuildRaid.Count == 0)
            return null;

        CRaid[] passes = new CRaid[m_dicGuildRaid.Count];
        m_dicGuildRaid.Values.CopyTo(passes, 0);
        return passes;
    }

    /// <summary>
    /// Returns null for an unknown raid ID.
    /// </summary>
    public CRaid GetRaid(int raidID)
    {
        CRaid pass = null;
        m_dicGuildRaid.TryGetValue(raidID, out pass);
        return pass;
    }
}
