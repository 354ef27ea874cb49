// What the game server stand-in (see GameServer.cs) gives and takes: money, gold, stamina and soul on
// the character, sent as MsgSyncBaseInfo; items into the bag of their kind (BagObj's type: Item, Equip
// or Mat), sent as the bag's and the item's records.
using System;
using System.Collections.Generic;

public static class ServerReward
{
    public static void SyncBase(ServerSession s)
    {
        s.Send(LoginHandlers.BaseInfo(s.Char));
    }

    // Stacks onto the items of the same id up to the table's MaxNum, then takes empty places; what
    // doesn't fit is lost, as with a full bag.
    public static void AddItem(ServerSession s, int nTBID, int nNum)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(nTBID);
        ServerBag bag = c.GetBag(info.m_nBagObjType);
        List<ServerItem> listChg = new List<ServerItem>();
        for (int i = 0; i < bag.m_arrySlot.Length && nNum > 0; i++)
        {
            ServerItem item = bag.m_arrySlot[i];
            if (item != null && item.m_nTBID == nTBID && item.m_nNum < info.m_nMaxNum)
            {
                int n = Math.Min(nNum, info.m_nMaxNum - item.m_nNum);
                item.m_nNum += n;
                nNum -= n;
                listChg.Add(item);
            }
        }
        while (nNum > 0 && bag.FindEmpty() >= 0)
        {
            ServerItem item = new ServerItem();
            item.m_nID = s.m_server.NewID();
            item.m_nTBID = nTBID;
            item.m_nNum = Math.Min(nNum, Math.Max(info.m_nMaxNum, 1));
            item.m_nNew = 1;
            item.m_bEquip = info.m_nBagObjType == (int)CBag.EM_BAGOBJ.Equip;
            nNum -= item.m_nNum;
            bag.m_arrySlot[bag.FindEmpty()] = item;
            listChg.Add(item);
        }
        SAtomNode node = ServerSync.BagNode(bag, false);
        foreach (ServerItem item in listChg)
        {
            node.Add(ServerSync.ItemNode(item, bag));
        }
        s.SendSAtom(ServerSync.PlayerNode(c).Add(node));
    }
}
