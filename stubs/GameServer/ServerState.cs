// What the game server stand-in (see GameServer.cs) keeps in memory: accounts, their characters,
// generals, bags and items. ServerCharacter is partial: a job adds the fields it keeps in a file of
// its own ("partial class ServerCharacter { ... }").
using System.Collections.Generic;

public class ServerAccount
{
    public int m_nID;
    public int m_nPlatform;
    public string m_strName;
    public string m_strPwd;
    // bound: a name and password of its own, not a guest's made-up pair
    public bool m_bBound;
    public int m_nSession;
    public ServerCharacter m_char;
}

public partial class ServerCharacter
{
    public int m_nID;
    public ServerAccount m_account;
    public string m_strName;
    public int m_nSex;
    public byte[] m_byAvatar = new byte[32];
    public int m_nLev = 1;
    public int m_nExp;
    public int m_nMoney;
    public int m_nGold;
    public int m_nStamina;
    public int m_nSoul;
    public int m_nMedal;
    public int m_nCombat;
    public int m_nRank;
    public int m_nHisRank;
    public int m_nDuelNum;
    public int m_nRefreshDuel;
    public int m_nVipLev;
    public int m_nGuildID;
    public int m_nSupport;
    public int m_nStaminaBuyCount;
    public int m_nMoneyBuyCount;
    public int m_nSoulBuyCount;
    public bool m_bGM;

    // the army: its id and formations [formation type, slot] of general ids (CArmy's HeroPos<type>[slot])
    public int m_nArmyID;
    public int[,] m_arryFormation = new int[CArmy.MAXTYPECOUNT, CArmy.MAXHEROCOUNT];
    public List<ServerGeneral> m_listGeneral = new List<ServerGeneral>();

    public ServerBag m_bagItem;
    public ServerBag m_bagEquip;
    public ServerBag m_bagMat;

    // built-in attributes by EM_ATTR_DEFINE (MsgSynBuildInAttr)
    public Dictionary<int, int> m_mAttr = new Dictionary<int, int>();
    // the CoolDown table's cooldowns by id (MsgCoolDown)
    public Dictionary<int, ServerCoolDown> m_mCoolDown = new Dictionary<int, ServerCoolDown>();
    // help variables by sign (MsgSyncHelpVar)
    public int[] m_arryHelpVar = new int[32];
    // the lord's skills (MsgPlayerSkillListRes)
    public List<ServerPlayerSkill> m_listPlayerSkill = new List<ServerPlayerSkill>();

    public ServerGeneral GetGeneral(int nID)
    {
        foreach (ServerGeneral general in m_listGeneral)
        {
            if (general.m_nID == nID)
            {
                return general;
            }
        }
        return null;
    }

    public ServerBag GetBag(int nBagType)
    {
        switch ((CBag.EUM_BAGTYPE)nBagType)
        {
            case CBag.EUM_BAGTYPE.PlayerItemBag:
                return m_bagItem;
            case CBag.EUM_BAGTYPE.PlayerEquipBag:
                return m_bagEquip;
            case CBag.EUM_BAGTYPE.PlayerMatBag:
                return m_bagMat;
        }
        return null;
    }
}

// A general (CCharactorBaseData): the General table id, level, troop and skills; its equipment bag.
public class ServerGeneral
{
    public int m_nID;
    public int m_nTBID;
    public int m_nLev = 1;
    public int m_nExp;
    public int m_nType;
    public int m_nSoldier;
    public int[] m_arrySoldier = new int[CCharactorBaseData.MAXSOLDIERCOUNT];
    public int[] m_arrySkill = new int[(int)CTConfig.EM_Skill_Loc.EM_SKILL_LOC_NUM];
    public bool[] m_arryDeath = new bool[CArmy.MAXTYPECOUNT];
    public ServerBag m_bagEquip;
}

// A bag (CBag): its type (CBag.EUM_BAGTYPE), owner, and a slot per place holding an item or null.
public class ServerBag
{
    public int m_nID;
    public int m_nType;
    public int m_nOwnerID;
    public int m_nSubID;
    public ServerItem[] m_arrySlot;

    public ServerBag(int nID, int nType, int nOwnerID, int nCapacity)
    {
        m_nID = nID;
        m_nType = nType;
        m_nOwnerID = nOwnerID;
        m_arrySlot = new ServerItem[nCapacity];
    }

    // the record layout and component type of each bag type
    public int RTTI
    {
        get
        {
            switch ((CBag.EUM_BAGTYPE)m_nType)
            {
                case CBag.EUM_BAGTYPE.PlayerItemBag:
                    return (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_ITEM;
                case CBag.EUM_BAGTYPE.PlayerEquipBag:
                    return (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_EQUIP;
                case CBag.EUM_BAGTYPE.PlayerMatBag:
                    return (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_MAT;
            }
            return (int)EM_SAtomCompRTTI.EM_SACRTTI_BAG_HERO_EQUIP;
        }
    }

    public int RecordType
    {
        get
        {
            switch ((CBag.EUM_BAGTYPE)m_nType)
            {
                case CBag.EUM_BAGTYPE.PlayerItemBag:
                    return (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_BagPItem;
                case CBag.EUM_BAGTYPE.PlayerEquipBag:
                    return (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_BagPEquip;
                case CBag.EUM_BAGTYPE.PlayerMatBag:
                    return (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_BagPMat;
            }
            return (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_BagCEquip;
        }
    }

    public int FindEmpty()
    {
        for (int i = 0; i < m_arrySlot.Length; i++)
        {
            if (m_arrySlot[i] == null)
            {
                return i;
            }
        }
        return -1;
    }
}

// An item or a piece of equipment (CItem/CEquip) in a bag slot.
public class ServerItem
{
    public int m_nID;
    public int m_nTBID;
    public int m_nNum = 1;
    public int m_nNew;
    public bool m_bBind;
    public int m_nTime;
    public bool m_bEquip;
    public int m_nEquipLev;
    public string m_strSynced; // the record last synced (ServerSync.ItemNode)
}

public class ServerCoolDown
{
    public int m_nTBLID;
    public bool m_bActive;
    public int m_nCount;
    public System.DateTime m_end;

    public int LeftTime
    {
        get { return m_bActive ? System.Math.Max(0, (int)(m_end - System.DateTime.Now).TotalSeconds) : 0; }
    }
}

public class ServerPlayerSkill
{
    public int m_nSkillID;
    public int m_nLev;
    public bool m_bActive;
}
