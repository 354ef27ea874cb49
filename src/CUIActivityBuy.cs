/*
 * Shows a fixed row of purchasable items that the server sends, and lets the player buy one. Start
 * hooks every buy button, captures the labels' default texts and requests the item info. OnData
 * parses the reply into m_listItems and RefreshItems copies it into the parallel UI arrays by
 * position. A buy click sends the chosen item's ID and then asks for the info again. Becoming
 * visible also asks for the info again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CUIActivityBuy : IMonoUIBase
{
    public UIButton m_uiCloseBtn;
    public UIImageButton m_uiDetailBtn;
    /// <summary>
    /// These arrays are parallel and indexed by slot. Each must be at least as long as m_arrBuyBtns
    /// and as the received item count.
    /// </summary>
    public UISprite[] m_arrIcons;
    public UILabel[] m_arrNames;
    public UILabel[] m_arrTotalNums;
    public UISprite[] m_arrBuyTypes;
    public UILabel[] m_arrPrices;
    public UIImageButton[] m_arrBuyBtns;

    /// <summary>
    /// Both default texts are captured from the first slot in Start. The number text is used as a
    /// prefix for the total count.
    /// </summary>
    private string m_strDefaultNumText;
    private string m_strDefaultBtnText;
    private List<ST_Item> m_listItems = new List<ST_Item>();

    /// <summary>
    /// One server row. bIsGold chooses whether nGold or nMoney is the displayed price, and bIsSold
    /// locks the slot.
    /// </summary>
    public class ST_Item
    {
        public int nID;
        public int nObjID;
        public int nObjNum;
        public int nTotalNum;
        public int nMoney;
        public int nGold;
        public bool bIsSold;
        public bool bIsGold;
    }

    /// <summary>
    /// Replaces the whole list with Count rows read from keys of the form Items[i].Field, then
    /// redraws.
    /// </summary>
    public void OnData(CTMsg msg)
    {
        m_listItems.Clear();
        
        int count = msg.GetInt("Count");
        for (int i = 0; i < count; ++i)
        {
            ST_Item item = new ST_Item();
            item.nID = msg.GetInt(string.Format("Items[{0}].ID", i));
            item.nObjID = msg.GetInt(string.Format("Items[{0}].ObjID", i));
            item.nObjNum = msg.GetInt(string.Format("Items[{0}].ObjNum", i));
            item.nTotalNum = msg.GetInt(string.Format("Items[{0}].ObjTotalNum", i));
            item.nMoney = msg.GetInt(string.Format("Items[{0}].ObjectMoney", i));
            item.nGold = msg.GetInt(string.Format("Items[{0}].ObjectGold", i));
            // Only the exact value 1 counts as true. Any other value reads as false.
            item.bIsSold = msg.GetInt(string.Format("Items[{0}].IsSold", i))==1?true:false;
            item.bIsGold = msg.GetInt(string.Format("Items[{0}].IsGold", i))==1?true:false;

            m_listItems.Add(item);
        }

        RefreshItems();
    }

    public void RefreshItems()
    {
        // For each received item, the icon comes through two lookups: the bag object gives an icon
        // ID, and the picture table gives the sprite name. For example, with total 5 and prefix
        // text P, the label reads P5.
        for (int i = 0; i < m_listItems.Count; ++i)
        {
            ST_Item item = m_listItems[i];
            CTBLInfo.ST_BagObjInfo bagObjInfo = CTBLInfo.Inst.GetBagObjInfo(item.nObjID);
            CTBLInfo.PictureInfo pinfo = CTBLInfo.Inst.GetPictureInfo(bagObjInfo.m_nIconID);

            Debug.Log(item.nObjID);

            m_arrIcons[i].spriteName = pinfo.Name;
            m_arrNames[i].text = bagObjInfo.m_strName;
            m_arrTotalNums[i].text = m_strDefaultNumText + item.nTotalNum;
            m_arrBuyTypes[i].spriteName = item.bIsGold?"SGPIC-070":"SGPIC-069";
            m_arrPrices[i].text = (item.bIsGold?item.nGold:item.nMoney).ToString();
            UILabel buyBtnTxt = m_arrBuyBtns[i].GetComponentInChildren<UILabel>();
            // A sold item shows the sold string and disables its button. Otherwise the slot gets
            // back the button text captured in Start.
            buyBtnTxt.text = item.bIsSold?CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivityBuySold):m_strDefaultBtnText;
            m_arrBuyBtns[i].isEnabled = !item.bIsSold;
        }

        // Clears the slots beyond the received count and disables their buttons, so stale items
        // from an earlier reply do not stay visible.
        for (int i = m_listItems.Count; i < m_arrBuyBtns.Length; ++i)
        {
            m_arrIcons[i].spriteName = "";
            m_arrNames[i].text = "";
            m_arrTotalNums[i].text = m_strDefaultNumText;
            m_arrPrices[i].text = "";
            m_arrBuyBtns[i].isEnabled = false;
        }
    }

    void BuyBtnHandler(GameObject obj)
    {
        // Finds which slot was clicked. idx is -1 for an unknown object. An index at or past the
        // item count (for example slot 4 with 3 items) is an empty slot and is ignored.
        int idx = Array.FindIndex(m_arrBuyBtns, (btn) =>
        {
            return btn.gameObject == obj;
        });
        if (idx < 0 || idx >= m_listItems.Count)
            return;

        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyItem);
        msg.SetInt("Value", m_listItems[idx].nID);
        CTMsgProc.Instance.SendTMsg(msg);

        // Asks for the item info again after the buy request, so a fresh reply can update sold
        // flags through OnData.
        Refresh();
    }

    void Refresh()
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyInfo);
        msg.SetInt("Value", 0);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnClose(GameObject obj)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_Buy, false);
    }

    void OnDetail(GameObject obj)
    {
        CUIMailTip tipUI = CUIManager.Instance.EnforceOpenUI<CUIMailTip>(CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip);
        tipUI.SetText(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivityBuyDetail));
    }

    // Use this for initialization
    void Start()
    {
        // Every buy button shares one handler, which works out its slot from the clicked object.
        Array.ForEach(m_arrBuyBtns, btn =>
        {
            UIEventListener.Get(btn.gameObject).onClick += BuyBtnHandler;
        });

        UIEventListener.Get(m_uiCloseBtn.gameObject).onClick += OnClose;
        UIEventListener.Get(m_uiDetailBtn.gameObject).onClick += OnDetail;

        m_strDefaultNumText = m_arrTotalNums[0].text;
        m_strDefaultBtnText = m_arrBuyBtns[0].GetComponentInChildren<UILabel>().text;

        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyInfo);
        msg.SetInt("Value", 0);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Re-requests the item info each time the screen is shown, so the items are fresh on
    /// reopening.
    /// </summary>
    public override void OnVisibleChange(bool visible)
    {
        Debug.Log("abcabc" + visible);
        if (visible)
        {
            CTMsg msg = new CTMsg("MsgValue");
            msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivBuyInfo);
            msg.SetInt("Value", 0);
            CTMsgProc.Instance.SendTMsg(msg);
        }
    }
}
