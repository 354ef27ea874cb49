/*
 * Fetches the normal shop's entries from the server and shows them as a paged grid with normal and
 * VIP tabs, re-requesting them when a per-second countdown reaches zero. InitData sends the
 * request, and Init, RefreshInit and BuyInit take the server's dictionary. Init filters that
 * dictionary into showItems using IsVip, and Init_NewShop turns the kept keys into shopDicIndex.
 * InitPage, GetPageSlotNum and RefreshPageSlotContent all read shopDicIndex, mapping a grid
 * position to a showItems key. Clicking a slot opens the detail UI with that key, and BuyInit
 * consumes buyItemId, which purchase code sets before the buy request goes out.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIShop : MonoBehaviour {
    public enum ShopInfoResType
    {
        ShopInfoRes = 1,
        ShopBuyRes = 2,
        ShopRefreshRes = 3
    }

    public enum RefreshState
    {
        RefreshFail,
        RefreshSuc
    }

    public enum BuyState
    {
        BuyFail,
        BuySuc,
        HasPurchased
    }

    public UIGrid grid_Item;
    public GameObject go_Item;
    public UIPanel panel_Item;
    public GameObject leftEnd;
    public GameObject rightEnd;

    public UIImageButton refresh;
    public UIButton close;
    public UILabel time;
    public UIImageButton normal;
    public UIImageButton vip;
    public UILabel title;

    public UIPage page;

    /// <summary>
    /// Seconds left until the shop is re-requested. CountDown lowers it by one each second, shows
    /// it, and sends a new request only when it lands exactly on zero.
    /// </summary>
    public int nowTime;

    private float startX;
    private int itemCount;

    /// <summary>
    /// The last full dictionary passed to Init. It is kept so the normal and VIP tabs can re-filter
    /// without asking the server again.
    /// </summary>
    private Dictionary<int, CTBLInfo.CShopInfo> allItems;
    /// <summary>
    /// The entries for the current tab, keyed by nId. shopDicIndex holds these keys in grid order.
    /// </summary>
    private Dictionary<int, CTBLInfo.CShopInfo> showItems;
    private GameObject[] goArray;
    /// <summary>
    /// A value of -1 means no purchase is pending. Purchase code stores the entry's key here before
    /// the buy request, and BuyInit reads it and puts it back to -1.
    /// </summary>
    public int buyItemId = -1;
    /// <summary>
    /// A value of -1 selects entries with nVipLimit 0, and 1 selects entries with nVipLimit above
    /// 0. Any other value would filter every entry out.
    /// </summary>
    private int IsVip = -1;

    void Start()
    {
        // Sends the first shop request. The grid stays empty until a reply reaches Init.
        InitData(this.gameObject);

        this.startX = this.panel_Item.transform.localPosition.x;

        UIEventListener.Get(this.refresh.gameObject).onClick += this.Refresh;
        UIEventListener.Get(this.close.gameObject).onClick += this.OnClose;
        UIEventListener.Get(this.vip.gameObject).onClick += this.OnSwitchVip;
        UIEventListener.Get(this.normal.gameObject).onClick += this.OnSwitchNormal;

        
    }

    void Awake()
    {
        // Runs in Awake with zero delay, so the first tick lowers nowTime before Start has sent
        // any request.
        this.InvokeRepeating("CountDown", 0f, 1f);
    }

    /// <summary>
    /// Rebuilds showItems from the whole dictionary and redraws the grid. With IsVip 1, an entry
    /// with nVipLimit 3 is kept and one with 0 is dropped.
    /// </summary>
    public void Init(Dictionary<int, CTBLInfo.CShopInfo> shopDic)
    {
        this.allItems = shopDic;
        this.showItems = new Dictionary<int, CTBLInfo.CShopInfo>();
        foreach (int key in shopDic.Keys)
        {
            if ((this.IsVip == -1 && shopDic[key].nVipLimit == 0)
                || (this.IsVip == 1 && this.allItems[key].nVipLimit > 0))
            {
                // The entry is stored under its nId rather than the loop key. Two entries with the
                // same nId would make Add throw.
                this.showItems.Add(shopDic[key].nId, shopDic[key]);
            }
        }

        Init_NewShop(this.showItems);
    }

    void Update()
    {

    }

    void Refresh(GameObject go) {
        CSGMediaPlayer.Click();
        // Shows only the ShopRefresh confirmation box; no request is sent from here.
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopRefresh, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    void OnSwitch(GameObject go)
    {
        CSGMediaPlayer.Click();
        // Multiplying by -1 swaps the tab: -1 becomes 1 and 1 becomes -1.
        this.IsVip = this.IsVip * -1;
        this.Init(this.allItems);
    }

    void OnSwitchNormal(GameObject go)
    {
        CSGMediaPlayer.Click();
        // Switching tabs re-filters the cached allItems locally and sends no server request.
        this.IsVip = -1;
        this.Init(this.allItems);
    }

    void OnSwitchVip(GameObject go)
    {
        CSGMediaPlayer.Click();
        this.IsVip = 1;
        this.Init(this.allItems);
    }

    public void RefreshInit(Dictionary<int, CTBLInfo.CShopInfo> shopInfo) {
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Goods);

        this.Init(shopInfo);
        // Scrolls back to the start, so the refreshed list doesn't open at the old scroll offset.
        this.panel_Item.GetComponent<UIScrollView>().ResetPosition();
    }

    public void BuyInit(Dictionary<int, CTBLInfo.CShopInfo> shopInfo) {
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Shopping);

        // The reward popup appears only when a purchase was recorded. The new dictionary must
        // contain buyItemId as a key, or the lookup throws.
        if (this.buyItemId >= 0)
        {
            Dictionary<int, int> rewardItem = new Dictionary<int, int>();
            rewardItem.Add(shopInfo[this.buyItemId].nItemId, shopInfo[this.buyItemId].nNum);

            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, null, null);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
            ui.GetObj().GetComponent<CUIReward>().InitItem(rewardItem);

            // Reset so a later BuyInit that follows no new purchase doesn't show the reward again.
            this.buyItemId = -1;
        }

        this.Init(shopInfo);
    }

    /// <summary>
    /// Always asks for the normal shop type.
    /// </summary>
    private void InitData(Object obj) {
        CTMsg msg = new CTMsg("MsgShopInfoReq");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnClose(GameObject go) {
        // A null go skips the close sound, so OnClose(null) hides the shop silently.
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIShop, false, true);
    }

    public void RefreshFail() {
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopRefreshFail, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    public void BuyFail()
    {
        CSGMediaPlayer.Invalid();
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopBuyFail, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    public void HasPurchased()
    {
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.ShopHasPurchased, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    /// <summary>
    /// Formats seconds as hh:mm:ss with two-digit zero padding. For example, 3725 gives "01:02:05".
    /// Hours aren't wrapped: 40000 gives "11:06:40". Negative input is treated as 0 and gives
    /// "00:00:00".
    /// </summary>
    public string SecToLeftTime(int sec)
    {
        string leftTime = null;
        if (sec <= 0)
        {
            sec = 0;
        }
        
        int hour = sec / 3600;
        int minute = (sec % 3600) / 60;
        // (sec % 3600) % 60 equals sec % 60.
        int second = (sec%3600) % 60;

        if (hour >= 10)
        {
            leftTime = hour.ToString() + ":";
        }
        else
        {
            leftTime = "0" + hour.ToString() + ":";
        }

        if (minute >= 10)
        {
            leftTime = leftTime + minute.ToString() + ":";
        }
        else
        {
            leftTime = leftTime + "0" + minute.ToString() + ":";
        }

        if (second >= 10)
        {
            leftTime += second.ToString();
        }
        else
        {
            leftTime = leftTime + "0" + second.ToString();
        }

        return leftTime;
    }

    void CountDown()
    {
        // nowTime is lowered before it is shown, so the first display is one below the value that
        // was set. If nowTime starts at 0, it becomes -1 and displays as 00:00:00, and the zero
        // check doesn't fire until nowTime is set again.
        nowTime--;
        this.time.text = this.SecToLeftTime(nowTime) + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopRefreshTime);

        if (nowTime == 0)
        {
            this.InitData(this.gameObject);
        }

    }

    /// <summary>
    /// Maps a grid position to a showItems key, in the dictionary's enumeration order.
    /// </summary>
    private List<int> shopDicIndex = new List<int>();
    /// <summary>
    /// Rebuilds the key list, then sets up the page, fills it and positions it. Drag and
    /// slot-content delegates are attached after that, and OnDelegateDrogMove is called once so the
    /// edge markers match the first page.
    /// </summary>
    public void Init_NewShop(Dictionary<int, CTBLInfo.CShopInfo> shopDic)
    {
        shopDicIndex.Clear();
        foreach (int key in shopDic.Keys)
        {
            shopDicIndex.Add(key);
        }


        this.page.m_dlgGetPageItemCount = new UIPage.DlgGetPageItemCountDelegate(GetPageSlotNum);
        this.page.InitPage(null);

        this.InitPage();

        this.page.RefreshPage();
        this.page.ResetSlotsPosition();

        page.m_dlgDragMove = new UIPage.OnPageDragMove(OnDelegateDrogMove);
        page.m_dlgRefreshPageSlotContent = new UIPage.DlgRefreshPageSlotContent(this.RefreshPageSlotContent);

        this.OnDelegateDrogMove();
        
    }

    /// <summary>
    /// Creates one slot object from go_Item for every shown entry and hands each to the page with
    /// its global index. If AddSlot refuses an object, that object is destroyed and the loop stops,
    /// leaving the remaining entries without an object here.
    /// </summary>
    public void InitPage()
    {
        UIEventListener goListener=null;
        for (int i = 0; i < GetPageSlotNum(null); ++i)
        {
            GameObject shopItem = Instantiate(this.go_Item) as GameObject;
            NGUITools.SetActive(shopItem, true);
            shopItem.transform.localScale = Vector3.one;

            shopItem.name = "ShopItem" + i;
            goListener = UIEventListener.Get(shopItem);
            goListener.onClick += this.OnClick;
            // Stores the showItems key on the slot. OnClick later passes it to the detail view.
            shopItem.GetComponent<SelectItem>().Index = shopDicIndex[i];

            CUIBaseItemSlot tmpSlot = shopItem.GetComponent<CUIBaseItemSlot>();
            tmpSlot.SetBaseTBInfo(showItems[shopDicIndex[i]].nItemId, showItems[shopDicIndex[i]].nNum);

            // The sprite and label indices used below depend on the child order of the go_Item
            // prefab. Without the includeInactive argument, inactive children are left out of
            // these arrays.
            UISprite[] sprites = shopItem.GetComponentsInChildren<UISprite>();
            Debug.Log(showItems[shopDicIndex[i]].nIsPurchased == 0);
            if (showItems[shopDicIndex[i]].nIsPurchased == 0)
            {
                NGUITools.SetActiveSelf(sprites[6].gameObject, false);
            }
            else
            {
                NGUITools.SetActiveSelf(sprites[6].gameObject, true);
            }

            // Buy types 1 and 2 each choose a currency sprite. Any other value keeps the prefab's
            // sprite.
            if (showItems[shopDicIndex[i]].nBuyType == 1)
                sprites[3].spriteName = "SGPIC-069";
            else if (showItems[shopDicIndex[i]].nBuyType == 2)
                sprites[3].spriteName = "SGPIC-070";

            UILabel[] labels = shopItem.GetComponentsInChildren<UILabel>();
            // The base nPrice is shown here, not the discounted price.
            labels[0].text = showItems[shopDicIndex[i]].nPrice.ToString();

            if (showItems[shopDicIndex[i]].nVipLimit > 0)
            {
                NGUITools.SetActiveSelf(labels[3].gameObject, true);
                // For example, nVipLimit 3 gives the badge text "V3".
                labels[3].text = "V" + showItems[shopDicIndex[i]].nVipLimit;
            }
            else
            {
                NGUITools.SetActiveSelf(labels[3].gameObject, false);
            }

            if (!page.AddSlot(i, shopItem))
            {
                UnityEngine.Object.Destroy(shopItem);
                break;
            }
        }
    }

    /// <summary>
    /// The data argument is ignored; the result is the number of entries on the current tab.
    /// </summary>
    public int GetPageSlotNum(object data)
    {
        return shopDicIndex.Count;
    }

    /// <summary>
    /// Fills page nPageSlotPageNum, counted from 1, reusing the page's existing slot objects first.
    /// For example, with MaxLine 2 and MaxRow 4 there are 8 per page. Page 3 covers i = 16..23, and
    /// with 20 entries, 16..19 are filled and 20..23 hidden. A page number of zero or less does
    /// nothing.
    /// </summary>
    private void RefreshPageSlotContent(int nPageSlotIdx, int nPageSlotPageNum)
    {
        if (nPageSlotPageNum <= 0)
        {
            return;
        }

        UIPageSlot pageSlot = this.page.GetPageSlotByIdx(nPageSlotIdx);
        int nSlotPageNum = page.MaxLine * page.MaxRow;
        int nStartSlotIdx = nSlotPageNum * (nPageSlotPageNum - 1);
        int nEndSlotIdx = nStartSlotIdx + (nSlotPageNum - 1);

        int nInPageIdx = 0;
        // The loop runs over the whole page, and positions past shopDicIndex.Count on a partly
        // filled last page are hidden instead of filled.
        for (int i = nStartSlotIdx; i <= nEndSlotIdx; ++i)
        {
            if (i >= shopDicIndex.Count)
            {
                if (nInPageIdx < pageSlot.m_listSlots.Count)
                {
                    NGUITools.SetActive(pageSlot.m_listSlots[nInPageIdx].objSlot, false);
                }
                nInPageIdx++;
                continue;
            }
            if (nInPageIdx < pageSlot.m_listSlots.Count)
            {
                UIPageSlot.ST_SlotInfo itemInfo = pageSlot.m_listSlots[nInPageIdx];

                // Reactivates a slot that may have been hidden for an earlier, partly filled page.
                NGUITools.SetActive(itemInfo.objSlot, true);
                itemInfo.objSlot.name = "ShopItem" + i;
                itemInfo.objSlot.GetComponent<SelectItem>().Index = shopDicIndex[i];

                CUIBaseItemSlot tmpSlot = itemInfo.objSlot.GetComponent<CUIBaseItemSlot>();
                tmpSlot.SetBaseTBInfo(showItems[shopDicIndex[i]].nItemId, showItems[shopDicIndex[i]].nNum);

                // Passing true keeps inactive children, such as a hidden purchased marker, in the
                // array, so index 6 and index 3 point to the same children whether or not the
                // marker is showing.
                UISprite[] sprites = itemInfo.objSlot.GetComponentsInChildren<UISprite>(true);
                if (showItems[shopDicIndex[i]].nIsPurchased == 0)
                {
                    NGUITools.SetActiveSelf(sprites[6].gameObject, false);
                }
                else
                {
                    NGUITools.SetActiveSelf(sprites[6].gameObject, true);
                }

                if (showItems[shopDicIndex[i]].nBuyType == 1)
                    sprites[3].spriteName = "SGPIC-069";
                else if (showItems[shopDicIndex[i]].nBuyType == 2)
                    sprites[3].spriteName = "SGPIC-070";

                UILabel[] labels = itemInfo.objSlot.GetComponentsInChildren<UILabel>(true);
                labels[0].text = showItems[shopDicIndex[i]].nPrice.ToString();

                if (showItems[shopDicIndex[i]].nVipLimit > 0)
                {
                    NGUITools.SetActiveSelf(labels[3].gameObject, true);
                    labels[3].text = "V" + showItems[shopDicIndex[i]].nVipLimit;
                }
                else
                {
                    NGUITools.SetActiveSelf(labels[3].gameObject, false);
                }

            }
            else
            {
                // Used when the page's slot list is shorter than a page. The object is set up as
                // in InitPage and added under the global index i.
                UIEventListener goListener = null;

                GameObject shopItem = Instantiate(this.go_Item) as GameObject;
                NGUITools.SetActive(shopItem, true);
                shopItem.transform.localScale = Vector3.one;

                shopItem.name = "ShopItem" + i;
                goListener = UIEventListener.Get(shopItem);
                goListener.onClick += this.OnClick;
                shopItem.GetComponent<SelectItem>().Index = shopDicIndex[i];

                CUIBaseItemSlot tmpSlot = shopItem.GetComponent<CUIBaseItemSlot>();
                tmpSlot.SetBaseTBInfo(showItems[shopDicIndex[i]].nItemId, showItems[shopDicIndex[i]].nNum);

                UISprite[] sprites = shopItem.GetComponentsInChildren<UISprite>();

                if (showItems[shopDicIndex[i]].nIsPurchased == 0)
                {
                    NGUITools.SetActiveSelf(sprites[6].gameObject, false);
                }
                else
                {
                    NGUITools.SetActiveSelf(sprites[6].gameObject, true);
                }

                if (showItems[shopDicIndex[i]].nBuyType == 1)
                    sprites[3].spriteName = "SGPIC-069";
                else if (showItems[shopDicIndex[i]].nBuyType == 2)
                    sprites[3].spriteName = "SGPIC-070";

                UILabel[] labels = shopItem.GetComponentsInChildren<UILabel>();
                labels[0].text = showItems[shopDicIndex[i]].nPrice.ToString();

                if (showItems[shopDicIndex[i]].nVipLimit > 0)
                {
                    NGUITools.SetActiveSelf(labels[3].gameObject, true);
                    labels[3].text = "V" + showItems[shopDicIndex[i]].nVipLimit;
                }
                else
                {
                    NGUITools.SetActiveSelf(labels[3].gameObject, false);
                }

                if (!page.AddSlot(i, shopItem))
                {
                    UnityEngine.Object.Destroy(shopItem);
                    break;
               }
            }

            nInPageIdx++;
        }

        // Re-lays out the slots after any were shown, hidden or added.
        this.page.ResetSlotsPosition();
    }

    #region 被拖动的回调函数
    /// <summary>
    /// Shows leftEnd and rightEnd according to the current page. On the first page only rightEnd
    /// shows, on the last only leftEnd, on a middle page both, and for Null or any other value
    /// neither.
    /// </summary>
    void OnDelegateDrogMove()
    {
        UIPage.EM_PagePos emPagePos = page.GetCurPageNumPos();
        switch (emPagePos)
        {
            case UIPage.EM_PagePos.Head:
                NGUITools.SetActive(leftEnd, false);
                NGUITools.SetActive(rightEnd, true);
                break;
            case UIPage.EM_PagePos.End:
                NGUITools.SetActive(leftEnd, true);
                NGUITools.SetActive(rightEnd, false);
                break;
            case UIPage.EM_PagePos.Default:
                NGUITools.SetActive(leftEnd, true);
                NGUITools.SetActive(rightEnd, true);
                break;
            case UIPage.EM_PagePos.Null:
            default:
                NGUITools.SetActive(leftEnd, false);
                NGUITools.SetActive(rightEnd, false);
                break;
        }
    }
    #endregion

    private void OnClick(GameObject go)
    {
        // The Index is the showItems key set when the slot was filled. It travels as load data to
        // OnDelegateComplete.
        int index = go.GetComponent<SelectItem>().Index;
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop_Detail, new XTLoadTask.OnComplate(OnDelegateComplete), index);
    }

    private void OnDelegateComplete(UnityEngine.Object obj, object data)
    {
        GameObject ui = (GameObject)obj;
        CUIShop_Detail csd = ui.GetComponent<CUIShop_Detail>();

        // The key must still be in showItems when the load finishes. A tab switch or refresh in
        // between could have rebuilt the dictionary without it.
        csd.Init(this.showItems[(int)data]);
    }
}
