/*
 * Shared UI helpers. There are quality colour tables in two forms, plus conversions between packed
 * 0xRRGGBB integers, colour components and "[RRGGBB]" colour tags, a seconds-to-clock formatter,
 * and comparers for sorting grid items and records. The bag comparers look up each slot's object
 * in CBagObjMgr and its table row in CTBLInfo. They then order by bag type, quality, level, table
 * id or count. The plain versions put larger values first, and the _Reverse versions put smaller
 * values first.
 */
using UnityEngine;

public class UIHelpVars
{

    /// <summary>
    /// Seven colour tags in the same order as spriteQualitiColors; the first two are both white.
    /// </summary>
    public static string[] strItemQualityColors = 
    {
        "[ffffff]",
        "[ffffff]",
        "[94ee4b]", 
        "[4bc2ee]", 
        "[b270ef]", 
        "[f89e1d]", 
        "[ffff00]" };
    /// <summary>
    /// Components here are 0–1 floats (value / 255), not the 0–255 values Int2RGB returns.
    /// </summary>
    public static Vector3[] spriteQualitiColors = 
    {
        new Vector3(1.0f,1.0f,1.0f), 
        new Vector3(1.0f,1.0f,1.0f),
        new Vector3(148.0f/255.0f,238.0f/255.0f,75.0f/255.0f), 
        new Vector3(75.0f/255.0f,194.0f/255.0f,238.0f/255.0f), 
        new Vector3(178.0f/255.0f,112.0f/255.0f,239.0f/255.0f), 
        new Vector3(247.0f/255.0f,158.0f/255.0f,29.0f/255.0f), 
        new Vector3(1.0f,1.0f,0.0f)};

    public static string Int2Encoding(int color)
    {
        // r takes every bit above bit 16 without a mask, so values above 0xFFFFFF give r above
        // 255, which RGB2Encoding clamps. Example: 0x94EE4B gives r 148, g 238, b 75 and
        // "[94EE4B]".
        int r = color >> 16;
        int g = (color >> 8) & 0xff;
        int b = color & 0xff;

        return RGB2Encoding(r, g, b);
    }
    public static Vector3 Int2RGB(int col)
    {
        // Unlike Int2Encoding, nothing is clamped here, and the result is in 0–255 units.
        int r = col >> 16;
        int g = (col >> 8) & 0xff;
        int b = col & 0xff;

        return new Vector3(r, g, b);
    }
    public static int RGB2Int(int r, int g, int b)
    {
        // Inputs are not masked, so a component above 255 spills into the bits of the next one.
        return r << 16 | g << 8 | b;
    }

    static public Color RGB2Color(int r, int g, int b)
    {
        // Starting from white keeps alpha at 1.
        Color c = Color.white;
        c.r = r / 255f;
        c.g = g / 255f;
        c.b = b / 255f;
        return c;
    }
    static public string RGB2Encoding(int r, int g, int b)
    {
        // Clamping keeps each component to two hex digits, and X2 writes them in uppercase: 255,
        // 14, 0 gives "[FF0E00]".
        r = Mathf.Clamp(r, 0, 255);
        g = Mathf.Clamp(g, 0, 255);
        b = Mathf.Clamp(b, 0, 255);
        return string.Format("[{0:X2}{1:X2}{2:X2}]", r, g, b);
    }

    static public string Color2Encoding(Color color)
    {
        // The cast truncates, so 0.999 becomes 254, while channels above 1 are clamped to FF.
        return RGB2Encoding((int)(color.r * 255f), (int)(color.g * 255f), (int)(color.b * 255f));
    }

    /// <summary>
    /// 获取时间显示内容
    /// </summary>
    /// <returns></returns>
    public static string GetLastTimeContent(int nSec)
    {
        // Hours do not wrap at 24: 90061 seconds gives "25:01:01".
        int nHours = nSec / 3600;
        int nMins = (nSec % 3600) / 60;
        int nSecs = nSec % 60;
        return string.Format("{0:00}:{1:00}:{2:00}", nHours, nMins, nSecs);
    }

    /// <summary>
    /// Orders by higher quality, then higher equip level, then higher table id. Every slot must
    /// resolve to a CEquip with a table row, because these lookups are used without checks.
    /// </summary>
    public static int CompareGeneralList(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CUIGeneralEquipListSlot slot1 = ele1.objEle.GetComponent<CUIGeneralEquipListSlot>();
        CUIGeneralEquipListSlot slot2 = ele2.objEle.GetComponent<CUIGeneralEquipListSlot>();

        IBagObj bagObj1 = CBagObjMgr.Instance.GetBagObj(slot1.GetEquipID());
        IBagObj bagObj2 = CBagObjMgr.Instance.GetBagObj(slot2.GetEquipID());

        CEquip equip1 = bagObj1 as CEquip;
        CEquip equip2 = bagObj2 as CEquip;

        CTBLInfo.ST_BagObjInfo info1 = CTBLInfo.Inst.GetBagObjInfo(equip1.nTBID);
        CTBLInfo.ST_BagObjInfo info2 = CTBLInfo.Inst.GetBagObjInfo(equip2.nTBID);

        if (info1.m_nQuality == info2.m_nQuality)
        {
            if (equip1.nEquipLev == equip2.nEquipLev)
            {
                // Second minus first: a negative result puts ele1 first, so larger values come
                // first.
                return equip2.nTBID - equip1.nTBID;
            }
            else
            {
                return equip2.nEquipLev - equip1.nEquipLev;
            }
        }
        else
        {
            return info2.m_nQuality - info1.m_nQuality;
        }
    }
    /// <summary>
    /// Orders by bag type, then quality, equip level and table id, each descending. A missing bag
    /// object, a non-equipment object or a missing table row makes the pair compare equal.
    /// </summary>
    public static int ComparePackEquip(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CUIPackSlot slot1 = ele1.objEle.GetComponent<CUIPackSlot>();
        CUIPackSlot slot2 = ele2.objEle.GetComponent<CUIPackSlot>();

        IBagObj bagObj1 = CBagObjMgr.Instance.GetBagObj(slot1.m_Slotinfo.nID);
        if (bagObj1 == null) return 0;

        IBagObj bagObj2 = CBagObjMgr.Instance.GetBagObj(slot2.m_Slotinfo.nID);
        if (bagObj2 == null) return 0;


        CEquip equip1 = bagObj1 as CEquip;
        if (equip1 == null) return 0;

        CEquip equip2 = bagObj2 as CEquip;
        if (equip2 == null) return 0;


        CTBLInfo.ST_BagObjInfo info1 = CTBLInfo.Inst.GetBagObjInfo(equip1.nTBID);
        if (info1 == null) return 0;

        CTBLInfo.ST_BagObjInfo info2 = CTBLInfo.Inst.GetBagObjInfo(equip2.nTBID);
        if (info2 == null) return 0;


        if (equip1.nBagType == equip2.nBagType)
        {
            if (info1.m_nQuality == info2.m_nQuality)
            {
                if (equip1.nEquipLev == equip2.nEquipLev)
                {
                    return equip2.nTBID - equip1.nTBID;
                }
                else
                {
                    return equip2.nEquipLev - equip1.nEquipLev;
                }
            }
            else
            {
                return info2.m_nQuality - info1.m_nQuality;
            }
        }
        else
        {
            return equip2.nBagType - equip1.nBagType;
        }


    }
    /// <summary>
    /// Orders by higher quality, then higher table id; items with the same id put the larger stack
    /// first. Failed lookups compare as equal.
    /// </summary>
    public static int ComparePackItem(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CUIPackSlot slot1 = ele1.objEle.GetComponent<CUIPackSlot>();
        CUIPackSlot slot2 = ele2.objEle.GetComponent<CUIPackSlot>();

        IBagObj bagObj1 = CBagObjMgr.Instance.GetBagObj(slot1.m_Slotinfo.nID);
        if (bagObj1 == null) return 0;

        IBagObj bagObj2 = CBagObjMgr.Instance.GetBagObj(slot2.m_Slotinfo.nID);
        if (bagObj2 == null) return 0;


        CItem item1 = bagObj1 as CItem;
        if (item1 == null) return 0;

        CItem item2 = bagObj2 as CItem;
        if (item2 == null) return 0;


        CTBLInfo.ST_BagObjInfo info1 = CTBLInfo.Inst.GetBagObjInfo(item1.nTBID);
        if (info1 == null) return 0;

        CTBLInfo.ST_BagObjInfo info2 = CTBLInfo.Inst.GetBagObjInfo(item2.nTBID);
        if (info2 == null) return 0;

        if (info1.m_nQuality == info2.m_nQuality)
        {
            if (item1.nTBID == item2.nTBID)
            {
                return item2.nNum - item1.nNum;
            }
            else
            {
                return item2.nTBID - item1.nTBID;
            }	
        }
        else
        {
            return info2.m_nQuality - info1.m_nQuality;
        }

    }
    /// <summary>
    /// Same keys and checks as ComparePackEquip, but first minus second, so smaller values come
    /// first.
    /// </summary>
    public static int ComparePackEquip_Reverse(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CUIPackSlot slot1 = ele1.objEle.GetComponent<CUIPackSlot>();
        CUIPackSlot slot2 = ele2.objEle.GetComponent<CUIPackSlot>();

        IBagObj bagObj1 = CBagObjMgr.Instance.GetBagObj(slot1.m_Slotinfo.nID);
        if (bagObj1 == null) return 0;

        IBagObj bagObj2 = CBagObjMgr.Instance.GetBagObj(slot2.m_Slotinfo.nID);
        if (bagObj2 == null) return 0;


        CEquip equip1 = bagObj1 as CEquip;
        if (equip1 == null) return 0;

        CEquip equip2 = bagObj2 as CEquip;
        if (equip2 == null) return 0;


        CTBLInfo.ST_BagObjInfo info1 = CTBLInfo.Inst.GetBagObjInfo(equip1.nTBID);
        if (info1 == null) return 0;

        CTBLInfo.ST_BagObjInfo info2 = CTBLInfo.Inst.GetBagObjInfo(equip2.nTBID);
        if (info2 == null) return 0;


        if (equip1.nBagType == equip2.nBagType)
        {
            if (info1.m_nQuality == info2.m_nQuality)
            {
                if (equip1.nEquipLev == equip2.nEquipLev)
                {
                    return equip1.nTBID - equip2.nTBID;
                }
                else
                {
                    return equip1.nEquipLev - equip2.nEquipLev;
                }
            }
            else
            {
                return info1.m_nQuality - info2.m_nQuality;
            }
        }
        else
        {
            return equip1.nBagType - equip2.nBagType;
        }

    }
    /// <summary>
    /// Orders by ascending quality, then table id, then stack count, with failed lookups compared
    /// as equal.
    /// </summary>
    public static int ComparePackItem_Reverse(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CUIPackSlot slot1 = ele1.objEle.GetComponent<CUIPackSlot>();
        CUIPackSlot slot2 = ele2.objEle.GetComponent<CUIPackSlot>();

        IBagObj bagObj1 = CBagObjMgr.Instance.GetBagObj(slot1.m_Slotinfo.nID);
        if (bagObj1 == null) return 0;

        IBagObj bagObj2 = CBagObjMgr.Instance.GetBagObj(slot2.m_Slotinfo.nID);
        if (bagObj2 == null) return 0;


        CItem item1 = bagObj1 as CItem;
        if (item1 == null) return 0;

        CItem item2 = bagObj2 as CItem;
        if (item2 == null) return 0;


        CTBLInfo.ST_BagObjInfo info1 = CTBLInfo.Inst.GetBagObjInfo(item1.nTBID);
        if (info1 == null) return 0;

        CTBLInfo.ST_BagObjInfo info2 = CTBLInfo.Inst.GetBagObjInfo(item2.nTBID);
        if (info2 == null) return 0;

        if (info1.m_nQuality == info2.m_nQuality)
        {
            // These three ids sort after other items of the same quality; two of them compare as
            // ordinary items.
            bool bSpecial1 = item1.nTBID == 33001 || item1.nTBID == 33002 || item1.nTBID == 33003;
            bool bSpecial2 = item2.nTBID == 33001 || item2.nTBID == 33002 || item2.nTBID == 33003;
            if (bSpecial1 && !bSpecial2)
            {
                // Any positive value puts item1 after item2; the size of the number has no other
                // meaning.
                return 10000;
            }

            if (bSpecial2 && !bSpecial1)
            {
                return -10000;
            }

            if (item1.nTBID == item2.nTBID)
            {
                return item1.nNum - item2.nNum;
            }
            else
            {
                return item1.nTBID - item2.nTBID;
            }
        }
        else
        {
            return info1.m_nQuality - info2.m_nQuality;
        }

    }

    /// <summary>
    /// Orders by higher level, then more stars, then higher character id. The character lookups are
    /// used without checks; only a missing general row is handled, and it makes the pair equal.
    /// </summary>
    public static int CompareHeroList(UIGrid.ST_GridItem ele1, UIGrid.ST_GridItem ele2)
    {
        CCharactorBaseData Char1 = CCharactorMgr.Instance.GetChar((int)ele1.nId);
        CCharactorBaseData Char2 = CCharactorMgr.Instance.GetChar((int)ele2.nId);

        if (Char1.nLev != Char2.nLev)
            return Char2.nLev - Char1.nLev;

        CTBLInfo.ST_General general1 = CTBLInfo.Inst.GetGeneralInfo(Char1.nTBLID);
        CTBLInfo.ST_General general2 = CTBLInfo.Inst.GetGeneralInfo(Char2.nTBLID);
        if (general1 == null || general2 == null)
            return 0;
        if (general1.nStars != general2.nStars)
            return general2.nStars - general1.nStars;
        return Char2.nID - Char1.nID;
    }

    public static int CompareDuelRecord(CUIPVPRecord.ST_DuelRecord ele1, CUIPVPRecord.ST_DuelRecord ele2)
    {
        // Larger nTime sorts first; CompareDuelGuildRecord uses the same rule for guild records.
        return ele2.nTime - ele1.nTime;
    }
    public static int CompareDuelGuildRecord(CUIPVPGuildInfo.ST_PVPGuildRecord ele1, CUIPVPGuildInfo.ST_PVPGuildRecord ele2)
    {
        return ele2.nTime - ele1.nTime;
    }
}
