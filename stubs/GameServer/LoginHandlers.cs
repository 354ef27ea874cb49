// The login chain of the game server stand-in (see GameServer.cs), as CTMsgProc reads it: login
// server (MsgLogin, registering, MsgBindAccount), gate (MsgCheckSession, MsgEntryWorld/MsgReConn,
// MsgCreateChar) and the burst after MsgClientInit that ends with MsgPostEnterGameEnd.
using System;
using System.Collections.Generic;

public static class LoginHandlers
{
    const int LOGIN_OK = 0;
    const int LOGIN_BADUSER = 1;
    const int LOGIN_VERSION = 3;
    const int ENTRY_NOCHAR = 3;
    const int CREATE_OK = 1;
    const int CREATE_DUPLICATE = 3;
    const int BIND_DUPLICATE = 0;
    const int BIND_OK = 1;

    [MsgHandler("MsgHandClasp")]
    static void OnHandClasp(ServerSession s, CTMsg msg)
    {
    }

    static string Key(int nPlatform, string strName)
    {
        return nPlatform + ":" + strName;
    }

    static ServerAccount NewAccount(GameServer server, int nPlatform, string strName, string strPwd, bool bBound)
    {
        ServerAccount acc = new ServerAccount();
        acc.m_nID = server.NewID();
        acc.m_nPlatform = nPlatform;
        acc.m_strName = strName;
        acc.m_strPwd = strPwd;
        acc.m_bBound = bBound;
        server.m_mAccount.Add(Key(nPlatform, strName), acc);
        return acc;
    }

    // nType: the channel (0 the game's own accounts, 1 the sign-in service, whose token uCode names
    // the account); an unknown account is made, a known one needs its password; RegType 1/2
    // registers (manual, guest) and answers MsgSynAccId only.
    [MsgHandler("MsgLogin")]
    static void OnLogin(ServerSession s, CTMsg msg)
    {
        GameServer server = s.m_server;
        int nPlatform = msg.GetInt("nType");
        int nRegType = msg.GetInt("RegType");
        string strName = msg.GetString("szName");
        string strPwd = msg.GetString("szPWD");
        if (msg.GetString("szVersion") != server.m_strVersion)
        {
            SendLoginRet(s, LOGIN_VERSION, null);
            return;
        }
        if (nPlatform == (int)GameDef.emPlatformType.emPlatformType_UC)
        {
            // the sign-in service's token ("sid-" + its account; see stubs/AnySDK)
            string strToken = msg.GetString("uCode");
            if (!strToken.StartsWith("sid-"))
            {
                SendLoginRet(s, LOGIN_BADUSER, null);
                return;
            }
            strName = strToken.Substring(4);
            strPwd = string.Empty;
        }
        ServerAccount acc;
        server.m_mAccount.TryGetValue(Key(nPlatform, strName), out acc);
        if (nRegType != (int)ITMsgProc.EM_RegType.EM_RegType_Null)
        {
            // a guest account registered again with its own password is the same guest
            int nRet = (int)ITMsgProc.ENUM_RegisterRet.ENUM_RegisterRet_Succ;
            if (acc == null)
            {
                acc = NewAccount(server, nPlatform, strName, strPwd, nRegType == (int)ITMsgProc.EM_RegType.EM_RegType_Manual);
            }
            else if (nRegType != (int)ITMsgProc.EM_RegType.EM_RegType_Auto || acc.m_strPwd != strPwd)
            {
                nRet = (int)ITMsgProc.ENUM_RegisterRet.ENUM_RegisterRet_Duplicated;
            }
            CTMsg ret = new CTMsg("MsgSynAccId");
            ret.SetInt("ret", nRet);
            ret.SetInt("RegType", nRegType);
            ret.SetInt("AccId", acc.m_nID);
            ret.SetString("szName", strName);
            ret.SetString("szPWD", strPwd);
            s.Send(ret);
            return;
        }
        if (acc == null)
        {
            acc = NewAccount(server, nPlatform, strName, strPwd, true);
        }
        else if (acc.m_strPwd != strPwd)
        {
            SendLoginRet(s, LOGIN_BADUSER, null);
            return;
        }
        acc.m_nSession = server.NewSession();
        SendLoginRet(s, LOGIN_OK, acc);
    }

    // the gate's address: by name (DNS), and as IPv4 in nIPs[0] for the client's fallback
    static void SendLoginRet(ServerSession s, int nResult, ServerAccount acc)
    {
        CTMsg ret = new CTMsg("MsgLoginRet");
        ret.SetInt("nResult", nResult);
        if (acc != null)
        {
            ret.SetString("UserId", acc.m_nID.ToString());
            ret.SetString("UserName", acc.m_strName);
            ret.SetInt("IsBind", acc.m_bBound ? 1 : 0);
            ret.SetInt("nCount", 1);
            ret.SetString("DNS", s.m_server.m_strHost);
            ret.SetInt("DNSPort", s.m_server.GatePort);
            ret.SetInt("nIPs[0]", BitConverter.ToInt32(System.Net.IPAddress.Parse(s.m_server.m_strHost).GetAddressBytes(), 0));
            ret.SetInt("nPort", s.m_server.GatePort);
            ret.SetInt("nAccountID", acc.m_nID);
            ret.SetInt("nSession", acc.m_nSession);
        }
        s.Send(ret);
    }

    // a guest gives itself a name and password: Result 0 when the name is taken
    [MsgHandler("MsgBindAccount")]
    static void OnBindAccount(ServerSession s, CTMsg msg)
    {
        ServerAccount acc = s.m_account;
        string strName = msg.GetString("szName");
        string strPwd = msg.GetString("szPWD");
        string strKey = Key(acc.m_nPlatform, strName);
        CTMsg ret = new CTMsg("MsgBindAccount");
        ret.SetInt("Platform", acc.m_nPlatform);
        ret.SetInt("AccountId", acc.m_nID);
        ret.SetString("szName", strName);
        ret.SetString("szPWD", strPwd);
        if (s.m_server.m_mAccount.ContainsKey(strKey))
        {
            ret.SetInt("Result", BIND_DUPLICATE);
        }
        else
        {
            s.m_server.m_mAccount.Remove(Key(acc.m_nPlatform, acc.m_strName));
            acc.m_strName = strName;
            acc.m_strPwd = strPwd;
            acc.m_bBound = true;
            s.m_server.m_mAccount.Add(strKey, acc);
            ret.SetInt("Result", BIND_OK);
        }
        s.Send(ret);
    }

    // the gate takes the session that the login server gave; another one is turned away
    [MsgHandler("MsgCheckSession")]
    static void OnCheckSession(ServerSession s, CTMsg msg)
    {
        int nSession = msg.GetInt("nSession");
        foreach (ServerAccount acc in s.m_server.m_mAccount.Values)
        {
            if (nSession != 0 && acc.m_nSession == nSession)
            {
                s.m_account = acc;
                s.Send(new CTMsg("MsgCheckSessionAck"));
                return;
            }
        }
        s.Close();
    }

    [MsgHandler("MsgEntryWorld")]
    static void OnEntryWorld(ServerSession s, CTMsg msg)
    {
        if (s.Char == null)
        {
            CTMsg ret = new CTMsg("MsgEntryWorldRet");
            ret.SetInt("nResult", ENTRY_NOCHAR);
            s.Send(ret);
            return;
        }
        SendCharEntryWorld(s);
    }

    [MsgHandler("MsgReConn")]
    static void OnReConn(ServerSession s, CTMsg msg)
    {
        OnEntryWorld(s, msg);
    }

    static void SendCharEntryWorld(ServerSession s)
    {
        CTMsg ret = new CTMsg("MsgCharEntryWorld");
        ret.SetInt("CharID", s.Char.m_nID);
        s.Send(ret);
    }

    [MsgHandler("MsgCreateChar")]
    static void OnCreateChar(ServerSession s, CTMsg msg)
    {
        string strName = msg.GetString("CharName");
        CTMsg ret = new CTMsg("MsgCreateCharAck");
        foreach (ServerCharacter other in s.m_server.m_mChar.Values)
        {
            if (other.m_strName == strName)
            {
                ret.SetInt("nResult", CREATE_DUPLICATE);
                s.Send(ret);
                return;
            }
        }
        ServerCharacter c = NewCharacter(s.m_server, s.m_account, strName, msg.GetInt("Sex"), msg.GetBuff("Avatar"));
        // the id that a GM's tool mails a character by: the client shows it nowhere
        UnityEngine.Debug.Log("[GameServer] character " + strName + " of account " + s.m_account.m_strName + ": id " + c.m_nID);
        ret.SetInt("nResult", CREATE_OK);
        s.Send(ret);
        SendCharEntryWorld(s);
    }

    // What the offline CUILogin.LocalInit gives a player: level 1, 100 stamina, 9999 money, 123 gold,
    // and six generals of level 1 (General ids 2, 3, 6, 15, 5, 4, the third with its third troop)
    // in the first six places of the normal formation.
    static readonly int[] s_arryGeneral = { 2, 3, 6, 15, 5, 4 };
    static readonly int[] s_arryTroop = { 0, 0, 2, 0, 0, 0 };

    static ServerCharacter NewCharacter(GameServer server, ServerAccount acc, string strName, int nSex, byte[] byAvatar)
    {
        ServerCharacter c = new ServerCharacter();
        c.m_nID = server.NewID();
        c.m_account = acc;
        c.m_strName = strName;
        c.m_nSex = nSex;
        c.m_byAvatar = byAvatar;
        c.m_nLev = 1;
        c.m_nStamina = 100;
        c.m_nMoney = 9999;
        c.m_nGold = 123;
        c.m_nArmyID = server.NewID();
        c.m_bagItem = NewBag(server, CBag.EUM_BAGTYPE.PlayerItemBag, c.m_nID);
        c.m_bagEquip = NewBag(server, CBag.EUM_BAGTYPE.PlayerEquipBag, c.m_nID);
        c.m_bagMat = NewBag(server, CBag.EUM_BAGTYPE.PlayerMatBag, c.m_nID);
        for (int i = 0; i < s_arryGeneral.Length; i++)
        {
            ServerGeneral g = new ServerGeneral();
            g.m_nID = server.NewID();
            g.m_nTBID = s_arryGeneral[i];
            g.m_nType = 2;
            List<int> listSoldier = CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).listSoldierIDs;
            for (int j = 0; j < listSoldier.Count && j < g.m_arrySoldier.Length; j++)
            {
                g.m_arrySoldier[j] = listSoldier[j];
            }
            g.m_nSoldier = listSoldier[s_arryTroop[i]];
            g.m_bagEquip = NewBag(server, CBag.EUM_BAGTYPE.HeroCharactorBag, g.m_nID);
            c.InitGeneral(server, g);
            c.m_listGeneral.Add(g);
            c.m_arryFormation[(int)CArmy.EM_FormationType.EM_FormationType_Normal, i] = g.m_nID;
        }
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/CoolDown");
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            ServerCoolDown cd = new ServerCoolDown();
            tbl.GetIntByName("ID", out cd.m_nTBLID);
            c.m_mCoolDown[cd.m_nTBLID] = cd;
        }
        acc.m_char = c;
        server.m_mChar.Add(c.m_nID, c);
        return c;
    }

    // as many places as the bag's layout holds
    public static ServerBag NewBag(GameServer server, CBag.EUM_BAGTYPE emType, int nOwnerID)
    {
        ServerBag bag = new ServerBag(server.NewID(), (int)emType, nOwnerID, 0);
        bag.m_arrySlot = new ServerItem[new ServerRecord(bag.RecordType, 0).Capacity("stObjs")];
        return bag;
    }

    [MsgHandler("MsgClientInit")]
    static void OnClientInit(ServerSession s, CTMsg msg)
    {
        s.m_bEntered = true;
        s.m_server.RunInitSync(s);
        s.Send(new CTMsg("MsgPostEnterGameEnd"));
    }

    [InitSync(0)]
    static void SyncBaseInfo(ServerSession s)
    {
        s.Send(BaseInfo(s.Char));
    }

    public static CTMsg BaseInfo(ServerCharacter c)
    {
        CTMsg msg = new CTMsg("MsgSyncBaseInfo");
        msg.SetString("name", c.m_strName);
        msg.SetInt("Lev", c.m_nLev);
        msg.SetInt("Exp", c.m_nExp);
        msg.SetInt("Money", c.m_nMoney);
        msg.SetInt("Gold", c.m_nGold);
        msg.SetInt("Sex", c.m_nSex);
        msg.SetBuff("avatar", c.m_byAvatar);
        msg.SetInt("Rank", c.m_nRank);
        msg.SetInt("HisRank", c.m_nHisRank);
        msg.SetInt("Soul", c.m_nSoul);
        msg.SetInt("Combat", c.m_nCombat);
        msg.SetInt("Medal", c.m_nMedal);
        msg.SetInt("Stamina", c.m_nStamina);
        msg.SetInt("DuelNum", c.m_nDuelNum);
        msg.SetInt("RefreshDuel", c.m_nRefreshDuel);
        msg.SetInt("ArmyID", c.m_nArmyID);
        msg.SetInt("VipLev", c.m_nVipLev);
        msg.SetInt("GuildID", c.m_nGuildID);
        msg.SetInt("Support", c.m_nSupport);
        msg.SetInt("StaminaBuyCount", c.m_nStaminaBuyCount);
        msg.SetInt("MoneyBuyCount", c.m_nMoneyBuyCount);
        msg.SetInt("SoulBuyCount", c.m_nSoulBuyCount);
        msg.SetInt("IsGM", c.m_bGM ? 1 : 0);
        return msg;
    }

    [InitSync(10)]
    static void SyncPlayer(ServerSession s)
    {
        s.SendSAtom(ServerSync.PlayerTree(s.Char));
    }

    [InitSync(20)]
    static void SyncArmy(ServerSession s)
    {
        s.SendSAtom(ServerSync.ArmyTree(s.Char));
    }

    [InitSync(30)]
    static void SyncCoolDown(ServerSession s)
    {
        CTMsg msg = new CTMsg("MsgCoolDown");
        int n = 0;
        foreach (ServerCoolDown cd in s.Char.m_mCoolDown.Values)
        {
            string strSub = "msgSub[" + n++ + "].";
            msg.SetInt(strSub + "TBLID", cd.m_nTBLID);
            msg.SetInt(strSub + "Active", cd.m_bActive ? 1 : 0);
            msg.SetInt(strSub + "Count", cd.m_nCount);
            msg.SetInt(strSub + "LeftTime", cd.LeftTime);
        }
        msg.SetInt("Count", n);
        s.Send(msg);
    }

    [InitSync(40)]
    static void SyncQuest(ServerSession s)
    {
        QuestHandlers.SyncQuests(s);
    }

    [InitSync(50)]
    static void SyncHelpVar(ServerSession s)
    {
        CTMsg msg = new CTMsg("MsgSyncHelpVar");
        int nCount = 0;
        for (int i = 0; i < s.Char.m_arryHelpVar.Length; i++)
        {
            msg.SetInt("stHelpVar[" + i + "].nValue", s.Char.m_arryHelpVar[i]);
            if (s.Char.m_arryHelpVar[i] != 0)
            {
                nCount = i + 1;
            }
        }
        msg.SetInt("nCount", nCount);
        s.Send(msg);
    }

    [InitSync(60)]
    static void SyncBuildInAttr(ServerSession s)
    {
        foreach (KeyValuePair<int, int> kv in s.Char.m_mAttr)
        {
            CTMsg msg = new CTMsg("MsgSynBuildInAttr");
            msg.SetInt("Type", kv.Key);
            msg.SetInt("Value", kv.Value);
            s.Send(msg);
        }
    }

    [InitSync(70)]
    static void SyncPlayerSkill(ServerSession s)
    {
        CTMsg msg = new CTMsg("MsgPlayerSkillListRes");
        List<ServerPlayerSkill> list = s.Char.m_listPlayerSkill;
        msg.SetInt("size", list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            msg.SetInt("skillIDs[" + i + "]", list[i].m_nSkillID);
            msg.SetInt("levels[" + i + "]", list[i].m_nLev);
            msg.SetInt("isActive[" + i + "]", list[i].m_bActive ? 1 : 0);
        }
        s.Send(msg);
    }

    [InitSync(80)]
    static void SyncMail(ServerSession s)
    {
        MailHandlers.SyncMails(s);
    }
}
