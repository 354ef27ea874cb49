/*
 * Shows one shop entry, either a normal one through Init or a PvP one through InitPvPItem. The
 * emType field records which kind, and Buy and the detail callback branch on it. Clicking the buy
 * button opens the detail UI, and its completion callback passes the normal entry unchanged or
 * converts the PvP entry into a CShopInfo with nBuyType 3. Buy checks VIP level and balance before
 * showing a confirmation box, and for normal entries it first stores the id in CUIShop.buyItemId.
 */
using UnityEngine;

public class CUIShopItem : SelectItem {

    public UIButton buy;
    public GameObject UIShop;
    public UISprite icon;
    public UILabel name;
    public UILabel comment;
    public UILabel rePrice;
    public UILabel price;
    public UILabel num;
    public GameObject purchased;
    public UISprite type;
    public UILabel vipLimit;

    private int itemId;
    private int buyType;
    private CTBLInfo.CShopInfo shopItemInfo;
    private CTBLInfo.ST_PvPShopItem shopPvPItemInfo;
    private ITMsgProc.ENUM_SHOPTYPE emType;

    private void Start()
    {
        // The method group binds to the OnClick(GameObject) overload, the only one that matches
        // the listener's signature, so the button opens the detail view.
        UIEventListener.Get(this.buy.gameObject).onClick += this.OnClick;
    }

    public void Init(int shopId ,CTBLInfo.CShopInfo shopInfo)
    {
        emType = ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal;
        // The caller's shopId is what Buy sends in its confirmation data and writes to
        // CUIShop.buyItemId.
        this.itemId = shopId;
        this.shopItemInfo = shopInfo;
        this.buyType = shopInfo.nBuyType;

        CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(shopInfo.nItemId);

        // The slot is given a count of 0; the quantity goes to the num label instead.
        gameObject.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(shopInfo.nItemId, 0);
        
        this.name.text = bagInfo.m_strName;
        this.comment.text = bagInfo.m_strDesc;

        // Exact comparison with 1 means no discount. The price label then gets an NGUI color
        // prefix, and the original-price label is cleared.
        if (shopInfo.fDiscount == 1)
        {
            this.rePrice.text = string.Empty;
            this.price.text = "[7ff000]" + shopInfo.nPrice;
        }
        else
        {
            this.rePrice.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopDiscountPrice), shopInfo.nPrice);
            // Rounded up. For example, nPrice 99 with fDiscount 0.8 gives 79.2, shown as 80. Buy
            // checks the balance against the same figure.
            this.price.text = Mathf.Ceil(shopInfo.nPrice * shopInfo.fDiscount).ToString();
        }
        this.num.text = shopInfo.nNum.ToString();

        // A purchased entry shows its marker and has its buy button disabled.
        if (shopInfo.nIsPurchased == 0)
        {
            NGUITools.SetActiveSelf(this.purchased, false);
            this.buy.isEnabled = true;
        }
        else
        {
            NGUITools.SetActiveSelf(this.purchased, true);
            this.buy.isEnabled = false;
        }

        if (shopInfo.nVipLimit == 0)
        {
            NGUITools.SetActiveSelf(this.vipLimit.gameObject, false);
        }
        else
        {
            this.vipLimit.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopVipLimit), shopInfo.nVipLimit);
        }

        // Any buy type other than 1 gets the second sprite.
        if (shopInfo.nBuyType == 1)
        {
            this.type.spriteName = "SGPIC-069";
        }
        else
        {
            this.type.spriteName = "SGPIC-070";
        }
    }

    /// <summary>
    /// PvP entries have no discount and no description. The price is shown as nPrice, and Buy
    /// charges medals.
    /// </summary>
    public void InitPvPItem(int shopId, CTBLInfo.ST_PvPShopItem shopInfo)
    {
        emType = ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP;
        this.itemId = shopId;
        this.shopPvPItemInfo = shopInfo;

        CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(shopInfo.nItemID);
        gameObject.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(shopInfo.nItemID, 0);

        this.name.text = bagInfo.m_strName;
        this.price.text = "[7ff000]" + shopInfo.nPrice;
        this.num.text = shopInfo.nNum.ToString();

        if (shopInfo.nIsPurchased == 0)
        {
            NGUITools.SetActiveSelf(this.purchased, false);
            this.buy.isEnabled = true;
        }
        else
        {
            NGUITools.SetActiveSelf(this.purchased, true);
            this.buy.isEnabled = false;
        }

        this.type.spriteName = "SGPIC-100";//pvp道具的type图，和普通商店的不同
    }

    /// <summary>
    /// Passes this item's Index to any OnSelect subscribers.
    /// </summary>
    public override void OnClick()
    {
        if (OnSelect != null)
        {
            OnSelect(this.Index);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Normal entries check VIP level first, then the balance for the buy type: 1 checks dwMoney
    /// and 2 checks nGold, both against the rounded-up discounted price. Other buy types do
    /// nothing. A passing check shows a confirmation box carrying itemId and buyType. PvP entries
    /// check only nMedal against nPrice and leave CUIShop.buyItemId untouched.
    /// </summary>
    void Buy(GameObject go) {
        if (emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            if (CPlayer.Instance.m_info.nVipLevel < this.shopItemInfo.nVipLimit)
            {
                CSGMediaPlayer.Invalid();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipNotEnough, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
            }
            else if (this.buyType == 1)
            {
                if (CPlayer.Instance.m_info.dwMoney >= Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount))
                {
                    CSGMediaPlayer.Click();
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop);
                    // Set before the confirmation box so that the shop's BuyInit can show the
                    // reward after the purchase goes through.
                    ui.GetObj().GetComponent<CUIShop>().buyItemId = this.itemId;
                    string money = Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount).ToString();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopBuy, money, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Money, new int[] { this.itemId, this.buyType });
                }
                else
                {
                    CSGMediaPlayer.Invalid();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
                }
            }
            else if (buyType == 2)
            {
                if (CPlayer.Instance.m_info.nGold >= Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount))
                {
                    CSGMediaPlayer.Click();
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop);
                    ui.GetObj().GetComponent<CUIShop>().buyItemId = this.itemId;
                    string money = Mathf.Ceil(this.shopItemInfo.nPrice * this.shopItemInfo.fDiscount).ToString();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopBuy, money, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice, new int[] { this.itemId, this.buyType });
                }
                else
                {
                    CSGMediaPlayer.Invalid();
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default); ;
                }
            }
        }
        else if (emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP)
        {
            if (CPlayer.Instance.m_info.nMedal >= shopPvPItemInfo.nPrice)
            {
                CSGMediaPlayer.Click();
                string money = shopPvPItemInfo.nPrice.ToString();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PvPShopBuy, money, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Medal, new int[] { this.itemId });
            }
            else
            {
                CSGMediaPlayer.Invalid();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PvPShopRefreshNoMedal, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default); ;
            }
        }


    }

    private void OnLoadIconComplete(Object obj, object data)
    {
        // Expects data to be a PictrueBaseData and obj to be a GameObject holding a UIAtlas. A
        // different type makes a cast throw.
        FactoryManager.PictrueBaseData pbd = (FactoryManager.PictrueBaseData)data;
        this.icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        this.icon.spriteName = pbd.name;
    }

    private void OnClick(GameObject go)
    {
        // The CUIShopItem is read from the clicked object. OnDelegateComplete ignores this data
        // and uses the info stored on this item.
        int index = go.GetComponent<CUIShopItem>().Index;
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, new XTLoadTask.OnComplate(OnDelegateComplete), index);
    }

    private void OnDelegateComplete(UnityEngine.Object obj, object data)
    {
        GameObject ui = (GameObject)obj;
        CUIShop_Detail csd = ui.GetComponent<CUIShop_Detail>();
        if (emType == ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal)
        {
            csd.Init(this.shopItemInfo);
            return;
        }

        // Rebuilds the PvP entry as a CShopInfo for the detail view. nBuyType 3 is what
        // CUIShop_Detail.Init reads as PvP. fDiscount is not copied, and the detail view's PvP
        // path uses nPrice alone.
        CTBLInfo.CShopInfo tmpShopInfo = new CTBLInfo.CShopInfo();
        tmpShopInfo.nId=this.shopPvPItemInfo.nID;
        tmpShopInfo.nItemId=this.shopPvPItemInfo.nItemID;
        tmpShopInfo.nNum=this.shopPvPItemInfo.nNum;
        tmpShopInfo.nPrice=this.shopPvPItemInfo.nPrice;
        tmpShopInfo.nVipLimit=this.shopPvPItemInfo.nVipLimit;
        tmpShopInfo.strComment=this.shopPvPItemInfo.szComment;
        tmpShopInfo.nIsPurchased=this.shopPvPItemInfo.nIsPurchased;
        tmpShopInfo.nBuyType = 3;
        csd.Init(tmpShopInfo);
    }
}
