/*
 * Loads the role level-up table through a CTBLLoader into CRoleLevUp records, one per row, and
 * returns the record for a given player level. The emRoleLevUp entry of the shared m_bInited flags
 * is set once all rows are in.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    /// <summary>
    /// One table row. Each field holds the column of the same name.
    /// </summary>
    public class CRoleLevUp
    {
        public int nId;
        public int nPlayerLev;
        public int nStamina;
        public int nGeneralLev;
        public int nGeneralNum;
        public int nSkillLev;
        public int nSoldierStep;
    }

    /// <summary>
    /// A repeated PlayerLev value makes Dictionary.Add throw, which ends the load before the
    /// emRoleLevUp flag is set.
    /// </summary>
    private Dictionary<int, CRoleLevUp> m_mRoleLevUp = new Dictionary<int, CRoleLevUp>();

    /// <summary>
    /// Keyed by player level, not by the ID column.
    /// </summary>
    private void LoadRoleLevUpInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CRoleLevUp levUp = new CRoleLevUp();
            loader.GetIntByName("ID", out levUp.nId);
            loader.GetIntByName("PlayerLev", out levUp.nPlayerLev);
            loader.GetIntByName("Stamina", out levUp.nStamina);
            loader.GetIntByName("GeneralLev", out levUp.nGeneralLev);
            loader.GetIntByName("GeneralNum", out levUp.nGeneralNum);
            loader.GetIntByName("SkillLev", out levUp.nSkillLev);
            loader.GetIntByName("SoldierStep", out levUp.nSoldierStep);
            m_mRoleLevUp.Add(levUp.nPlayerLev, levUp);
        }
        m_bInited[(int)emFileUse.emRoleLevUp] = true;
    }

    /// <summary>
    /// Returns null when no row carries that player level.
    /// </summary>
    public CRoleLevUp GetRoleLevUpInfo(int nPlayerLev)
    {
        CRoleLevUp levUp;
        if (m_mRoleLevUp.TryGetValue(nPlayerLev, out levUp))
            return levUp;
        return null;
    }
}
