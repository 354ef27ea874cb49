// The guild duels on the game server stand-in (see GameServer.cs): the guilds are ranked by their points (ties by
// age); a guild is matched once with the guild then ranked just above it (or just below, for the first), whose
// members defend in turn with their stored armies. A member challenges it (MsgDuelEventGuild Duel) three times a day
// with a cooldown after each, both bought back with gold through the message box (the count from the arena's VIP
// refreshes). The guild that wins a duel earns a point and a win this week and carries its streak on; the loser's
// streak ends; both guilds keep the duel's record. Answers as CTMsgProc reads them: MsgDuelGuildEnemyInfo,
// MsgBattleAsk (PVPGuild), MsgDuelGuildRankList, MsgDuelGuildRecordList, MsgFightWinRes; the guild's record (its
// wins this week and rank) as they change.
using System;
using System.Collections.Generic;

public partial class ServerGuild
{
    // guild duel points, this week's wins, the streak and the best one, the rank by points, the enemy guild's id; the
    // duels (newest last)
    public int m_nPoint;
    public int m_nWeekWin;
    public int m_nStreak;
    public int m_nBestStreak;
    public int m_nRank;
    public int m_nEnemy;
    public List<ServerGuildDuel> m_listDuel = new List<ServerGuildDuel>();
}

public partial class GameServer
{
    // the guild duels fought so far (the current battle's number)
    public int m_nGuildDuels;
}

// One guild duel as the guild saw it (CUIPVPGuildInfo.ST_PVPGuildRecord): the guild is A.
public class ServerGuildDuel
{
    public int m_nID;
    public ServerGuild m_enemy;
    public int m_nLev;
    public int m_nEnemyLev;
    public int m_nWin;
    public int m_nEnemyWin;
    public int m_nResult;
    public int m_nType;
    public int m_nTime;
    public int m_nBattle;
}

public static class GuildPvPHandlers
{
    const int COOLDOWN = (int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVPGUILD;
    const int SEASON = 1;
    const int ROUND = 1;
    const int RANKLIST = 50;
    const int RECORDS = 20;

    // Ranks the guilds by points, the older first among equals; members in the game hear of their guild's new rank.
    static List<ServerGuild> Ranked(GameServer server)
    {
        List<ServerGuild> list = new List<ServerGuild>(server.m_mGuild.Values);
        list.Sort(delegate(ServerGuild a, ServerGuild b) { return a.m_nPoint != b.m_nPoint ? b.m_nPoint - a.m_nPoint : a.m_nID - b.m_nID; });
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_nRank != i + 1)
            {
                list[i].m_nRank = i + 1;
                GuildHandlers.SendGuild(server, list[i]);
            }
        }
        return list;
    }

    // The guild's enemy: the one it was matched with while that stands, else the guild ranked just above it (just
    // below, for the first).
    static ServerGuild Enemy(GameServer server, ServerGuild g)
    {
        List<ServerGuild> list = Ranked(server);
        ServerGuild enemy;
        if (!server.m_mGuild.TryGetValue(g.m_nEnemy, out enemy))
        {
            int nMine = list.IndexOf(g);
            enemy = list.Count < 2 ? null : list[nMine == 0 ? 1 : nMine - 1];
            g.m_nEnemy = enemy == null ? 0 : enemy.m_nID;
        }
        return enemy;
    }

    static void SetDuelNum(ServerSession s, int n)
    {
        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.duelguildnum, n);
    }

    [MsgHandler("MsgDuelEventGuild")]
    static void OnDuelEventGuild(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerGuild g = GuildHandlers.GuildOf(s);
        if (g == null)
        {
            return;
        }
        switch ((ITMsgProc.ENUM_DuelEventGuild)msg.GetInt("Type"))
        {
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_Enemy:
                {
                    ServerGuild enemy = Enemy(s.m_server, g);
                    CTMsg ret = new CTMsg("MsgDuelGuildEnemyInfo");
                    if (enemy != null)
                    {
                        ret.SetInt("ID", enemy.m_nID);
                        ret.SetInt("Lev", enemy.m_nLev);
                        ret.SetInt("Rank", enemy.m_nRank);
                        ret.SetInt("Integral", enemy.m_nPoint);
                        ret.SetInt("CurPoint", enemy.m_nWeekWin);
                        ret.SetInt("AllPoint", enemy.m_nBestStreak);
                        ret.SetInt("Icon", enemy.m_nIcon);
                        ret.SetString("Name", enemy.m_strName);
                    }
                    s.Send(ret);
                }
                break;
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_Duel:
                {
                    // refused as the window refuses it: no duels left, or cooling down
                    ServerGuild enemy = Enemy(s.m_server, g);
                    if (enemy == null || ServerGive.GetAttr(c, EM_ATTR_DEFINE.duelguildnum) >= GlobalParam.Instance.GetInt(GlobalParam.GLOBAL.DUEL_GUILD_NUM)
                        || PvPServer.CoolingDown(c, COOLDOWN))
                    {
                        return;
                    }
                    ServerCharacter defender = enemy.Members[enemy.m_listDuel.Count % enemy.Members.Count].m_char;
                    SetDuelNum(s, ServerGive.GetAttr(c, EM_ATTR_DEFINE.duelguildnum) + 1);
                    ServerGive.SetCoolDown(s.m_server, s.Char, COOLDOWN, true);
                    CTMsg ask = PvPServer.BattleAsk(c, ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild, defender.m_nID);
                    PvPServer.AddArmy(ask, defender, CArmy.EM_FormationType.EM_FormationType_PVP);
                    s.Send(ask);
                }
                break;
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RankList:
                {
                    List<ServerGuild> list = Ranked(s.m_server);
                    CTMsg ret = new CTMsg("MsgDuelGuildRankList");
                    int n = Math.Min(RANKLIST, list.Count);
                    for (int i = 0; i < n; i++)
                    {
                        string strHead = "stRankInfo[" + i + "].";
                        ret.SetInt(strHead + "Id", list[i].m_nID);
                        ret.SetInt(strHead + "nLev", list[i].m_nLev);
                        ret.SetInt(strHead + "nRank", list[i].m_nRank);
                        ret.SetInt(strHead + "nPoint", list[i].m_nPoint);
                        ret.SetInt(strHead + "nAllWin", list[i].m_nBestStreak);
                        ret.SetInt(strHead + "nIcon", list[i].m_nIcon);
                        ret.SetString(strHead + "szName", list[i].m_strName);
                    }
                    ret.SetInt("nCount", n);
                    ret.SetInt("BattleNum", s.m_server.m_nGuildDuels);
                    ret.SetInt("Round", ROUND);
                    ret.SetInt("Season", SEASON);
                    s.Send(ret);
                }
                break;
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RecordList:
                {
                    CTMsg ret = new CTMsg("MsgDuelGuildRecordList");
                    int n = 0;
                    for (int i = Math.Max(0, g.m_listDuel.Count - RECORDS); i < g.m_listDuel.Count; i++)
                    {
                        ServerGuildDuel r = g.m_listDuel[i];
                        string strHead = "stRecords[" + n++ + "].";
                        ret.SetInt(strHead + "ID", r.m_nID);
                        ret.SetInt(strHead + "GuildAID", g.m_nID);
                        ret.SetInt(strHead + "GuildALev", r.m_nLev);
                        ret.SetInt(strHead + "GuildAWin", r.m_nWin);
                        ret.SetInt(strHead + "GuildBID", r.m_enemy.m_nID);
                        ret.SetInt(strHead + "GuildBLev", r.m_nEnemyLev);
                        ret.SetInt(strHead + "GuildBWin", r.m_nEnemyWin);
                        ret.SetInt(strHead + "Win", r.m_nResult);
                        ret.SetInt(strHead + "Type", r.m_nType);
                        ret.SetInt(strHead + "Time", r.m_nTime);
                        ret.SetInt(strHead + "Season", SEASON);
                        ret.SetInt(strHead + "Round", ROUND);
                        ret.SetInt(strHead + "Battle", r.m_nBattle);
                        ret.SetString(strHead + "GuildAName", g.m_strName);
                        ret.SetString(strHead + "GuildBName", r.m_enemy.m_strName);
                    }
                    ret.SetInt("nCount", n);
                    s.Send(ret);
                }
                break;
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RefreshCD:
                if (PvPServer.CoolingDown(c, COOLDOWN) && PvPServer.PayGold(s, GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emPVPGuildRefreshCDGold)))
                {
                    ServerGive.SetCoolDown(s.m_server, s.Char, COOLDOWN, false);
                }
                break;
            case ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RefreshNum:
                {
                    int nRefresh = ServerGive.GetAttr(c, EM_ATTR_DEFINE.refreshduel);
                    CTBLInfo.ST_VipConfig vip = CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
                    if (nRefresh < vip.nParam && PvPServer.PayGold(s, GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emPVPGuildRefreshNumGold)))
                    {
                        c.m_nRefreshDuel = nRefresh + 1;
                        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.refreshduel, nRefresh + 1);
                        SetDuelNum(s, 0);
                    }
                }
                break;
        }
    }

    // The guild duel's result: the winner's guild scores, both guilds keep the record, the guilds are ranked anew.
    [MsgHandler("MsgFightWinReq")]
    static void OnFightWin(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerCharacter defender;
        ServerGuild g = GuildHandlers.GuildOf(s);
        ServerGuild enemy = null;
        if (msg.GetInt("type") != (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild || c.m_nBattleType != msg.GetInt("type")
            || !s.m_server.m_mChar.TryGetValue(c.m_nBattleEnemy, out defender) || g == null
            || !s.m_server.m_mGuild.TryGetValue(defender.m_nGuildID, out enemy) || enemy == g)
        {
            return;
        }
        c.m_nBattleType = -1;
        int nWin = msg.GetInt("Res") == 1 ? 1 : 0;
        ServerGuild winner = nWin == 1 ? g : enemy;
        winner.m_nPoint++;
        winner.m_nWeekWin++;
        winner.m_arryQuestVar[(int)CGuild.EM_GuildQuestType.EM_GuildQuestType_WinPoint]++;
        winner.m_nStreak++;
        winner.m_nBestStreak = Math.Max(winner.m_nBestStreak, winner.m_nStreak);
        (nWin == 1 ? enemy : g).m_nStreak = 0;
        int nBattle = ++s.m_server.m_nGuildDuels;
        int nTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        AddRecord(s.m_server, g, enemy, nWin, CUIPVPGuildInfo.EM_RecordType.EM_Access, nTime, nBattle);
        AddRecord(s.m_server, enemy, g, 1 - nWin, CUIPVPGuildInfo.EM_RecordType.EM_Passive, nTime, nBattle);
        GuildHandlers.SendGuild(s.m_server, g);
        GuildHandlers.SendGuild(s.m_server, enemy);
        Ranked(s.m_server);
        CTMsg ret = new CTMsg("MsgFightWinRes");
        ret.SetInt("win", nWin);
        s.Send(ret);
    }

    static void AddRecord(GameServer server, ServerGuild g, ServerGuild enemy, int nWin, CUIPVPGuildInfo.EM_RecordType emType, int nTime, int nBattle)
    {
        ServerGuildDuel r = new ServerGuildDuel();
        r.m_nID = server.NewID();
        r.m_enemy = enemy;
        r.m_nLev = g.m_nLev;
        r.m_nEnemyLev = enemy.m_nLev;
        r.m_nWin = g.m_nWeekWin;
        r.m_nEnemyWin = enemy.m_nWeekWin;
        r.m_nResult = nWin;
        r.m_nType = (int)emType;
        r.m_nTime = nTime;
        r.m_nBattle = nBattle;
        g.m_listDuel.Add(r);
    }
}
