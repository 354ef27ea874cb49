// The trials tower on the game server stand-in (see GameServer.cs): the character climbs from floor 1 (attribute
// trialsFloor). A chest floor of the Trials table (Type 1), or a floor with no other character on the server, has no
// opponent and is won at once (the client answers MsgBattleAsk Trials with PlayerID 0 by its MsgFightWinReq); a fight
// floor mirrors another character (MsgSynMirroring) whose army, strengthened by the floor's Modulus in percent, meets
// the player's tower formation. A win climbs a floor and gives the floor's soul; generals that fell stay dead in the
// tower (the general's Death[Tower]) until the tower is reset (MsgValue TrialsReset, as often a day as the VIP level
// allows) or they are revived (MsgValue RebirthHero, likewise counted).
using System.Collections.Generic;

public static class TrialsHandlers
{
    const int TOWER = (int)CArmy.EM_FormationType.EM_FormationType_Tower;
    const int MIRROR_CLEAR = 2;

    [InitSync(1702)]
    static void SyncTrials(ServerSession s)
    {
        if (ServerGive.GetAttr(s.Char, EM_ATTR_DEFINE.trialsFloor) == 0)
        {
            ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.trialsFloor, 1);
        }
    }

    // The character a fight floor mirrors: the others in turn, by floor.
    static ServerCharacter Opponent(ServerSession s, int nFloor)
    {
        List<ServerCharacter> list = new List<ServerCharacter>();
        foreach (ServerCharacter c in s.m_server.m_mChar.Values)
        {
            if (c != s.Char)
            {
                list.Add(c);
            }
        }
        list.Sort(delegate(ServerCharacter a, ServerCharacter b) { return a.m_nID.CompareTo(b.m_nID); });
        return list.Count == 0 ? null : list[(nFloor - 1) % list.Count];
    }

    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_TrialsReq)]
    static void OnTrials(ServerSession s, int nFloor)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.Trials trials = CTBLInfo.Inst.GetTrials(nFloor);
        if (trials == null || nFloor != ServerGive.GetAttr(c, EM_ATTR_DEFINE.trialsFloor))
        {
            return;
        }
        ServerCharacter enemy = trials.Type == (int)CUIFloor.Type.Reward ? null : Opponent(s, nFloor);
        CTMsg ask = PvPServer.BattleAsk(c, ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials, nFloor);
        if (enemy != null)
        {
            SendMirror(s, enemy);
            PvPServer.AddArmy(ask, enemy, CArmy.EM_FormationType.EM_FormationType_Tower);
            PvPServer.Strengthen(ask, trials.Modulus);
        }
        s.Send(ask);
    }

    // The opponent's generals as the client keeps mirrors: the old ones cleared, then all of the new.
    static void SendMirror(ServerSession s, ServerCharacter enemy)
    {
        CTMsg clear = new CTMsg("MsgSynMirroring");
        clear.SetInt("Type", MIRROR_CLEAR);
        clear.SetInt("Count", 1);
        s.Send(clear);
        CTMsg msg = new CTMsg("MsgSynMirroring");
        msg.SetInt("Type", (int)ENU_MIRROING_TYPE.ENU_MIRROING_TYPE_ALL);
        int nFormation = PvPServer.CorpsCount(enemy, TOWER) > 0 ? TOWER : (int)CArmy.EM_FormationType.EM_FormationType_Normal;
        int n = 0;
        for (int nPos = 0; nPos < CArmy.MAXHEROCOUNT; nPos++)
        {
            ServerGeneral g = enemy.GetGeneral(enemy.m_arryFormation[nFormation, nPos]);
            if (g == null)
            {
                continue;
            }
            string strHead = "stMirroring[" + n++ + "].";
            msg.SetInt(strHead + "CharID", g.m_nID);
            msg.SetInt(strHead + "CharLev", g.m_nLev);
            msg.SetInt(strHead + "CharTBID", g.m_nTBID);
            msg.SetInt(strHead + "SoldierTBID", g.m_nSoldier);
            msg.SetInt(strHead + "Pos", nPos);
        }
        msg.SetInt("Count", n);
        s.Send(msg);
    }

    // The floor's result: a win climbs and gives the floor's soul; the player's generals that fell die in the tower.
    [MsgHandler("MsgFightWinReq")]
    static void OnFightWin(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        if (msg.GetInt("type") != (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials || c.m_nBattleType != msg.GetInt("type"))
        {
            return;
        }
        c.m_nBattleType = -1;
        int nFloor = c.m_nBattleEnemy;
        int nWin = msg.GetInt("Res") == 1 ? 1 : 0;
        for (int i = 0; i < msg.GetInt("redCount"); i++)
        {
            ServerGeneral g = c.GetGeneral(msg.GetInt("redDeads[" + i + "].MonsterID"));
            if (g != null && msg.GetInt("redDeads[" + i + "].MonsterHP") <= 0)
            {
                SetDeath(s, g, true);
            }
        }
        int nSoul = 0;
        if (nWin == 1)
        {
            nSoul = CTBLInfo.Inst.GetTrials(nFloor).Soul;
            c.m_nSoul += nSoul;
            ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.trialsFloor, nFloor + 1);
            s.Send(LoginHandlers.BaseInfo(c));
        }
        PvPServer.ReturnCode(s, CReturnCode.Code.TrialsComplate);
        CTMsg ret = new CTMsg("MsgFightWinRes");
        ret.SetInt("win", nWin);
        ret.SetInt("spOver", nSoul);
        s.Send(ret);
    }

    static void SetDeath(ServerSession s, ServerGeneral g, bool bDead)
    {
        g.m_arryDeath[TOWER] = bDead;
        s.SendSAtom(ServerSync.ArmyNode(s.Char).Add(ServerSync.GeneralNode(g, false)));
    }

    // Back to floor 1 with every general alive, once for each reset the VIP level gives.
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_TrialsReset)]
    static void OnReset(ServerSession s, int nValue)
    {
        ServerCharacter c = s.Char;
        int nReset = ServerGive.GetAttr(c, EM_ATTR_DEFINE.trialsReset);
        if (nReset >= CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_RESETTRIALS).nParam)
        {
            return;
        }
        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.trialsReset, nReset + 1);
        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.trialsFloor, 1);
        foreach (ServerGeneral g in c.m_listGeneral)
        {
            if (g.m_arryDeath[TOWER])
            {
                SetDeath(s, g, false);
            }
        }
        PvPServer.ReturnCode(s, CReturnCode.Code.TrialsComplate);
    }

    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_RebirthHero)]
    static void OnRebirth(ServerSession s, int nCharID)
    {
        ServerCharacter c = s.Char;
        ServerGeneral g = c.GetGeneral(nCharID);
        int nRebirth = ServerGive.GetAttr(c, EM_ATTR_DEFINE.trialsRebirth);
        if (g == null || !g.m_arryDeath[TOWER]
            || nRebirth >= CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_TRIALSHERO).nParam)
        {
            return;
        }
        ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.trialsRebirth, nRebirth + 1);
        SetDeath(s, g, false);
    }
}
