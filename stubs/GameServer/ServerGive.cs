// What the game server stand-in (see GameServer.cs) gives a character and how the client hears of it: money, gold,
// exp, medals and souls through MsgSyncBaseInfo, items into the bag of their kind through MsgSynSAtomBuff, built-in
// attributes through MsgSynBuildInAttr, cooldowns through MsgCoolDown. The mail, guild and quest handlers share it.
using System;

public static class ServerGive
{
    // A reward as mail attachments and the GM tool write it (CMailBox.Attachment): "money 0 500", "item 1001 2".
    public static void Give(GameServer server, ServerCharacter c, string strReward)
    {
        string[] parts = strReward.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Give(server, c, (RewardProp)Enum.Parse(typeof(RewardProp), parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
    }

    // Adds the reward to the character; an item goes into its bag (a stack of the same item first), and the change is
    // sent to the character when it is in the game.
    public static void Give(GameServer server, ServerCharacter c, RewardProp emProp, int nID, int nNum)
    {
        switch (emProp)
        {
            case RewardProp.exp:
                c.m_nExp += nNum;
                break;
            case RewardProp.money:
                c.m_nMoney += nNum;
                break;
            case RewardProp.gold:
                c.m_nGold += nNum;
                break;
            case RewardProp.medal:
                c.m_nMedal += nNum;
                break;
            case RewardProp.soul:
                c.m_nSoul += nNum;
                break;
            case RewardProp.item:
                AddItem(server, c, nID, nNum);
                return;
        }
        ServerSession s = server.Online(c.m_nID);
        if (s != null)
        {
            s.Send(LoginHandlers.BaseInfo(c));
        }
        QuestHandlers.SyncAttrs(server, c);
    }

    static void AddItem(GameServer server, ServerCharacter c, int nTBID, int nNum)
    {
        CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(nTBID);
        bool bEquip = info.m_nBagObjType == (int)CBag.EM_BAGOBJ.Equip;
        ServerBag bag = bEquip ? c.m_bagEquip : info.m_nBagObjType == (int)CBag.EM_BAGOBJ.Mat ? c.m_bagMat : c.m_bagItem;
        ServerSession s = server.Online(c.m_nID);
        while (nNum > 0)
        {
            ServerItem item = null;
            foreach (ServerItem other in bag.m_arrySlot)
            {
                if (!bEquip && other != null && other.m_nTBID == nTBID && other.m_nNum < info.m_nMaxNum)
                {
                    item = other;
                    break;
                }
            }
            if (item == null)
            {
                int nSlot = bag.FindEmpty();
                if (nSlot < 0)
                {
                    return;
                }
                item = new ServerItem();
                item.m_nID = server.NewID();
                item.m_nTBID = nTBID;
                item.m_nNum = 0;
                item.m_nNew = 1;
                item.m_bEquip = bEquip;
                bag.m_arrySlot[nSlot] = item;
            }
            int nAdd = bEquip ? 1 : Math.Min(nNum, info.m_nMaxNum - item.m_nNum);
            item.m_nNum += nAdd;
            nNum -= nAdd;
            if (s != null)
            {
                s.SendSAtom(ServerSync.PlayerNode(c).Add(ServerSync.BagNode(bag, false).Add(ServerSync.ItemNode(item, bag))));
            }
        }
    }

    public static void SetAttr(GameServer server, ServerCharacter c, EM_ATTR_DEFINE emAttr, int nValue)
    {
        c.m_mAttr[(int)emAttr] = nValue;
        ServerSession s = server.Online(c.m_nID);
        if (s != null)
        {
            CTMsg msg = new CTMsg("MsgSynBuildInAttr");
            msg.SetInt("Type", (int)emAttr);
            msg.SetInt("Value", nValue);
            s.Send(msg);
        }
    }

    public static int GetAttr(ServerCharacter c, EM_ATTR_DEFINE emAttr)
    {
        int nValue;
        c.m_mAttr.TryGetValue((int)emAttr, out nValue);
        return nValue;
    }

    // Starts a cooldown of the CoolDown table for its interval.
    public static void StartCoolDown(GameServer server, ServerCharacter c, int nTBLID)
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/CoolDown");
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            int nID, nInterval;
            tbl.GetIntByName("ID", out nID);
            tbl.GetIntByName("Interval", out nInterval);
            if (nID == nTBLID)
            {
                ServerCoolDown cd = c.m_mCoolDown[nID];
                cd.m_bActive = true;
                cd.m_end = DateTime.Now.AddSeconds(nInterval);
                ServerSession s = server.Online(c.m_nID);
                if (s != null)
                {
                    CTMsg msg = new CTMsg("MsgCoolDown");
                    msg.SetInt("Count", 1);
                    msg.SetInt("msgSub[0].TBLID", nID);
                    msg.SetInt("msgSub[0].Active", 1);
                    msg.SetInt("msgSub[0].LeftTime", cd.LeftTime);
                    s.Send(msg);
                }
            }
        }
    }
}
