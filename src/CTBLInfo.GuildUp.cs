/*
 * Loads the guild level-up table through a CTBLLoader into CGuildUpInfo records, one per row, and
 * looks them up by guild level. Plain columns are read as ints. Each of the three reward cells is
 * parsed from "item-num" pairs into a dictionary indexed by position. Once every row is in, the
 * emGuildUp entry of the shared m_bInited flags is set, so callers can tell whether the table is
 * loaded before asking getGuildUpInfo.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    /// <summary>
    /// One row of the table. Each int field mirrors the column of the same name, and LeaderNum is
    /// read after the reward cells.
    /// </summary>
    public class CGuildUpInfo
    {
        public int nID;
        public int nLev;
        public int nExp;
        public int nNum;
        public int nReward;
        public int nPve;
        public int nPvp;
        public int nHelp;
        public int nLeaderNum;
        /// <summary>
        /// Each reward map is keyed by position in its cell.
        /// </summary>
        public Dictionary<int, ST_AllianceReward> dicReward01 = new Dictionary<int, ST_AllianceReward>();
        public Dictionary<int, ST_AllianceReward> dicReward02 = new Dictionary<int, ST_AllianceReward>();
        public Dictionary<int, ST_AllianceReward> dicReward03 = new Dictionary<int, ST_AllianceReward>();
    }

    /// <summary>
    /// One reward entry: an item table ID and how many of that item.
    /// </summary>
    public class ST_AllianceReward
    {
        public int nItemID;
        public int nNum;
    }

    /// <summary>
    /// Keyed by the Lev column. Two rows with the same level make Dictionary.Add throw, which ends
    /// the load before the emGuildUp flag is set.
    /// </summary>
    private Dictionary<int, CGuildUpInfo> m_mGuildUpInfo = new Dictionary<int, CGuildUpInfo>();

    private void LoadGuildUpInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CGuildUpInfo guildUp = new CGuildUpInfo();
            loader.GetIntByName("id", out guildUp.nID);
            loader.GetIntByName("Lev", out guildUp.nLev);
            loader.GetIntByName("Exp", out guildUp.nExp);
            loader.GetIntByName("Num", out guildUp.nNum);
            loader.GetIntByName("Reward", out guildUp.nReward);
            loader.GetIntByName("Pve", out guildUp.nPve);
            loader.GetIntByName("Pvp", out guildUp.nPvp);
            loader.GetIntByName("Help", out guildUp.nHelp);

            string strReward01 = string.Empty;
            loader.GetStringByName("Reward01", out strReward01);
            // Cell format "item-num|item-num"; an empty cell gives no rewards.
            string[] arrReward01 = strReward01.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrReward01 != null && arrReward01.Length > 0)
            {
                for (int i = 0; i < arrReward01.Length; i++)
                {
                    // Example: "501-10|502-3" gives dicReward01 {0: (501, 10), 1: (502, 3)}. The
                    // key is the index after empty pieces are dropped, so "501-10||502-3" gives
                    // the same keys. A piece without '-' throws on arrPair[1].
                    string[] arrPair = arrReward01[i].Split('-');
                    ST_AllianceReward reward = new ST_AllianceReward();
                    reward.nItemID = int.Parse(arrPair[0]);
                    reward.nNum = int.Parse(arrPair[1]);
                    guildUp.dicReward01.Add(i, reward);
                }
            }

            string strReward02 = string.Empty;
            loader.GetStringByName("Reward02", out strReward02);
            string[] arrReward02 = strReward02.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrReward02 != null && arrReward02.Length > 0)
            {
                for (int i = 0; i < arrReward02.Length; i++)
                {
                    string[] arrPair = arrReward02[i].Split('-');
                    ST_AllianceReward reward = new ST_AllianceReward();
                    reward.nItemID = int.Parse(arrPair[0]);
                    reward.nNum = int.Parse(arrPair[1]);
                    guildUp.dicReward02.Add(i, reward);
                }
            }

            string strReward03 = string.Empty;
            loader.GetStringByName("Reward03", out strReward03);
            string[] arrReward03 = strReward03.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (arrReward03 != null && arrReward03.Length > 0)
            {
                for (int i = 0; i < arrReward03.Length; i++)
                {
                    string[] arrPair = arrReward03[i].Split('-');
                    ST_AllianceReward reward = new ST_AllianceReward();
                    reward.nItemID = int.Parse(arrPair[0]);
                    reward.nNum = int.Parse(arrPair[1]);
                    guildUp.dicReward03.Add(i, reward);
                }
            }

            loader.GetIntByName("LeaderNum", out guildUp.nLeaderNum);
            // Keyed by guild level, not id.
            m_mGuildUpInfo.Add(guildUp.nLev, guildUp);
        }
        // This runs only after the loop ends without an exception, so a partial load leaves the
        // flag false.
        m_bInited[(int)emFileUse.emGuildUp] = true;
    }

    /// <summary>
    /// Takes a guild level, not a row ID, and returns null when no row has that level.
    /// </summary>
    public CGuildUpInfo getGuildUpInfo(int nLev)
    {
        CGuildUpInfo guildUp;
        if (m_mGuildUpInfo.TryGetValue(nLev, out guildUp))
            return guildUp;
        return null;
    }
}
