/*
 * Loads a cost ladder of inclusive count ranges, kept in file order. GetRichCostByTimes returns
 * the cost of the first range that contains a count, or 0 when no range does.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_RichOfGold
    {
        public int nMinRank;                            //最小次数id

        public int nMaxRank;                            //最大次数id

        public int nRichCost;                           //金钱
    }

    private List<ST_RichOfGold> m_vRickOfGold = new List<ST_RichOfGold>();

    public void LoadRichOfGold(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_RichOfGold rich = new ST_RichOfGold();
            loader.GetIntByName("MinRank", out rich.nMinRank);
            loader.GetIntByName("MaxRank", out rich.nMaxRank);
            loader.GetIntByName("richcost", out rich.nRichCost);
            m_vRickOfGold.Add(rich);
        }
    }

    public int GetRichCostByTimes(int nTimes)
    {
        int nCost = 0;
        foreach (ST_RichOfGold rich in m_vRickOfGold)
        {
            // Example with rows 1-5 costing 10 and 6-10 costing 20: nTimes 6 gives 20, and nTimes
            // 11 gives 0.
            if (nTimes >= rich.nMinRank && nTimes <= rich.nMaxRank)
            {
                nCost = rich.nRichCost;
                break;
            }
        }
        return nCost;
    }
}
