// The tavern's part of the game server stand-in (see GameServer.cs): MsgRecruit draws from the Recruit table
// as the offline CTMsgRemoteProc does (one row, or nine rows and a ten-draw reward), charged as CUIRecruitMain
// shows it: the single money draw is free while its cooldown (11) is over and fewer than five free draws were
// used (attribute recruitcount), the single rice draw spends a recruit order (global 84) when there is one,
// else is free while its cooldown (12) is over; the rest cost globals 80-83 in money or rice (gold).
using System.Collections.Generic;

public static class RecruitHandlers
{
    const int MONEY_ONCE_CD = 11;
    const int RICE_ONCE_CD = 12;
    const int FREE_MONEY_DRAWS = 5;

    [MsgHandler("MsgRecruit")]
    static void OnRecruit(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        CUIRecruitMain.EM_RecruitType emType = (CUIRecruitMain.EM_RecruitType)msg.GetInt("Type");
        int nOrder = GlobalParam.Instance.GetInt(84);
        int nRecruitCount = ServerGive.GetAttr(c, EM_ATTR_DEFINE.recruitcount);
        ServerCoolDown cd = null;
        int nMoney = 0;
        int nGold = 0;
        bool bOrder = false;
        CTBLInfo.EM_RecruitType emDraw = CTBLInfo.EM_RecruitType.MoneyOnce;
        switch (emType)
        {
            case CUIRecruitMain.EM_RecruitType.EM_RecruitType_MoneyOnce:
                if (!c.m_mCoolDown[MONEY_ONCE_CD].m_bActive && nRecruitCount < FREE_MONEY_DRAWS)
                {
                    cd = c.m_mCoolDown[MONEY_ONCE_CD];
                }
                else
                {
                    nMoney = GlobalParam.Instance.GetInt(80);
                }
                break;
            case CUIRecruitMain.EM_RecruitType.EM_RecruitType_MoneyTen:
                nMoney = GlobalParam.Instance.GetInt(81);
                emDraw = CTBLInfo.EM_RecruitType.MoneyTen;
                break;
            case CUIRecruitMain.EM_RecruitType.EM_RecruitType_RiceOnce:
                emDraw = CTBLInfo.EM_RecruitType.RiceOnce;
                if (c.CountItem(nOrder) > 0)
                {
                    bOrder = true;
                    emDraw = CTBLInfo.EM_RecruitType.ItemOnce;
                }
                else if (!c.m_mCoolDown[RICE_ONCE_CD].m_bActive)
                {
                    cd = c.m_mCoolDown[RICE_ONCE_CD];
                }
                else
                {
                    nGold = GlobalParam.Instance.GetInt(82);
                }
                break;
            case CUIRecruitMain.EM_RecruitType.EM_RecruitType_RiceTen:
                nGold = GlobalParam.Instance.GetInt(83);
                emDraw = CTBLInfo.EM_RecruitType.RiceTen;
                break;
        }
        CTMsg ack = new CTMsg("MsgRecruitAck");
        if (c.m_nMoney < nMoney || c.m_nGold < nGold)
        {
            ack.SetInt("nRet", (int)(c.m_nMoney < nMoney ? EResult.R_MONEY_ERR : EResult.ER_RECRUITMONEY_ERR));
            s.Send(ack);
            return;
        }
        int[] arryID = new int[10];
        int nNum = 1;
        if (emDraw == CTBLInfo.EM_RecruitType.MoneyTen || emDraw == CTBLInfo.EM_RecruitType.RiceTen)
        {
            CTBLInfo.Inst.GetRecruitByType(emDraw, arryID);
            nNum = 10;
        }
        else
        {
            arryID[0] = CTBLInfo.Inst.GetRecruitByType(emDraw).nID;
        }

        c.m_nMoney -= nMoney;
        c.m_nGold -= nGold;
        List<int> listGone = bOrder ? c.TakeItem(nOrder, 1) : null;
        List<ServerGeneral> listNew = new List<ServerGeneral>();
        Dictionary<ServerBag, bool> mBag = new Dictionary<ServerBag, bool>();
        for (int i = 0; i < nNum; i++)
        {
            CTBLInfo.ST_Recruit row = CTBLInfo.Inst.GetRecruit(arryID[i]);
            if (row.emRewardType == CTBLInfo.EM_RewardType.Hero)
            {
                // a general already held comes as its souls (CUIRecruitHero says so)
                if (c.FindGeneralByTBID(row.nRewardID) != null)
                {
                    c.m_nSoul += CTBLInfo.Inst.GetGeneralInfo(row.nRewardID).nSouls;
                }
                else
                {
                    listNew.Add(c.AddGeneral(s.m_server, row.nRewardID, 0));
                }
            }
            else
            {
                c.AddItem(s.m_server, row.nRewardID, 1);
                mBag[c.BagOf(row.nRewardID)] = true;
            }
        }
        if (cd != null)
        {
            ServerGive.SetCoolDown(s.m_server, c, cd.m_nTBLID, true);
            if (cd.m_nTBLID == MONEY_ONCE_CD)
            {
                ServerGive.SetAttr(s.m_server, c, EM_ATTR_DEFINE.recruitcount, nRecruitCount + 1);
            }
        }
        HomeHandlers.SendBaseInfo(s);
        if (bOrder)
        {
            HomeHandlers.SendBag(s, c.BagOf(nOrder), listGone);
        }
        foreach (ServerBag bag in mBag.Keys)
        {
            HomeHandlers.SendBag(s, bag, null);
        }
        foreach (ServerGeneral g in listNew)
        {
            GeneralHandlers.SendGeneral(s, g);
        }
        QuestHandlers.Count(s.m_server, c, "Recruits", 1);
        ack.SetInt("nRet", (int)EResult.ER_Success);
        ack.SetInt("nNum", nNum);
        for (int i = 0; i < nNum; i++)
        {
            ack.SetInt("nID[" + i + "]", arryID[i]);
        }
        s.Send(ack);
    }
}
