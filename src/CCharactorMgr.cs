using System.Collections.Generic;

// Every general by id, shared by the player, the armies and the battle. Synced generals are
// reference counted: DelChar drops one reference and removes the general at the last one.
public class CCharactorMgr
{
    private static CCharactorMgr m_Instance;
    private Dictionary<int, CCharactorBaseData> m_mChar = new Dictionary<int, CCharactorBaseData>();

    public static CCharactorMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CCharactorMgr();
            }
            return m_Instance;
        }
    }

    public CCharactorBaseData GetChar(int nID)
    {
        CCharactorBaseData pChar;
        m_mChar.TryGetValue(nID, out pChar);
        return pChar;
    }

    // 同ID的旧数据被替换(战斗前重建的怪物)
    public void AddChar(CCharactorBaseData pChar)
    {
        m_mChar[pChar.nID] = pChar;
    }

    public void DelChar(int nID)
    {
        CCharactorBaseData pChar = GetChar(nID);
        if (--pChar.nRefCount <= 0)
        {
            m_mChar.Remove(nID);
        }
    }
}
