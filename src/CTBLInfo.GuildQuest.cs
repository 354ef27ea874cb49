/*
 * Loads guild quests keyed by their id column, which is stored in nType. The Reward cell holds
 * '|'-separated pairs joined by '-'. These are unpacked into a two-column array, with the pair
 * count in nRewardCount. GetGuildQuest returns null for an unknown id.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_GuildQuest
    {
        public int nType;
        public string strDesc;
        public int nRightVar;
        /// <summary>
        /// Row i holds one pair: [i, 0] is the number before '-' and [i, 1] the number after it.
        /// The array stays null when the Reward cell is empty.
        /// </summary>
        public int[,] arryReward;
        public int nRewardCount;
        public int nNeedLev;
    }

    protected Dictionary<int, ST_GuildQuest> m_mGuildQuest = new Dictionary<int, ST_GuildQuest>();

    public void LoadGuildQuest(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_GuildQuest quest = new ST_GuildQuest();
            loader.GetIntByName("id", out quest.nType);
            loader.GetStringByName("Desc", out quest.strDesc);
            loader.GetIntByName("Var", out quest.nRightVar);
            loader.GetIntByName("LockLev", out quest.nNeedLev);

            string strReward = string.Empty;
            loader.GetStringByName("Reward", out strReward);
            if (strReward.Length > 0)
            {
                string[] arrReward = strReward.Split('|');
                // Example: "2001-5|2002-3" gives [[2001, 5], [2002, 3]] and nRewardCount 2.
                quest.arryReward = new int[arrReward.Length, 2];
                quest.nRewardCount = arrReward.Length;
                for (int i = 0; i < arrReward.Length; i++)
                {
                    // Every part needs a '-' with numbers on both sides. A part without one splits
                    // into a single element, and reading arrPair[1] throws.
                    string[] arrPair = arrReward[i].Split('-');
                    quest.arryReward[i, 0] = Convert.ToInt32(arrPair[0]);
                    quest.arryReward[i, 1] = Convert.ToInt32(arrPair[1]);
                }
            }
            m_mGuildQuest.Add(quest.nType, quest);
        }
    }

    public ST_GuildQuest GetGuildQuest(int nType)
    {
        ST_GuildQuest quest = null;
        if (m_mGuildQuest.TryGetValue(nType, out quest))
            return quest;
        return null;
    }
}
