/*
 * Loads VIP level rows keyed by VipLev, with the StrengthCount and StrengthCri columns. GetVipInfo
 * returns null for a level that has no row. Init reads this table from the PlayerVipRight file.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_VipInfo
    {
        public int nVipLev;
        public int nStrengthCount;
        public int nStrengthCri;
    }

    private Dictionary<int, ST_VipInfo> m_mVipInfo = new Dictionary<int, ST_VipInfo>();

    public void LoadVipInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_VipInfo info = new ST_VipInfo();
            loader.GetIntByName("VipLev", out info.nVipLev);
            loader.GetIntByName("StrengthCount", out info.nStrengthCount);
            loader.GetIntByName("StrengthCri", out info.nStrengthCri);
            // Add throws if a VIP level repeats.
            m_mVipInfo.Add(info.nVipLev, info);
        }
    }

    public ST_VipInfo GetVipInfo(int nVipLev)
    {
        ST_VipInfo info = null;
        if (m_mVipInfo.TryGetValue(nVipLev, out info))
            return info;
        return null;
    }
}
