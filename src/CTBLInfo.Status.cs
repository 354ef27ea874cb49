/*
 * Loads status rows keyed by ID and level, combined into one integer by BuildStatKey. GetStatus
 * rebuilds the same key from its arguments, so the loader and the getter share that formula. The
 * loader sets the emStatus flag when done.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_STATUS
    {
        public int          m_nID;                  // StatusID
        public int          m_nLevel;               // StaslusLevel
        public int          m_nStatusType;          // StatusType
        public string       m_szName;               // Name
        public string       m_szEffectName;         // Effect
        public int          m_nActionTimes;         // ActionTimes
        public int          m_nDistanceRound;       // DistanceRound
        public int          m_nDamageType;          // DamageType
    }

    protected Dictionary<int, ST_STATUS> m_mStatus = new Dictionary<int, ST_STATUS>();

    /// <summary>
    /// Example: ID 12 at level 3 gives 120003. Keys stay distinct only while levels stay within 0
    /// to 9999 and nID * 10000 + nLev fits in an int.
    /// </summary>
    private int BuildStatKey(int nID, int nLev)
    {
        return nID * 10000 + nLev;
    }

    public void LoadStatusByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_STATUS status = new ST_STATUS();
            // The BuffID column supplies the ID part of the key.
            loader.GetIntByName("BuffID", out status.m_nID);
            loader.GetStringByName("Name", out status.m_szName);
            loader.GetStringByName("EffectName", out status.m_szEffectName);
            loader.GetIntByName("StatusType", out status.m_nStatusType);
            loader.GetIntByName("Level", out status.m_nLevel);
            loader.GetIntByName("ActionTimes", out status.m_nActionTimes);
            loader.GetIntByName("DistanceRound", out status.m_nDistanceRound);
            loader.GetIntByName("DamageType", out status.m_nDamageType);
            m_mStatus.Add(BuildStatKey(status.m_nID, status.m_nLevel), status);
        }
        m_bInited[(int)emFileUse.emStatus] = true;
    }

    public ST_STATUS GetStatus(int id, int nLev)
    {
        ST_STATUS status;
        if (m_mStatus.TryGetValue(BuildStatKey(id, nLev), out status))
            return status;
        return null;
    }
}
