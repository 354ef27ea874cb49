/*
 * Drives the player bag screen, which has Item, Equip and Mat tabs and a sell mode that can be
 * toggled on any of them. SwitchState decides which bags are shown, collects them in m_pCurBags,
 * chooses which info panel receives slot changes through m_dlgBagObjChg, and builds the pack grid
 * or the sell grid. The sell grid is built from the elements already in the pack grid, so the pack
 * grid must be built first. While the tab's bags are subscribed, OnCurBagChg updates both grids
 * slot by slot instead of rebuilding them. Becoming visible always opens the Equip tab; hiding
 * unsubscribes from the bags and forgets them.
 */
using UnityEngine;
using System.Collections.Generic;


public class CUIPack : IMonoUIBase
{
    public UIImageButton m_uiButtonBox;
    public UIImageButton m_uiButtonEquip;
    public UIImageButton m_uiButtonMat;
    public UIImageButton m_uiButtonSell;
    public UIButton m_uiButtonExit;
    public UIGrid m_uiGridPackList;
    public UIGrid m_uiGridSellList;

    public UISprite m_uiSeleteSprite;

    public UIButton m_uiButtonMoney;
    public UIButton m_uiButtonGold;

    //EquipInfo//
    public CUIPackEquipInfo m_uiPanelEquipInfo;

    //ItemInfo//
    public CUIPackItemInfo m_uiPanelItemInfo;

    //SellInfo//
    public CUIPackSell m_uiPanelSellInfo;

    public UIScrollView m_uiPanelPackList;
    public UIScrollView m_uiPanelSellList;

    public GameObject m_objMaskPackList;
    public GameObject m_objMaskSellList;


    public UILabel m_uiLabelSell;
    public UILabel m_uiLabelPlayerMoney;
    public UILabel m_uiLabelPlayerGold;
    public CUIPackRoot m_objPackSlot;
    public CUIPackRoot m_objSellSlot;

    /// <summary>
    /// Signature of the info panels' change handlers; it takes the item ID first, while CBag's
    /// change callback gives the bag type first.
    /// </summary>
    public delegate void OnBagObjChg(int nID, int nIdx, int nSubID, int BagType);

    /// <summary>
    /// Set by SwitchState to the active info panel's handler; OnCurBagChg calls it before touching
    /// the grids.
    /// </summary>
    public OnBagObjChg m_dlgBagObjChg;
    /// <summary>
    /// True while the sell grid is shown instead of the pack grid.
    /// </summary>
    protected bool m_bSellState;


    protected CBag.EM_BAGOBJ m_emCurState = CBag.EM_BAGOBJ.Item;
    /// <summary>
    /// The bags of the current tab. It holds one bag for Item and Mat, and for Equip the player's
    /// equipment bag plus one equipment bag per collected character.
    /// </summary>
    protected List<CBag> m_pCurBags = new List<CBag>();

    /// <summary>
    /// Cleared when a slot is removed from the sell list. The next reposition of the sell grid then
    /// reselects the sell target instead of resetting the scroll position.
    /// </summary>
    protected bool bOnce = true;
    public bool GetSellState() {
        return m_bSellState;
    }
    // Use this for initialization
    void Start()
    {
        UIEventListener listener = null;

        listener = UIEventListener.Get(m_uiButtonBox.gameObject);
        listener.onClick = OnClickBox;

        listener = UIEventListener.Get(m_uiButtonEquip.gameObject);
        listener.onClick = OnClickEquip;

        listener = UIEventListener.Get(m_uiButtonMat.gameObject);
        listener.onClick = OnClickMat;

        listener = UIEventListener.Get(m_uiButtonSell.gameObject);
        listener.onClick = OnClickSell;

        listener = UIEventListener.Get(m_uiButtonExit.gameObject);
        listener.onClick = OnClickExit;

        listener = UIEventListener.Get(m_uiButtonMoney.gameObject);
        listener.onClick = OnClickBuyMoney;

        listener = UIEventListener.Get(m_uiButtonGold.gameObject);
        listener.onClick = OnClickBuyGold;

        // The grids call these after a repositionNow request has been carried out, so scroll
        // resets and reselection happen after the layout is final.
        m_uiGridPackList.onReposition = OnPackListReposionOver;
        m_uiGridSellList.onReposition = OnSellListReposionOver;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SwitchState(CBag.EM_BAGOBJ emType, bool bSell = false)
    {
        // Any highlighted slot belongs to the grid about to be rebuilt, so the highlight is hidden
        // first.
        SetSelectSlot(null);
        m_emCurState = emType;
        m_bSellState = bSell;
        Debug.Log(m_emCurState);
        if (m_bSellState==false)
        {
            m_uiLabelSell.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PackSell);

            // Unsubscribes while m_pCurBags still holds the old tab's bags. Clearing the list
            // first would leave those bags calling OnCurBagChg after the tab changes.
            UnRegisterBagsChg(OnCurBagChg);
            m_pCurBags.Clear();
            switch (m_emCurState)
            {
                case CBag.EM_BAGOBJ.Item:
                    {
                        // The disabled button marks the current tab. Its sprite is set to the
                        // disabled sprite explicitly so it looks selected.
                        m_uiButtonBox.isEnabled = false;
                        m_uiButtonBox.target.spriteName = m_uiButtonBox.disabledSprite;

                        m_uiButtonEquip.isEnabled = true;
                        m_uiButtonMat.isEnabled = true;

                        NGUITools.SetActive(m_uiPanelItemInfo.gameObject, true);
                        NGUITools.SetActive(m_uiPanelEquipInfo.gameObject, false);
                        NGUITools.SetActive(m_uiPanelSellInfo.gameObject, false);
                        m_uiPanelItemInfo.SetShowType(m_emCurState);
                        m_dlgBagObjChg = m_uiPanelItemInfo.OnBagObjChg;

                        m_pCurBags.Add(CPlayer.Instance.m_objItemBag);
                    }
                    break;
                case CBag.EM_BAGOBJ.Equip:
                    {
                        m_uiButtonBox.isEnabled = true;
                        m_uiButtonEquip.isEnabled = false;
                        m_uiButtonEquip.target.spriteName = m_uiButtonEquip.disabledSprite;
                        m_uiButtonMat.isEnabled = true;

                        NGUITools.SetActive(m_uiPanelItemInfo.gameObject, false);
                        NGUITools.SetActive(m_uiPanelEquipInfo.gameObject, true);
                        NGUITools.SetActive(m_uiPanelSellInfo.gameObject, false);
                        m_uiPanelEquipInfo.ShowEquipInfo();
                        m_dlgBagObjChg = m_uiPanelEquipInfo.OnBagObjChg;

                        m_pCurBags.Add(CPlayer.Instance.m_objEquipBag);
                        // For example, an army with three collected characters gives four bags:
                        // the player's equipment bag and three character equipment bags.
                        CArmy army = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
                        for (int i = 0; i < army.GetCollectCharCount(); i++)
                        {
                            CCharactorBaseData chardt = CCharactorMgr.Instance.GetChar(army.GetCollectCharID(i));
                            m_pCurBags.Add(chardt.m_objEquip);
                        }

                    }
                    break;
                case CBag.EM_BAGOBJ.Mat:
                    {
                        m_uiButtonBox.isEnabled = true;
                        m_uiButtonEquip.isEnabled = true;
                        m_uiButtonMat.isEnabled = false;
                        m_uiButtonMat.target.spriteName = m_uiButtonMat.disabledSprite;

                        NGUITools.SetActive(m_uiPanelItemInfo.gameObject, true);
                        NGUITools.SetActive(m_uiPanelEquipInfo.gameObject, false);
                        NGUITools.SetActive(m_uiPanelSellInfo.gameObject, false);
                        m_uiPanelItemInfo.SetShowType(m_emCurState);
                        m_dlgBagObjChg = m_uiPanelItemInfo.OnBagObjChg;

                        m_pCurBags.Add(CPlayer.Instance.m_objMatBag);
                    }
                    break;
            }

            // Rebuilds the pack grid and subscribes to the bags just collected.
            InitPackPanel();
        }
        else
        {
            // In sell mode m_pCurBags, its subscription and m_dlgBagObjChg are left as they were,
            // so bag changes still reach the current tab's panel.
            m_uiLabelSell.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PackBack);
            NGUITools.SetActive(m_uiPanelItemInfo.gameObject, false);
            NGUITools.SetActive(m_uiPanelEquipInfo.gameObject, false);
            NGUITools.SetActive(m_uiPanelSellInfo.gameObject, true);
            // The tab value is cast to int and used as the bag type.
            m_uiPanelSellInfo.InitSellInfo(CPlayer.Instance.GetBagByType((int)m_emCurState));

            // Built from the existing pack grid, not from the bags, so it shows only the items the
            // pack grid already holds.
            InitSellPanel();
        }
    }

    public void InitPackPanel()
    {
        // Needs at least one bag, so SwitchState must have filled m_pCurBags for a tab first.
        CTCheck.CHECK(m_pCurBags.Count > 0);
        NGUITools.SetActive(m_uiPanelPackList.gameObject, true);
        NGUITools.SetActive(m_uiPanelSellList.gameObject, false);
        NGUITools.SetActive(m_objMaskPackList, true);
        NGUITools.SetActive(m_objMaskSellList, false);

        m_uiGridPackList.ClearUp();
        // Grid entries are keyed by item ID. nIdx is the position within its own bag, so with
        // several bags only bag type, sub ID and index together identify a slot.
        foreach (CBag bag in m_pCurBags)
        {
            for (int i = 0; i < bag.GetItemCount(); i++)
            {
                int nID = bag.FindItem(i);
                // Zero or negative IDs mark empty positions and get no slot.
                if (nID <= 0)
                    continue;
                IBagObj bagObj = CBagObjMgr.Instance.GetBagObj(nID);
                CUIPackSlot.ST_PackSlotInfo info = new CUIPackSlot.ST_PackSlotInfo();
                info.nID = nID;
                info.nIdx = i;
                info.nBagType = bagObj.nBagType;
                info.nSubID = bagObj.nSubID;
                GameObject goSlot = Instantiate(m_objPackSlot.objTarget) as GameObject;
                m_uiGridPackList.AddEle(info.nID,goSlot);
                CUIPackSlot slot = goSlot.GetComponent<CUIPackSlot>();
                slot.SetItemInfo(info);
            }
        }

        // Sorting comes before the reposition request, so the grid lays out the entries in sorted
        // order.
        SortPackList();

        m_uiGridPackList.repositionNow = true;
        // Subscribes only after the grid is filled, so changes from then on are applied to
        // finished slots.
        RegisterBagsChg(OnCurBagChg,false);
    }

    public void InitSellPanel()
    {
        NGUITools.SetActive(m_uiPanelPackList.gameObject, false);
        NGUITools.SetActive(m_uiPanelSellList.gameObject, true);
        NGUITools.SetActive(m_objMaskPackList, false);
        NGUITools.SetActive(m_objMaskSellList, true);

        m_uiGridSellList.ClearUp();
 
        // Walks the pack grid, so the sell list holds only items the current tab shows.
        for (int k = 0; k < m_uiGridPackList.m_listElement.Count; k++)
        {
            UIGrid.ST_GridItem eleInfo=m_uiGridPackList.m_listElement[k];
            CUIPackSlot cuipack = eleInfo.objEle.GetComponent<CUIPackSlot>();
            int nID = (int)eleInfo.nId;
            if (nID <= 0)
                continue;
            IBagObj bagObj = CBagObjMgr.Instance.GetBagObj(nID);
            CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(bagObj.nTBID);
            // Items with no sell price, and objects of bag type 4, are left out of the sell list.
            if(bagInfo.m_nSellMoney<=0||bagObj.nBagType==4)
                continue;
            CUIPackSlot.ST_PackSlotInfo info = new CUIPackSlot.ST_PackSlotInfo();
            info.nID = nID;
            // Keeps the slot's bag position from the pack slot, so removals in OnCurBagChg can
            // match it by bag type, sub ID and index.
            info.nIdx = cuipack.m_Slotinfo.nIdx;
            info.nBagType = bagObj.nBagType;
            info.nSubID = bagObj.nSubID;
            GameObject goSlot = Instantiate(m_objSellSlot.objTarget) as GameObject;
            m_uiGridSellList.AddEle(info.nID, goSlot);
            CUIPackSlot slot = goSlot.GetComponent<CUIPackSlot>();
            slot.SetItemInfo(info);
        }

        SortSellList();
        m_uiGridSellList.repositionNow = true;
    }

    /// <summary>
    /// Receives bag slot changes from the subscribed bags. An item ID of zero or less means the
    /// slot was emptied; a positive ID means an item now occupies it.
    /// </summary>
    public void OnCurBagChg(int nBagType, int nOwnerID, int nSubID, int nPos, int nItemID)
    {
        if (m_dlgBagObjChg != null)
        {
            // The info panel is told first, so it can clear or refresh its details for the same
            // slot.
            m_dlgBagObjChg(nItemID, nPos, nSubID, nBagType);
        }

        if (nItemID <= 0)
        {
            // The emptied slot's item ID is no longer given, so the match uses the bag type, sub
            // ID and position stored in each slot.
            for (int i = 0; i < m_uiGridPackList.m_listElement.Count; i++)
            {
                GameObject goSlot = m_uiGridPackList.m_listElement[i].objEle;
                CUIPackSlot packSlot = goSlot.GetComponent<CUIPackSlot>();
                CUIPackSlot.ST_PackSlotInfo info = packSlot.m_Slotinfo;
                if (info.nBagType == nBagType && info.nSubID == nSubID && info.nIdx == nPos)
                {
                    m_uiGridPackList.RemoveEle(m_uiGridPackList.m_listElement[i]);
                    SortPackList();
                    m_uiGridPackList.repositionNow = true;
                    break;
                }
            }

            for (int i = 0; i < m_uiGridSellList.m_listElement.Count; i++)
            {
                GameObject goSlot = m_uiGridSellList.m_listElement[i].objEle;
                CUIPackSlot packSlot = goSlot.GetComponent<CUIPackSlot>();
                CUIPackSlot.ST_PackSlotInfo info = packSlot.m_Slotinfo;
                if (info.nBagType == nBagType && info.nSubID == nSubID && info.nIdx == nPos)
                {
                    m_uiGridSellList.RemoveEle(m_uiGridSellList.m_listElement[i]);
                    SortSellList();
                    // A removal shifts the remaining sell entries. Clearing bOnce makes the next
                    // reposition reselect by index rather than jump back to the top.
                    bOnce = false;
                    m_uiGridSellList.repositionNow = true;
                    break;
                }
            }
        }
        else
        {
            // A positive ID is looked up by item ID. For example, an item moved to another
            // position still finds its existing slot, and only the slot's info is updated.
            UIGrid.ST_GridItem element = m_uiGridPackList.GetEle(nItemID);
            if (element == null)
            {
                CUIPackSlot.ST_PackSlotInfo info = new CUIPackSlot.ST_PackSlotInfo();
                info.nID = nItemID;
                info.nIdx = nPos;
                info.nBagType = nBagType;
                info.nSubID = nSubID;
                GameObject go = Instantiate(m_objPackSlot.objTarget) as GameObject;
                m_uiGridPackList.AddEle(info.nID, go);
                CUIPackSlot slot = go.GetComponent<CUIPackSlot>();
                slot.SetItemInfo(info);

                // Only newly added slots cause a re-sort; an updated slot keeps its place.
                SortPackList();
                m_uiGridPackList.repositionNow = true;
            }
            else
            {
                CUIPackSlot packSlot = element.objEle.GetComponent<CUIPackSlot>();
                CUIPackSlot.ST_PackSlotInfo info = new CUIPackSlot.ST_PackSlotInfo();
                info.nID = nItemID;
                info.nIdx = nPos;
                info.nBagType = nBagType;
                info.nSubID = nSubID;
                packSlot.SetItemInfo(info);
            }

            // if already onclick
            element = m_uiGridSellList.GetEle(nItemID);
            // Only an item already in the sell list is refreshed here, and the sell panel is
            // pointed at it again. A new item gets no sell entry until the sell grid is rebuilt.
            if (element != null)
            {
                CUIPackSlot packSlot = element.objEle.GetComponent<CUIPackSlot>();
                CUIPackSlot.ST_PackSlotInfo info = new CUIPackSlot.ST_PackSlotInfo();
                info.nID = nItemID;
                info.nIdx = nPos;
                info.nBagType = nBagType;
                info.nSubID = nSubID;
                packSlot.SetItemInfo(info);

                m_uiPanelSellInfo.SetSellObj(packSlot);
            }
        }
    }

    /// <summary>
    /// Sends a clicked object to the panel for the current tab. Item and Mat share the item panel;
    /// Equip uses the equipment panel.
    /// </summary>
    public void SetCurBagObjInfo(IBagObj pBagObj, int nIdx)
    {
        CTCheck.CHECK(pBagObj != null);
        if (m_emCurState == CBag.EM_BAGOBJ.Item || m_emCurState == CBag.EM_BAGOBJ.Mat)
        {
            m_uiPanelItemInfo.SetItemInfo(pBagObj.nID, nIdx, pBagObj.nSubID, pBagObj.nBagType);
        }
        else if (m_emCurState == CBag.EM_BAGOBJ.Equip)
        {
            m_uiPanelEquipInfo.SetEquipInfo(pBagObj.nID, nIdx, pBagObj.nSubID, pBagObj.nBagType);
        }
    }

    public void SetSelectSlot(Transform tran)
    {
        if (tran != null)
        {
            NGUITools.SetActive(m_uiSeleteSprite.gameObject, true);
            // The highlight takes the slot's world position, so it follows the slot wherever the
            // grid has placed it.
            m_uiSeleteSprite.transform.position = tran.position;
        }
        else
        {
            NGUITools.SetActive(m_uiSeleteSprite.gameObject, false);
        }
    }

    void OnClickBox(GameObject go)
    {
        CSGMediaPlayer.Click();
        SwitchState(CBag.EM_BAGOBJ.Item);
    }

    void OnClickEquip(GameObject go)
    {
        CSGMediaPlayer.Click();
        SwitchState(CBag.EM_BAGOBJ.Equip);
    }

    void OnClickMat(GameObject go)
    {
        CSGMediaPlayer.Click();
        SwitchState(CBag.EM_BAGOBJ.Mat);
    }

    /// <summary>
    /// Toggles sell mode and keeps the current tab.
    /// </summary>
    void OnClickSell(GameObject go)
    {
        CSGMediaPlayer.Click();
        if (m_bSellState==false)
        {
            SwitchState(m_emCurState, true);
        }
        else
        {
            SwitchState(m_emCurState, false);
        }
    }

    void OnClickExit(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.ChangeUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag);
    }

    void OnClickBuyMoney(GameObject go)
    {
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuyMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
    }

    void OnClickBuyGold(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, null, null);
    }

    /// <summary>
    /// Subscribes to player base-info changes once, when the UI finishes loading, rather than on
    /// each show.
    /// </summary>
    public override void OnLoadComplete(object data)
    {
        Debug.Log("Load Pack Over");
        CPlayer.Instance.RegisterBaseInfoChgDel(RefreshPackPlayerInfo);
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            // Each time the screen is shown it opens on the Equip tab, and the money labels are
            // refreshed at once.
            SwitchState(CBag.EM_BAGOBJ.Equip);
            RefreshPackPlayerInfo();
        }
        else
        {
            // On hide the bag subscriptions are dropped, so hidden grids are no longer updated.
            UnRegisterBagsChg(OnCurBagChg);
            m_pCurBags.Clear();
        }
    }

    public void RegisterBagsChg(CBag.OnBagChg dlg, bool bExcute = true)
    {
        // Null entries are skipped, for example a character whose equipment bag is missing.
        foreach (var bag in m_pCurBags)
        {
            if (bag != null)
            {
                bag.RegistChgDlg(dlg, bExcute);
            }
        }
    }

    public void UnRegisterBagsChg(CBag.OnBagChg dlg)
    {
        foreach (var bag in m_pCurBags)
        {
            if (bag != null)
            {
                bag.UnRegistChgDlg(dlg);
            }
        }
    }

    public void RefreshPackPlayerInfo()
    {
        m_uiLabelPlayerMoney.text = CPlayer.Instance.m_info.dwMoney.ToString();
        m_uiLabelPlayerGold.text = CPlayer.Instance.m_info.nGold.ToString();
    }

    private void OnPackListReposionOver()
    {
        m_uiPanelPackList.ResetPosition();
    }

    private void OnSellListReposionOver()
    {
        // bOnce is true after an ordinary rebuild, and the scroll view returns to its start.
        if (bOnce)
        {
            m_uiPanelSellList.ResetPosition();
        }
        else
        {
            // After a removal the stored selection index is kept only if it still points inside
            // the shorter list. For example, index 5 is dropped to -1 when five entries remain.
            if (CUIPackSell.nSelectGridIdx >= 0 && CUIPackSell.nSelectGridIdx < m_uiGridSellList.GetEleCount())
            {
                GameObject go = m_uiGridSellList.GetEleByIdx(CUIPackSell.nSelectGridIdx).objEle;
                CUIPackSlot packSlot = go.GetComponent<CUIPackSlot>();
                IBagObj bag = CBagObjMgr.Instance.GetBagObj(packSlot.m_Slotinfo.nID);
                // The sell quantity is reset to the object's current count, because the removal
                // may have changed which entry sits at that index.
                packSlot.m_Slotinfo.nSellNum = bag.nNum;
                m_uiPanelSellInfo.SetSellObj(packSlot);
            }
            else
            {
                CUIPackSell.nSelectGridIdx = -1;
            }
            // Restores the default, so later repositions reset the scroll again.
            bOnce = true;
        }
    }

    private void SortPackList()
    {
        if (m_emCurState == CBag.EM_BAGOBJ.Equip)
        {
            // The pack list is sorted with the forward comparers and the sell list with the
            // reverse ones. Any other tab value leaves the order unchanged.
            m_uiGridPackList.m_listElement.Sort(UIHelpVars.ComparePackEquip);
        }
        else if (m_emCurState == CBag.EM_BAGOBJ.Item || m_emCurState == CBag.EM_BAGOBJ.Mat)
        {
            m_uiGridPackList.m_listElement.Sort(UIHelpVars.ComparePackItem);
        }
    }

    private void SortSellList()
    {
        if (m_emCurState == CBag.EM_BAGOBJ.Equip)
        {
            m_uiGridSellList.m_listElement.Sort(UIHelpVars.ComparePackEquip_Reverse);
        }
        else if (m_emCurState == CBag.EM_BAGOBJ.Item || m_emCurState == CBag.EM_BAGOBJ.Mat)
        {
            m_uiGridSellList.m_listElement.Sort(UIHelpVars.ComparePackItem_Reverse);
        }
    }
}
