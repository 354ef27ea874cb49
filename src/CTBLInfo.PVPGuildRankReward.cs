/*
 * Keeps guild PvP ranking rewards as a list in file order, each row covering an inclusive rank
 * range. GetPVPGuildRankRewardInfoByRank scans the list and returns the first row whose range
 * contains the rank, or null.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_PVPGuildRankReward
    {
        public int nID;
        public int nMinRank;
        public int nMaxRank;
        public int nGold;
        public int nMoney;
        public int nSoul;
        public int nPVPPoint;
        public string szDes;
    }

    private List<ST_PVPGuildRankReward> m_listPVPGuildRankReward = new List<ST_PVPGuildRankReward>();

    private void LoadPVPGuildRankRewardByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PVPGuildRankReward reward = new ST_PVPGuildRankReward();
            loader.GetIntByName("ID", out reward.nID);
            loader.GetIntByName("MinRank", out reward.nMinRank);
            loader.GetIntByName("MaxRank", out reward.nMaxRank);
            loader.GetIntByName("Gold", out reward.nGold);
            loader.GetIntByName("Money", out reward.nMoney);
            loader.GetIntByName("Soul", out reward.nSoul);
            loader.GetIntByName("PVPPoint", out reward.nPVPPoint);
            loader.GetStringByName("Des", out reward.szDes);
            // Stored in a list, not by ID, so row order decides which reward wins when ranges
            // overlap.
            m_listPVPGuildRankReward.Add(reward);
        }
    }

    public ST_PVPGuildRankReward GetPVPGuildRankRewardInfoByRank(int nRank)
    {
        foreach (ST_PVPGuildRankReward reward in m_listPVPGuildRankReward)
        {
            // Both ends are inclusive. Example with rows 1-1, 2-10 and 11-50: rank 10 matches the
            // second row, and rank 51 returns null.
            if (nRank >= reward.nMinRank && nRank <= reward.nMaxRank)
                return reward;
        }
        return null;
    }
}
