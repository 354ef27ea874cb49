/*
 * Loads material-source entries keyed by ID. Each entry has a name and two '|'-separated integer
 * lists, RoundID and RoundDifficulty. The loader sets the emItemSrc flag after the last row.
 * GetItemSrcInfo returns null for unknown IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class CItemSrc
    {
        public int nId;
        public string strName;
        /// <summary>
        /// Null when the RoundID cell is empty, unlike the lists in other tables here that start
        /// out empty.
        /// </summary>
        public List<int> listRoundID;
        /// <summary>
        /// Parsed from RoundDifficulty separately from listRoundID, so the two lists can differ in
        /// length.
        /// </summary>
        public List<int> listRoundDifficulty;

    }

    private Dictionary<int, CItemSrc> m_mItemSrc = new Dictionary<int, CItemSrc>();

    private void LoadItemSrcInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CItemSrc itemSrc = new CItemSrc();
            loader.GetIntByName("ID", out itemSrc.nId);
            loader.GetStringByName("Name", out itemSrc.strName);

            string strRoundID = string.Empty;
            loader.GetStringByName("RoundID", out strRoundID);
            if (strRoundID.Length > 0)
            {
                itemSrc.listRoundID = new List<int>();
                // Example: "101|102|205" gives [101, 102, 205]. An empty part from a stray '|'
                // makes Convert.ToInt32 throw.
                string[] arrValue = strRoundID.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    itemSrc.listRoundID.Add(Convert.ToInt32(arrValue[i]));
            }

            string strDifficulty = string.Empty;
            loader.GetStringByName("RoundDifficulty", out strDifficulty);
            if (strDifficulty.Length > 0)
            {
                itemSrc.listRoundDifficulty = new List<int>();
                string[] arrValue = strDifficulty.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    itemSrc.listRoundDifficulty.Add(Convert.ToInt32(arrValue[i]));
            }
            // Add throws on a repeated ID.
            m_mItemSrc.Add(itemSrc.nId, itemSrc);
        }
        m_bInited[(int)emFileUse.emItemSrc] = true;
    }

    public CItemSrc GetItemSrcInfo(int nId)
    {
        CItemSrc itemSrc;
        if (m_mItemSrc.TryGetValue(nId, out itemSrc))
            return itemSrc;
        return null;
    }
}
