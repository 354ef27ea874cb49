/*
 * Loads per-level player data keyed by the Lev column. GetPlayerLevelInfoByLev returns null for a
 * level that has no row.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_PlayerLevel
    {
        public int nHeroNum;		//power for general rank number
        public int nHeroLev;		//power for general level
        public int nMorale;
    }

    private Dictionary<int, ST_PlayerLevel> m_mPlayerLevel = new Dictionary<int, ST_PlayerLevel>();

    public void LoadPlayerLevel(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PlayerLevel level = new ST_PlayerLevel();
            int nLev = 0;
            // The level serves only as the key and is not stored in ST_PlayerLevel.
            loader.GetIntByName("Lev", out nLev);
            loader.GetIntByName("HeroNum", out level.nHeroNum);
            loader.GetIntByName("HeroLev", out level.nHeroLev);
            loader.GetIntByName("Morale", out level.nMorale);
            // Add throws if a level repeats.
            m_mPlayerLevel.Add(nLev, level);
        }
    }

    public ST_PlayerLevel GetPlayerLevelInfoByLev(int nLev)
    {
        ST_PlayerLevel level = null;
        if (m_mPlayerLevel.TryGetValue(nLev, out level))
            return level;
        return null;
    }
}
