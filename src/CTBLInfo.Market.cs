/*
 * Keeps the spirit-market goods as a list in file order, recording each row's line number as its
 * index. GetMarketDataSpiritList exposes the list itself, and GetMarketDataSpiritTBID returns one
 * entry by position.
 */
using System.Collections.Generic;
public partial class CTBLInfo
{
    public class CargoData
    {
        public int m_nIndex;
        public int m_nTBID;
        public int m_nPrice;
    }

    protected List<CargoData> m_listMarketDataSpirit = new List<CargoData>();

    private void LoadMarket(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            CargoData cargo = new CargoData();
            loader.GoToLineByIndex(nLine);
            // The index is the row position, so it matches the list position that
            // GetMarketDataSpiritTBID uses.
            cargo.m_nIndex = nLine;
            loader.GetIntByName("TBID", out cargo.m_nTBID);
            loader.GetIntByName("Price", out cargo.m_nPrice);
            m_listMarketDataSpirit.Add(cargo);
        }
    }

    public List<CargoData> GetMarketDataSpiritList()
    {
        return m_listMarketDataSpirit;
    }

    /// <summary>
    /// Returns the whole CargoData, not only the TBID. Returns null for an index outside 0 to Count
    /// - 1.
    /// </summary>
    public CargoData GetMarketDataSpiritTBID(int nIndex)
    {
        if (nIndex >= 0 && nIndex < m_listMarketDataSpirit.Count)
            return m_listMarketDataSpirit[nIndex];
        return null;
    }
}
