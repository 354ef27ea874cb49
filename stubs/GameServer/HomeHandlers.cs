// The home screen's part of the game server stand-in (see GameServer.cs): the lord's experience and level-ups,
// stamina that comes back one point a stamina cooldown while it is under its limit, and the helpers that the
// home screen's jobs (bag, strengthen, generals, lord skills, recruit, formation) share: costs, items in and out
// of bags, and the syncs that carry them (MsgSyncBaseInfo, MsgSynBuildInAttr, MsgCoolDown, MsgCommonAck,
// MsgSynSAtomBuff).
using System;
using System.Collections.Generic;
using System.Threading;

public partial class GameServer
{
    System.Threading.Timer m_timerStamina;

    public ServerSession FindSession(ServerCharacter c)
    {
        foreach (ServerSession s in m_listSession)
        {
            if (s.Char == c)
            {
                return s;
            }
        }
        return null;
    }

    // Once a second: the stamina cooldown of each character that has entered the game.
    void OnStaminaTimer(object state)
    {
        lock (m_lock)
        {
            if (m_bStopped)
            {
                m_timerStamina.Dispose();
                return;
            }
            foreach (ServerSession s in m_listSession.ToArray())
            {
                if (s.m_bEntered && s.Char.RegainStamina())
                {
                    s.Send(LoginHandlers.BaseInfo(s.Char));
                    HomeHandlers.SendCoolDown(s, s.Char.m_mCoolDown[HomeHandlers.STAMINA_CD]);
                }
            }
        }
    }

    internal void StartStaminaTimer()
    {
        if (m_timerStamina == null)
        {
            m_timerStamina = new System.Threading.Timer(OnStaminaTimer, null, 1000, 1000);
        }
    }
}

public partial class ServerCharacter
{
    public int StaminaMax
    {
        get { return GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_Discharge.emPararmDef_PlayerStaminaMax); }
    }

    // The stamina cooldown runs while stamina is under its limit; each time it ends a point comes back. True when
    // something changed.
    public bool RegainStamina()
    {
        ServerCoolDown cd = m_mCoolDown[HomeHandlers.STAMINA_CD];
        int nInterval = CCoolDownMgr.Inst.Get(HomeHandlers.STAMINA_CD).m_nInterval;
        bool bChg = false;
        while (cd.m_bActive && cd.LeftTime <= 0)
        {
            m_nStamina++;
            cd.m_end = cd.m_end.AddSeconds(nInterval);
            cd.m_bActive = m_nStamina < StaminaMax;
            bChg = true;
        }
        if (!cd.m_bActive && m_nStamina < StaminaMax)
        {
            cd.m_bActive = true;
            cd.m_end = DateTime.Now.AddSeconds(nInterval);
            bChg = true;
        }
        return bChg;
    }

    // The lord's experience (template Tmp1 of Tmp_LevExp gives each level's need); each level up gives the stamina
    // that CPlayer.SetBaseInfo counts on (EGT_StaminaLevInit + EGT_StaminaLev * new level).
    public void AddExp(int nExp)
    {
        int[] arryNeed = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp1).nLevExp;
        m_nExp += nExp;
        while (m_nLev + 1 < arryNeed.Length && arryNeed[m_nLev] > 0 && m_nExp >= arryNeed[m_nLev])
        {
            m_nExp -= arryNeed[m_nLev];
            m_nLev++;
            m_nStamina += GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_StaminaLevInit) + GlobalParam.Instance.GetInt((int)GlobalParam.EmGlobalType.EGT_StaminaLev) * m_nLev;
        }
    }

    // the bag that an item of this table id goes into
    public ServerBag BagOf(int nTBID)
    {
        return GetBag(CTBLInfo.Inst.GetBagObjInfo(nTBID).m_nBagObjType);
    }

    public int CountItem(int nTBID)
    {
        int nCount = 0;
        foreach (ServerItem item in BagOf(nTBID).m_arrySlot)
        {
            if (item != null && item.m_nTBID == nTBID)
            {
                nCount += item.m_nNum;
            }
        }
        return nCount;
    }

    // Puts nNum of an item into its bag, on its stacks up to the table's MaxNum, then into empty places (marked
    // new); false when they don't all fit.
    public bool AddItem(GameServer server, int nTBID, int nNum)
    {
        CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(nTBID);
        ServerBag bag = GetBag(info.m_nBagObjType);
        int nMax = Math.Max(info.m_nMaxNum, 1);
        foreach (ServerItem item in bag.m_arrySlot)
        {
            if (nNum > 0 && item != null && item.m_nTBID == nTBID && item.m_nNum < nMax)
            {
                int n = Math.Min(nNum, nMax - item.m_nNum);
                item.m_nNum += n;
                nNum -= n;
            }
        }
        while (nNum > 0)
        {
            int nPos = bag.FindEmpty();
            if (nPos < 0)
            {
                return false;
            }
            ServerItem item = new ServerItem();
            item.m_nID = server.NewID();
            item.m_nTBID = nTBID;
            item.m_nNum = Math.Min(nNum, nMax);
            item.m_nNew = 1;
            item.m_bEquip = info.m_nBagObjType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag;
            bag.m_arrySlot[nPos] = item;
            nNum -= item.m_nNum;
        }
        return true;
    }

    // Takes nNum of an item out of its bag (the caller has counted them); the ids of the emptied places' items.
    public List<int> TakeItem(int nTBID, int nNum)
    {
        List<int> listGone = new List<int>();
        ServerBag bag = BagOf(nTBID);
        for (int i = 0; i < bag.m_arrySlot.Length && nNum > 0; i++)
        {
            ServerItem item = bag.m_arrySlot[i];
            if (item != null && item.m_nTBID == nTBID)
            {
                int n = Math.Min(nNum, item.m_nNum);
                item.m_nNum -= n;
                nNum -= n;
                if (item.m_nNum == 0)
                {
                    bag.m_arrySlot[i] = null;
                    listGone.Add(item.m_nID);
                }
            }
        }
        return listGone;
    }

    // the bag (the player's three or a general's equipment) and the place that holds an item
    public ServerBag FindItem(int nItemID, out int nPos)
    {
        List<ServerBag> listBag = new List<ServerBag>();
        listBag.Add(m_bagItem);
        listBag.Add(m_bagEquip);
        listBag.Add(m_bagMat);
        foreach (ServerGeneral g in m_listGeneral)
        {
            listBag.Add(g.m_bagEquip);
        }
        foreach (ServerBag bag in listBag)
        {
            for (nPos = 0; nPos < bag.m_arrySlot.Length; nPos++)
            {
                if (bag.m_arrySlot[nPos] != null && bag.m_arrySlot[nPos].m_nID == nItemID)
                {
                    return bag;
                }
            }
        }
        nPos = -1;
        return null;
    }
}

public static class HomeHandlers
{
    public const int STAMINA_CD = 2;

    // The stamina cooldown starts with the session (after the lord's state, before the cooldowns go out).
    [InitSync(25)]
    static void SyncStamina(ServerSession s)
    {
        s.Char.RegainStamina();
        s.m_server.StartStaminaTimer();
    }

    public static void SendBaseInfo(ServerSession s)
    {
        s.Send(LoginHandlers.BaseInfo(s.Char));
    }

    public static void SendAttr(ServerSession s, EM_ATTR_DEFINE emAttr)
    {
        CTMsg msg = new CTMsg("MsgSynBuildInAttr");
        msg.SetInt("Type", (int)emAttr);
        msg.SetInt("Value", ServerGive.GetAttr(s.Char, emAttr));
        s.Send(msg);
    }

    public static void SendCoolDown(ServerSession s, ServerCoolDown cd)
    {
        CTMsg msg = new CTMsg("MsgCoolDown");
        msg.SetInt("Count", 1);
        msg.SetInt("msgSub[0].TBLID", cd.m_nTBLID);
        msg.SetInt("msgSub[0].Active", cd.m_bActive ? 1 : 0);
        msg.SetInt("msgSub[0].Count", cd.m_nCount);
        msg.SetInt("msgSub[0].LeftTime", cd.LeftTime);
        s.Send(msg);
    }

    public static void SendCommonAck(ServerSession s, ITMsgProc.ENUM_CommonRetAck emType)
    {
        CTMsg msg = new CTMsg("MsgCommonAck");
        msg.SetInt("type", (int)emType);
        s.Send(msg);
    }

    // Takes the money, refusing with the box that CTMsgProc shows for too little (CommonAck NoMoney).
    public static bool PayMoney(ServerSession s, int nMoney)
    {
        if (s.Char.m_nMoney < nMoney)
        {
            SendCommonAck(s, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_NoMoney);
            return false;
        }
        s.Char.m_nMoney -= nMoney;
        return true;
    }

    // A bag with the items whose record changed since it was synced (the client takes each item sent as changed) and
    // the removal of the items that left it, under the player or, for a general's equipment, under the army and the
    // general.
    public static SAtomNode BagTree(ServerCharacter c, ServerBag bag, List<int> listGone)
    {
        SAtomNode node = ServerSync.BagNode(bag, false);
        foreach (ServerItem item in bag.m_arrySlot)
        {
            if (item != null)
            {
                string strSynced = item.m_strSynced;
                SAtomNode child = ServerSync.ItemNode(item, bag);
                if (item.m_strSynced != strSynced)
                {
                    node.Add(child);
                }
            }
        }
        bool bEquip = bag.m_nType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag || bag.m_nType == (int)CBag.EUM_BAGTYPE.HeroCharactorBag;
        if (listGone != null)
        {
            foreach (int nID in listGone)
            {
                node.Add(new SAtomNode((int)(bEquip ? EM_SAtomCompRTTI.EM_SACRTTI_EQUIP : EM_SAtomCompRTTI.EM_SACRTTI_ITEM), nID, SAtomNode.REMOVE));
            }
        }
        if (bag.m_nType != (int)CBag.EUM_BAGTYPE.HeroCharactorBag)
        {
            return ServerSync.PlayerNode(c).Add(node);
        }
        SAtomNode general = new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER, bag.m_nOwnerID, SAtomNode.KEEP).Add(node);
        return new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_Army, c.m_nArmyID, SAtomNode.KEEP).Add(general);
    }

    public static void SendBag(ServerSession s, ServerBag bag, List<int> listGone)
    {
        s.SendSAtom(BagTree(s.Char, bag, listGone));
    }
}
