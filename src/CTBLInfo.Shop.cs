/*
 * Loads shop entries keyed by ID: item, quantity, icon, payment type, price, discount, weight and
 * comment. The loader sets the emShopInfo flag when finished. GetShopInfo returns null for unknown
 * IDs.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class CShopInfo
    {
        public int nId;
        public int nItemId;
        public int nNum;
        public string strIcon;
        public int nBuyType;
        public int nPrice;
        public float fDiscount;
        public int nWeight;
        public string strComment;
        /// <summary>
        /// LoadShopInfoByLoader does not fill this field, so it is 0 for every loaded entry.
        /// </summary>
        public int nIsPurchased; //该字段表明物品是否已购买过，0否1是
        public int nVipLimit;
    }

    private Dictionary<int, CShopInfo> m_mShopInfo = new Dictionary<int, CShopInfo>();

    private void LoadShopInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CShopInfo shop = new CShopInfo();
            loader.GetIntByName("ID", out shop.nId);
            loader.GetIntByName("ItemID", out shop.nItemId);
            loader.GetIntByName("Num", out shop.nNum);
            loader.GetStringByName("Icon", out shop.strIcon);
            loader.GetIntByName("BuyType", out shop.nBuyType);
            loader.GetIntByName("Price", out shop.nPrice);
            // Discount is read as a float; the other numeric columns are integers.
            loader.GetFloatByName("Discount", out shop.fDiscount);
            loader.GetIntByName("Weight", out shop.nWeight);
            loader.GetStringByName("Comment", out shop.strComment);
            // Add throws if an ID repeats.
            m_mShopInfo.Add(shop.nId, shop);
        }
        m_bInited[(int)emFileUse.emShopInfo] = true;
    }

    public CShopInfo GetShopInfo(int nId)
    {
        CShopInfo shop;
        if (m_mShopInfo.TryGetValue(nId, out shop))
            return shop;
        return null;
    }
}
