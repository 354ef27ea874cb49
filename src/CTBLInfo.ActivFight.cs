/*
 * Loads the activity-fight table into a dictionary keyed by ID and answers lookups from it. The
 * loader walks every row and copies the scalar columns into a new CActivFight. It expands the
 * '|'-separated Reward cell into integers, then sets the emActivFight slot of m_bInited.
 * GetActivFightInfo returns null for an ID that has no row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class CActivFight
    {
        public int nID;
        public int nType;
        public int nCostStamina;
        public int nLimitLevel;
        /// <summary>
        /// Starts as an empty list, so a row with an empty Reward cell still yields a list that can
        /// be iterated, not null.
        /// </summary>
        public List<int> listReward = new List<int>();
        public int nMonsterTeam;
    }

    private Dictionary<int, CActivFight> m_mActivFight = new Dictionary<int, CActivFight>();

    private void LoadActivFightInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CActivFight fight = new CActivFight();
            loader.GetIntByName("ID", out fight.nID);
            loader.GetIntByName("Type", out fight.nType);
            loader.GetIntByName("CostStamina", out fight.nCostStamina);
            loader.GetIntByName("LimitLevel", out fight.nLimitLevel);

            string strReward = string.Empty;
            loader.GetStringByName("Reward", out strReward);
            if (strReward.Length > 0)
            {
                fight.listReward = new List<int>();
                // Example: "3|7|12" becomes [3, 7, 12]. A doubled or trailing '|' leaves an empty
                // part, which Convert.ToInt32 rejects with a FormatException.
                string[] arrValue = strReward.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    fight.listReward.Add(Convert.ToInt32(arrValue[i]));
            }

            loader.GetIntByName("MonsterTeam", out fight.nMonsterTeam);
            // Dictionary.Add throws on a repeated key, so IDs must be unique within the table.
            m_mActivFight.Add(fight.nID, fight);
        }
        m_bInited[(int)emFileUse.emActivFight] = true;
    }

    public CActivFight GetActivFightInfo(int nID)
    {
        CActivFight fight;
        if (m_mActivFight.TryGetValue(nID, out fight))
            return fight;
        return null;
    }
}
