// Equipment strengthening in the game server stand-in (see GameServer.cs), by the rules CEquip and
// CUIEquipStrength show: an attempt costs (global 41 + global 42 x level^2) x the quality's factor (globals 36-40),
// raises the level by one, or by two on a critical (chance: global 44, less global 45 a level past 10, plus the VIP
// level's StrengthCri), and stops at the lord's level and at global 46 (MaxLev) or when money runs out (NoMoney).
using System;

public partial class GameServer
{
    // the strengthening's dice, in [0, 100); a test may set its own
    public Func<double> m_dlgStrengthRoll;

    internal double StrengthRoll()
    {
        return m_dlgStrengthRoll != null ? m_dlgStrengthRoll() : m_random.NextDouble() * 100;
    }
}

public static class StrengthHandlers
{
    public static int StrengthCost(int nTBID, int nLev)
    {
        int nQuality = CTBLInfo.Inst.GetBagObjInfo(nTBID).m_nQuality;
        return (int)((GlobalParam.Instance.GetInt((int)EM_Global_Raw.Global_Raw_34) + GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_35) * nLev * nLev)
            * GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_29 + nQuality - 1));
    }

    static float CritChance(ServerCharacter c, int nLev)
    {
        float fChance = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_37);
        if (nLev > 10)
        {
            fChance -= (nLev - 10) * GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_38);
        }
        CTBLInfo.ST_VipInfo vip = CTBLInfo.Inst.GetVipInfo(c.m_nVipLev);
        return fChance + (vip == null ? 0 : vip.nStrengthCri);
    }

    [MsgHandler("MsgEquipStrength")]
    static void OnEquipStrength(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nPos;
        ServerBag bag = c.FindItem(msg.GetInt("ID"), out nPos);
        if (bag == null || !bag.m_arrySlot[nPos].m_bEquip)
        {
            return;
        }
        ServerItem item = bag.m_arrySlot[nPos];
        int nCount = Math.Min(Math.Max(msg.GetInt("Count"), 1), 10);
        int nMaxLev = Math.Min(c.m_nLev, GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthMaxLev));
        CTMsg ack = new CTMsg("MsgEquipStrengthAck");
        int nMoney = 0;
        int n = 0;
        for (; n < nCount; n++)
        {
            int nCost = StrengthCost(item.m_nTBID, item.m_nEquipLev);
            ack.SetInt("preLev[" + n + "]", item.m_nEquipLev);
            if (item.m_nEquipLev >= nMaxLev || c.m_nMoney < nCost)
            {
                ack.SetInt("resCode[" + n + "]", (int)(item.m_nEquipLev >= nMaxLev ? ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_MaxLev : ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_NoMoney));
                ack.SetInt("curLev[" + n + "]", item.m_nEquipLev);
                n++;
                break;
            }
            c.m_nMoney -= nCost;
            nMoney += nCost;
            bool bCrit = s.m_server.StrengthRoll() < CritChance(c, item.m_nEquipLev);
            item.m_nEquipLev = Math.Min(item.m_nEquipLev + (bCrit ? 2 : 1), nMaxLev);
            ack.SetInt("resCode[" + n + "]", (int)ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Suc);
            ack.SetInt("curLev[" + n + "]", item.m_nEquipLev);
        }
        HomeHandlers.SendBaseInfo(s);
        HomeHandlers.SendBag(s, bag, null);
        ack.SetInt("EquipID", item.m_nID);
        ack.SetInt("Type", (int)(msg.GetInt("Count") > 1 ? ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_TenStrength : ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_OneStrength));
        ack.SetInt("Count", n);
        ack.SetInt("Money", nMoney);
        s.Send(ack);
    }
}
