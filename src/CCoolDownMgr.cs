/*
 * Builds one CCoolDown for each row of the CoolDown table and hands them out by table id; Load
 * must run before Get can find anything.
 */
using System.Collections.Generic;

// The cooldowns of the CoolDown table (columns ID and Interval, in seconds), by table id.
public class CCoolDownMgr
{
    private static CCoolDownMgr m_Inst;
    private Dictionary<int, CCoolDown> m_mCoolDown = new Dictionary<int, CCoolDown>();

    public static CCoolDownMgr Inst
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new CCoolDownMgr();
            }
            return m_Inst;
        }
    }

    public void Load(CTBLLoader loader, int nFileIndex = 0)
    {
        for (int i = 0; i < loader.GetLineCount(); i++)
        {
            loader.GoToLineByIndex(i);
            int nID;
            int nInterval;
            loader.GetIntByName("ID", out nID);
            loader.GetIntByName("Interval", out nInterval);
            // A later row with the same ID replaces the earlier one, and a cell that does not
            // parse gives 0.
            m_mCoolDown[nID] = new CCoolDown(nID, nInterval);
        }
    }

    public CCoolDown Get(int nTBLID)
    {
        CCoolDown cd;
        // An unknown id gives null.
        m_mCoolDown.TryGetValue(nTBLID, out cd);
        return cd;
    }
}
