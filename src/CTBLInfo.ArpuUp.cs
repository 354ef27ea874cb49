/*
 * Loads two small tables keyed by ID: ArpuUp reward entries and ArpuUp cost steps. Each loader
 * walks every row and adds one object per row; neither loader sets an m_bInited flag. The getters
 * use TryGetValue and return null for an unknown ID.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    /// <summary>
    /// Values come from casting the integer Type column, so 0 to 4 map to these members in
    /// declaration order.
    /// </summary>
    public enum emArpuRewardType
    {
        emArpuRewardType_Null,
        emArpuRewardType_BagObj,
        emArpuRewardType_Exp,
        emArpuRewardType_Money,
        emArpuRewardType_Rice,
    }

    public class ST_ArpuUpRewardInfo
    {
        public int nId;
        public int nBagID;
        public emArpuRewardType nType;
        public int nDetail;
        public int nRate;
    }

    public class ST_ArpuUpCost
    {
        public int nID;
        public int nCost;
    }

    private Dictionary<int, ST_ArpuUpRewardInfo> m_mapArpuUpReward = new Dictionary<int, ST_ArpuUpRewardInfo>();
    private Dictionary<int, ST_ArpuUpCost> m_mapArpuUpCost = new Dictionary<int, ST_ArpuUpCost>();

    public void LoadArpuUpRewardInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_ArpuUpRewardInfo info = new ST_ArpuUpRewardInfo();
            loader.GetIntByName("ID", out info.nId);
            loader.GetIntByName("BagID", out info.nBagID);
            int nType;
            loader.GetIntByName("Type", out nType);
            // The cast has no range check, so a number outside 0 to 4 is kept as an unnamed enum
            // value.
            info.nType = (emArpuRewardType)nType;
            loader.GetIntByName("Detail", out info.nDetail);
            loader.GetIntByName("Rate", out info.nRate);
            // Dictionary.Add throws if an ID repeats.
            m_mapArpuUpReward.Add(info.nId, info);
        }
    }

    public void LoadArpuUpCost(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_ArpuUpCost cost = new ST_ArpuUpCost();
            loader.GetIntByName("ID", out cost.nID);
            loader.GetIntByName("Cost", out cost.nCost);
            m_mapArpuUpCost.Add(cost.nID, cost);
        }
    }

    /// <summary>
    /// On a miss TryGetValue leaves info null, and null is what the method returns.
    /// </summary>
    public ST_ArpuUpRewardInfo GetArpuUpRewardInfo(int nID)
    {
        ST_ArpuUpRewardInfo info = null;
        m_mapArpuUpReward.TryGetValue(nID, out info);
        return info;
    }

    public ST_ArpuUpCost GetArpuUpCost(int nID)
    {
        ST_ArpuUpCost cost = null;
        m_mapArpuUpCost.TryGetValue(nID, out cost);
        return cost;
    }
}
