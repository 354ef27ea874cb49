// The synced records of the game server stand-in (see GameServer.cs) and the component trees of
// MsgSynSAtomBuff, written as the client's readers take them:
// - a record (CTData.LoadData): int id, short count, then per param its index (byte) and its bytes,
//   laid out by the record's MsgDef layout (EM_TDATA_* ids);
// - a tree (ISynAtomComp.RecursiveLoadData): a CBinXml element per component, its id = the
//   component type (EM_SAtomCompRTTI), holding an attribute {int id, byte op, [buffer record]} and
//   the elements of its children. op 0 keeps the component's data (a child is still created or
//   walked), 1 loads the record, 2 removes the child.
// To push a change: session.SendSAtom(ServerSync.PlayerNode(c).Add(ServerSync.BagNode(bag, false)
// .Add(ServerSync.ItemNode(item, bag)))); a removal is new SAtomNode(rtti, id, SAtomNode.REMOVE).
using System;
using System.Collections.Generic;

public class ServerRecord : CTData
{
    public ServerRecord(int nTypeID, int id) : base(nTypeID, id)
    {
    }

    public int Capacity(string strParam)
    {
        return m_def.GetParamInfo(strParam).nArrySize;
    }

    public byte[] Build()
    {
        int nBase = m_defHeader == null ? 0 : m_defHeader.nSize;
        List<byte> list = new List<byte>();
        list.AddRange(BitConverter.GetBytes(GetID()));
        list.AddRange(BitConverter.GetBytes((short)m_def.m_vMPInfo.Count));
        foreach (CTMsgParamInfo info in m_def.m_vMPInfo)
        {
            list.Add((byte)info.nIdx);
            for (int i = 0; i < info.nSize * info.nArrySize; i++)
            {
                list.Add(m_buff[nBase + info.nByteOff + i]);
            }
        }
        return list.ToArray();
    }
}

public class SAtomNode
{
    public const byte KEEP = 0;
    public const byte UPDATE = 1;
    public const byte REMOVE = 2;

    public int m_nRTTI;
    public int m_nID;
    public byte m_byOp;
    public byte[] m_byData;
    public List<SAtomNode> m_listChild = new List<SAtomNode>();

    public SAtomNode(int nRTTI, int nID, byte byOp)
    {
        m_nRTTI = nRTTI;
        m_nID = nID;
        m_byOp = byOp;
    }

    public SAtomNode(int nRTTI, int nID, ServerRecord record) : this(nRTTI, nID, UPDATE)
    {
        m_byData = record.Build();
    }

    public SAtomNode Add(SAtomNode child)
    {
        m_listChild.Add(child);
        return this;
    }

    public byte[] Build()
    {
        CBinXmlW writer = new CBinXmlW();
        writer.Init(1024);
        CBinXmlElW root = new CBinXmlElW();
        writer.CreateRoot(root);
        Write(root);
        byte[] buff = writer.GetBuffer();
        byte[] ret = new byte[writer.GetSize()];
        Array.Copy(buff, ret, ret.Length);
        return ret;
    }

    void Write(CBinXmlElW parent)
    {
        CBinXmlElW el = new CBinXmlElW();
        parent.CreateChild(m_nRTTI, el);
        CBinAttrW attr = new CBinAttrW();
        el.CreateAttr(attr);
        attr.PushInt(m_nID);
        attr.PushByte(m_byOp);
        if (m_byOp == UPDATE)
        {
            attr.PushBuffer(m_byData);
        }
        foreach (SAtomNode child in m_listChild)
        {
            child.Write(el);
        }
    }
}

public static class ServerSync
{
    // the player (CPlayer): no data of its own, the parent of its bags
    public static SAtomNode PlayerNode(ServerCharacter c)
    {
        return new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_Player, c.m_nID, SAtomNode.KEEP);
    }

    // the player with its three bags and their items
    public static SAtomNode PlayerTree(ServerCharacter c)
    {
        return PlayerNode(c).Add(BagNode(c.m_bagItem, true)).Add(BagNode(c.m_bagEquip, true)).Add(BagNode(c.m_bagMat, true));
    }

    // a bag (CBag); with its items when bItems
    public static SAtomNode BagNode(ServerBag bag, bool bItems)
    {
        ServerRecord r = new ServerRecord(bag.RecordType, bag.m_nID);
        r.SetInt("Id", bag.m_nID);
        r.SetInt("Type", bag.m_nType);
        r.SetInt("OwnerID", bag.m_nOwnerID);
        r.SetInt("SubID", bag.m_nSubID);
        r.SetInt("nCapacity", bag.m_arrySlot.Length);
        for (int i = 0; i < bag.m_arrySlot.Length; i++)
        {
            r.SetInt("stObjs[" + i + "]", bag.m_arrySlot[i] == null ? 0 : bag.m_arrySlot[i].m_nID);
        }
        SAtomNode node = new SAtomNode(bag.RTTI, bag.m_nID, r);
        if (bItems)
        {
            foreach (ServerItem item in bag.m_arrySlot)
            {
                if (item != null)
                {
                    node.Add(ItemNode(item, bag));
                }
            }
        }
        return node;
    }

    // an item (CItem) or a piece of equipment (CEquip) in its bag
    public static SAtomNode ItemNode(ServerItem item, ServerBag bag)
    {
        ServerRecord r = new ServerRecord((int)(item.m_bEquip ? ITMsgProc.EM_TMSGDEF.EM_TDATA_Equip : ITMsgProc.EM_TMSGDEF.EM_TDATA_Item), item.m_nID);
        r.SetInt("id", item.m_nID);
        r.SetInt("OwnerType", bag.m_nType);
        r.SetInt("OwnerID", bag.m_nOwnerID);
        r.SetInt("SubID", bag.m_nSubID);
        r.SetInt("TBID", item.m_nTBID);
        r.SetInt("Num", item.m_nNum);
        r.SetInt("New", item.m_nNew);
        r.SetInt("Bind", item.m_bBind ? 1 : 0);
        r.SetInt("Time", item.m_nTime);
        if (item.m_bEquip)
        {
            r.SetInt("EquipLev", item.m_nEquipLev);
        }
        SAtomNode node = new SAtomNode((int)(item.m_bEquip ? EM_SAtomCompRTTI.EM_SACRTTI_EQUIP : EM_SAtomCompRTTI.EM_SACRTTI_ITEM), item.m_nID, r);
        item.m_strSynced = Convert.ToBase64String(node.m_byData);
        return node;
    }

    // the army (CArmy): its formations, and its generals (the army collects them for the barrack)
    public static SAtomNode ArmyNode(ServerCharacter c)
    {
        ServerRecord r = new ServerRecord((int)ITMsgProc.EM_TMSGDEF.EM_TDATA_ArmyGroup, c.m_nArmyID);
        r.SetInt("ArmyID", c.m_nArmyID);
        r.SetInt("PlayerID", c.m_nID);
        for (int i = 0; i < CArmy.MAXTYPECOUNT; i++)
        {
            for (int j = 0; j < CArmy.MAXHEROCOUNT; j++)
            {
                r.SetInt("HeroPos" + i + "[" + j + "]", c.m_arryFormation[i, j]);
            }
        }
        return new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_Army, c.m_nArmyID, r);
    }

    public static SAtomNode ArmyTree(ServerCharacter c)
    {
        SAtomNode node = ArmyNode(c);
        foreach (ServerGeneral general in c.m_listGeneral)
        {
            node.Add(GeneralNode(general, true));
        }
        return node;
    }

    // a general (CCharactorBaseData); with its equipment bag when bEquip
    public static SAtomNode GeneralNode(ServerGeneral g, bool bEquip)
    {
        ServerRecord r = new ServerRecord((int)ITMsgProc.EM_TMSGDEF.EM_TDATA_Char, g.m_nID);
        r.SetInt("CharTBID", g.m_nTBID);
        r.SetInt("CharLev", g.m_nLev);
        r.SetInt("CharExp", g.m_nExp);
        r.SetInt("CharType", g.m_nType);
        r.SetInt("SoldierTBID", g.m_nSoldier);
        for (int i = 0; i < g.m_arrySoldier.Length; i++)
        {
            r.SetInt("arrySoldierTBID[" + i + "]", g.m_arrySoldier[i]);
        }
        for (int i = 0; i < g.m_arrySkill.Length; i++)
        {
            r.SetInt("SkillID[" + i + "]", g.m_arrySkill[i]);
        }
        for (int i = 0; i < g.m_arryDeath.Length; i++)
        {
            r.SetInt("Death[" + i + "]", g.m_arryDeath[i] ? 1 : 0);
        }
        SAtomNode node = new SAtomNode((int)EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER, g.m_nID, r);
        if (bEquip)
        {
            node.Add(BagNode(g.m_bagEquip, true));
        }
        return node;
    }
}
