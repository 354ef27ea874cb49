/*
 * Keeps the tiger-activity rows keyed by their "id" column and offers single-row lookup and the
 * row count. The loader sets the emActivTiger flag once every row is stored. getAcitvTiger returns
 * null for an unknown ID.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class CActivTiger
    {
        public int nID;
        public int nObjID;
        public int nWeight;
    }

    private Dictionary<int, CActivTiger> m_mActivTiger = new Dictionary<int, CActivTiger>();

    private void LoadActivTigerInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CActivTiger tiger = new CActivTiger();
            // This table spells its key column "id" in lower case, unlike the "ID" that most other
            // tables here use.
            loader.GetIntByName("id", out tiger.nID);
            loader.GetIntByName("ObjID", out tiger.nObjID);
            loader.GetIntByName("Weight", out tiger.nWeight);
            m_mActivTiger.Add(tiger.nID, tiger);
        }
        m_bInited[(int)emFileUse.emActivTiger] = true;
    }

    public CActivTiger getAcitvTiger(int nID)
    {
        CActivTiger tiger;
        if (m_mActivTiger.TryGetValue(nID, out tiger))
            return tiger;
        return null;
    }

    /// <summary>
    /// Counts the stored rows, so it is 0 until the table has been read.
    /// </summary>
    public int GetActivTigerCount()
    {
        return m_mActivTiger.Count;
    }
}
