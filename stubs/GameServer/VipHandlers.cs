// VIP and pay of the game server stand-in (see GameServer.cs), as CUIVip, CUIVipDetail, CUIFirstPay,
// CUIMessage and LoginUtility.Pay read it:
// - MsgVipDetailReq -> MsgVipDetailRes {the VIP exp, a state per VIP level 1-10}; a state's ones digit
//   is the level's free gift taken, its tens digit the gift bought (CUIVip reads them so).
// - MsgVipRewardPickReq {nTarget: the level, nType: 2 buys the VipReward gift for its price in gold,
//   else takes the free one}, from that VIP level on, each once -> the items, MsgVipRewardPickRes.
// - MsgOrderID: a pay order, kept unpaid -> MsgOrderIDAck. Only the billing service could mark it
//   paid, and its stand-in never pays (stubs/AnySDK), so no order ever credits gold or VIP exp.
using System.Collections.Generic;

public partial class ServerCharacter
{
    public int m_nVipExp;
    public int[] m_arryVipState = new int[10];
    // pay orders by id: the product, and whether it was paid
    public Dictionary<string, KeyValuePair<string, bool>> m_mOrder = new Dictionary<string, KeyValuePair<string, bool>>();
}

public static class VipHandlers
{
    const int FREE = 1;
    const int BOUGHT = 10;

    static void SetState(CTMsg msg, ServerCharacter c)
    {
        for (int i = 0; i < c.m_arryVipState.Length; i++)
        {
            msg.SetInt("arrNowState[" + i + "]", c.m_arryVipState[i]);
        }
    }

    [MsgHandler("MsgVipDetailReq")]
    static void OnVipDetail(ServerSession s, CTMsg msg)
    {
        CTMsg ret = new CTMsg("MsgVipDetailRes");
        ret.SetInt("nNowVipExp", s.Char.m_nVipExp);
        SetState(ret, s.Char);
        s.Send(ret);
    }

    [MsgHandler("MsgVipRewardPickReq")]
    static void OnVipRewardPick(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nLev = msg.GetInt("nTarget");
        bool bBuy = msg.GetInt("nType") == 2;
        int nFlag = bBuy ? BOUGHT : FREE;
        CTBLInfo.CVipReward reward = CTBLInfo.Inst.GetVipReward(nLev);
        bool bOk = nLev >= 1 && nLev <= c.m_arryVipState.Length && reward != null && c.m_nVipLev >= nLev
            && c.m_arryVipState[nLev - 1] / nFlag % 10 == 0 && (!bBuy || c.m_nGold >= reward.nBuyPrice);
        if (bOk)
        {
            c.m_arryVipState[nLev - 1] += nFlag;
            List<int> listItem = bBuy ? reward.listBuyContent : reward.listFreeContent;
            List<int> listNum = bBuy ? reward.listBuyNum : reward.listFreeNum;
            if (bBuy)
            {
                c.m_nGold -= reward.nBuyPrice;
                ServerReward.SyncBase(s);
            }
            for (int i = 0; i < listItem.Count; i++)
            {
                ServerReward.AddItem(s, listItem[i], listNum[i]);
            }
        }
        CTMsg ret = new CTMsg("MsgVipRewardPickRes");
        ret.SetInt("nResult", (int)(bOk ? EResult.ER_Success : EResult.ER_Failed));
        SetState(ret, c);
        s.Send(ret);
    }

    [MsgHandler("MsgOrderID")]
    static void OnOrderID(ServerSession s, CTMsg msg)
    {
        string strOrder = msg.GetString("OrderId");
        bool bNew = strOrder.Length > 0 && !s.Char.m_mOrder.ContainsKey(strOrder);
        if (bNew)
        {
            s.Char.m_mOrder.Add(strOrder, new KeyValuePair<string, bool>(msg.GetString("ProductId"), false));
        }
        CTMsg ret = new CTMsg("MsgOrderIDAck");
        ret.SetString("OrderId", strOrder);
        ret.SetInt("nResult", (int)(bNew ? EResult.ER_Success : EResult.ER_Failed));
        s.Send(ret);
    }
}
