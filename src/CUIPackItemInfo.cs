/*
 * Shows the detail panel for one selected bag object and lets the player use it. SetShowType
 * resets the panel to an empty state for item or material mode. SetItemInfo fills the panel from
 * the bag object and its table row, and OnBagObjChg runs one of these two again when bag contents
 * change. The stored id, index, sub id and bag type fields are shared with OnClickUse, which sends
 * the use message for the stored index. Icons arrive through load callbacks that set the atlas and
 * sprite name.
 */
using UnityEngine;

public class CUIPackItemInfo : MonoBehaviour 
{
    public UIImageButton    m_uiButtonUse;

    public UILabel          m_uiLabelType;
    public UILabel          m_uiLabelDes;
    public UILabel          m_uiLabelKeyCount;

    public UISprite         m_uiSpriteIcon;
    public UISprite         m_uiSpriteKeyIcon;
    public UISprite         m_uiSpriteQuality;

    /// <summary>
    /// Zero means nothing is displayed, and OnBagObjChg only refreshes an unchanged slot when this
    /// is above zero.
    /// </summary>
    protected int           m_nCurItemID = 0;
    protected int           m_nCurItemBagType = 0;
    protected int           m_nCurItemSubID = 0;
    /// <summary>
    /// -1 means no slot is shown. OnBagObjChg compares incoming indexes against this value.
    /// </summary>
    protected int           m_nCurItemIdx = -1;
    protected CBag.EM_BAGOBJ m_emType = CBag.EM_BAGOBJ.Item;

    protected int m_nCurAddiItemTBID = 0;
    protected int m_nCurAddiItemIdx = 0;

    // Use this for initialization
	void Start () 
    {
        UIEventListener lis = null;
        // Clicks on the use button go to OnClickUse.
        lis = UIEventListener.Get(m_uiButtonUse.gameObject);
        lis.onClick = OnClickUse;
	}

    /// <summary>
    /// 设置显示方案
    /// </summary>
    /// <param name="emType"></param>
    public void SetShowType(CBag.EM_BAGOBJ emType)
    {
        // Clears the stored selection (id 0, index -1), so OnBagObjChg sees nothing displayed and
        // OnClickUse has no target. The use button, key count, key icon, description, icon and
        // quality frame are all hidden or blanked below.
        m_emType = emType;
        m_nCurItemID = 0;
        m_nCurItemIdx = -1;
        m_nCurItemSubID = 0;
        m_nCurItemBagType = 0;
        

        NGUITools.SetActive(m_uiButtonUse.gameObject, false);
        NGUITools.SetActive(m_uiLabelKeyCount.gameObject, false);
        NGUITools.SetActive(m_uiSpriteKeyIcon.gameObject, false);

        m_uiLabelDes.text = string.Empty;

        m_uiSpriteIcon.atlas = null;

        // Only Item and Mat set the type label. Any other mode leaves the label as it was.
        switch (m_emType)
        {
            case CBag.EM_BAGOBJ.Item:
                m_uiLabelType.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UIStart);
                break;
            case CBag.EM_BAGOBJ.Mat:
                m_uiLabelType.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Material);
                break;
        }
        NGUITools.SetActive(m_uiSpriteQuality.gameObject, false);
    }
    /// <summary>
    /// 设置des 信息  
    /// </summary>
    /// <param name="nID"></param>
    /// <param name="nIdx"></param>
    /// <param name="nSubID"></param>
    /// <param name="BagType"></param>
    public void SetItemInfo(int nID ,int nIdx,int nSubID,int BagType)
    {
        // Stores the ids first so that later OnBagObjChg and OnClickUse calls act on this object.
        m_nCurItemID    = nID;
        m_nCurItemIdx   = nIdx;
        m_nCurItemSubID = nSubID;
        m_nCurItemBagType = BagType;

        IBagObj info = CBagObjMgr.Instance.GetBagObj(nID);
        CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(info.nTBID);
        // The reads below expect the table row for this object to be item info.
        CTBLInfo.ST_BagItemInfo itemInfo = objInfo as CTBLInfo.ST_BagItemInfo;

        // The description is built from the quality color tag, the name, a line break, and then
        // the description after a white tag. The quality value must be a valid index into the
        // color table.
        m_uiLabelDes.text           = UIHelpVars.strItemQualityColors[itemInfo.m_nQuality] + itemInfo.m_strName + "\r\n[ffffff]    " + itemInfo.m_strDesc;

        // The icon is loaded through the factory, and OnLoadIconComplete applies the atlas and
        // sprite name when the load finishes.
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(itemInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete, null);
        NGUITools.SetActive(m_uiSpriteQuality.gameObject, true);
        // The frame tint takes x, y and z from the quality color table and uses full alpha.
        m_uiSpriteQuality.color = new Color(UIHelpVars.spriteQualitiColors[objInfo.m_nQuality].x, UIHelpVars.spriteQualitiColors[objInfo.m_nQuality].y, UIHelpVars.spriteQualitiColors[objInfo.m_nQuality].z, 1);

        // The use button appears only for items marked as usable.
        if (itemInfo.m_bCanUse == true)
        {
            NGUITools.SetActive(m_uiButtonUse.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(m_uiButtonUse.gameObject, false);
        }

        // A positive m_nAdditionItem names a second object that is needed to use this one, and
        // m_nAdditionItemNum gives the amount.
        if (itemInfo.m_nAdditionItem > 0)
        {
            CTBLInfo.ST_BagObjInfo addiItem = CTBLInfo.Inst.GetBagObjInfo(itemInfo.m_nAdditionItem);
            if (addiItem != null)
            {
                // When the required object is this same object, only the count label is shown,
                // with no separate key icon.
                if (addiItem.m_nID == itemInfo.m_nID)
                {
                    NGUITools.SetActive(m_uiLabelKeyCount.gameObject, true);
                    NGUITools.SetActive(m_uiSpriteKeyIcon.gameObject, false);
                    m_uiLabelKeyCount.text = string.Empty;

                    int nCount = CPlayer.Instance.GetBagByType(addiItem.m_nBagObjType).GetItemCountByTBID(addiItem.m_nID);
                    // The label shows owned versus needed, with one color tag when the player is
                    // short and another when they have enough. Owning 2 of 3 gives the short tag,
                    // then 2, then a white /3.
                    m_uiLabelKeyCount.text += (nCount < itemInfo.m_nAdditionItemNum ? "[ff3000]" : "[30ff00]") + nCount + "[ffffff]/" + itemInfo.m_nAdditionItemNum;
                }
                else
                {
                    NGUITools.SetActive(m_uiLabelKeyCount.gameObject, true);
                    NGUITools.SetActive(m_uiSpriteKeyIcon.gameObject, true);

                    // A different required object gets its own icon, which OnLoadKeyIconComplete
                    // applies.
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(addiItem.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadKeyIconComplete, null);
                    m_uiLabelKeyCount.text = string.Empty;
                    int nCount = CPlayer.Instance.GetBagByType(addiItem.m_nBagObjType).GetItemCountByTBID(addiItem.m_nID);
                    m_uiLabelKeyCount.text += (nCount < itemInfo.m_nAdditionItemNum ? "[ff3000]" : "[30ff00]") + nCount + "[ffffff]/" + itemInfo.m_nAdditionItemNum;
                }

            }
            else
            {
                // With no table entry for the required object, both key widgets stay hidden.
                NGUITools.SetActive(m_uiLabelKeyCount.gameObject, false);
                NGUITools.SetActive(m_uiSpriteKeyIcon.gameObject, false);
            }
        }
        else
        {
            NGUITools.SetActive(m_uiLabelKeyCount.gameObject, false);
            NGUITools.SetActive(m_uiSpriteKeyIcon.gameObject, false);
        }
    }

    public void OnClickUse(GameObject go)
    {
        CSGMediaPlayer.Click();
        IBagObj info = CBagObjMgr.Instance.GetBagObj(m_nCurItemID);
        CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(info.nTBID);
        CTBLInfo.ST_BagItemInfo itemInfo = objInfo as CTBLInfo.ST_BagItemInfo;
        // The required object count is read fresh at click time. If there are too few, a message
        // is shown and nothing is sent.
        if (itemInfo.m_nAdditionItem > 0)
        {
            CTBLInfo.ST_BagObjInfo addiItem = CTBLInfo.Inst.GetBagObjInfo(itemInfo.m_nAdditionItem);
            int nCount = CPlayer.Instance.GetBagByType(addiItem.m_nBagObjType).GetItemCountByTBID(addiItem.m_nID);
            if (nCount < itemInfo.m_nAdditionItemNum)
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoEnoughItem));
                return;
            }
        }

        // Uses one unit at the stored bag index.
        CTMsg msg = new CTMsg("MsgUseItem");
        msg.SetInt("nPlayerID", CPlayer.Instance.GetID());
        msg.SetInt("nDstIndex", m_nCurItemIdx);
        msg.SetInt("nNum", 1);
        CTMsgProc.Instance.SendTMsg(msg);
        //使用完之后 追加刷新界面
        CUIBase pBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag);
        // If the bag panel is open and not in sell mode, this detail panel is reset and the grid
        // selection is cleared.
        if (pBase != null)
        {
            CUIPack pack = pBase.GetObj().GetComponent<CUIPack>();
            if (pack.GetSellState() == false)
            {
                this.SetShowType(m_emType);
                pack.SetSelectSlot(null);
            }
        }
    }

    private void OnLoadIconComplete(UnityEngine.Object obj, object data)
    {
        // data is the picture info passed back by the loader, and obj is the loaded object that
        // holds the atlas.
        FactoryManager.PictrueBaseData pBaseData = (FactoryManager.PictrueBaseData)data;
        m_uiSpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = pBaseData.name;
    }

    private void OnLoadKeyIconComplete(UnityEngine.Object obj, object data)
    {
        // Same as OnLoadIconComplete but for the required-object icon.
        FactoryManager.PictrueBaseData pBaseData = (FactoryManager.PictrueBaseData)data;
        m_uiSpriteKeyIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpriteKeyIcon.spriteName = pBaseData.name;
    }
    /// <summary>
    /// 外部的数据变化
    /// </summary>
    /// <param name="nId"></param>
    /// <param name="nIdx"></param>
    /// <param name="nSubID"></param>
    /// <param name="BagType"></param>
    public void OnBagObjChg(int nId, int nIdx,int nSubID,int BagType)
    {
        // A change at the shown index either empties the panel (id 0 or less) or reloads it with
        // the new object. A change at any other index reloads the current object when one is
        // shown, which keeps the required-object count current. For example, spending a key from
        // another slot turns 3/3 into 2/3.
        if (nIdx == m_nCurItemIdx)
        {
            if (nId <= 0)
            {
                this.SetShowType(m_emType);
            }
            else
            {
                this.SetItemInfo(nId, m_nCurItemIdx, nSubID, BagType);
            }
        }
        else if (m_nCurItemID > 0)
        {
            this.SetItemInfo(m_nCurItemID, m_nCurItemIdx, nSubID, BagType);
        }
        
    }

}
