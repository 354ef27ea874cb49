// The arena on the game server stand-in (see GameServer.cs): every character holds an arena rank (one that has none
// takes the rank after the last), challenges the ranks just above its own (MsgDuelEvent) with the defenders' stored
// armies, takes the loser's rank when it wins, and keeps its duel records; five duels a day with a cooldown after
// each, both bought back with gold through the message box; a duel, won or lost, counts toward the quests' "Duels";
// the arena shop sells the PvPShop table's goods for medals.
// Answers as CTMsgProc reads them: MsgSynRankList (Type 1 challengers, 2 the rank list), MsgBattleAsk (PVP, Review),
// MsgDuelEvent BattleStart, MsgDuelRecord, MsgFightWinRes, MsgPvPShopInfoRes (nType 1 the list, 2 after a buy or a
// refresh).
using System;
using System.Collections.Generic;

public partial class ServerCharacter
{
    // the arena's duel records (newest last) and the arena shop's goods bought since it was last refreshed
    public List<ServerDuelRecord> m_listDuelRecord = new List<ServerDuelRecord>();
    public List<int> m_listPvPShopBought = new List<int>();
}

// One duel as its character saw it (CUIPVPRecord.ST_DuelRecord).
public class ServerDuelRecord
{
    public int m_nID;
    public int m_nEnemyID;
    public int m_nEnemyLev;
    public int m_nEnemyRank;
    public int m_nEnemyCombat;
    public string m_strEnemyName;
    public int m_nRankLerp;
    public int m_nWin;
    public int m_nTime;
}

public static class ArenaHandlers
{
    const int CHALLENGERS = 3;
    const int RANKLIST = 50;
    const int RECORDS = 20;
    const int LIST_CHALLENGER = 1;
    const int LIST_RANK = 2;
    const int SHOP_LIST = 1;
    const int SHOP_CHANGED = 2;

    // Ranks the characters that have none after the others, in the order they were made.
    static List<ServerCharacter> Ranked(GameServer server)
    {
        List<ServerCharacter> list = new List<ServerCharacter>(server.m_mChar.Values);
        list.Sort(delegate(ServerCharacter a, ServerCharacter b) { return a.m_nID.CompareTo(b.m_nID); });
        int nLast = 0;
        foreach (ServerCharacter c in list)
        {
            nLast = Math.Max(nLast, c.m_nRank);
        }
        foreach (ServerCharacter c in list)
        {
            if (c.m_nRank == 0)
            {
                c.m_nRank = ++nLast;
                c.m_nHisRank = c.m_nRank;
            }
        }
        list.Sort(delegate(ServerCharacter a, ServerCharacter b) { return a.m_nRank.CompareTo(b.m_nRank); });
        return list;
    }

    [InitSync(1701)]
    static void SyncArena(ServerSession s)
    {
        Ranked(s.m_server);
        s.Send(LoginHandlers.BaseInfo(s.Char));
        SendRecords(s, s.Char.m_listDuelRecord);
    }

    static void SendRecords(ServerSession s, List<ServerDuelRecord> list)
    {
        CTMsg msg = new CTMsg("MsgDuelRecord");
        int n = 0;
        for (int i = Math.Max(0, list.Count - RECORDS); i < list.Count; i++)
        {
            ServerDuelRecord r = list[i];
            string strHead = "stRecords[" + n++ + "].";
            msg.SetInt(strHead + "Id", r.m_nID);
            msg.SetInt(strHead + "PlayerID", s.Char.m_nID);
            msg.SetInt(strHead + "EnemyID", r.m_nEnemyID);
            msg.SetInt(strHead + "EnemyLev", r.m_nEnemyLev);
            msg.SetInt(strHead + "EnemyRank", r.m_nEnemyRank);
            msg.SetInt(strHead + "EnemyCombat", r.m_nEnemyCombat);
            msg.SetInt(strHead + "RankLerp", r.m_nRankLerp);
            msg.SetInt(strHead + "Win", r.m_nWin);
            msg.SetInt(strHead + "Time", r.m_nTime);
            msg.SetString(strHead + "EnemyName", r.m_strEnemyName);
        }
        msg.SetInt("nCount", n);
        s.Send(msg);
    }

    static void SendRankList(ServerSession s, int nType, List<ServerCharacter> list)
    {
        CTMsg msg = new CTMsg("MsgSynRankList");
        msg.SetInt("Type", nType);
        msg.SetInt("nCount", list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            ServerCharacter c = list[i];
            string strHead = "stRankInfo[" + i + "].";
            msg.SetInt(strHead + "Id", c.m_nID);
            msg.SetInt(strHead + "nArmyID", c.m_nArmyID);
            msg.SetInt(strHead + "nLev", c.m_nLev);
            msg.SetInt(strHead + "nRank", c.m_nRank);
            msg.SetInt(strHead + "nHisRank", c.m_nHisRank);
            msg.SetInt(strHead + "nCombat", c.m_nCombat);
            msg.SetString(strHead + "szName", c.m_strName);
        }
        s.Send(msg);
    }

    [MsgHandler("MsgDuelEvent")]
    static void OnDuelEvent(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        List<ServerCharacter> listRanked = Ranked(s.m_server);
        switch ((ITMsgProc.ENUM_DuelEvent)msg.GetInt("Type"))
        {
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_ChallengerList:
                {
                    // the nearest ranks above, or below for the first
                    int nMine = listRanked.IndexOf(c);
                    int nFirst = Math.Max(0, Math.Min(nMine - CHALLENGERS, listRanked.Count - 1 - CHALLENGERS));
                    List<ServerCharacter> list = new List<ServerCharacter>();
                    for (int i = nFirst; i < listRanked.Count && list.Count < CHALLENGERS; i++)
                    {
                        if (listRanked[i] != c)
                        {
                            list.Add(listRanked[i]);
                        }
                    }
                    SendRankList(s, LIST_CHALLENGER, list);
                }
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_RankList:
                SendRankList(s, LIST_RANK, listRanked.GetRange(0, Math.Min(RANKLIST, listRanked.Count)));
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_Duel:
                {
                    ServerCharacter enemy;
                    // refused as the window refuses it: no duels left, or cooling down
                    if (!s.m_server.m_mChar.TryGetValue(msg.GetInt("ID_A"), out enemy) || enemy == c
                        || ServerGive.GetAttr(c, EM_ATTR_DEFINE.duelnum) >= GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_NUM)
                        || PvPServer.CoolingDown(c, (int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP))
                    {
                        return;
                    }
                    SetDuelNum(s, ServerGive.GetAttr(c, EM_ATTR_DEFINE.duelnum) + 1);
                    ServerGive.SetCoolDown(s.m_server, s.Char, (int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP, true);
                    CTMsg ask = PvPServer.BattleAsk(c, ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP, enemy.m_nID);
                    PvPServer.AddArmy(ask, enemy, CArmy.EM_FormationType.EM_FormationType_PVP);
                    s.Send(ask);
                }
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_EnemyArmy:
                {
                    ServerCharacter enemy;
                    if (s.m_server.m_mChar.TryGetValue(msg.GetInt("ID_A"), out enemy))
                    {
                        CTMsg ask = new CTMsg("MsgBattleAsk");
                        ask.SetInt("Type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Review);
                        PvPServer.AddArmy(ask, enemy, CArmy.EM_FormationType.EM_FormationType_PVP);
                        s.Send(ask);
                    }
                }
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_PVPCDRefresh:
                if (PvPServer.CoolingDown(c, (int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP) && PvPServer.PayGold(s, GlobalParam.Instance.GetInt(48)))
                {
                    ServerGive.SetCoolDown(s.m_server, s.Char, (int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP, false);
                }
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_PVPDuelNumRefresh:
                {
                    int nRefresh = ServerGive.GetAttr(c, EM_ATTR_DEFINE.refreshduel);
                    CTBLInfo.ST_VipConfig vip = CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
                    if (nRefresh < vip.nParam && PvPServer.PayGold(s, GlobalParam.Instance.GetInt(49) * (1 + nRefresh)))
                    {
                        c.m_nRefreshDuel = nRefresh + 1;
                        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.refreshduel, nRefresh + 1);
                        SetDuelNum(s, 0);
                    }
                }
                break;
            case ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_BattleStart:
                // the PvP ready-war window's start, for an arena duel or a guild duel (ID_A, its battle type)
                if (c.m_nBattleType == msg.GetInt("ID_A"))
                {
                    CTMsg ret = new CTMsg("MsgDuelEvent");
                    ret.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_BattleStart);
                    s.Send(ret);
                }
                break;
        }
    }

    static void SetDuelNum(ServerSession s, int n)
    {
        s.Char.m_nDuelNum = n;
        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.duelnum, n);
        s.Send(LoginHandlers.BaseInfo(s.Char));
    }

    // The duel's result: a win over a better rank takes that rank and gives the loser the winner's; both keep a record.
    [MsgHandler("MsgFightWinReq")]
    static void OnFightWin(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerCharacter enemy;
        if (msg.GetInt("type") != (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP || c.m_nBattleType != msg.GetInt("type")
            || !s.m_server.m_mChar.TryGetValue(c.m_nBattleEnemy, out enemy) || msg.GetInt("PVPPlayerID") != enemy.m_nID)
        {
            return;
        }
        c.m_nBattleType = -1;
        int nWin = msg.GetInt("Res") == 1 ? 1 : 0;
        int nLerp = 0;
        if (nWin == 1 && enemy.m_nRank < c.m_nRank)
        {
            nLerp = c.m_nRank - enemy.m_nRank;
            enemy.m_nRank = c.m_nRank;
            c.m_nRank -= nLerp;
            c.m_nHisRank = Math.Min(c.m_nHisRank, c.m_nRank);
        }
        int nTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        AddRecord(s.m_server, c, enemy, nLerp, nWin, nTime);
        AddRecord(s.m_server, enemy, c, -nLerp, 1 - nWin, nTime);
        QuestHandlers.Count(s.m_server, c, "Duels", 1);
        s.Send(LoginHandlers.BaseInfo(c));
        SendRecords(s, c.m_listDuelRecord.GetRange(c.m_listDuelRecord.Count - 1, 1));
        CTMsg ret = new CTMsg("MsgFightWinRes");
        ret.SetInt("win", nWin);
        s.Send(ret);
    }

    static void AddRecord(GameServer server, ServerCharacter c, ServerCharacter enemy, int nLerp, int nWin, int nTime)
    {
        ServerDuelRecord r = new ServerDuelRecord();
        r.m_nID = server.NewID();
        r.m_nEnemyID = enemy.m_nID;
        r.m_nEnemyLev = enemy.m_nLev;
        r.m_nEnemyRank = enemy.m_nRank;
        r.m_nEnemyCombat = enemy.m_nCombat;
        r.m_strEnemyName = enemy.m_strName;
        r.m_nRankLerp = nLerp;
        r.m_nWin = nWin;
        r.m_nTime = nTime;
        c.m_listDuelRecord.Add(r);
    }

    static void SendShop(ServerSession s, int nType)
    {
        CTMsg msg = new CTMsg("MsgPvPShopInfoRes");
        msg.SetInt("nType", nType);
        int n = 0;
        for (int nID = 1; CTBLInfo.Inst.GetPvPShopItem(nID) != null; nID++)
        {
            msg.SetInt("items[" + n + "].nID", nID);
            msg.SetInt("items[" + n++ + "].nIsPurchased", s.Char.m_listPvPShopBought.Contains(nID) ? 1 : 0);
        }
        msg.SetInt("nRealCount", n);
        s.Send(msg);
    }

    [MsgHandler("MsgShopInfoReq")]
    static void OnShopInfo(ServerSession s, CTMsg msg)
    {
        if (msg.GetInt("Type") == (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP)
        {
            SendShop(s, SHOP_LIST);
        }
    }

    // Medals for the good (bought once until a refresh), within the VIP level; the good goes into the bag.
    [MsgHandler("MsgShopBuyReq")]
    static void OnShopBuy(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.ST_PvPShopItem item = CTBLInfo.Inst.GetPvPShopItem(msg.GetInt("id"));
        if (msg.GetInt("Type") != (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP || item == null
            || c.m_listPvPShopBought.Contains(item.nID) || c.m_nMedal < item.nPrice || c.m_nVipLev < item.nVipLimit)
        {
            return;
        }
        c.m_nMedal -= item.nPrice;
        c.m_listPvPShopBought.Add(item.nID);
        s.Send(LoginHandlers.BaseInfo(c));
        ServerReward.AddItem(s, item.nItemID, item.nNum);
        SendShop(s, SHOP_CHANGED);
    }

    [MsgHandler("MsgShopRefreshReq")]
    static void OnShopRefresh(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nCost = GlobalParam.Instance.GetInt(75);
        if (msg.GetInt("Type") != (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP || c.m_nMedal < nCost)
        {
            return;
        }
        c.m_nMedal -= nCost;
        c.m_listPvPShopBought.Clear();
        s.Send(LoginHandlers.BaseInfo(c));
        SendShop(s, SHOP_CHANGED);
    }
}
