/*
 * Holds PvP ranking rewards in file order; each row gives currency amounts for an inclusive range
 * of ranks. GetPVPRankRewardInfoByRank returns the first row that covers a rank, or null when none
 * does.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_PVPRankReward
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

    private List<ST_PVPRankReward> m_listPVPRankReward = new List<ST_PVPRankReward>();

    private void LoadPVPRankRewardByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PVPRankReward reward = new ST_PVPRankReward();
            loader.GetIntByName("ID", out reward.nID);
            loader.GetIntByName("MinRank", out reward.nMinRank);
            loader.GetIntByName("MaxRank", out reward.nMaxRank);
            loader.GetIntByName("Gold", out reward.nGold);
            loader.GetIntByName("Money", out reward.nMoney);
            loader.GetIntByName("Soul", out reward.nSoul);
            loader.GetIntByName("PVPPoint", out reward.nPVPPoint);
            loader.GetStringByName("Des", out reward.szDes);
            // The list keeps file order, which decides the result if two ranges overlap.
            m_listPVPRankReward.Add(reward);
        }
    }

    public ST_PVPRankReward GetPVPRankRewardInfoByRank(int nRank)
    {
        foreach (ST_PVPRankReward reward in m_listPVPRankReward)
        {
            // Example with rows 1-3 and 4-20: rank 4 gets the second row, and a rank below every
            // MinRank gets null.
            if (nRank >= reward.nMinRank && nRank <= reward.nMaxRank)
                return reward;
        }
        return null;
    }
}
