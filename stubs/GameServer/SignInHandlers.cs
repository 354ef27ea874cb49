// The daily sign-in of the game server stand-in (see GameServer.cs), as CUISignIn and CTMsgProc read it:
// the month's days (MsgSignDetailReq -> MsgSignDetailRes), signing in today (MsgSignInReq nType 1)
// and re-signing a missed day of the month (nType 2, a few a month) -> MsgSignInRes and the day's
// reward. No table holds the days, so the stand-in's month is a plain round: money, gold, then an
// item; every seventh day pays double from VIP 1.
using System;

public partial class ServerCharacter
{
    // the month these are for (year * 12 + month), the days signed (index day - 1), re-signs used
    public int m_nSignMonth;
    public bool[] m_arrySigned = new bool[31];
    public int m_nResignUsed;
}

public static class SignInHandlers
{
    public const int RESIGN_PER_MONTH = 3;
    const int TYPE_MONEY = 1;
    const int TYPE_GOLD = 2;
    const int TYPE_ITEM = 3;
    static readonly int[] s_arryItem = { 1001, 2001, 1002, 2003, 1007 };

    // today, as the server's clock has it (a test may set another day)
    public static Func<DateTime> Now = delegate() { return DateTime.Now; };

    static void Day(int nDay, out int nType, out int nItem, out int nNum, out int nVip)
    {
        nType = (nDay - 1) % 3 + 1;
        nVip = nDay % 7 == 0 ? 1 : 0;
        nItem = nType == TYPE_MONEY ? GlobalParam.Instance.GetInt(300) : nType == TYPE_GOLD ? GlobalParam.Instance.GetInt(301) : s_arryItem[(nDay / 3 - 1) % s_arryItem.Length];
        nNum = nType == TYPE_MONEY ? 1000 * (1 + nDay / 10) : nType == TYPE_GOLD ? 10 : 1 + nDay / 10;
    }

    static void NewMonth(ServerCharacter c)
    {
        DateTime now = Now();
        if (c.m_nSignMonth != now.Year * 12 + now.Month)
        {
            c.m_nSignMonth = now.Year * 12 + now.Month;
            c.m_arrySigned = new bool[31];
            c.m_nResignUsed = 0;
        }
    }

    [MsgHandler("MsgSignDetailReq")]
    static void OnSignDetail(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        NewMonth(c);
        DateTime now = Now();
        CTMsg ret = new CTMsg("MsgSignDetailRes");
        ret.SetInt("nMonth", now.Month);
        ret.SetInt("nDate", now.Day);
        ret.SetInt("nResignCount", RESIGN_PER_MONTH - c.m_nResignUsed);
        int nSigned = 0;
        for (int i = 0; i < DateTime.DaysInMonth(now.Year, now.Month); i++)
        {
            int nType, nItem, nNum, nVip;
            Day(i + 1, out nType, out nItem, out nNum, out nVip);
            string strDay = "arrSignDetailDaily[" + i + "].";
            ret.SetInt(strDay + "nItem", nItem);
            ret.SetInt(strDay + "nNum", nNum);
            ret.SetInt(strDay + "nSignState", c.m_arrySigned[i] ? (int)ENUM_SIGN_STATE.ENUM_SIGN_STATE_Signed : 0);
            ret.SetInt(strDay + "nVipLevel", nVip);
            ret.SetInt(strDay + "nType", nType);
            nSigned += c.m_arrySigned[i] ? 1 : 0;
        }
        ret.SetInt("nSignCount", nSigned);
        s.Send(ret);
    }

    // Today only by a sign-in, an earlier day of the month only by a re-sign while some are left;
    // a day is signed once.
    [MsgHandler("MsgSignInReq")]
    static void OnSignIn(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        NewMonth(c);
        int nDate = msg.GetInt("nDate");
        bool bResign = msg.GetInt("nType") == 2;
        int nToday = Now().Day;
        bool bOk = nDate >= 1 && nDate <= nToday && !c.m_arrySigned[nDate - 1]
            && (bResign ? nDate < nToday && c.m_nResignUsed < RESIGN_PER_MONTH : nDate == nToday);
        CTMsg ret = new CTMsg("MsgSignInRes");
        ret.SetInt("nDate", nDate);
        ret.SetInt("nResult", (int)(bOk ? EResult.ER_Success : EResult.ER_Failed));
        if (!bOk)
        {
            s.Send(ret);
            return;
        }
        c.m_arrySigned[nDate - 1] = true;
        c.m_nResignUsed += bResign ? 1 : 0;
        int nType, nItem, nNum, nVip;
        Day(nDate, out nType, out nItem, out nNum, out nVip);
        nNum *= nVip != 0 && c.m_nVipLev >= nVip ? 2 : 1;
        if (nType == TYPE_ITEM)
        {
            ServerReward.AddItem(s, nItem, nNum);
        }
        else
        {
            c.m_nMoney += nType == TYPE_MONEY ? nNum : 0;
            c.m_nGold += nType == TYPE_GOLD ? nNum : 0;
            ServerReward.SyncBase(s);
        }
        s.Send(ret);
    }
}
