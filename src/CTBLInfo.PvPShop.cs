/*
 * Loads PvP shop items keyed by ID, each with an item ID, quantity, price, VIP limit and comment.
 * GetPvPShopItem returns null for unknown IDs.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_PvPShopItem
    {
        public int nID;
        public int nItemID;
        public int nNum;
        public int nPrice;
        public int nVipLimit;
        public string szComment;
        /// <summary>
        /// LoadPvPShopItems does not read this field, so it is 0 for every loaded item.
        /// </summary>
        public int nIsPurchased; //该字段表明物品是否已购买过，0否1是
    }

    private Dictionary<int, ST_PvPShopItem> m_dicPvPShopItems = new Dictionary<int, ST_PvPShopItem>();

    private void LoadPvPShopItems(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PvPShopItem item = new ST_PvPShopItem();
            loader.GetIntByName("ID", out item.nID);
            loader.GetIntByName("ItemID", out item.nItemID);
            loader.GetIntByName("Num", out item.nNum);
            loader.GetIntByName("Price", out item.nPrice);
            loader.GetIntByName("vipLimit", out item.nVipLimit);
            loader.GetStringByName("Comment", out item.szComment);
            // Add throws on a repeated ID.
            m_dicPvPShopItems.Add(item.nID, item);
        }
    }

    public ST_PvPShopItem GetPvPShopItem(int id)
    {
        ST_PvPShopItem item = null;
        m_dicPvPShopItems.TryGetValue(id, out item);
        return item;
    }
}
