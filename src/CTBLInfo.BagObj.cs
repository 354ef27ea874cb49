/*
 * Builds the bag-object table from four files: a master BagObj file and three detail files.
 * LoadBagObjInfoFiles first opens the detail files into slots 1 to 3 of m_cBagObjLoader through
 * SaveBagObjLoader, then opens the master into slot 0. That last call finds every slot filled and
 * runs LoadBagObjInfoAll. This pass reads each master row, picks the item or equipment subclass
 * from its type, and lets the matching detail loader fill that subclass's fields by row ID. It
 * then copies the shared columns and stores the result, releases the loaders and sets the
 * emBagObjInfo flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public partial class CTBLInfo
{
    //詳細信息

    public enum EM_IconType
    {
        EM_IconType_BagObj,
        EM_IconType_CardObj,
        EM_IconType_CommonObj,
    }
    /// <summary>
    /// Icon data shared by bag objects and picture-based icons; emIconType tells which kind filled
    /// it.
    /// </summary>
    public class ST_IconInfo
    {
        public int nIconID;
        public EM_IconType emIconType;
        public string strPath;
        public int nSubID;
    }

    public class ST_CommonIconInfo : ST_IconInfo
    {
        public string desc;
        /// <summary>
        /// Inst.GetPicInfo must find picId, because the constructor reads nID and strPath from the
        /// returned picture row.
        /// </summary>
        public ST_CommonIconInfo(int picId, string desc = "")
        {
            emIconType = EM_IconType.EM_IconType_CommonObj;
            ST_PicBase picBase = Inst.GetPicInfo(picId);
            nIconID = picBase.nID;
            strPath = picBase.strPath;
            this.desc = desc;
        }
        /// <summary>
        /// MemberwiseClone makes a shallow copy. Strings are shared, but reassigning a field on the
        /// copy does not change the original.
        /// </summary>
        public ST_CommonIconInfo Clone()
        {
            return MemberwiseClone() as ST_CommonIconInfo;
        }
    }
    /// <summary>
    /// Fields common to every bag object. The same instance also serves as its own ST_IconInfo,
    /// which LoadBagObjInfoAll fills from m_nIconID and m_nID.
    /// </summary>
    public class ST_BagObjInfo : ST_IconInfo
    {
        public int			m_nID;

        public int          m_nIconID;
        public int			m_nSellMoney;
        public int			m_nBuyMoney;
        public int          m_nBuyGold;
        /// <summary>
        /// Position of the type name in s_szBagObjType: 1 for Item, 2 for Equip, 3 for Mat.
        /// </summary>
        public int			m_nBagObjType;
        public int			m_nMaxNum;
        public int			m_nPickRule;

        //0-null //1-destroy //2-Deal
        public int			m_nOPeratorRule;

        public int          m_nQuality;
        public int          m_nExistTime;

        public bool			m_bCanUse;

        public string		m_strName;
        public string		m_strDesc;



        /// <summary>
        /// Bit flags, so several rules combine in one value. For example, PickBind | PickOnly = 1 |
        /// 4 = 5.
        /// </summary>
        public enum emPickRule
        {
            emPR_Null = 0,
            emPR_PickBind = 1 << 0,
            emPR_EquipBind = 1 << 1,
            emPR_PickOnly = 1 << 2,
            emPR_EquipOnly = 1 << 3,
        };

        /// <summary>
        /// Bit flags for m_nOPeratorRule; Destroy | Deal gives 3.
        /// </summary>
        public enum emOperatorRule
        {
            emOR_Null = 0,			//not enable to operator
            emOR_Destroy = 1 << 0,	//enable to destroy
            emOR_Deal = 1 << 1,		//enable to deal
        };
    };

    public class ST_BagEquipInfo : ST_BagObjInfo
    {
        /// <summary>
        /// This nested enum is separate from CTBLInfo.EM_CharType. LoadEquipInfo uses its
        /// EM_CharType_Max, 5, as the upper bound when reading Profession.
        /// </summary>
        public enum EM_CharType
        {
            EM_CharType_Null = 0,
            EM_CharType_Saber,
            EM_CharType_Rider,
            EM_CharType_Lancer,
            EM_CharType_Archar,

            EM_CharType_Max,
        }
        public enum EM_EquipPos
        {
            EM_EquipPos_Weapon = 0,
            EM_EquipPos_Helmet,
            EM_EquipPos_Armor,
            EM_EquipPos_Treasure,

            EM_EquipPos_Max,
        }
        /// <summary>
        /// Index into s_szEquipPos. It stays 0 when the EquipPos text is not recognised.
        /// </summary>
        public int	m_nEquipPos;
        public int	m_nEqupType;
        /// <summary>
        /// Index into s_szCharType. It stays 0 when the Profession text is not found.
        /// </summary>
        public int	m_nProffesion;
        public int	m_nBasePropID;
        public int	m_nAddiPropID;
        public int	m_nLevLimit;
        public int	m_nSmeltCost;
    };

    public class ST_BagItemInfo : ST_BagObjInfo
    {
        public int	m_nAdditionItem;
        public int	m_nAdditionItemNum;
    };

    private Dictionary<int, ST_CommonIconInfo> m_dicCommonIconInfo = new Dictionary<int, ST_CommonIconInfo>();
    /// <summary>
    /// Order matters: the index found here becomes both m_nBagObjType and the m_cBagObjLoader slot
    /// whose detail file is read.
    /// </summary>
    public string[] s_szBagObjType = { "Null", "Item", "Equip", "Mat" };
    /// <summary>
    /// Same order as EM_EquipPos, so the index found is the equip position value.
    /// </summary>
    public string[] s_szEquipPos = { "Weapon", "Helmet", "Armor", "Treasure" };
    public string[] s_szCharType = { "EM_CharType_Null", "EM_CharType_Infantry", "EM_CharType_Cavalry", "EM_CharType_Lancer", "EM_CharType_Archar" };
    /// <summary>
    /// Slot 0 holds the master BagObj loader. Slots 1 to 3 hold the detail loaders for Item, Equip
    /// and Mat rows, as LoadBagObjInfoFiles opens them.
    /// </summary>
    private CTBLLoader[] m_cBagObjLoader = new CTBLLoader[4];
    protected Dictionary<int, ST_BagObjInfo> m_mBagObjInfo = new Dictionary<int, ST_BagObjInfo>();

    /// <summary>
    /// Ordinal, case-insensitive match that returns the first matching index, or -1. Example:
    /// "equip" against s_szBagObjType gives 2, and "Sword" gives -1.
    /// </summary>
    public int GetIDByConstString(string strDest, string[] strArrayCompare)
    {
        for (int i = 0; i < strArrayCompare.Length; i++)
        {
            if (string.Equals(strDest, strArrayCompare[i], StringComparison.OrdinalIgnoreCase))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Stores the loader in its slot, then returns while any of slots 1 to 3 is still empty. Only
    /// the master file, index 0, starts the build, so the detail files must be loaded before it.
    /// </summary>
    private void SaveBagObjLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        m_cBagObjLoader[nFileIndex] = loader;
        for (int i = 1; i < m_cBagObjLoader.Length; i++)
        {
            if (m_cBagObjLoader[i] == null)
                return;
        }
        if (nFileIndex == 0)
            LoadBagObjInfoAll();
    }

    private void LoadBagObjInfoAll()
    {
        // Prevents a second build, in which every Add below would throw on a repeated ID.
        if (m_bInited[(int)emFileUse.emBagObjInfo])
            return;

        CTBLLoader loader = m_cBagObjLoader[0];
        for (int nLine = 0; nLine < loader.GetLineCount(); nLine++)
        {
            loader.GoToLineByIndex(nLine);
            string strType;
            loader.GetStringByName("type", out strType);
            int nType = GetIDByConstString(strType, s_szBagObjType);
            int nID;
            loader.GetIntByName("id", out nID);

            ST_BagObjInfo info = null;
            // nType is the position found in s_szBagObjType. It is cast to CBag.EM_BAGOBJ, and the
            // same number selects the detail loader slot.
            switch ((CBag.EM_BAGOBJ)nType)
            {
                case CBag.EM_BAGOBJ.Item:
                case CBag.EM_BAGOBJ.Mat:
                    info = new ST_BagItemInfo();
                    // Item and Mat rows both become ST_BagItemInfo, and slots 1 and 3 both hold
                    // the Item detail file.
                    LoadItemInfo(nID, ref info, ref m_cBagObjLoader[nType]);
                    break;
                case CBag.EM_BAGOBJ.Equip:
                    info = new ST_BagEquipInfo();
                    LoadEquipInfo(nID, ref info, ref m_cBagObjLoader[nType]);
                    break;
                default:
                    Debug.LogError("LoadBagObjInfo BagObj ->type Error" + strType);
                    break;
            }

            info.m_nID = nID;
            loader.GetStringByName("name", out info.m_strName);
            loader.GetIntByName("IconID", out info.m_nIconID);
            loader.GetIntByName("SellMoney", out info.m_nSellMoney);
            loader.GetIntByName("BuyMoney", out info.m_nBuyMoney);
            loader.GetIntByName("BuyGold", out info.m_nBuyGold);
            info.m_nBagObjType = nType;
            loader.GetIntByName("MaxNum", out info.m_nMaxNum);
            loader.GetIntByName("PickRule", out info.m_nPickRule);
            loader.GetIntByName("OPRule", out info.m_nOPeratorRule);
            loader.GetIntByName("Stars", out info.m_nQuality);
            loader.GetIntByName("ExistTime", out info.m_nExistTime);

            string strScript = string.Empty;
            loader.GetStringByName("LuaScript", out strScript);
            // An empty LuaScript cell or the text "Null" marks the object as not usable; any other
            // script text marks it usable.
            info.m_bCanUse = !(strScript.Equals(string.Empty) || strScript.Equals("Null"));

            loader.GetStringByName("Desc", out info.m_strDesc);

            // The bag object is its own icon record, so these lines fill the inherited ST_IconInfo
            // fields of the same instance.
            ST_IconInfo iconInfo = info;
            iconInfo.emIconType = EM_IconType.EM_IconType_BagObj;
            iconInfo.nIconID = info.m_nIconID;
            iconInfo.nSubID = info.m_nID;
            iconInfo.strPath = string.Empty;

            m_mBagObjInfo.Add(info.m_nID, info);
        }

        // Releases the loaders once parsing is done. The guard at the top stops a later pass
        // before it needs them.
        for (int i = 0; i < m_cBagObjLoader.Length; i++)
            m_cBagObjLoader[i] = null;

        m_bInited[(int)emFileUse.emBagObjInfo] = true;
    }

    private bool LoadEquipInfo(int nID, ref ST_BagObjInfo pInfoBase, ref CTBLLoader loader)
    {
        // Jumps to the detail row whose ID equals the master row's ID, so both files must share
        // IDs.
        loader.GoToLineByID(nID);
        ST_BagEquipInfo equipInfo = (ST_BagEquipInfo)pInfoBase;

        string strEquipPos = string.Empty;
        string strProfession = string.Empty;
        loader.GetStringByName("EquipPos", out strEquipPos);
        loader.GetStringByName("Profession", out strProfession);

        int nEquipPos = GetIDByConstString(strEquipPos, s_szEquipPos);
        // Only indexes 0 to 3 are accepted; the -1 returned for an unknown name leaves the field
        // untouched.
        if (nEquipPos >= 0 && nEquipPos < (int)ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Max)
            equipInfo.m_nEquipPos = nEquipPos;

        int nProfession = GetIDByConstString(strProfession, s_szCharType);
        if (nProfession >= 0 && nProfession < (int)ST_BagEquipInfo.EM_CharType.EM_CharType_Max)
            equipInfo.m_nProffesion = nProfession;

        loader.GetIntByName("EqupType", out equipInfo.m_nEqupType);
        loader.GetIntByName("BasePropID", out equipInfo.m_nBasePropID);
        loader.GetIntByName("AddiPropID", out equipInfo.m_nAddiPropID);
        loader.GetIntByName("LevelLimit", out equipInfo.m_nLevLimit);
        loader.GetIntByName("SmeltCost", out equipInfo.m_nSmeltCost);
        return true;
    }

    /// <summary>
    /// Moves the Item detail loader to the row with this ID, fills the two addition fields and
    /// returns true.
    /// </summary>
    public bool LoadItemInfo(int nID, ref ST_BagObjInfo pInfoBase, ref CTBLLoader loader)
    {
        loader.GoToLineByID(nID);
        ST_BagItemInfo itemInfo = (ST_BagItemInfo)pInfoBase;
        loader.GetIntByName("AdditionItem", out itemInfo.m_nAdditionItem);
        loader.GetIntByName("AdditionItemNum", out itemInfo.m_nAdditionItemNum);
        return true;
    }

    private void LoadBagObjInfoFiles()
    {
        // Slot 0 is left blank here because the master file is loaded separately after the loop.
        string[] arrFiles = { string.Empty, "config/tbl/Item", "config/tbl/Equipments", "config/tbl/Item" };
        for (int i = 1; i < arrFiles.Length; i++)
        {
            LoadInfo(arrFiles[i], SaveBagObjLoader, i);
        }
        // Must follow the loop, because SaveBagObjLoader starts the build only when index 0
        // arrives with slots 1 to 3 filled.
        LoadInfo("config/tbl/BagObj", SaveBagObjLoader, 0);
    }

    public ST_BagObjInfo GetBagObjInfo(int nID)
    {
        ST_BagObjInfo info;
        if (m_mBagObjInfo.TryGetValue(nID, out info))
            return info;
        return null;
    }
}
