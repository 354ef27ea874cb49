/*
 * Singleton cache of guild raid drops, keyed first by raid ID and then by drop ID, fed by Refresh
 * from network messages. Each Refresh creates any missing entries, overwrites the item fields,
 * recomputes the current player's roll rank and then passes the stored item to registered
 * listeners. ClearUp empties everything, and the getters read the cache without changing it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGuildDropItem
{
    public class DropItem
    {
        public int m_nDropID;
        public int m_nItemID;
        public int m_nItemNum;
        public int m_nGroup;
        /// <summary>
        /// The current player's 1-based position in the message's roll list, or -1 when the player
        /// is absent.
        /// </summary>
        public int m_nRollRank;
        /// <summary>
        /// Roll value of the first roll entry from the latest Refresh that had any entries.
        /// </summary>
        public int MaxRoll;

        public DropItem()
        {
        }

        public void SetDropItem(int id, int num, int group)
        {
            m_nItemID = id;
            m_nItemNum = num;
            m_nGroup = group;
        }
    }

    public delegate void ChangeDropItem(int raidID, int dropID, DropItem item);
    ChangeDropItem change;

    private Dictionary<int, Dictionary<int, DropItem>> m_dicGuildDropItem = new Dictionary<int, Dictionary<int, DropItem>>();

	private CGuildDropItem()
	{
	}
	
	static CGuildDropItem m_Instance = null;
	
	public static CGuildDropItem Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new CGuildDropItem();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy() 
	{
		m_Instance = null;
	}

    /// <summary>
    /// 清除数据
    /// </summary>
    public void ClearUp()
    {
        // Inner dictionaries are cleared as well as dropped, so a caller still holding one sees it
        // empty.
        foreach (Dictionary<int, DropItem> data in m_dicGuildDropItem.Values)
            data.Clear();
        m_dicGuildDropItem.Clear();
    }

    /// <summary>
    /// 刷新公会物品基础数据
    /// </summary>
    /// <param name="msg"></param>
    public void Refresh(CTMsg msg)
    {
        int raid = msg.GetInt("RaidID");

        int drop = msg.GetInt("DropID");


        // Raid and drop entries are created on first sight, so the lookup below always finds an
        // item to update in place.
        if (!m_dicGuildDropItem.ContainsKey(raid))
            m_dicGuildDropItem.Add(raid, new Dictionary<int, DropItem>());

        if (!m_dicGuildDropItem[raid].ContainsKey(drop))
            m_dicGuildDropItem[raid].Add(drop, new DropItem());

        DropItem item = null;
        m_dicGuildDropItem[raid].TryGetValue(drop, out item);


        item.m_nDropID = drop;

        item.SetDropItem(msg.GetInt("ItemID"), msg.GetInt("ItemNum"), msg.GetInt("Group"));

        // The rank is reset on every refresh so a player missing from the new list loses any old
        // rank. For example, if Player[0] is another player and Player[1] is the current player,
        // the rank becomes 2.
        item.m_nRollRank = -1;
        int rollCount = msg.GetInt("RollCount");
        for (int i = 0; i < rollCount; i++)
        {
            int nTemp = msg.GetInt("Player[" + i + "]");
            int nRollTemp = msg.GetInt("Roll[" + i + "]");
            if (i == 0)
            {
                // With a RollCount of 0 this line is never reached, and MaxRoll keeps its previous
                // value.
                item.MaxRoll = nRollTemp;
            }
            if (nTemp == CPlayer.Instance.GetID())
            {
                item.m_nRollRank = i + 1;
            }

        }

        if (change != null)
            change(raid, drop, m_dicGuildDropItem[raid][drop]);

        Debug.LogWarning("RaidID:"+raid+" DropID:"+drop + " itemID:" + msg.GetInt("ItemID") + " ItemNum:" + msg.GetInt("ItemNum") + " Group:" + msg.GetInt("Group"));

    }

  
    /// <summary>
    /// 注册数据改变回调
    /// </summary>
    /// <param name="cb"></param>
    public void RegChangeDropItem(ChangeDropItem cb)
    {
        change += cb;
    }

    /// <summary>
    /// 反注册数据改变回调
    /// </summary>
    /// <param name="cb"></param>
    public void UnregChangeDropItem(ChangeDropItem cb)
    {
        change -= cb;
    }

    /// <summary>
    /// 获取具体的一件物品
    /// </summary>
    /// <param name="raidID"></param>
    /// <param name="dropID"></param>
    /// <returns></returns>
    public DropItem GetRaidDropItem(int raidID , int dropID)
    {
        DropItem item = null;
        if (!m_dicGuildDropItem.ContainsKey(raidID))
            return null;

        m_dicGuildDropItem[raidID].TryGetValue(dropID, out item);

        return item;
    }

    /// <summary>
    /// 获取相应副本的物品
    /// </summary>
    /// <param name="raidID"></param>
    /// <returns></returns>
    public DropItem[] GetRaidDrop(int raidID)
    {
        // Null, not an empty array, is returned for an unknown raid or one with no drops; array
        // order follows dictionary enumeration.
        if (!m_dicGuildDropItem.ContainsKey(raidID))
            return null;
        if (m_dicGuildDropItem[raidID].Count == 0)
            return null;

        DropItem[] drops = new DropItem[m_dicGuildDropItem[raidID].Count];
        m_dicGuildDropItem[raidID].Values.CopyTo(drops, 0);
        return drops;
    }
}
