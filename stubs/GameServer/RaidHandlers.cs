// The guild raids of the game server stand-in (see GameServer.cs): each guild has a raid of each Raid table row,
// with the enemies its members have killed (Kill), and, once cleared, its drops, which each member may roll for
// (RollCount rolls, counted in the quest value store RaidRollCount at the raid's QstIdx; the attempts are counted in
// RaidJionCount). The client keeps them in CGuildRaid (MsgSynRaid) and CGuildDropItem (MsgSynRaidDrop), which it
// asks for when the server tells it to start over (MsgValue RaidReq ClearRaid/ClearRaidDrop, answered by the
// SynRaidReq/SynRaidDropReq that CTMsgProc sends back). One member at a time fights a raid: the others are told it
// is locked (MsgValue GuildRaid 0). A raid's enemies are the MonsterTeam of its Raid table id; those left alive come
// back to the next fight with the hit points and soldiers they had left, the killed ones count toward Kill and are
// replaced by fresh ones.
using System;
using System.Collections.Generic;

public class ServerRaidDrop
{
    public int m_nID;
    public int m_nItemID;
    public int m_nNum = 1;
    // how many of the best rolls win it
    public int m_nGroup = 1;
    // the rolls, best first: character id and roll
    public List<KeyValuePair<int, int>> m_listRoll = new List<KeyValuePair<int, int>>();
}

// an enemy of a raid that survived a fight: it comes back with what it had left
public class ServerRaidCorp
{
    public int m_nHP;
    public int m_nSoldier;
}

public class ServerRaid
{
    public int m_nID;
    public CTBLInfo.Raid m_info;
    public int m_nKill;
    // the character fighting it now, 0 when free
    public int m_nFighter;
    public List<ServerRaidDrop> m_listDrop = new List<ServerRaidDrop>();
    // the enemies that survived the last fight, by place
    public Dictionary<int, ServerRaidCorp> m_mCorp = new Dictionary<int, ServerRaidCorp>();

    // its drops may be rolled for once it is cleared
    public bool PickPro
    {
        get { return m_nKill >= m_info.Kill; }
    }

    // a member's rolls: one a drop
    public int RollCount
    {
        get { return m_listDrop.Count; }
    }
}

public partial class ServerGuild
{
    List<ServerRaid> m_listRaid;

    public List<ServerRaid> Raids(GameServer server)
    {
        if (m_listRaid == null)
        {
            m_listRaid = new List<ServerRaid>();
            CTBLLoader tbl = new CTBLLoader();
            tbl.LoadFromFile("config/tbl/Raid");
            for (int i = 0; i < tbl.GetLineCount(); i++)
            {
                tbl.GoToLineByIndex(i);
                int nDesID;
                tbl.GetIntByName("ID", out nDesID);
                ServerRaid raid = new ServerRaid();
                raid.m_nID = server.NewID();
                raid.m_info = CTBLInfo.Inst.GetRaidInfo(nDesID);
                m_listRaid.Add(raid);
            }
        }
        return m_listRaid;
    }
}

public static class RaidHandlers
{
    const int ROLL_MAX = 100;
    static Random s_random = new Random();

    static CTMsg Value(ITMsgProc.ENUM_ResultType emType, int nValue)
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)emType);
        msg.SetInt("Value", nValue);
        return msg;
    }

    // the client drops what it keeps of the raids and asks for them again
    public static void SendRaidReset(ServerSession s)
    {
        s.Send(Value(ITMsgProc.ENUM_ResultType.ENUM_ResultType_RaidReq, (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_ClearRaid));
        s.Send(Value(ITMsgProc.ENUM_ResultType.ENUM_ResultType_RaidReq, (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_ClearRaidDrop));
    }

    public static CTMsg RaidInfo(ServerGuild g, ServerRaid raid)
    {
        CTMsg msg = new CTMsg("MsgSynRaid");
        msg.SetInt("RaidID", raid.m_nID);
        msg.SetInt("GuildID", g.m_nID);
        msg.SetInt("RaidDesID", raid.m_info.ID);
        msg.SetInt("Kill", raid.m_nKill);
        msg.SetInt("PickPro", raid.PickPro ? 1 : 0);
        msg.SetInt("RollCount", raid.RollCount);
        return msg;
    }

    public static CTMsg DropInfo(ServerRaid raid, ServerRaidDrop drop)
    {
        CTMsg msg = new CTMsg("MsgSynRaidDrop");
        msg.SetInt("RaidID", raid.m_nID);
        msg.SetInt("DropID", drop.m_nID);
        msg.SetInt("ItemID", drop.m_nItemID);
        msg.SetInt("ItemNum", drop.m_nNum);
        msg.SetInt("Group", drop.m_nGroup);
        msg.SetInt("RollCount", drop.m_listRoll.Count);
        for (int i = 0; i < drop.m_listRoll.Count; i++)
        {
            msg.SetInt("Player[" + i + "]", drop.m_listRoll[i].Key);
            msg.SetInt("Roll[" + i + "]", drop.m_listRoll[i].Value);
        }
        return msg;
    }

    static void ToMembers(GameServer server, ServerGuild g, CTMsg msg)
    {
        foreach (ServerGuildMember m in g.Members)
        {
            ServerSession s = server.Online(m.m_char.m_nID);
            if (s != null)
            {
                s.Send(msg);
            }
        }
    }

    // the answers to ClearRaid and ClearRaidDrop
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_RaidReq)]
    static void OnRaidReq(ServerSession s, int nValue)
    {
        ServerGuild g = GuildHandlers.GuildOf(s);
        if (g == null)
        {
            return;
        }
        foreach (ServerRaid raid in g.Raids(s.m_server))
        {
            if (nValue == (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_SynRaidReq)
            {
                s.Send(RaidInfo(g, raid));
            }
            else if (nValue == (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_SynRaidDropReq)
            {
                foreach (ServerRaidDrop drop in raid.m_listDrop)
                {
                    s.Send(DropInfo(raid, drop));
                }
            }
        }
    }

    public static ServerRaid FindRaid(ServerSession s, Predicate<ServerRaid> match)
    {
        ServerGuild g = GuildHandlers.GuildOf(s);
        return g == null ? null : g.Raids(s.m_server).Find(match);
    }

    // The ready-war window closed without a fight: the raid is free again (its Value is the Raid table id).
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_UnlockReq)]
    static void OnUnlock(ServerSession s, int nDesID)
    {
        ServerRaid raid = FindRaid(s, delegate(ServerRaid r) { return r.m_info.ID == nDesID; });
        if (raid != null && raid.m_nFighter == s.Char.m_nID)
        {
            raid.m_nFighter = 0;
        }
    }

    // A roll for a drop of a cleared raid (RaidDesID carries the raid's id, ItemID the drop's, as UIRaidDorp sends
    // them): one a drop, while the member has rolls left; the roll comes back, and the drop's ranking to the members.
    [MsgHandler("MsgRollDropItem")]
    static void OnRoll(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        int nRaidID = msg.GetInt("RaidDesID");
        int nDropID = msg.GetInt("ItemID");
        ServerRaid raid = FindRaid(s, delegate(ServerRaid r) { return r.m_nID == nRaidID; });
        ServerRaidDrop drop = raid == null ? null : raid.m_listDrop.Find(delegate(ServerRaidDrop d) { return d.m_nID == nDropID; });
        int nRollQuest = (int)QuestType.RaidRollCount;
        if (drop == null || !raid.PickPro || QuestHandlers.GetVar(c, nRollQuest, raid.m_info.QstIdx) >= raid.RollCount
            || drop.m_listRoll.Exists(delegate(KeyValuePair<int, int> kv) { return kv.Key == c.m_nID; }))
        {
            return;
        }
        int nRoll = s_random.Next(1, ROLL_MAX + 1);
        int nAt = drop.m_listRoll.FindIndex(delegate(KeyValuePair<int, int> kv) { return kv.Value < nRoll; });
        drop.m_listRoll.Insert(nAt < 0 ? drop.m_listRoll.Count : nAt, new KeyValuePair<int, int>(c.m_nID, nRoll));
        QuestHandlers.SetVar(server, c, nRollQuest, raid.m_info.QstIdx, QuestHandlers.GetVar(c, nRollQuest, raid.m_info.QstIdx) + 1);
        CTMsg ret = new CTMsg("MsgRollDropItem");
        ret.SetInt("RaidDesID", nRaidID);
        ret.SetInt("ItemID", nDropID);
        ret.SetInt("Roll", nRoll);
        s.Send(ret);
        ToMembers(server, GuildHandlers.GuildOf(s), DropInfo(raid, drop));
    }

    // The fight asked from the raid window (its Value is the raid's id): the raid's enemies for the ready-war window
    // (MsgBattleAsk), or MsgValue GuildRaid 0 when another member fights it, it is cleared or the attempts are spent.
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_GuildRaid)]
    static void OnFight(ServerSession s, int nRaidID)
    {
        ServerCharacter c = s.Char;
        ServerGuild g = GuildHandlers.GuildOf(s);
        ServerRaid raid = FindRaid(s, delegate(ServerRaid r) { return r.m_nID == nRaidID; });
        if (raid == null || g.UpInfo.nPve == 0 || raid.PickPro || (raid.m_nFighter != 0 && raid.m_nFighter != c.m_nID)
            || QuestHandlers.GetVar(c, (int)QuestType.RaidJionCount, raid.m_info.QstIdx) >= raid.m_info.Dare)
        {
            s.Send(Value(ITMsgProc.ENUM_ResultType.ENUM_ResultType_GuildRaid, 0));
            return;
        }
        raid.m_nFighter = c.m_nID;
        s.Send(BattleAsk(s.m_server, raid));
    }

    static CTMsg BattleAsk(GameServer server, ServerRaid raid)
    {
        CTBLInfo.ST_MonsterTeam team = CTBLInfo.Inst.GetMonsterTeam(raid.m_info.ID);
        CTMsg msg = new CTMsg("MsgBattleAsk");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid);
        msg.SetInt("LevelID", raid.m_info.ID);
        msg.SetInt("SkillCount", team.lstSkillID.Count);
        for (int i = 0; i < team.lstSkillID.Count; i++)
        {
            msg.SetInt("SkillID[" + i + "]", team.lstSkillID[i]);
            msg.SetInt("SkillLV[" + i + "]", team.lstSkillLV[i]);
        }
        msg.SetInt("nCount", team.lstMonster.Count);
        for (int i = 0; i < team.lstMonster.Count; i++)
        {
            int nPos = team.lstMstPos[i];
            CTBLInfo.ST_Monster monster = CTBLInfo.Inst.GetMonster(team.lstMonster[i]);
            ServerRaidCorp corp;
            if (!raid.m_mCorp.TryGetValue(nPos, out corp))
            {
                corp = new ServerRaidCorp();
                corp.m_nHP = monster.nGHp;
                corp.m_nSoldier = CTBLInfo.Inst.GetSoliderInfoByID(monster.nSoldierID).nNum;
            }
            string strSub = "Corps[" + i + "].";
            msg.SetInt(strSub + "Char", server.NewID());
            msg.SetInt(strSub + "Pos", nPos);
            msg.SetInt(strSub + "GeneralID", monster.nGeneralID);
            msg.SetInt(strSub + "SoldierID", monster.nSoldierID);
            msg.SetInt(strSub + "GLv", monster.nGLv);
            msg.SetInt(strSub + "GHp", corp.m_nHP);
            msg.SetInt(strSub + "GAtk", monster.nGAtk);
            msg.SetInt(strSub + "GDef", monster.nGDef);
            msg.SetInt(strSub + "SHp", monster.nSHp);
            msg.SetInt(strSub + "SAtk", monster.nSAtk);
            msg.SetInt(strSub + "SDef", monster.nSDef);
            msg.SetInt(strSub + "SNum", corp.m_nSoldier);
            msg.SetInt(strSub + "SkillCount", monster.lstSkillID.Count);
            for (int j = 0; j < monster.lstSkillID.Count; j++)
            {
                msg.SetInt(strSub + "SkillID[" + j + "]", monster.lstSkillID[j]);
                msg.SetInt(strSub + "SkillLV[" + j + "]", monster.lstSkillLV[j]);
            }
        }
        return msg;
    }

    // A raid fight's end (MsgFightWinReq of type GuildRaid, fId the Raid table id, blueDeads what each enemy has
    // left): the attempt counts, the killed enemies count toward Kill, the others are kept for the next fight; a
    // raid whose Kill is reached is cleared and drops its ShowDrop items for the members to roll for. The members
    // hear of it (MsgSynRaid, MsgSynRaidDrop), the fighter of the result (MsgFightWinRes); a won fight counts as a
    // battle won and for the guild's dungeon quest.
    public static void OnFightEnd(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        int nDesID = msg.GetInt("fId");
        ServerGuild g = GuildHandlers.GuildOf(s);
        ServerRaid raid = FindRaid(s, delegate(ServerRaid r) { return r.m_info.ID == nDesID && r.m_nFighter == c.m_nID; });
        if (raid == null)
        {
            return;
        }
        raid.m_nFighter = 0;
        int nJoin = (int)QuestType.RaidJionCount;
        QuestHandlers.SetVar(server, c, nJoin, raid.m_info.QstIdx, QuestHandlers.GetVar(c, nJoin, raid.m_info.QstIdx) + 1);
        for (int i = 0; i < msg.GetInt("blueCount"); i++)
        {
            string strSub = "blueDeads[" + i + "].";
            int nPos = msg.GetInt(strSub + "Pos");
            if (msg.GetInt(strSub + "MonsterHP") <= 0)
            {
                raid.m_nKill++;
                raid.m_mCorp.Remove(nPos);
            }
            else
            {
                ServerRaidCorp corp = new ServerRaidCorp();
                corp.m_nHP = msg.GetInt(strSub + "MonsterHP");
                corp.m_nSoldier = msg.GetInt(strSub + "SoldierNum");
                raid.m_mCorp[nPos] = corp;
            }
        }
        if (raid.PickPro && raid.m_listDrop.Count == 0)
        {
            raid.m_mCorp.Clear();
            foreach (int nItemID in raid.m_info.Drop)
            {
                ServerRaidDrop drop = new ServerRaidDrop();
                drop.m_nID = server.NewID();
                drop.m_nItemID = nItemID;
                raid.m_listDrop.Add(drop);
                ToMembers(server, g, DropInfo(raid, drop));
            }
        }
        ToMembers(server, g, RaidInfo(g, raid));
        CTMsg res = new CTMsg("MsgFightWinRes");
        res.SetInt("win", msg.GetInt("Res"));
        s.Send(res);
        if (msg.GetInt("Res") == 1)
        {
            g.m_arryQuestVar[(int)CGuild.EM_GuildQuestType.EM_GuildQuestType_Instance01]++;
            GuildHandlers.SendGuild(server, g);
            QuestHandlers.Count(server, c, "Battles_won", 1);
        }
    }
}
