// The bag's part of the game server stand-in (see GameServer.cs): selling (the price CUIPackSell.CalBagObjMoney
// shows), using an item (its BagObj LuaScript: "Money" gives 1000 money, "Box" takes its Item table key and gives its
// Drop row: the fixed drops and one of the others) and clearing an item's new mark.
using System;
using System.Collections.Generic;

public static class BagHandlers
{
    const int POUCH_MONEY = 1000;

    // The sell price of nNum of an item: its table price, and for equipment 80% of what its strengthening cost.
    public static int SellPrice(ServerItem item, int nNum)
    {
        CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(item.m_nTBID);
        int nStrength = 0;
        for (int nLev = 0; item.m_bEquip && nLev < item.m_nEquipLev; nLev++)
        {
            nStrength += StrengthHandlers.StrengthCost(item.m_nTBID, nLev);
        }
        return ((int)(nStrength * 0.8f) + info.m_nSellMoney) * nNum;
    }

    [MsgHandler("MsgSellBagItem")]
    static void OnSellBagItem(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerBag bag = c.GetBag(msg.GetInt("nBagType"));
        if (bag == null)
        {
            return;
        }
        int nMoney = 0;
        List<int> listGone = new List<int>();
        for (int i = 0; i < msg.GetInt("nCount"); i++)
        {
            int nPos = msg.GetInt("nPos[" + i + "]");
            int nNum = msg.GetInt("nNum[" + i + "]");
            ServerItem item = nPos >= 0 && nPos < bag.m_arrySlot.Length ? bag.m_arrySlot[nPos] : null;
            if (item == null || nNum <= 0 || nNum > item.m_nNum || CTBLInfo.Inst.GetBagObjInfo(item.m_nTBID).m_nSellMoney <= 0)
            {
                continue;
            }
            nMoney += SellPrice(item, nNum);
            item.m_nNum -= nNum;
            if (item.m_nNum == 0)
            {
                bag.m_arrySlot[nPos] = null;
                listGone.Add(item.m_nID);
            }
        }
        c.m_nMoney += nMoney;
        HomeHandlers.SendBag(s, bag, listGone);
        HomeHandlers.SendBaseInfo(s);
        CTMsg ack = new CTMsg("MsgSellBagItemAck");
        ack.SetInt("SellMoney", nMoney);
        s.Send(ack);
    }

    // nDstIndex is the place in the item bag; CommonAck NoItem when the box's key is missing.
    [MsgHandler("MsgUseItem")]
    static void OnUseItem(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nPos = msg.GetInt("nDstIndex");
        ServerItem item = nPos >= 0 && nPos < c.m_bagItem.m_arrySlot.Length ? c.m_bagItem.m_arrySlot[nPos] : null;
        CTBLInfo.ST_BagItemInfo info = item == null ? null : CTBLInfo.Inst.GetBagObjInfo(item.m_nTBID) as CTBLInfo.ST_BagItemInfo;
        if (info == null || !info.m_bCanUse)
        {
            return;
        }
        CTBLInfo.DropInfo drop = CTBLInfo.Inst.GetDropInfo(item.m_nTBID);
        if (drop != null && info.m_nAdditionItem > 0 && c.CountItem(info.m_nAdditionItem) < info.m_nAdditionItemNum)
        {
            HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoItem);
            return;
        }
        List<int> listGone = c.TakeItem(item.m_nTBID, 1);
        List<CTBLInfo.Item> listGot = new List<CTBLInfo.Item>();
        if (drop == null)
        {
            c.m_nMoney += POUCH_MONEY;
        }
        else
        {
            if (info.m_nAdditionItem > 0)
            {
                listGone.AddRange(c.TakeItem(info.m_nAdditionItem, info.m_nAdditionItemNum));
            }
            listGot.AddRange(drop.lstMDrop);
            if (drop.lstDrop.Count > 0)
            {
                listGot.Add(drop.lstDrop[UnityEngine.Random.Range(0, drop.lstDrop.Count)]);
            }
        }
        // what was used leaves first: a place emptied and filled again in one sync would keep the old item in view
        HomeHandlers.SendBag(s, c.m_bagItem, listGone);
        Dictionary<ServerBag, bool> mBag = new Dictionary<ServerBag, bool>();
        foreach (CTBLInfo.Item got in listGot)
        {
            c.AddItem(s.m_server, got.ObjID, got.ObjNum);
            mBag[c.BagOf(got.ObjID)] = true;
        }
        foreach (ServerBag bag in mBag.Keys)
        {
            HomeHandlers.SendBag(s, bag, null);
        }
        HomeHandlers.SendBaseInfo(s);
        if (drop != null)
        {
            CTMsg box = new CTMsg("MsgShowBoxReward");
            box.SetInt("Type", (int)CUIReward.ST_RewardPack.EM_TYPE.EM_TYPE_Box);
            box.SetInt("Count", listGot.Count);
            for (int i = 0; i < listGot.Count; i++)
            {
                box.SetInt("Items[" + i + "]", listGot[i].ObjID);
                box.SetInt("ItemNum[" + i + "]", listGot[i].ObjNum);
            }
            s.Send(box);
        }
    }

    // The item's new mark off (CUIPackSlot sends it when the item is first looked at).
    [MsgHandler("MsgBagObjNew")]
    static void OnBagObjNew(ServerSession s, CTMsg msg)
    {
        int nPos;
        ServerBag bag = s.Char.FindItem(msg.GetInt("ItemID"), out nPos);
        if (bag != null && bag.m_arrySlot[nPos].m_nNew != 0)
        {
            bag.m_arrySlot[nPos].m_nNew = 0;
            HomeHandlers.SendBag(s, bag, null);
        }
    }
}
