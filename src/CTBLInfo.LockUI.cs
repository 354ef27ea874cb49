/*
 * Maps lock IDs to the quest ID and level read from the same row, keyed by the table's ID column.
 * The ID itself is not kept inside ST_LockUIInfo. GetLockInfoByID returns null for unknown IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{


    public class ST_LockUIInfo
    {
        public int nQuestId;

        public int nLev;
    }

    private Dictionary<int, ST_LockUIInfo> m_LockUIInfo = new Dictionary<int, ST_LockUIInfo>();

    public void LoadLockUIInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_LockUIInfo info = new ST_LockUIInfo();
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            loader.GetIntByName("QuestID", out info.nQuestId);
            loader.GetIntByName("Lev", out info.nLev);
            // Add throws if an ID repeats.
            m_LockUIInfo.Add(nID, info);
        }
    }

    public ST_LockUIInfo GetLockInfoByID(int nID)
    {
        ST_LockUIInfo info = null;
        m_LockUIInfo.TryGetValue(nID, out info);
        return info;
    }
}
