/*
 * Displays one bag object in the bag grid and routes clicks on it. SetItemInfo stores the slot
 * record and sets the equipped marker, new marker, enhancement level and stack price, each only
 * when that widget is assigned. A click checks whether the open bag panel is in sell mode. Outside
 * sell mode the object becomes the current selection, and inside it the slot toggles in or out of
 * the sell panel. The ST_PackSlotInfo record is shared with CUIPackSell, which reads and writes
 * its nSellNum.
 */
using UnityEngine;

public class CUIPackSlot : CUIBaseItemSlot 
{
    public UISprite                 m_uiSpriteEquip         = null;
    public UISprite                 m_uiSpriteNew           = null;
    public UILabel                  m_uiLabelPrice          = null;
    public UILabel                  m_uiLabelEquipLev       = null;

    [HideInInspector]
    public bool                     bSelected               = false;

    protected CTBLInfo.ST_BagObjInfo    m_itemInfo          = null;

    /// <summary>
    /// Slot record holding the bag object id, bag index, bag type, sub id and the number chosen for
    /// sale.
    /// </summary>
    public class ST_PackSlotInfo
    {
        public int nID;
        public int nIdx;
        public int nBagType;
        public int nSubID;
        public int nSellNum;
    }
    
    public ST_PackSlotInfo m_Slotinfo;


    // Use this for initialization
	void Start () 
    {
        UIEventListener lis = null;
        lis = UIEventListener.Get(gameObject);
        lis.onClick = OnClickObj;
	}

    public void SetItemInfo(ST_PackSlotInfo info)
    {
        m_Slotinfo = info;
        IBagObj objInfo = CBagObjMgr.Instance.GetBagObj(info.nID);
        CTBLInfo.ST_BagObjInfo BaseInfo = this.SetBaseItemInfo(info.nID);

        if ((null != m_uiSpriteEquip))
        {
            if (BaseInfo.m_nBagObjType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag)
            {
                CEquip pEquip = objInfo as CEquip;
                // The marker shows when the equipment's own nBagType is the hero character bag.
                // For non-equipment the marker is left as it was.
                if (pEquip.nBagType == (int)CBag.EUM_BAGTYPE.HeroCharactorBag)
                {
                    NGUITools.SetActive(m_uiSpriteEquip.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(m_uiSpriteEquip.gameObject, false);
                }
            }
        }
        if (null != m_uiSpriteNew)
        {
            if (objInfo.nNew > 0)
            {
                NGUITools.SetActive(m_uiSpriteNew.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(m_uiSpriteNew.gameObject, false);
            }
        }
        if (null != m_uiLabelEquipLev)
        {
            if (BaseInfo.m_nBagObjType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag)
            {
                CEquip pEquip = objInfo as CEquip;
                if (pEquip.nEquipLev > 0)
                {
                    // A level of 3 shows "+3", and level 0 shows nothing.
                    m_uiLabelEquipLev.text = "+" + pEquip.nEquipLev;
                }
                else
                {
                    m_uiLabelEquipLev.text = string.Empty;
                }
            }
            else
            {
                m_uiLabelEquipLev.text = string.Empty;
            }
        }
        if (null != m_uiLabelPrice)
        {
            // Shows the sale value of the whole stack, not just the chosen sell count.
            m_uiLabelPrice.text = string.Empty + CUIPackSell.CalBagObjMoney(m_Slotinfo.nID, objInfo.nNum);

        }
    }

    private void OnClickObj(GameObject go)
    {
        CUIBase pBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag);
        if (pBase != null)
        {
            CUIPack pack = pBase.GetObj().GetComponent<CUIPack>();
            if (pack.GetSellState() == false)
            {
                IBagObj pTmpBagObj = CBagObjMgr.Instance.GetBagObj(m_Slotinfo.nID);
                pack.SetCurBagObjInfo(pTmpBagObj, m_Slotinfo.nIdx);
                pack.SetSelectSlot(transform);
                // A new object is reported with MsgBagObjNew when clicked, sending its id, index,
                // sub id and bag type.
                if (pTmpBagObj.nNew > 0)
                {
                    CTMsg msg = new CTMsg("MsgBagObjNew");
                    msg.SetInt("ItemID", m_Slotinfo.nID);
                    msg.SetInt("BagIdx", m_Slotinfo.nIdx);
                    msg.SetInt("SubID", m_Slotinfo.nSubID);
                    msg.SetInt("BagType", m_Slotinfo.nBagType);
                    CTMsgProc.Instance.SendTMsg(msg);
                }
            }
            else
            {
                if (true == bSelected)
                {
                    // The sell count is zeroed before RemoveSellObj runs.
                    m_Slotinfo.nSellNum = 0;
                    pack.m_uiPanelSellInfo.RemoveSellObj(this);
                    CUIPackSell.nSelectGridIdx = -1;
                    bSelected = false;
                }
                else
                {
                    IBagObj pTmpBagObj = CBagObjMgr.Instance.GetBagObj(m_Slotinfo.nID);
                    // The sell count starts at the whole stack, and the sell slider can lower it
                    // later.
                    m_Slotinfo.nSellNum = pTmpBagObj.nNum;
                    pack.m_uiPanelSellInfo.SetSellObj(this);
                    CUIPackSell.nSelectGridIdx = pack.m_uiGridSellList.GetIdxByID(m_Slotinfo.nID);
                    bSelected = true;
                }
            }
        }
    }

    /// <summary>
    /// Applies a loaded atlas from obj.data and the sprite name from the picture info.
    /// </summary>
    private void OnLoadIconComplete(PartInfo obj, object data)
    {
        FactoryManager.PictrueBaseData pBaseData = (FactoryManager.PictrueBaseData)data;
        m_uiSpriteIcon.atlas = ((GameObject)obj.data).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = pBaseData.name;
    }
}
