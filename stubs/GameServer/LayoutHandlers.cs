// Formations in the game server stand-in (see GameServer.cs): MsgLayout saves a formation (the player's own
// generals, each once, as many as CPlayer.BattleMaxHeros allows for the lord's level) and answers with the
// return code that its EventEx asks for (CUILayout.EventTypeEX -> CReturnCode.Code: the formation window closes,
// or a ready-war window goes on to its battle); MsgArmyCharChg swaps two places of the normal formation.
using System;
using System.Collections.Generic;

public static class LayoutHandlers
{
    static readonly CReturnCode.Code[] s_arryCode = {
        CReturnCode.Code.LayoutComplate, CReturnCode.Code.LayoutToPVE, CReturnCode.Code.LayoutToPVP,
        CReturnCode.Code.LayoutToTrials, CReturnCode.Code.LayoutToGuildRaid, CReturnCode.Code.LayoutToActiv };

    static int BattleMaxHeros(int nLev)
    {
        GlobalParam gp = GlobalParam.Instance;
        return Math.Min(gp.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroBase) + nLev / gp.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroLevStep),
            gp.GetInt((int)GlobalParam.EmGlobalType.EGT_BattleHeroMax));
    }

    public static void SendReturnCode(ServerSession s, int nCode)
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ReturnCode);
        msg.SetInt("Value", nCode);
        s.Send(msg);
    }

    [MsgHandler("MsgLayout")]
    static void OnLayout(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nType = msg.GetInt("Type");
        int nCount = Math.Min(msg.GetInt("Count"), CArmy.MAXHEROCOUNT);
        int nEvent = msg.GetInt("EventEx");
        List<int> listSeen = new List<int>();
        for (int i = 0; i < nCount; i++)
        {
            int nID = msg.GetInt("Corp[" + i + "]");
            if (nID != 0 && (c.GetGeneral(nID) == null || listSeen.Contains(nID)))
            {
                return;
            }
            if (nID != 0)
            {
                listSeen.Add(nID);
            }
        }
        if (nType < 0 || nType >= CArmy.MAXTYPECOUNT || nEvent < 0 || nEvent >= s_arryCode.Length || listSeen.Count == 0)
        {
            return;
        }
        if (listSeen.Count > BattleMaxHeros(c.m_nLev))
        {
            SendReturnCode(s, (int)CReturnCode.ExceptionCode.BettleHeros);
            return;
        }
        for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
        {
            c.m_arryFormation[nType, i] = i < nCount ? msg.GetInt("Corp[" + i + "]") : 0;
        }
        s.SendSAtom(ServerSync.ArmyNode(c));
        SendReturnCode(s, (int)s_arryCode[nEvent]);
    }

    [MsgHandler("MsgArmyCharChg")]
    static void OnArmyCharChg(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nFrom = msg.GetInt("formPos");
        int nTo = msg.GetInt("toPos");
        int nType = (int)CArmy.EM_FormationType.EM_FormationType_Normal;
        if (msg.GetInt("TeamID") != c.m_nArmyID || nFrom < 0 || nTo < 0 || nFrom >= CArmy.MAXHEROCOUNT || nTo >= CArmy.MAXHEROCOUNT)
        {
            return;
        }
        int nID = c.m_arryFormation[nType, nFrom];
        c.m_arryFormation[nType, nFrom] = c.m_arryFormation[nType, nTo];
        c.m_arryFormation[nType, nTo] = nID;
        s.SendSAtom(ServerSync.ArmyNode(c));
    }
}
