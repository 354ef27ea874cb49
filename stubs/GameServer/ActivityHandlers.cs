// The activities on the game server stand-in (see GameServer.cs): the Activity table's activities (MsgActivityListReq),
// open from their UnlockLevel on their OpenDays ("Daily" or the days named); an activity's fight (MsgValue ActivFight,
// a MonsterTeam of the ActivFight table) as often a day as the VIP level allows, its stamina and its rewards taken on a
// win; the limited offers (MsgValue ActivBuyInfo, ActivBuyItem): the Shop table's first two discounted goods, each once, for
// money or gold as their BuyType says; the tiger machine (MsgValue ActivTigerUse): three draws by the ActivTiger
// table's weights, a free spin as often a day as the VIP level allows or a paid one for gold, the prize as the machine
// shows it (three alike 9, a pair 4 and 1, else 1 each).
using System;
using System.Collections.Generic;

public partial class ServerCharacter
{
    // the limited offers bought (Shop table ids)
    public List<int> m_listActivBought = new List<int>();
}

public static class ActivityHandlers
{
    static System.Random s_random = new System.Random();

    static bool Open(ServerCharacter c, CTBLInfo.CActivity activity)
    {
        return c.m_nLev >= activity.nUnlockLevel
            && (activity.strOpenDays == "Daily" || activity.strOpenDays.Contains(DateTime.Now.DayOfWeek.ToString().Substring(0, 3)));
    }

    [MsgHandler("MsgActivityListReq")]
    static void OnList(ServerSession s, CTMsg msg)
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/Activity");
        CTMsg ret = new CTMsg("MsgActivityListRes");
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            int nID;
            tbl.GoToLineByIndex(i);
            tbl.GetIntByName("ID", out nID);
            CTBLInfo.CActivity activity = CTBLInfo.Inst.GetActivityInfo(nID);
            string strHead = "Items[" + i + "].";
            ret.SetInt(strHead + "ActivityID", nID);
            ret.SetString(strHead + "Icon", activity.strIcon);
            ret.SetInt(strHead + "IsOpen", Open(s.Char, activity) ? 1 : 0);
            ret.SetInt(strHead + "AlwaysShow", activity.nAlwaysShow);
            ret.SetInt(strHead + "UnlockLevel", activity.nUnlockLevel);
            ret.SetInt(strHead + "MarkType", activity.nMarkType);
        }
        ret.SetInt("Count", tbl.GetLineCount());
        s.Send(ret);
    }

    // the fights' count attributes by the ActivFight Type (1 exp ... 6 archer)
    static EM_ATTR_DEFINE CountAttr(int nType)
    {
        return EM_ATTR_DEFINE.activity_count_exp + (nType - 1);
    }

    static CTBLInfo.ST_VipConfig FightVip(ServerCharacter c, int nType)
    {
        return CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, nType <= 2 ? CTBLInfo.EM_VipModule.EM_VIP_EXPMONEYACTIV : CTBLInfo.EM_VipModule.EM_VIP_SOLDIERACTIV);
    }

    // The fight of the team (the client sends its MonsterTeam): the first ActivFight row of that team that the character
    // may fight (level, stamina, the day's count).
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivFight)]
    static void OnFight(ServerSession s, int nTeam)
    {
        ServerCharacter c = s.Char;
        for (int nID = 1; CTBLInfo.Inst.GetActivFightInfo(nID) != null; nID++)
        {
            CTBLInfo.CActivFight fight = CTBLInfo.Inst.GetActivFightInfo(nID);
            if (fight.nMonsterTeam == nTeam && c.m_nLev >= fight.nLimitLevel && c.m_nStamina >= fight.nCostStamina
                && ServerGive.GetAttr(c, CountAttr(fight.nType)) < FightVip(c, fight.nType).nParam
                && Open(c, CTBLInfo.Inst.GetActivityInfo(fight.nType)))
            {
                CTMsg ask = PvPServer.BattleAsk(c, ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity, nTeam);
                PvPServer.AddTeam(s.m_server, ask, nTeam);
                s.Send(ask);
                return;
            }
        }
    }

    // A win takes the fight's stamina and counts it, and gives one of each of its rewards.
    [MsgHandler("MsgFightWinReq")]
    static void OnFightWin(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.CActivFight fight = CTBLInfo.Inst.GetActivFightInfo(msg.GetInt("fId"));
        if (msg.GetInt("type") != (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity || c.m_nBattleType != msg.GetInt("type")
            || fight == null || fight.nMonsterTeam != c.m_nBattleEnemy)
        {
            return;
        }
        c.m_nBattleType = -1;
        int nWin = msg.GetInt("Res") == 1 ? 1 : 0;
        if (nWin == 1)
        {
            c.m_nStamina -= fight.nCostStamina;
            s.Send(LoginHandlers.BaseInfo(c));
            ServerGive.SetAttr(s.m_server, s.Char, CountAttr(fight.nType), ServerGive.GetAttr(c, CountAttr(fight.nType)) + 1);
            foreach (int nItem in fight.listReward)
            {
                ServerReward.AddItem(s, nItem, 1);
            }
        }
        CTMsg ret = new CTMsg("MsgFightWinRes");
        ret.SetInt("win", nWin);
        ret.SetInt("star", nWin == 1 ? msg.GetInt("star") : 0);
        s.Send(ret);
    }

    // the first two of them, as many as the window shows
    static List<CTBLInfo.CShopInfo> Offers()
    {
        List<CTBLInfo.CShopInfo> list = new List<CTBLInfo.CShopInfo>();
        for (int nID = 1; CTBLInfo.Inst.GetShopInfo(nID) != null && list.Count < 2; nID++)
        {
            if (CTBLInfo.Inst.GetShopInfo(nID).fDiscount < 1)
            {
                list.Add(CTBLInfo.Inst.GetShopInfo(nID));
            }
        }
        return list;
    }

    static int Price(CTBLInfo.CShopInfo info)
    {
        return (int)Math.Ceiling(info.nPrice * info.fDiscount);
    }

    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyInfo)]
    static void OnBuyInfo(ServerSession s, int nValue)
    {
        List<CTBLInfo.CShopInfo> list = Offers();
        CTMsg ret = new CTMsg("MsgActivityBuyInfoRes");
        ret.SetInt("Count", list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            CTBLInfo.CShopInfo info = list[i];
            bool bSold = s.Char.m_listActivBought.Contains(info.nId);
            string strHead = "Items[" + i + "].";
            ret.SetInt(strHead + "ID", info.nId);
            ret.SetInt(strHead + "ObjID", info.nItemId);
            ret.SetInt(strHead + "ObjNum", info.nNum);
            ret.SetInt(strHead + "ObjTotalNum", bSold ? 0 : 1);
            ret.SetInt(strHead + "ObjectMoney", info.nBuyType == 1 ? Price(info) : 0);
            ret.SetInt(strHead + "ObjectGold", info.nBuyType == 2 ? Price(info) : 0);
            ret.SetInt(strHead + "IsSold", bSold ? 1 : 0);
            ret.SetInt(strHead + "IsGold", info.nBuyType == 2 ? 1 : 0);
        }
        s.Send(ret);
    }

    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyItem)]
    static void OnBuyItem(ServerSession s, int nID)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.CShopInfo info = Offers().Find(delegate(CTBLInfo.CShopInfo o) { return o.nId == nID; });
        CTMsg ret = new CTMsg("MsgActivityBuyItemRes");
        bool bGold = info != null && info.nBuyType == 2;
        if (info == null || c.m_listActivBought.Contains(nID))
        {
            ret.SetInt("Result", (int)EResult.ER_ERR);
        }
        else if ((bGold ? c.m_nGold : c.m_nMoney) < Price(info))
        {
            ret.SetInt("Result", (int)(bGold ? EResult.ER_RECRUITMONEY_ERR : EResult.R_MONEY_ERR));
        }
        else
        {
            c.m_nGold -= bGold ? Price(info) : 0;
            c.m_nMoney -= bGold ? 0 : Price(info);
            c.m_listActivBought.Add(nID);
            s.Send(LoginHandlers.BaseInfo(c));
            ServerReward.AddItem(s, info.nItemId, info.nNum);
            ret.SetInt("Result", (int)EResult.ER_Success);
            ret.SetInt("ObjID", info.nItemId);
            ret.SetInt("Num", info.nNum);
        }
        s.Send(ret);
    }

    static int Draw()
    {
        int nCount = CTBLInfo.Inst.GetActivTigerCount();
        int nAll = 0;
        for (int i = 1; i <= nCount; i++)
        {
            nAll += CTBLInfo.Inst.getAcitvTiger(i).nWeight;
        }
        int n = s_random.Next(nAll);
        for (int i = 1; i <= nCount; i++)
        {
            n -= CTBLInfo.Inst.getAcitvTiger(i).nWeight;
            if (n < 0)
            {
                return CTBLInfo.Inst.getAcitvTiger(i).nObjID;
            }
        }
        return CTBLInfo.Inst.getAcitvTiger(nCount).nObjID;
    }

    // Value 0 a free spin, 1 a paid one.
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivTigerUse)]
    static void OnTiger(ServerSession s, int nPaid)
    {
        ServerCharacter c = s.Char;
        CTMsg ret = new CTMsg("MsgActivityTigerUseRes");
        int nFree = ServerGive.GetAttr(c, EM_ATTR_DEFINE.activity_count_tiger);
        int nCash = ServerGive.GetAttr(c, EM_ATTR_DEFINE.activity_count_tiger_cash);
        int nCost = CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_TIGERDEFAULTRICE).nParam
            + CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_TIGERRICEADT).nParam * nCash;
        if (nPaid == 0 && nFree >= CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, CTBLInfo.EM_VipModule.EM_VIP_TIGERCOUNT).nParam)
        {
            ret.SetInt("Result", (int)EResult.ER_Failed);
        }
        else if (nPaid != 0 && !PvPServer.PayGold(s, nCost))
        {
            ret.SetInt("Result", (int)EResult.ER_RECRUITMONEY_ERR);
        }
        else
        {
            if (nPaid == 0)
            {
                ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.activity_count_tiger, nFree + 1);
            }
            else
            {
                ServerGive.SetAttr(s.m_server, s.Char, EM_ATTR_DEFINE.activity_count_tiger_cash, nCash + 1);
            }
            int[] arryObj = { Draw(), Draw(), Draw() };
            Dictionary<int, int> mPrize = new Dictionary<int, int>();
            foreach (int nObj in arryObj)
            {
                int n;
                mPrize.TryGetValue(nObj, out n);
                mPrize[nObj] = n == 0 ? 1 : n == 1 ? 4 : 9;
            }
            foreach (KeyValuePair<int, int> kv in mPrize)
            {
                ServerReward.AddItem(s, kv.Key, kv.Value);
            }
            ret.SetInt("Result", (int)EResult.ER_Success);
            ret.SetInt("ObjID1", arryObj[0]);
            ret.SetInt("ObjID2", arryObj[1]);
            ret.SetInt("ObjID3", arryObj[2]);
        }
        s.Send(ret);
    }
}
