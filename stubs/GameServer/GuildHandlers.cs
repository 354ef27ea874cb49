// The guilds (alliances) of the game server stand-in (see GameServer.cs): each guild's record (CGuild through
// MsgSynSAtomBuff), its members and applicants (MsgSynMemberInfo), its log (MsgSynLogToClient), and the answers to
// the alliance windows' requests: the list of guilds, create, apply and the officers' accept or refuse, steps, kick,
// quit, dissolve, the notice and settings, support and its money, the daily guild reward and the guild quests'
// rewards. Changes reach the members in the game as CTMsgProc reads them: MsgCommonAck with its result for the
// member list, the guild record for its fields.
using System;
using System.Collections.Generic;

public class ServerGuildMember
{
    public ServerCharacter m_char;
    // CGuild.EM_GuildStep and CGuild.EM_MemberType
    public int m_nStep;
    public int m_nType;
}

public partial class ServerGuild
{
    public int m_nID;
    public string m_strName;
    public int m_nLev = 1;
    public int m_nExp;
    // applicants wait for an officer while set; otherwise they join at once
    public bool m_bVerify = true;
    public string m_strRecruitInfo = string.Empty;
    public string m_strNotice = string.Empty;
    public int m_nIcon;
    public string m_strCreateTime = string.Empty;
    // the guild quests' progress by CTBLInfo.ST_GuildQuest type
    public int[] m_arryQuestVar = new int[10];
    public List<ServerGuildMember> m_listMember = new List<ServerGuildMember>();
    public List<string> m_listLog = new List<string>();

    public ServerGuildMember Get(int nCharID)
    {
        return m_listMember.Find(delegate(ServerGuildMember m) { return m.m_char.m_nID == nCharID; });
    }

    public List<ServerGuildMember> Members
    {
        get { return m_listMember.FindAll(delegate(ServerGuildMember m) { return m.m_nType == (int)CGuild.EM_MemberType.Member; }); }
    }

    public CTBLInfo.CGuildUpInfo UpInfo
    {
        get { return CTBLInfo.Inst.getGuildUpInfo(m_nLev); }
    }

    // exp past the level's Exp raises the level while the table has a next one
    public void AddExp(int nExp)
    {
        m_nExp += nExp;
        while (UpInfo.nExp > 0 && m_nExp >= UpInfo.nExp && CTBLInfo.Inst.getGuildUpInfo(m_nLev + 1) != null)
        {
            m_nExp -= UpInfo.nExp;
            m_nLev++;
        }
    }
}

public partial class GameServer
{
    public Dictionary<int, ServerGuild> m_mGuild = new Dictionary<int, ServerGuild>();

    // the connection of a character in the game, or null
    public ServerSession Online(int nCharID)
    {
        for (int i = m_listSession.Count - 1; i >= 0; i--)
        {
            if (m_listSession[i].Char != null && m_listSession[i].Char.m_nID == nCharID)
            {
                return m_listSession[i];
            }
        }
        return null;
    }
}

public static class GuildHandlers
{
    // the fee that CUIAlliance_Create asks for
    const int CREATE_GOLD = 1000;
    // the money that each support received is worth (CUIMessage's AllianceGetSupport box)
    const int SUPPORT_MONEY = 5000;
    // the cooldown that keeps a player who left a guild from applying again (CUIAlliance.OnJoin)
    const int APPLY_COOLDOWN = 13;
    const int LIST_MAX = 20;

    public static ServerGuild GuildOf(ServerSession s)
    {
        ServerGuild g;
        s.m_server.m_mGuild.TryGetValue(s.Char.m_nGuildID, out g);
        return g;
    }

    public static CTMsg Ack(ITMsgProc.ENUM_CommonRetAck emRet, params int[] arryN)
    {
        CTMsg msg = new CTMsg("MsgCommonAck");
        msg.SetInt("type", (int)emRet);
        for (int i = 0; i < arryN.Length; i++)
        {
            msg.SetInt("ackn[" + i + "]", arryN[i]);
        }
        return msg;
    }

    // to the members in the game but one
    static void ToMembers(GameServer server, ServerGuild g, CTMsg msg, int nExceptID)
    {
        foreach (ServerGuildMember m in g.Members)
        {
            ServerSession s = server.Online(m.m_char.m_nID);
            if (s != null && m.m_char.m_nID != nExceptID)
            {
                s.Send(msg);
            }
        }
    }

    public static SAtomNode GuildNode(ServerGuild g)
    {
        ServerRecord r = new ServerRecord((int)ITMsgProc.EM_TMSGDEF.EM_TDATA_Guild, g.m_nID);
        r.SetInt("ID", g.m_nID);
        r.SetString("Name", g.m_strName);
        r.SetInt("Lev", g.m_nLev);
        r.SetInt("Exp", g.m_nExp);
        r.SetInt("Verify", g.m_bVerify ? 1 : 0);
        r.SetString("RecruitInfo", g.m_strRecruitInfo);
        r.SetString("Notice", g.m_strNotice);
        r.SetString("CreateTime", g.m_strCreateTime);
        r.SetInt("Icon", g.m_nIcon);
        r.SetInt("CurPoint", g.m_nWeekWin);
        r.SetInt("Rank", g.m_nRank);
        for (int i = 0; i < g.m_arryQuestVar.Length; i++)
        {
            r.SetInt("QuestVar[" + i + "]", g.m_arryQuestVar[i]);
        }
        return new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_Guild, g.m_nID, r);
    }

    // the guild's record to the members in the game
    public static void SendGuild(GameServer server, ServerGuild g)
    {
        foreach (ServerGuildMember m in g.Members)
        {
            ServerSession s = server.Online(m.m_char.m_nID);
            if (s != null)
            {
                s.SendSAtom(GuildNode(g));
            }
        }
    }

    static CTMsg MemberInfo(ServerGuild g, List<ServerGuildMember> list)
    {
        CTMsg msg = new CTMsg("MsgSynMemberInfo");
        msg.SetInt("ID", g.m_nID);
        msg.SetInt("Count", list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            string strSub = "stMemberInfo[" + i + "].";
            ServerCharacter c = list[i].m_char;
            msg.SetInt(strSub + "PlayerID", c.m_nID);
            msg.SetInt(strSub + "Lev", c.m_nLev);
            msg.SetString(strSub + "Name", c.m_strName);
            msg.SetInt(strSub + "Step", list[i].m_nStep);
            msg.SetInt(strSub + "Type", list[i].m_nType);
            msg.SetInt(strSub + "ArmyID", c.m_nArmyID);
        }
        return msg;
    }

    static CTMsg LogInfo(List<string> list)
    {
        CTMsg msg = new CTMsg("MsgSynLogToClient");
        msg.SetString("LogInfo", string.Join("|", list.ToArray()));
        return msg;
    }

    static void Log(GameServer server, ServerGuild g, string strLog, int nExceptID)
    {
        g.m_listLog.Add(strLog);
        ToMembers(server, g, LogInfo(new List<string>(new string[] { strLog })), nExceptID);
    }

    // everything a member's client keeps of its guild: the record, the members and applicants, the log, the raids
    static void SendAll(ServerSession s, ServerGuild g)
    {
        s.SendSAtom(GuildNode(g));
        s.Send(MemberInfo(g, g.m_listMember));
        s.Send(LogInfo(g.m_listLog));
        RaidHandlers.SendRaidReset(s);
    }

    [InitSync(85)]
    static void SyncGuild(ServerSession s)
    {
        ServerGuild g = GuildOf(s);
        if (g != null)
        {
            SendAll(s, g);
        }
    }

    [MsgHandler("MsgSynGuildInfoReq")]
    static void OnGuildList(ServerSession s, CTMsg msg)
    {
        CTMsg ret = new CTMsg("MsgSynGuildInfo");
        int n = 0;
        foreach (ServerGuild g in s.m_server.m_mGuild.Values)
        {
            if (n == LIST_MAX)
            {
                break;
            }
            string strSub = "stGuildInfo[" + n++ + "].";
            ret.SetInt(strSub + "ID", g.m_nID);
            ret.SetInt(strSub + "Lev", g.m_nLev);
            ret.SetString(strSub + "Name", g.m_strName);
            ret.SetString(strSub + "RecruitInfo", g.m_strRecruitInfo);
            ret.SetInt(strSub + "IconID", g.m_nIcon);
        }
        ret.SetInt("Count", n);
        s.Send(ret);
    }

    [MsgHandler("MsgCreateGuild")]
    static void OnCreate(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        string strName = msg.GetString("Name").Trim();
        if (strName.Length == 0 || c.m_nGuildID != 0)
        {
            return;
        }
        foreach (ServerGuild other in server.m_mGuild.Values)
        {
            if (other.m_strName == strName)
            {
                s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_SameName));
                return;
            }
        }
        if (c.m_nGold < CREATE_GOLD)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoRice));
            return;
        }
        c.m_nGold -= CREATE_GOLD;
        LeaveApplications(server, c);
        ServerGuild g = new ServerGuild();
        g.m_nID = server.NewID();
        g.m_strName = strName;
        g.m_strCreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        ServerGuildMember m = new ServerGuildMember();
        m.m_char = c;
        m.m_nStep = (int)CGuild.EM_GuildStep.EM_GuildStep_President;
        g.m_listMember.Add(m);
        g.m_listLog.Add(c.m_strName + " founded the guild.");
        server.m_mGuild.Add(g.m_nID, g);
        c.m_nGuildID = g.m_nID;
        // the client takes the new id first, so that the record that follows opens its home page
        s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_CreateSucc, g.m_nID));
        SendAll(s, g);
        s.Send(LoginHandlers.BaseInfo(c));
    }

    // a player who joins a guild is no longer waiting on the others
    static void LeaveApplications(GameServer server, ServerCharacter c)
    {
        foreach (ServerGuild g in server.m_mGuild.Values)
        {
            ServerGuildMember m = g.Get(c.m_nID);
            if (m != null && m.m_nType == (int)CGuild.EM_MemberType.Apply)
            {
                g.m_listMember.Remove(m);
                ToMembers(server, g, Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_HasGuild, c.m_nID), 0);
            }
        }
    }

    [MsgHandler("MsgApplyInfo")]
    static void OnApply(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        ServerGuild g;
        if (!server.m_mGuild.TryGetValue(msg.GetInt("GuildID"), out g))
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ApplyAckNoGuild));
            return;
        }
        if (c.m_nGuildID != 0)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ApplyAck, 1));
            return;
        }
        if (c.m_mCoolDown[APPLY_COOLDOWN].LeftTime > 0)
        {
            return;
        }
        if (g.Members.Count >= g.UpInfo.nNum)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_GuildFull));
            return;
        }
        ServerGuildMember m = g.Get(c.m_nID);
        if (m == null)
        {
            m = new ServerGuildMember();
            m.m_char = c;
            m.m_nType = (int)CGuild.EM_MemberType.Apply;
            g.m_listMember.Add(m);
            ToMembers(server, g, MemberInfo(g, new List<ServerGuildMember>(new ServerGuildMember[] { m })), 0);
        }
        s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ApplyAck, 0));
        if (!g.m_bVerify)
        {
            Join(server, g, m);
        }
    }

    // an applicant becomes a normal member: the members hear it as an accepted application, the new member gets
    // the whole guild
    static void Join(GameServer server, ServerGuild g, ServerGuildMember m)
    {
        m.m_nType = (int)CGuild.EM_MemberType.Member;
        m.m_nStep = (int)CGuild.EM_GuildStep.EM_GuildStep_Normal;
        m.m_char.m_nGuildID = g.m_nID;
        LeaveApplications(server, m.m_char);
        ToMembers(server, g, Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ProcApplyInfo, 1, m.m_char.m_nID), m.m_char.m_nID);
        Log(server, g, m.m_char.m_strName + " joined the guild.", m.m_char.m_nID);
        ServerSession s = server.Online(m.m_char.m_nID);
        if (s != null)
        {
            SendAll(s, g);
        }
    }

    static bool IsOfficer(ServerGuildMember m)
    {
        return m != null && m.m_nType == (int)CGuild.EM_MemberType.Member && m.m_nStep <= (int)CGuild.EM_GuildStep.EM_GuildStep_Vicechairman;
    }

    [MsgHandler("MsgProcApplyInfo")]
    static void OnProcApply(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerGuild g = GuildOf(s);
        if (g == null || !IsOfficer(g.Get(s.Char.m_nID)))
        {
            return;
        }
        int nPlayerID = msg.GetInt("PlayerID");
        ServerGuildMember m = g.Get(nPlayerID);
        if (m == null || m.m_nType != (int)CGuild.EM_MemberType.Apply)
        {
            return;
        }
        if (msg.GetInt("Agree") == 0)
        {
            g.m_listMember.Remove(m);
            ToMembers(server, g, Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ProcApplyInfo, 0, nPlayerID), 0);
            return;
        }
        if (g.Members.Count >= g.UpInfo.nNum)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_GuildFull));
            return;
        }
        Join(server, g, m);
    }

    [MsgHandler("MsgChgMemberStep")]
    static void OnChgStep(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerGuild g = GuildOf(s);
        ServerGuildMember me = g == null ? null : g.Get(s.Char.m_nID);
        ServerGuildMember m = g == null ? null : g.Get(msg.GetInt("PlayerID"));
        int nStep = msg.GetInt("Step");
        // an officer moves a lower member between the steps below his own
        if (!IsOfficer(me) || m == null || m.m_nType != (int)CGuild.EM_MemberType.Member || m.m_nStep <= me.m_nStep
            || nStep <= me.m_nStep || nStep > (int)CGuild.EM_GuildStep.EM_GuildStep_Normal)
        {
            return;
        }
        if (nStep < m.m_nStep && g.Members.FindAll(delegate(ServerGuildMember o) { return o.m_nStep == nStep; }).Count >= g.UpInfo.nLeaderNum)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_Vicechairman));
            return;
        }
        m.m_nStep = nStep;
        ToMembers(server, g, Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_ChgMemberStep, m.m_char.m_nID, nStep), 0);
    }

    // a member leaves (quits or is kicked): the others drop him, he drops the guild and may not apply for a while
    static void Leave(GameServer server, ServerGuild g, ServerGuildMember m, string strLog)
    {
        g.m_listMember.Remove(m);
        m.m_char.m_nGuildID = 0;
        ToMembers(server, g, Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_DelMember, m.m_char.m_nID), 0);
        Log(server, g, strLog, 0);
        ServerSession s = server.Online(m.m_char.m_nID);
        if (s != null)
        {
            s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_QuitGuild));
        }
        ServerGive.SetCoolDown(server, m.m_char, APPLY_COOLDOWN, true);
    }

    [MsgHandler("MsgKickMember")]
    static void OnKick(ServerSession s, CTMsg msg)
    {
        ServerGuild g = GuildOf(s);
        ServerGuildMember me = g == null ? null : g.Get(s.Char.m_nID);
        ServerGuildMember m = g == null ? null : g.Get(msg.GetInt("PlayerID"));
        if (IsOfficer(me) && m != null && m.m_nType == (int)CGuild.EM_MemberType.Member && m.m_nStep > me.m_nStep)
        {
            Leave(s.m_server, g, m, m.m_char.m_strName + " was removed from the guild.");
        }
    }

    // the president dissolves the guild instead
    [MsgHandler("MsgQuitGuild")]
    static void OnQuit(ServerSession s, CTMsg msg)
    {
        ServerGuild g = GuildOf(s);
        ServerGuildMember me = g == null ? null : g.Get(s.Char.m_nID);
        if (me != null && me.m_nStep != (int)CGuild.EM_GuildStep.EM_GuildStep_President)
        {
            Leave(s.m_server, g, me, s.Char.m_strName + " left the guild.");
        }
    }

    [MsgHandler("MsgDissolveGuild")]
    static void OnDissolve(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerGuild g = GuildOf(s);
        ServerGuildMember me = g == null ? null : g.Get(s.Char.m_nID);
        if (me == null || me.m_nStep != (int)CGuild.EM_GuildStep.EM_GuildStep_President)
        {
            return;
        }
        foreach (ServerGuildMember m in g.Members)
        {
            m.m_char.m_nGuildID = 0;
            ServerSession other = server.Online(m.m_char.m_nID);
            if (other != null)
            {
                other.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_QuitGuild));
                other.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_DissolveGuild, g.m_nID));
            }
        }
        server.m_mGuild.Remove(g.m_nID);
    }

    [MsgHandler("MsgAmendGuild")]
    static void OnAmend(ServerSession s, CTMsg msg)
    {
        ServerGuild g = GuildOf(s);
        if (g == null || !IsOfficer(g.Get(s.Char.m_nID)))
        {
            return;
        }
        g.m_bVerify = msg.GetInt("Verify") != 0;
        g.m_nIcon = msg.GetInt("Icon");
        g.m_strRecruitInfo = msg.GetString("ApplyInfo");
        g.m_strNotice = msg.GetString("Notice");
        SendGuild(s.m_server, g);
    }

    // Type is the GuildSupport row: paid in money (1) or gold (2) once a day to a lower member, it is worth one
    // support to him and its Reward in exp to the guild; gold given counts for the guild's gold quest.
    [MsgHandler("MsgSupportPlayer")]
    static void OnSupport(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        ServerGuild g = GuildOf(s);
        ServerGuildMember m = g == null ? null : g.Get(msg.GetInt("PlayerID"));
        CTBLInfo.CAllianceSupport sup = CTBLInfo.Inst.getAllianceSupInfo(msg.GetInt("Type"));
        if (m == null || m.m_nType != (int)CGuild.EM_MemberType.Member || sup == null || sup.nID > g.UpInfo.nHelp
            || ServerGive.GetAttr(c, EM_ATTR_DEFINE.usesupportcount) != 0 || c.m_nLev <= m.m_char.m_nLev)
        {
            return;
        }
        if (sup.nSupType == 1)
        {
            if (c.m_nMoney < sup.nSupCost)
            {
                s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoMoney));
                return;
            }
            c.m_nMoney -= sup.nSupCost;
        }
        else
        {
            if (c.m_nGold < sup.nSupCost)
            {
                s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoRice));
                return;
            }
            c.m_nGold -= sup.nSupCost;
            g.m_arryQuestVar[(int)CGuild.EM_GuildQuestType.EM_GuildQuestType_Gold] += sup.nSupCost;
        }
        s.Send(LoginHandlers.BaseInfo(c));
        ServerGive.SetAttr(server, c, EM_ATTR_DEFINE.usesupportcount, 1);
        m.m_char.m_nSupport++;
        ServerSession other = server.Online(m.m_char.m_nID);
        if (other != null)
        {
            other.Send(LoginHandlers.BaseInfo(m.m_char));
        }
        g.AddExp(sup.nReward);
        SendGuild(server, g);
        Log(server, g, c.m_strName + " supported " + m.m_char.m_strName + ".", 0);
    }

    [MsgHandler("MsgGetSupportMoney")]
    static void OnGetSupportMoney(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        if (c.m_nSupport > 0)
        {
            int nMoney = c.m_nSupport * SUPPORT_MONEY;
            c.m_nSupport = 0;
            ServerGive.Give(s, RewardProp.money, 0, nMoney);
        }
    }

    // once a day: one item of each of the guild level's three reward lists
    [MsgHandler("MsgGetGuildReward")]
    static void OnGetGuildReward(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        ServerGuild g = GuildOf(s);
        if (g == null || ServerGive.GetAttr(c, EM_ATTR_DEFINE.getguildreward) != 0)
        {
            return;
        }
        CTBLInfo.CGuildUpInfo info = g.UpInfo;
        Random random = new Random();
        int n1 = random.Next(info.dicReward01.Count);
        int n2 = random.Next(info.dicReward02.Count);
        int n3 = random.Next(info.dicReward03.Count);
        ServerGive.Give(s, RewardProp.item, info.dicReward01[n1].nItemID, info.dicReward01[n1].nNum);
        ServerGive.Give(s, RewardProp.item, info.dicReward02[n2].nItemID, info.dicReward02[n2].nNum);
        ServerGive.Give(s, RewardProp.item, info.dicReward03[n3].nItemID, info.dicReward03[n3].nNum);
        ServerGive.SetAttr(server, c, EM_ATTR_DEFINE.getguildreward, 1);
        s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_GetGuildReward, g.m_nLev, n1, n2, n3));
    }

    // the kinds of a guild quest's rewards, as CUIQuest_ItemGuild shows them
    static readonly RewardProp[] s_arryQuestReward = { RewardProp.invalid, RewardProp.money, RewardProp.gold, RewardProp.soul, RewardProp.exp, RewardProp.medal };

    // a guild quest whose progress reached its Var, once: attribute 100 + type - 1 marks it taken
    [MsgHandler("MsgGetReward")]
    static void OnGetQuestReward(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        ServerCharacter c = s.Char;
        ServerGuild g = GuildOf(s);
        int nType = msg.GetInt("Type");
        CTBLInfo.ST_GuildQuest quest = CTBLInfo.Inst.GetGuildQuest(nType);
        EM_ATTR_DEFINE emTaken = (EM_ATTR_DEFINE)(EM_ATTR_DEFINE.guildguest_gold + nType - 1);
        if (g == null || quest == null || g.m_nLev < quest.nNeedLev || g.m_arryQuestVar[nType] < quest.nRightVar || ServerGive.GetAttr(c, emTaken) != 0)
        {
            return;
        }
        for (int i = 0; i < quest.nRewardCount; i++)
        {
            ServerGive.Give(s, s_arryQuestReward[quest.arryReward[i, 0]], 0, quest.arryReward[i, 1]);
        }
        ServerGive.SetAttr(server, c, emTaken, 1);
        s.Send(Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_GetReward, nType));
    }
}
