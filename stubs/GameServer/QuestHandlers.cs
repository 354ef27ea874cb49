// Each character's quests on the game server stand-in (see GameServer.cs), by the quest table and the quest files
// that the client reads too (CQuestConstSet): a state and a value per condition. The login sends them all
// (MsgSyncQuestInfo, laid out as CQuestSet.LoadData reads them); a job that counts toward quests calls Count with the
// name that the quest files give the variable ("Battles_won"), or SetVar for the value stores (levels, guild raid
// attempts and rolls), and the client hears each change (MsgQuestVarChg) and each quest finished (MsgSyncQuestSucc).
// A finished quest is claimed with MsgSyncQuestSucc: its rewards, MsgCommonAck QuestDone, and the quests that waited
// on it shown (MsgSyncQuestBroken).
using System;
using System.Collections.Generic;

public class ServerQuest
{
    public CQuestConst m_const;
    public CQuest.EM_QUESTSTATE m_emState = CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Normal;
    public uint m_nSucTime;
    // a value per condition, in the order of the quest file's conditions
    public double[] m_arryValue;
}

public partial class ServerCharacter
{
    Dictionary<int, ServerQuest> m_mQuest;

    public Dictionary<int, ServerQuest> Quests
    {
        get
        {
            if (m_mQuest == null)
            {
                m_mQuest = new Dictionary<int, ServerQuest>();
                CQuestConstSet.GetInstance().LoadFromTBL("config/tbl/quest");
                foreach (CQuestConst qc in CQuestConstSet.GetInstance())
                {
                    ServerQuest q = new ServerQuest();
                    q.m_const = qc;
                    q.m_arryValue = new double[qc.GetCdnSize()];
                    m_mQuest.Add(qc.GetID(), q);
                }
            }
            return m_mQuest;
        }
    }
}

public static class QuestHandlers
{
    const byte DATA_VERSION = 1;

    // the character's value of an attribute that a quest asks for
    static double Attr(ServerCharacter c, EM_ATTR_DEFINE emAttr)
    {
        switch (emAttr)
        {
            case EM_ATTR_DEFINE.lev:
                return c.m_nLev;
            case EM_ATTR_DEFINE.exp:
                return c.m_nExp;
            case EM_ATTR_DEFINE.money:
                return c.m_nMoney;
            case EM_ATTR_DEFINE.gold:
                return c.m_nGold;
            case EM_ATTR_DEFINE.soul:
                return c.m_nSoul;
            case EM_ATTR_DEFINE.medal:
                return c.m_nMedal;
            case EM_ATTR_DEFINE.viplev:
                return c.m_nVipLev;
        }
        return ServerGive.GetAttr(c, emAttr);
    }

    static double Value(ServerCharacter c, ServerQuest q, int nCdn)
    {
        QuestCdnConst cdn = q.m_const.GetCdn(nCdn);
        return cdn.GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Attr ? Attr(c, (EM_ATTR_DEFINE)cdn.GetSecType()) : q.m_arryValue[nCdn];
    }

    // A normal achievement or task whose conditions are all met is finished (the value stores never are).
    static bool Finish(ServerCharacter c, ServerQuest q)
    {
        if (q.m_emState != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Normal || q.m_const.GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_Auxiliary)
        {
            return false;
        }
        for (int i = 0; i < q.m_const.GetCdnSize(); i++)
        {
            if (!q.m_const.GetCdn(i).ExecCheck(Value(c, q, i)))
            {
                return false;
            }
        }
        q.m_emState = CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ;
        q.m_nSucTime = (uint)CTTime.Instance.GetTiSecByDT(DateTime.Now);
        return true;
    }

    static void SendSucc(ServerSession s, int idQuest)
    {
        CTMsg msg = new CTMsg("MsgSyncQuestSucc");
        msg.SetInt("questId", idQuest);
        s.Send(msg);
    }

    // The character's attributes that quest conditions name (the client's quests read them with CPlayer.GetAttr),
    // sent as MsgSynBuildInAttr with the login and when they change; a quest they finish is sent too.
    public static void SyncAttrs(GameServer server, ServerCharacter c)
    {
        ServerSession s = server.Online(c.m_nID);
        List<int> listSent = new List<int>();
        foreach (KeyValuePair<int, ServerQuest> kv in c.Quests)
        {
            for (int i = 0; i < kv.Value.m_const.GetCdnSize(); i++)
            {
                QuestCdnConst cdn = kv.Value.m_const.GetCdn(i);
                if (s != null && cdn.GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Attr && !listSent.Contains(cdn.GetSecType()))
                {
                    listSent.Add(cdn.GetSecType());
                    CTMsg msg = new CTMsg("MsgSynBuildInAttr");
                    msg.SetInt("Type", cdn.GetSecType());
                    msg.SetInt("Value", (int)Attr(c, (EM_ATTR_DEFINE)cdn.GetSecType()));
                    s.Send(msg);
                }
            }
            if (Finish(c, kv.Value) && s != null)
            {
                SendSucc(s, kv.Key);
            }
        }
    }

    public static void SyncQuests(ServerSession s)
    {
        ServerCharacter c = s.Char;
        SyncAttrs(s.m_server, c);
        List<byte> data = new List<byte>();
        data.Add(DATA_VERSION);
        data.AddRange(BitConverter.GetBytes((short)c.Quests.Count));
        foreach (KeyValuePair<int, ServerQuest> kv in c.Quests)
        {
            ServerQuest q = kv.Value;
            Finish(c, q);
            data.AddRange(BitConverter.GetBytes((short)kv.Key));
            data.AddRange(BitConverter.GetBytes((int)q.m_emState));
            if (q.m_emState == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
            {
                data.AddRange(BitConverter.GetBytes(q.m_nSucTime));
            }
            data.AddRange(BitConverter.GetBytes(q.m_arryValue.Length));
            for (int i = 0; i < q.m_arryValue.Length; i++)
            {
                double fValue = Value(c, q, i);
                CQuest.EM_VARTYPE emType = CQuest.DiscernVarType(fValue);
                data.Add((byte)emType);
                switch (emType)
                {
                    case CQuest.EM_VARTYPE.EM_VARTYPE_byte:
                        data.Add((byte)fValue);
                        break;
                    case CQuest.EM_VARTYPE.EM_VARTYPE_short:
                        data.AddRange(BitConverter.GetBytes((short)fValue));
                        break;
                    case CQuest.EM_VARTYPE.EM_VARTYPE_int:
                        data.AddRange(BitConverter.GetBytes((int)fValue));
                        break;
                    default:
                        data.AddRange(BitConverter.GetBytes(fValue));
                        break;
                }
            }
        }
        CTMsg msg = new CTMsg("MsgSyncQuestInfo");
        msg.SetBuff("questData", data.ToArray());
        msg.SetInt("questDataRealLen", data.Count);
        msg.SetInt("addiAttrRealLen", 0);
        s.Send(msg);
    }

    // Sets a condition's value (by condition index) and tells the client; a quest it finishes is sent too.
    public static void SetValue(GameServer server, ServerCharacter c, int idQuest, int nCdn, double fValue)
    {
        ServerQuest q = c.Quests[idQuest];
        q.m_arryValue[nCdn] = fValue;
        ServerSession s = server.Online(c.m_nID);
        if (s != null)
        {
            CTMsg msg = new CTMsg("MsgQuestVarChg");
            msg.SetInt("idQuest", idQuest);
            msg.SetInt("nIdx", nCdn);
            msg.SetFloat("fValue", (float)fValue);
            s.Send(msg);
        }
        if (Finish(c, q) && s != null)
        {
            SendSucc(s, idQuest);
        }
    }

    // The value store idQuest's variable nVar ("var<nVar>" of its file; CQuestSet.GetQuestVar reads it).
    public static double GetVar(ServerCharacter c, int idQuest, int nVar)
    {
        ServerQuest q = c.Quests[idQuest];
        return q.m_arryValue[VarCdn(q, nVar)];
    }

    public static void SetVar(GameServer server, ServerCharacter c, int idQuest, int nVar, double fValue)
    {
        SetValue(server, c, idQuest, VarCdn(c.Quests[idQuest], nVar), fValue);
    }

    static int VarCdn(ServerQuest q, int nVar)
    {
        for (int i = 0; i < q.m_const.GetCdnSize(); i++)
        {
            QuestCdnConst cdn = q.m_const.GetCdn(i);
            if (cdn.GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Var && cdn.GetSecType() == nVar)
            {
                return i;
            }
        }
        return -1;
    }

    // A job done nCount times: every unfinished quest with a variable of that name counts it.
    public static void Count(GameServer server, ServerCharacter c, string strVar, int nCount)
    {
        foreach (KeyValuePair<int, ServerQuest> kv in c.Quests)
        {
            ServerQuest q = kv.Value;
            for (int i = 0; i < q.m_const.GetCdnSize(); i++)
            {
                if (q.m_emState == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Normal && q.m_const.GetCdn(i).GetDesc() == strVar
                    && q.m_const.GetCdn(i).GetCdnType() == EM_QuestCdnType.EM_QuestCdnType_Var)
                {
                    SetValue(server, c, kv.Key, i, q.m_arryValue[i] + nCount);
                }
            }
        }
    }

    // the kinds of a quest's attribute rewards (CQuestConst.ST_Reward.nSecType) that the character gets
    static RewardProp RewardOf(EM_ATTR_DEFINE emAttr)
    {
        switch (emAttr)
        {
            case EM_ATTR_DEFINE.money:
                return RewardProp.money;
            case EM_ATTR_DEFINE.gold:
                return RewardProp.gold;
            case EM_ATTR_DEFINE.exp:
                return RewardProp.exp;
            case EM_ATTR_DEFINE.soul:
                return RewardProp.soul;
            case EM_ATTR_DEFINE.medal:
                return RewardProp.medal;
        }
        return RewardProp.invalid;
    }

    // The claim of a finished quest: its rewards, then QuestDone, then the quests that depended on it shown.
    [MsgHandler("MsgSyncQuestSucc")]
    static void OnClaim(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int idQuest = msg.GetInt("questId");
        ServerQuest q;
        if (!c.Quests.TryGetValue(idQuest, out q))
        {
            return;
        }
        Finish(c, q);
        if (q.m_emState != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
        {
            return;
        }
        q.m_emState = CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done;
        for (int i = 0; i < q.m_const.GetRewardSize(); i++)
        {
            CQuestConst.ST_Reward reward;
            q.m_const.GetReward(i, out reward);
            if (reward.emType == EM_QuestRewardType.EM_QuestRewardType_Item)
            {
                ServerGive.Give(s, RewardProp.item, (int)reward.fData, reward.nNum);
            }
            else
            {
                ServerGive.Give(s, RewardOf((EM_ATTR_DEFINE)reward.nSecType), 0, (int)reward.fData);
            }
        }
        s.Send(GuildHandlers.Ack(ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_QuestDone, idQuest));
        foreach (KeyValuePair<int, ServerQuest> kv in c.Quests)
        {
            if (kv.Value.m_const.HasDepend(idQuest) && Shown(c, kv.Value))
            {
                CTMsg broken = new CTMsg("MsgSyncQuestBroken");
                broken.SetInt("questId", kv.Key);
                s.Send(broken);
                if (Finish(c, kv.Value))
                {
                    SendSucc(s, kv.Key);
                }
            }
        }
    }

    // every quest it depends on is claimed
    static bool Shown(ServerCharacter c, ServerQuest q)
    {
        for (int i = 0; i < q.m_const.GetDependSize(); i++)
        {
            if (c.Quests[q.m_const.GetDepend(i)].m_emState != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
            {
                return false;
            }
        }
        return true;
    }
}
