/*
 * Loads the raid table through a CTBLLoader into Raid records keyed by ID and returns them by ID.
 * Each row's Status column becomes the Difficulty enum, and its ShowDrop cell becomes a list of
 * integer IDs.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    /// <summary>
    /// Filled from the Status column by a plain cast, so a number outside 0-4 is stored as an
    /// unnamed RaidDiff value.
    /// </summary>
    public enum RaidDiff { Unknow=0,First = 1,Second = 2,Third = 3,Last = 4 };

    public class Raid
    {   
        //副本ID
        public int ID;
        //副本名称
        public string RaidName;
        //副本说明
        public string SRaidName;
        //副本图标
        public int Icon;
        //队列编号
        public int QstIdx;
        //副本人物数量
        public int Kill;
        //副本类型 
        public RaidDiff Difficulty;
        //掉落
        public List<int> Drop;
        //挑战要求
        public int Dare; 
    }

    private Dictionary<int, Raid> m_dicRaid = new Dictionary<int, Raid>();

    private void LoadRaidInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        // Declared outside the loop because an int out argument cannot bind to the enum field
        // directly. Each row overwrites it before the cast.
        int nStatus = 0;
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            Raid raid = new Raid();
            loader.GetIntByName("ID", out raid.ID);
            loader.GetStringByName("RaidName", out raid.RaidName);
            loader.GetStringByName("SRaidName", out raid.SRaidName);
            loader.GetIntByName("Icon", out raid.Icon);
            loader.GetIntByName("QstIdx", out raid.QstIdx);
            loader.GetIntByName("Kill", out raid.Kill);
            loader.GetIntByName("Status", out nStatus);
            raid.Difficulty = (RaidDiff)nStatus;
            loader.GetIntByName("Dare", out raid.Dare);

            string strDrop = string.Empty;
            loader.GetStringByName("ShowDrop", out strDrop);
            // An empty ShowDrop cell gives an empty list.
            string[] arrDrop = strDrop.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (arrDrop != null && arrDrop.Length > 0)
            {
                // The list is created only here, so a row whose cell has no entries keeps Drop
                // null. Example: "3001|3002" gives [3001, 3002].
                raid.Drop = new List<int>();
                foreach (string strItem in arrDrop)
                    raid.Drop.Add(int.Parse(strItem));
            }
            m_dicRaid.Add(raid.ID, raid);
        }
    }

    /// <summary>
    /// Returns null for an unknown raid ID.
    /// </summary>
    public Raid GetRaidInfo(int RaidID)
    {
        Raid raid = null;
        m_dicRaid.TryGetValue(RaidID, out raid);
        return raid;
    }
}
