/*
 * Shows one shop entry in a popup and sends the buy request. Init decides between normal and PvP
 * from nBuyType, then fills in the owned count from the player's bag, the quantity, the price and
 * the currency sprite. OnBuy re-checks VIP level and balance, sends MsgShopBuyReq with the entry
 * id and shop type, and hides the popup. For normal purchases it first records nId in
 * CUIShop.buyItemId so the shop's BuyInit can show the reward.
 */
using UnityEngine;

public class CUIShop_Detail : MonoBehaviour {

    public UILabel num;
    public UILabel detail;
    public UILabel buyNum;
    public UISprite type;
    public UILabel price;
    
    public UIButton close;
    public UIImageButton buy;

    private CTBLInfo.CShopInfo shopItemInfo;
    private ITMsgProc.ENUM_SHOPTYPE emType;

    void Start()
    {
        UIEventListener.Get(this.buy.gameObject).onClick += this.OnBuy;
        UIEventListener.Get(this.close.gameObject).onClick += this.OnClose;
    }

    public void Init(CTBLInfo.CShopInfo shopInfo)
    {
        // nBuyType 3 marks a PvP entry; 1 and 2 are normal entries paid in the two currencies.
        if (shopInfo.nBuyType == 3)
        {
            emType = ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP;
        }
        else
        {
            emType = ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal;
        }
        this.shopItemInfo = shopInfo;
        CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(shopInfo.nItemId);
        // The bag is chosen by the item's bag object type. The owned count shown comes from that
        // bag alone.
        CBag bag = CPlayer.Instance.GetBagByType(bagInfo.m_nBagObjType);

        this.num.text = "拥有" + bag.GetItemCountByTBID(shopInfo.nItemId);
        this.detail.text = bagInfo.m_strDesc;
        this.buyNum.text = "购买" + shopInfo.nNum;
        // The price shown here is the one OnBuy checks the balance against: the discounted,
        // rounded-up price for normal entries and the base nPrice for PvP entries.
        this.price.text = emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal
            ? Mathf.Ceil(shopInfo.nPrice * shopInfo.fDiscount).ToString()
            : shopInfo.nPrice.ToString();

        // Values outside 1 to 3 leave the sprite from the previous Init.
        if (shopInfo.nBuyType == 1)
        {
            this.type.spriteName = "SGPIC-069";
        }
        else if(shopInfo.nBuyType == 2)
        {
            this.type.spriteName = "SGPIC-070";
        }
        else if(shopInfo.nBuyType == 3)
        {
            this.type.spriteName = "SGPIC-100";
        }
        // The slot gets a count of 0; the quantity appears in buyNum.
        gameObject.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(shopInfo.nItemId, 0);
    }

    void Update()
    {

    }

    private void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, false, true);
    }

    /// <summary>
    /// On success the request is sent directly, with no confirmation box, and the popup hides. On
    /// failure a message box appears and the popup stays open. Normal entries check VIP level
    /// before balance. For example, nPrice 99 with fDiscount 0.8 needs at least 80 of the currency.
    /// </summary>
    private void OnBuy(GameObject go)
    {
        if (emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            if (CPlayer.Instance.m_info.nVipLevel < this.shopItemInfo.nVipLimit)
            {
                CSGMediaPlayer.Invalid();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipNotEnough, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
            }
            else if (this.shopItemInfo.nBuyType == 1)
            {
                if (CPlayer.Instance.m_info.dwMoney >= Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount))
                {
                    CSGMediaPlayer.Click();
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop);
                    // nId is the key CUIShop.Init uses for showItems. The shop's BuyInit looks it
                    // up in the dictionary that arrives after the purchase.
                    ui.GetObj().GetComponent<CUIShop>().buyItemId = this.shopItemInfo.nId;
                    CTMsg msg = new CTMsg("MsgShopBuyReq");
                    msg.SetInt("id", this.shopItemInfo.nId);
                    msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal);
                    CTMsgProc.Instance.SendTMsg(msg);
                    CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, false, true);
                }
                else
                {
                    CSGMediaPlayer.Invalid();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
                }
            }
            else if (this.shopItemInfo.nBuyType == 2)
            {
                if (CPlayer.Instance.m_info.nGold >= Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount))
                {
                    CSGMediaPlayer.Click();
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop);
                    ui.GetObj().GetComponent<CUIShop>().buyItemId = this.shopItemInfo.nId;
                    CTMsg msg = new CTMsg("MsgShopBuyReq");
                    msg.SetInt("id", this.shopItemInfo.nId);
                    msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal);
                    CTMsgProc.Instance.SendTMsg(msg);
                    CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, false, true);
                }
                else
                {
                    CSGMediaPlayer.Invalid();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
                }
            }
        }
        else if (emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP)
        {
            // PvP purchases check medals against the undiscounted nPrice and skip the VIP check.
            // buyItemId is not set, so BuyInit shows no reward for them.
            if (CPlayer.Instance.m_info.nMedal >= shopItemInfo.nPrice)
            {
                CSGMediaPlayer.Click();
                CTMsg msg = new CTMsg("MsgShopBuyReq");
                msg.SetInt("id", this.shopItemInfo.nId);
                msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP);
                CTMsgProc.Instance.SendTMsg(msg);
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, false, true);
            }
            else
            {
                CSGMediaPlayer.Invalid();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PvPShopRefreshNoMedal, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default); ;
            }
        }
            
    }
}
