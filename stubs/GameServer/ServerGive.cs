// What the home jobs of the game server stand-in (see GameServer.cs) give a character and how the client hears of
// it: money, gold, exp, medals and souls through MsgSyncBaseInfo, items through ServerReward.AddItem, built-in
// attributes through MsgSynBuildInAttr, cooldowns through MsgCoolDown. The mail, guild and quest handlers share it.
using System;

public static class ServerGive
{
    // A reward as mail attachments and the GM tool write it (CMailBox.Attachment): "money 0 500", "item 1001 2".
    public static void Give(ServerSession s, string strReward)
    {
        string[] parts = strReward.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Give(s, (RewardProp)Enum.Parse(typeof(RewardProp), parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
    }

    // Adds the reward to the session's character; an item goes into its bag.
    public static void Give(ServerSession s, RewardProp emProp, int nID, int nNum)
    {
        ServerCharacter c = s.Char;
        switch (emProp)
        {
            case RewardProp.exp:
                c.AddExp(nNum);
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
                ServerReward.AddItem(s, nID, nNum);
                return;
        }
        ServerReward.SyncBase(s);
        QuestHandlers.SyncAttrs(s.m_server, c);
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
