// The generals' part of the game server stand-in (see GameServer.cs): a new general with the skills of its
// General table row (each a skill component of the player, CSkill, that the general's record names), and the
// barrack's requests (experience pills, skills, equipment, troops, discharge).
using System;
using System.Collections.Generic;

// A general's skill (CSkill): its Skill table id and level.
public class ServerSkill
{
    public int m_nID;
    public int m_nTBID;
    public int m_nLev = 1;
    public int m_nGeneralID;
}

public partial class ServerCharacter
{
    public List<ServerSkill> m_listSkill = new List<ServerSkill>();

    public ServerSkill GetSkill(int nID)
    {
        foreach (ServerSkill skill in m_listSkill)
        {
            if (skill.m_nID == nID)
            {
                return skill;
            }
        }
        return null;
    }

    public ServerGeneral FindGeneralByTBID(int nTBID)
    {
        foreach (ServerGeneral g in m_listGeneral)
        {
            if (g.m_nTBID == nTBID)
            {
                return g;
            }
        }
        return null;
    }

    // A general of level 1 with its table's troops (the nTroop'th in use), skills and an empty equipment bag.
    public ServerGeneral AddGeneral(GameServer server, int nTBID, int nTroop)
    {
        ServerGeneral g = new ServerGeneral();
        g.m_nID = server.NewID();
        g.m_nTBID = nTBID;
        g.m_nType = 2;
        List<int> listSoldier = CTBLInfo.Inst.GetGeneralInfo(nTBID).listSoldierIDs;
        for (int j = 0; j < listSoldier.Count && j < g.m_arrySoldier.Length; j++)
        {
            g.m_arrySoldier[j] = listSoldier[j];
        }
        g.m_nSoldier = listSoldier[nTroop];
        g.m_bagEquip = LoginHandlers.NewBag(server, CBag.EUM_BAGTYPE.HeroCharactorBag, g.m_nID);
        InitGeneral(server, g);
        m_listGeneral.Add(g);
        return g;
    }

    // The skills of its table row; its equipment carries its id as their SubID, as the bag screens read it.
    public void InitGeneral(GameServer server, ServerGeneral g)
    {
        g.m_bagEquip.m_nSubID = g.m_nID;
        int[] arrySkill = CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).listSkillIDs;
        for (int i = 0; arrySkill != null && i < arrySkill.Length && i < g.m_arrySkill.Length; i++)
        {
            ServerSkill skill = new ServerSkill();
            skill.m_nID = server.NewID();
            skill.m_nTBID = arrySkill[i];
            skill.m_nGeneralID = g.m_nID;
            m_listSkill.Add(skill);
            g.m_arrySkill[i] = skill.m_nID;
        }
    }
}

public static class GeneralHandlers
{
    // a skill under the player (CPlayer makes the CSkill; its SubID names the general)
    public static SAtomNode SkillNode(ServerCharacter c, ServerSkill skill)
    {
        ServerRecord r = new ServerRecord((int)ITMsgProc.EM_TMSGDEF.EM_TDATA_SKILL, skill.m_nID);
        r.SetInt("id", skill.m_nID);
        r.SetInt("OwnerID", c.m_nID);
        r.SetInt("SubID", skill.m_nGeneralID);
        r.SetInt("TBID", skill.m_nTBID);
        r.SetInt("Lev", skill.m_nLev);
        return new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_SKILL, skill.m_nID, r);
    }

    // the skills, before the army whose generals name them
    [InitSync(15)]
    static void SyncSkills(ServerSession s)
    {
        SAtomNode player = ServerSync.PlayerNode(s.Char);
        foreach (ServerSkill skill in s.Char.m_listSkill)
        {
            player.Add(SkillNode(s.Char, skill));
        }
        s.SendSAtom(player);
    }

    // A general and its skills, new or changed, as the client takes them (the skills first).
    public static void SendGeneral(ServerSession s, ServerGeneral g)
    {
        SAtomNode player = ServerSync.PlayerNode(s.Char);
        foreach (ServerSkill skill in s.Char.m_listSkill)
        {
            if (skill.m_nGeneralID == g.m_nID)
            {
                player.Add(SkillNode(s.Char, skill));
            }
        }
        s.SendSAtom(player);
        s.SendSAtom(new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_Army, s.Char.m_nArmyID, SAtomNode.KEEP).Add(ServerSync.GeneralNode(g, true)));
    }

    static void SendEquipAck(ServerSession s, string strName, int nCharID, EResult emResult)
    {
        CTMsg ack = new CTMsg(strName);
        ack.SetInt("nCharacterID", nCharID);
        ack.SetInt("nResult", (int)emResult);
        s.Send(ack);
    }

    // Pills from the bag: slot i of CUIGeneralAddExp is item global 150+2i giving global 151+2i experience; the
    // general levels up on template Tmp2 of Tmp_LevExp, not past the lord's level (where its experience stops at 0).
    [MsgHandler("MsgAddHeroExp")]
    static void OnAddHeroExp(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerGeneral g = c.GetGeneral(msg.GetInt("CharID"));
        int nCount = msg.GetInt("Count");
        for (int i = 0; i < nCount; i++)
        {
            int nSlot = msg.GetInt("stExpPill[" + i + "].ID");
            if (g == null || nSlot < 0 || nSlot > 2 || c.CountItem(GlobalParam.Instance.GetInt(150 + 2 * nSlot)) < msg.GetInt("stExpPill[" + i + "].Value"))
            {
                HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoItem);
                return;
            }
        }
        int[] arryNeed = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp2).nLevExp;
        List<int> listGone = new List<int>();
        for (int i = 0; i < nCount; i++)
        {
            int nSlot = msg.GetInt("stExpPill[" + i + "].ID");
            int nNum = msg.GetInt("stExpPill[" + i + "].Value");
            listGone.AddRange(c.TakeItem(GlobalParam.Instance.GetInt(150 + 2 * nSlot), nNum));
            g.m_nExp += GlobalParam.Instance.GetInt(151 + 2 * nSlot) * nNum;
        }
        while (g.m_nLev < c.m_nLev && g.m_nExp >= arryNeed[g.m_nLev])
        {
            g.m_nExp -= arryNeed[g.m_nLev];
            g.m_nLev++;
        }
        if (g.m_nLev >= c.m_nLev)
        {
            g.m_nExp = 0;
        }
        HomeHandlers.SendBag(s, c.m_bagItem, listGone);
        SendGeneral(s, g);
    }

    // A piece of the player's equipment bag onto the general's place (swapping what was there back into the bag);
    // ER_TypeError for a piece of another place, ER_Failed for one the general can't wear or isn't level for.
    [MsgHandler("MsgEquip")]
    static void OnEquip(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nCharID = msg.GetInt("nCharacterID");
        ServerGeneral g = c.GetGeneral(nCharID);
        int nPos = msg.GetInt("nBagIdx");
        int nTarget = msg.GetInt("nTargetIdx");
        ServerItem item = nPos >= 0 && nPos < c.m_bagEquip.m_arrySlot.Length ? c.m_bagEquip.m_arrySlot[nPos] : null;
        if (g == null || item == null || item.m_nID != msg.GetInt("nItemID"))
        {
            SendEquipAck(s, "MsgEquipAck", nCharID, EResult.R_CHARID_ERR);
            return;
        }
        CTBLInfo.ST_BagEquipInfo info = CTBLInfo.Inst.GetBagObjInfo(item.m_nTBID) as CTBLInfo.ST_BagEquipInfo;
        if (info.m_nEquipPos != nTarget)
        {
            SendEquipAck(s, "MsgEquipAck", nCharID, EResult.ER_TypeError);
            return;
        }
        if (!CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).CanEquip(nTarget, info.m_nEqupType) || g.m_nLev < info.m_nLevLimit)
        {
            SendEquipAck(s, "MsgEquipAck", nCharID, EResult.ER_Failed);
            return;
        }
        ServerItem old = g.m_bagEquip.m_arrySlot[nTarget];
        g.m_bagEquip.m_arrySlot[nTarget] = item;
        c.m_bagEquip.m_arrySlot[nPos] = old;
        List<int> listGone = new List<int>();
        listGone.Add(item.m_nID);
        HomeHandlers.SendBag(s, c.m_bagEquip, listGone);
        listGone.Clear();
        if (old != null)
        {
            listGone.Add(old.m_nID);
        }
        HomeHandlers.SendBag(s, g.m_bagEquip, listGone);
        SendEquipAck(s, "MsgEquipAck", nCharID, EResult.ER_Success);
    }

    // A piece off the general into the first empty place of the equipment bag (ER_BagFull when there is none).
    [MsgHandler("MsgUnEquip")]
    static void OnUnEquip(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nCharID = msg.GetInt("nCharacterID");
        ServerGeneral g = c.GetGeneral(nCharID);
        int nPos = msg.GetInt("nBagIdx");
        ServerItem item = g != null && nPos >= 0 && nPos < g.m_bagEquip.m_arrySlot.Length ? g.m_bagEquip.m_arrySlot[nPos] : null;
        CTMsg ack = new CTMsg("MsgUnEquipAck");
        ack.SetInt("nCharacterID", nCharID);
        ack.SetInt("nItemId", msg.GetInt("nItemID"));
        ack.SetInt("nBagIdx", nPos);
        int nEmpty = c.m_bagEquip.FindEmpty();
        if (item == null || item.m_nID != msg.GetInt("nItemID") || nEmpty < 0)
        {
            ack.SetInt("nResult", (int)(item == null ? EResult.R_CHARID_ERR : EResult.ER_BagFull));
            s.Send(ack);
            return;
        }
        g.m_bagEquip.m_arrySlot[nPos] = null;
        c.m_bagEquip.m_arrySlot[nEmpty] = item;
        List<int> listGone = new List<int>();
        listGone.Add(item.m_nID);
        HomeHandlers.SendBag(s, g.m_bagEquip, listGone);
        HomeHandlers.SendBag(s, c.m_bagEquip, null);
        ack.SetInt("nResult", (int)EResult.ER_Success);
        s.Send(ack);
    }

    // Skills to the levels CUIGeneralInfo_SkillInfo staged, not past the general's level: each level up from L costs
    // the SkillCost row of the skill's quality and level L (its material and money).
    [MsgHandler("MsgSkillLevUp")]
    static void OnSkillLevUp(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerGeneral g = c.GetGeneral(msg.GetInt("CharID"));
        int nCount = msg.GetInt("Count");
        Dictionary<int, int> mMaterial = new Dictionary<int, int>();
        int nMoney = 0;
        for (int i = 0; i < nCount; i++)
        {
            ServerSkill skill = c.GetSkill(msg.GetInt("stSkill[" + i + "].ID"));
            int nTarget = msg.GetInt("stSkill[" + i + "].Value");
            if (g == null || skill == null || skill.m_nGeneralID != g.m_nID || nTarget > g.m_nLev)
            {
                return;
            }
            int nQuality = CTBLInfo.Inst.GetSkillInfo(skill.m_nTBID, 1).nQuality;
            for (int nLev = skill.m_nLev; nLev < nTarget; nLev++)
            {
                CTBLInfo.CSkillCostInfo cost = CTBLInfo.Inst.GetSkillCostInfo(nQuality, nLev);
                int nHave;
                mMaterial.TryGetValue(cost.nMaterial, out nHave);
                mMaterial[cost.nMaterial] = nHave + cost.nNum;
                nMoney += cost.nCostMoney;
            }
        }
        foreach (KeyValuePair<int, int> kv in mMaterial)
        {
            if (c.CountItem(kv.Key) < kv.Value)
            {
                HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoItem);
                return;
            }
        }
        if (!HomeHandlers.PayMoney(s, nMoney))
        {
            return;
        }
        List<int> listGone = new List<int>();
        foreach (KeyValuePair<int, int> kv in mMaterial)
        {
            listGone.AddRange(c.TakeItem(kv.Key, kv.Value));
        }
        SAtomNode player = ServerSync.PlayerNode(c);
        for (int i = 0; i < nCount; i++)
        {
            ServerSkill skill = c.GetSkill(msg.GetInt("stSkill[" + i + "].ID"));
            skill.m_nLev = Math.Max(skill.m_nLev, msg.GetInt("stSkill[" + i + "].Value"));
            player.Add(SkillNode(c, skill));
        }
        HomeHandlers.SendBaseInfo(s);
        HomeHandlers.SendBag(s, c.m_bagMat, listGone);
        s.SendSAtom(player);
    }

    // One of the general's troops into use.
    [MsgHandler("MsgChgSoldier")]
    static void OnChgSoldier(ServerSession s, CTMsg msg)
    {
        ServerGeneral g = s.Char.GetGeneral(msg.GetInt("CharID"));
        int nSoldier = msg.GetInt("SoldierID");
        if (g != null && nSoldier != 0 && Array.IndexOf(g.m_arrySoldier, nSoldier) >= 0)
        {
            g.m_nSoldier = nSoldier;
            SendGeneral(s, g);
        }
    }

    // The troop in use up one step (the next of its StepType lists), for the SoldierStepCost row of its step: the
    // general's level, the material (CommonAck NoItem) and the souls (NoSouls); the stepped troop takes its place.
    [MsgHandler("MsgSoldierLevUp")]
    static void OnSoldierLevUp(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerGeneral g = c.GetGeneral(msg.GetInt("CharID"));
        int nTarget = msg.GetInt("SoldierTBID");
        if (g == null)
        {
            return;
        }
        CTBLInfo.ST_Soldier cur = CTBLInfo.Inst.GetSoliderInfoByID(g.m_nSoldier);
        bool bNext = false;
        foreach (int nType in CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).arryType)
        {
            List<int> list = CTBLInfo.Inst.GetStepTypeList(cur.emAdvancedType, nType);
            bNext |= list != null && cur.nStepLev < list.Count && list[cur.nStepLev] == nTarget && list[cur.nStepLev - 1] == g.m_nSoldier;
        }
        CTBLInfo.ST_StepUpCost cost = CTBLInfo.Inst.GetStepUpCost(cur.nStepLev);
        if (!bNext || cost == null || g.m_nLev < cost.nNeedLev)
        {
            return;
        }
        if (c.CountItem(cost.nMaterial) < cost.nMaterialNum)
        {
            HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoItem);
            return;
        }
        if (c.m_nSoul < cost.nSouls)
        {
            HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoSouls);
            return;
        }
        c.m_nSoul -= cost.nSouls;
        List<int> listGone = c.TakeItem(cost.nMaterial, cost.nMaterialNum);
        g.m_arrySoldier[Array.IndexOf(g.m_arrySoldier, g.m_nSoldier)] = nTarget;
        g.m_nSoldier = nTarget;
        HomeHandlers.SendBaseInfo(s);
        HomeHandlers.SendBag(s, c.BagOf(cost.nMaterial), listGone);
        SendGeneral(s, g);
        HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_StepUpSucc);
    }

    // For rice (global 70 for a general, 71 for a troop; CommonAck NoRice): a general of level 20 or more goes back
    // to level 1 and gives its experience back as pills, and its troop (Type 1: only the troop) goes back to step 1
    // and gives back what its steps cost; both by their refund rates, as CUIGeneralInfo_Discharge counts them.
    [MsgHandler("MsgDischarge")]
    static void OnDischarge(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        ServerGeneral g = c.GetGeneral(msg.GetInt("CharID"));
        bool bSoldier = msg.GetInt("Type") != 0;
        if (g == null || (!bSoldier && g.m_nLev < 20))
        {
            return;
        }
        int nRice = GlobalParam.Instance.GetInt(bSoldier ? 71 : 70);
        if (c.m_nGold < nRice)
        {
            HomeHandlers.SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoRice);
            return;
        }
        c.m_nGold -= nRice;
        Dictionary<int, int> mBack = new Dictionary<int, int>();
        if (!bSoldier)
        {
            int[] arryNeed = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp2).nLevExp;
            int nExp = g.m_nExp;
            for (int nLev = 1; nLev < g.m_nLev; nLev++)
            {
                nExp += arryNeed[nLev];
            }
            nExp = (int)(nExp * GlobalParam.Instance.GetFloat(GlobalParam.EMDATA.EMDATA_CHARACTORRESETBACKVALUE));
            int nBig = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHAREXP);
            int nMiddle = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHAREXP);
            mBack[GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHARITEMID)] = nExp / nBig;
            mBack[GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHARITEMID)] = nExp % nBig / nMiddle;
            mBack[GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHARITEMID)] = nExp % nBig % nMiddle / GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHAREXP);
            g.m_nLev = 1;
            g.m_nExp = 0;
        }
        CTBLInfo.ST_Soldier cur = CTBLInfo.Inst.GetSoliderInfoByID(g.m_nSoldier);
        float fRate = GlobalParam.Instance.GetFloat(GlobalParam.EMDATA.EMDATA_RESETBACKVALUE);
        int nSouls = 0;
        for (int nStep = 1; nStep < cur.nStepLev; nStep++)
        {
            CTBLInfo.ST_StepUpCost cost = CTBLInfo.Inst.GetStepUpCost(nStep);
            int nHave;
            mBack.TryGetValue(cost.nMaterial, out nHave);
            mBack[cost.nMaterial] = nHave + cost.nMaterialNum;
            nSouls += cost.nSouls;
        }
        c.m_nSoul += (int)(nSouls * fRate);
        foreach (int nFirst in CTBLInfo.Inst.GetGeneralInfo(g.m_nTBID).listSoldierIDs)
        {
            if (CTBLInfo.Inst.GetSoliderInfoByID(nFirst).emType == cur.emType)
            {
                g.m_arrySoldier[Array.IndexOf(g.m_arrySoldier, g.m_nSoldier)] = nFirst;
                g.m_nSoldier = nFirst;
                break;
            }
        }
        Dictionary<ServerBag, bool> mBag = new Dictionary<ServerBag, bool>();
        foreach (KeyValuePair<int, int> kv in mBack)
        {
            int nNum = kv.Value;
            if (CTBLInfo.Inst.GetBagObjInfo(kv.Key).m_nBagObjType == (int)CBag.EUM_BAGTYPE.PlayerMatBag)
            {
                nNum = (int)(kv.Value * fRate);
            }
            if (nNum > 0)
            {
                c.AddItem(s.m_server, kv.Key, nNum);
                mBag[c.BagOf(kv.Key)] = true;
            }
        }
        HomeHandlers.SendBaseInfo(s);
        foreach (ServerBag bag in mBag.Keys)
        {
            HomeHandlers.SendBag(s, bag, null);
        }
        SendGeneral(s, g);
    }
}
