/*
 * Fills an item slot with its icon, quality frame color, star label, name and count.
 * SetBaseItemInfo takes an owned bag object by ID, and SetBaseTBInfo takes a table ID. Both return
 * the table info and start an asynchronous icon load that OnLoadIconComplete applies. Quality
 * indexes both UIHelpVars color tables, and type 2 is treated as equipment. When useMineClick is
 * set, clicking opens the item info screen with m_nItemID, which holds whichever ID the last
 * setter stored.
 */
using UnityEngine;

public class CUIBaseItemSlot : MonoBehaviour
{

    public UISprite m_uiSpriteIcon;
    public UISprite m_uiSpriteQuality;   //品质显示
    public UILabel m_uiLabelStar;
    public UILabel m_uiLabelName;
    public UILabel m_uiLabelNum;
    /// <summary>
    /// Only when true does OnClick open the item info screen.
    /// </summary>
    public bool useMineClick=false;    //是否用自身点击

    /// <summary>
    /// A bag object ID or a table ID, depending on which setter ran last; 0 makes OnClick do
    /// nothing.
    /// </summary>
    protected int m_nItemID;
    protected CTBLInfo.ST_BagObjInfo m_pInfo;

    public CTBLInfo.ST_BagObjInfo SetBaseItemInfo(int nItemID)
    {
        m_nItemID = nItemID;
        IBagObj bagobj = CBagObjMgr.Instance.GetBagObj(nItemID);
        if (bagobj != null)
        {
            int nObjID = bagobj.nTBID;
            CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(nObjID);
            m_pInfo = info;
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(info.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete, null);
            // The type check below runs only when the count label exists.
            if(m_uiLabelNum!=null)
            if (info.m_nBagObjType != 2)
            {
                m_uiLabelNum.text = "" + bagobj.nNum;//显示数量
            }
            else
            {
                m_uiLabelNum.text = "";//装备类型不显示数量
            }
            if (m_uiLabelName != null)
            {
                m_uiLabelName.text = UIHelpVars.strItemQualityColors[info.m_nQuality] + info.m_strName;
                if (info.m_nBagObjType == 2)//是装备目前木有道具类型，全是装备
                {
                    CEquip pEquip = bagobj as CEquip;
                    // Example: nEquipLev 3 appends " +3"; level 0 appends nothing.
                    m_uiLabelName.text += pEquip.nEquipLev > 0 ? (" +" + pEquip.nEquipLev) : "";
                }
                if (m_uiLabelNum != null)
                {
                    m_uiLabelNum.text = "" + bagobj.nNum;//显示数量
                }
            }
            if (m_uiLabelStar != null)
            {
                m_uiLabelStar.text = "" + info.m_nQuality;
            }
            if (m_uiSpriteQuality != null)
            {
                NGUITools.SetActive(m_uiSpriteQuality.gameObject, true);
                // RGB comes from the quality's table entry, and alpha is forced to 1.
                m_uiSpriteQuality.color = new Color(UIHelpVars.spriteQualitiColors[info.m_nQuality].x,
                                                UIHelpVars.spriteQualitiColors[info.m_nQuality].y,
                                                UIHelpVars.spriteQualitiColors[info.m_nQuality].z, 1f);
            }

        }
        else
        {
            // With no bag object found, the icon is cleared and the quality frame is hidden.
            // m_pInfo keeps its previous value, which is what gets returned.
            m_uiSpriteIcon.atlas = null;
            if (m_uiSpriteQuality != null)
            {
                NGUITools.SetActive(m_uiSpriteQuality.gameObject, false);
            }
        }
        return m_pInfo;
    }

    public CTBLInfo.ST_BagObjInfo SetBaseTBInfo(int nTBID, int nNum = 0)
    {
        CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo(nTBID);
        if (info != null)
        {
            m_nItemID = nTBID;
            m_pInfo = info;
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(info.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete, null);
            if (m_uiLabelNum != null)
            {
                NGUITools.SetActive(m_uiLabelNum.gameObject, true);
                if (info.m_nBagObjType != 2)
                {
                    // For non-equipment, nNum 0 shows an empty count and 5 shows "5".
                    m_uiLabelNum.text = "" + (nNum != 0 ? "" + nNum : "");  //显示数量
                }
                else
                {
                    m_uiLabelNum.text = "";       //装备类型不显示数量
                }
            }
            if (m_uiLabelName != null)
            {
                NGUITools.SetActive(m_uiLabelName.gameObject, true);
                m_uiLabelName.text = UIHelpVars.strItemQualityColors[info.m_nQuality] + info.m_strName;
                if (m_uiLabelNum != null)
                {
                    m_uiLabelNum.text = "" + nNum;//显示数量
                }
            }
            if (m_uiLabelStar != null)
            {
                NGUITools.SetActive(m_uiLabelStar.gameObject, true);
                m_uiLabelStar.text = "" + info.m_nQuality;
            }
            if (m_uiSpriteQuality != null)
            {
                NGUITools.SetActive(m_uiSpriteQuality.gameObject, true);
                m_uiSpriteQuality.color = new Color(UIHelpVars.spriteQualitiColors[info.m_nQuality].x,
                                                UIHelpVars.spriteQualitiColors[info.m_nQuality].y,
                                                UIHelpVars.spriteQualitiColors[info.m_nQuality].z, 1f);
            }
        }
        else
        {
            // An unknown table ID resets m_nItemID to 0, so clicks do nothing, and hides every
            // part of the slot. m_pInfo is left as it was.
            m_nItemID = 0;
            m_uiSpriteIcon.atlas = null;
            if (m_uiSpriteIcon != null)
            {
                NGUITools.SetActive(m_uiSpriteIcon.gameObject, false);
            }
            if (m_uiSpriteQuality != null)
            {
                NGUITools.SetActive(m_uiSpriteQuality.gameObject, false);
            }
            if (m_uiLabelStar != null)
            {
                NGUITools.SetActive(m_uiLabelStar.gameObject, false);
            }
            if (m_uiLabelName != null)
            {
                NGUITools.SetActive(m_uiLabelName.gameObject, false);
            }
            if (m_uiLabelNum != null)
            {
                NGUITools.SetActive(m_uiLabelNum.gameObject, false);
            }

        }
        return m_pInfo;
    }

    /// <summary>
    /// Called by NGUI when this object is clicked; the ID goes along as callback data.
    /// </summary>
    void OnClick()//to open ui
    {
        if (useMineClick && m_nItemID != 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, OnDelegateRecruitItem, m_nItemID, false);
        }
    }

    void OnDelegateRecruitItem(UnityEngine.Object obj, System.Object data)
    {
        GameObject objSource = (GameObject)obj;
        CUIItemInfo pItemInfo = objSource.GetComponent<CUIItemInfo>();
        // The item ID passed in EnforceOpenUI comes back here as data and is cast to int.
        pItemInfo.SetItemInfo((int)data);
    }

    void OnLoadIconComplete(UnityEngine.Object obj, System.Object data)
    {
        FactoryManager.PictrueBaseData pictureData = (FactoryManager.PictrueBaseData)data;
        // Re-shown because SetBaseTBInfo may have hidden the icon for an unknown ID.
        m_uiSpriteIcon.gameObject.SetActive(true);
        m_uiSpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = pictureData.name;


    }
}
