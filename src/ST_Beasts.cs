/*
 * Loads beast entries keyed by ID, each with move and idle animation names, a display name and a
 * resource path. GetBeasts returns one entry or null. GetAllBeast copies every entry into a new
 * array.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_Beasts
    {
        public int nID;
        public string szMoveAnimation;
        public string szIdleAnimation;
        public string szName;
        public string szPath;
    }

    private Dictionary<int, ST_Beasts> m_dicBeast = new Dictionary<int, ST_Beasts>();

    private void LoadBeasts(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_Beasts beast = new ST_Beasts();
            loader.GetIntByName("ID", out beast.nID);
            loader.GetStringByName("Move", out beast.szMoveAnimation);
            loader.GetStringByName("Idle", out beast.szIdleAnimation);
            loader.GetStringByName("Name", out beast.szName);
            loader.GetStringByName("Path", out beast.szPath);
            // Add throws on a repeated ID.
            m_dicBeast.Add(beast.nID, beast);
        }
    }

    public ST_Beasts GetBeasts(int id)
    {
        ST_Beasts beast = null;
        m_dicBeast.TryGetValue(id, out beast);
        return beast;
    }

    /// <summary>
    /// The array is new on each call, but the ST_Beasts objects in it are shared with the table.
    /// </summary>
    public ST_Beasts[] GetAllBeast()
    {
        ST_Beasts[] arrBeasts = new ST_Beasts[m_dicBeast.Count];
        int nIndex = 0;
        foreach (ST_Beasts beast in m_dicBeast.Values)
        {
            arrBeasts[nIndex++] = beast;
        }
        return arrBeasts;
    }
}
