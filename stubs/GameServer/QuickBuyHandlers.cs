// Quick buys of the game server stand-in (see GameServer.cs), as CUIMessage's boxes price them:
// MsgQuickBuyReq {nType 1 stamina, 2 money, 3 soul} paid with gold -> MsgQuickBuyRes {nResult}, the
// character's new values (MsgSyncBaseInfo) and the day's count of that buy (MsgSynBuildInAttr, the
// attributes staminabuycount, moneybuycount and soulbuycount that the boxes read). Stamina and money
// are bought as often a day as the VIP level's VipConfig allows; the counts start again each day.
using System;

public partial class ServerCharacter
{
    public DateTime m_dtQuickBuyDay;
}

public static class QuickBuyHandlers
{
    const int STAMINA = 1;
    const int MONEY = 2;
    const int SOUL = 3;

    static int Limit(ServerCharacter c, CTBLInfo.EM_VipModule emModule)
    {
        CTBLInfo.ST_VipConfig config = CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, emModule);
        return config == null ? 0 : config.nParam;
    }

    [MsgHandler("MsgQuickBuyReq")]
    static void OnQuickBuy(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        if (c.m_dtQuickBuyDay != DateTime.Today)
        {
            c.m_dtQuickBuyDay = DateTime.Today;
            c.m_mAttr[(int)EM_ATTR_DEFINE.staminabuycount] = c.m_nStaminaBuyCount = 0;
            c.m_mAttr[(int)EM_ATTR_DEFINE.moneybuycount] = c.m_nMoneyBuyCount = 0;
            c.m_mAttr[(int)EM_ATTR_DEFINE.soulbuycount] = c.m_nSoulBuyCount = 0;
        }
        int nType = msg.GetInt("nType");
        EM_ATTR_DEFINE emAttr = nType == STAMINA ? EM_ATTR_DEFINE.staminabuycount : nType == MONEY ? EM_ATTR_DEFINE.moneybuycount : EM_ATTR_DEFINE.soulbuycount;
        int nCount = ServerGive.GetAttr(c, emAttr);
        int nSoul = GlobalParam.Instance.GetInt(78);
        int nCost = nType == STAMINA ? 50 * (nCount / 2 + 1) : nType == MONEY ? 20 + nCount * 5 : 20 + nCount * 10;
        bool bOk = (nType == STAMINA || nType == MONEY || nType == SOUL) && c.m_nGold >= nCost
            && (nType == SOUL || nCount < Limit(c, nType == STAMINA ? CTBLInfo.EM_VipModule.EM_VIP_BUYSTAMINA : CTBLInfo.EM_VipModule.EM_VIP_BUYCOIN));
        if (bOk)
        {
            c.m_nGold -= nCost;
            c.m_nStamina += nType == STAMINA ? 120 : 0;
            c.m_nMoney += nType == MONEY ? 15000 + 300 * nCount : 0;
            c.m_nSoul += nType == SOUL ? nSoul + (int)(nSoul * 0.02f * nCount) : 0;
            c.m_mAttr[(int)emAttr] = ++nCount;
            c.m_nStaminaBuyCount = ServerGive.GetAttr(c, EM_ATTR_DEFINE.staminabuycount);
            c.m_nMoneyBuyCount = ServerGive.GetAttr(c, EM_ATTR_DEFINE.moneybuycount);
            c.m_nSoulBuyCount = ServerGive.GetAttr(c, EM_ATTR_DEFINE.soulbuycount);
            HomeHandlers.SendAttr(s, emAttr);
            ServerReward.SyncBase(s);
        }
        CTMsg ret = new CTMsg("MsgQuickBuyRes");
        ret.SetInt("nResult", (int)(bOk ? EResult.ER_Success : EResult.ER_Failed));
        s.Send(ret);
    }
}
