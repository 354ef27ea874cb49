// The shop of the game server stand-in (see GameServer.cs), as CUIShop, CUIShop_Detail, CUIMessage and
// CTMsgProc.OnTMsgShopInfo read it: every row of the Shop table is on sale, each once a restock; the
// shop restocks every three hours of the day (the countdown nowTime tells how long until then) and on a
// refresh bought with 50 gold, the price that the refresh box shows. BuyType 1 is paid in money, 2 in
// gold, at Price * Discount rounded up. Type 1 of these requests, the arena shop, is not served here.
using System;
using System.Collections.Generic;

public partial class ServerCharacter
{
    // the restock period the shop's purchases belong to, and the Shop ids bought in it
    public int m_nShopPeriod;
    public List<int> m_listShopBought = new List<int>();
}

public static class ShopHandlers
{
    const int RESTOCK = 3 * 3600;
    const int REFRESH_GOLD = 50;
    const int STATE_FAIL = (int)CUIShop.BuyState.BuyFail;
    const int STATE_SUCC = (int)CUIShop.BuyState.BuySuc;
    const int STATE_PURCHASED = (int)CUIShop.BuyState.HasPurchased;

    static int Period(DateTime now)
    {
        return (int)((now - DateTime.MinValue).TotalSeconds / RESTOCK);
    }

    static void Restock(ServerCharacter c)
    {
        int nPeriod = Period(DateTime.Now);
        if (c.m_nShopPeriod != nPeriod)
        {
            c.m_nShopPeriod = nPeriod;
            c.m_listShopBought.Clear();
        }
    }

    // MsgShopInfoRes {nType (CUIShop.ShopInfoResType), nState, the list, nowTime}
    static void SendInfo(ServerSession s, CUIShop.ShopInfoResType emType, int nState)
    {
        ServerCharacter c = s.Char;
        CTMsg ret = new CTMsg("MsgShopInfoRes");
        ret.SetInt("nType", (int)emType);
        ret.SetInt("nState", nState);
        int n = 0;
        for (int nID = 1; CTBLInfo.Inst.GetShopInfo(nID) != null; nID++)
        {
            CTBLInfo.CShopInfo info = CTBLInfo.Inst.GetShopInfo(nID);
            string strItem = "items[" + n++ + "].";
            ret.SetInt(strItem + "nID", info.nId);
            ret.SetInt(strItem + "nItemID", info.nItemId);
            ret.SetInt(strItem + "nNum", info.nNum);
            ret.SetInt(strItem + "nBuyType", info.nBuyType);
            ret.SetInt(strItem + "nPrice", info.nPrice);
            ret.SetFloat(strItem + "fDiscount", info.fDiscount);
            ret.SetInt(strItem + "nIsPurchased", c.m_listShopBought.Contains(info.nId) ? 1 : 0);
            ret.SetInt(strItem + "nVipLimit", info.nVipLimit);
        }
        ret.SetInt("nRealCount", n);
        ret.SetInt("nowTime", RESTOCK - (int)((DateTime.Now - DateTime.MinValue).TotalSeconds % RESTOCK));
        s.Send(ret);
    }

    [MsgHandler("MsgShopInfoReq")]
    static void OnShopInfo(ServerSession s, CTMsg msg)
    {
        if (msg.GetInt("Type") != (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            return;
        }
        Restock(s.Char);
        SendInfo(s, CUIShop.ShopInfoResType.ShopInfoRes, STATE_SUCC);
    }

    [MsgHandler("MsgShopBuyReq")]
    static void OnShopBuy(ServerSession s, CTMsg msg)
    {
        if (msg.GetInt("Type") != (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            return;
        }
        ServerCharacter c = s.Char;
        Restock(c);
        CTBLInfo.CShopInfo info = CTBLInfo.Inst.GetShopInfo(msg.GetInt("id"));
        if (info == null)
        {
            SendInfo(s, CUIShop.ShopInfoResType.ShopBuyRes, STATE_FAIL);
            return;
        }
        if (c.m_listShopBought.Contains(info.nId))
        {
            SendInfo(s, CUIShop.ShopInfoResType.ShopBuyRes, STATE_PURCHASED);
            return;
        }
        int nCost = (int)Math.Ceiling(info.nPrice * info.fDiscount);
        bool bGold = info.nBuyType == 2;
        if (c.m_nVipLev < info.nVipLimit || (bGold ? c.m_nGold : c.m_nMoney) < nCost)
        {
            SendInfo(s, CUIShop.ShopInfoResType.ShopBuyRes, STATE_FAIL);
            return;
        }
        c.m_nGold -= bGold ? nCost : 0;
        c.m_nMoney -= bGold ? 0 : nCost;
        c.m_listShopBought.Add(info.nId);
        ServerReward.SyncBase(s);
        ServerReward.AddItem(s, info.nItemId, info.nNum);
        SendInfo(s, CUIShop.ShopInfoResType.ShopBuyRes, STATE_SUCC);
    }

    [MsgHandler("MsgShopRefreshReq")]
    static void OnShopRefresh(ServerSession s, CTMsg msg)
    {
        if (msg.GetInt("Type") != (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            return;
        }
        ServerCharacter c = s.Char;
        if (c.m_nGold < REFRESH_GOLD)
        {
            SendInfo(s, CUIShop.ShopInfoResType.ShopRefreshRes, STATE_FAIL);
            return;
        }
        c.m_nGold -= REFRESH_GOLD;
        c.m_listShopBought.Clear();
        ServerReward.SyncBase(s);
        SendInfo(s, CUIShop.ShopInfoResType.ShopRefreshRes, STATE_SUCC);
    }
}
