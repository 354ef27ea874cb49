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
            HomeHandlers.SendAttr(s, emAttr);
        }
    }

    public static int GetAttr(ServerCharacter c, EM_ATTR_DEFINE emAttr)
    {
        int nValue;
        c.m_mAttr.TryGetValue((int)emAttr, out nValue);
        return nValue;
    }

    // Starts a cooldown of the CoolDown table for its interval, or stops it, and sends it.
    public static void SetCoolDown(GameServer server, ServerCharacter c, int nTBLID, bool bActive)
    {
        ServerCoolDown cd = c.m_mCoolDown[nTBLID];
        cd.m_bActive = bActive;
        cd.m_end = DateTime.Now.AddSeconds(bActive ? CCoolDownMgr.Inst.Get(nTBLID).m_nInterval : 0);
        ServerSession s = server.Online(c.m_nID);
        if (s != null)
        {
            HomeHandlers.SendCoolDown(s, cd);
        }
    }
}
