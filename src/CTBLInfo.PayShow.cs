/*
 * Stores pay-display rows keyed by Id, each with a type, price, icon, gold amount and multiplier.
 * The loader sets the emPayShow flag when done. GetPayShow returns null for unknown IDs, and
 * GetPayShowCount gives the number of stored rows.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class CPayShow
    {
        public int nID;
        public int nType;
        public int nPay;
        public string strIcon;
        public int nGold;
        public float fMulti;
    }

    private Dictionary<int, CPayShow> m_mPayShow = new Dictionary<int, CPayShow>();

    private void LoadPayShowByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CPayShow payShow = new CPayShow();
            // The key column is "Id" here, where most tables in this class use "ID".
            loader.GetIntByName("Id", out payShow.nID);
            loader.GetIntByName("Type", out payShow.nType);
            loader.GetIntByName("Pay", out payShow.nPay);
            loader.GetStringByName("Icon", out payShow.strIcon);
            loader.GetIntByName("Gold", out payShow.nGold);
            loader.GetFloatByName("Multi", out payShow.fMulti);
            m_mPayShow.Add(payShow.nID, payShow);
        }
        m_bInited[(int)emFileUse.emPayShow] = true;
    }

    public CPayShow GetPayShow(int nID)
    {
        CPayShow payShow;
        if (m_mPayShow.TryGetValue(nID, out payShow))
            return payShow;
        return null;
    }

    /// <summary>
    /// Stays 0 until the table is loaded.
    /// </summary>
    public int GetPayShowCount()
    {
        return m_mPayShow.Count;
    }
}
