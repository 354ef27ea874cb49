/*
 * Runs a VIP dialog with three tab panels: a recharge list, a welfare page comparing two levels,
 * and a reward list of free and paid gifts for each level. Start maps each tab to its panels,
 * wires the buttons and sends a VIP detail request, and Init then shows the recharge tab. nowPanel
 * records the open tab so RefreshUI rebuilds only that one, while level holds the welfare page
 * that the arrows move by two. OnGet and OnBuy fill rewardDic before asking the server or opening
 * a confirm box. UpdateInit later rebuilds the tab and passes rewardDic to the reward list dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIVip : MonoBehaviour
{
    #region struct
    // 面板类型
    enum VipPanel
    {
        Vip_Recharge = 0,               //充值
        Vip_Welfare = 1,                //权益
        Vip_Reward = 2,                 //领取
    };

    /// <summary>
    /// Values match the pay show table's nType column; Init_Recharge casts it to pick each row's
    /// label layout.
    /// </summary>
    enum RechargeType
    {
        Recharge_WeekCard = 1,          // 周卡 
        Recharge_MonthCard = 2,         // 月卡
        Recharge_Multi = 3,             // 固定返回
        Recharge_Normal = 4,            // 通常的
    }
    #endregion

    #region member var
    public UIPanel[] panel_VipRecharge;         //充值面板
    public UIPanel[] panel_VipWelfare;          //权益面板
    public UIPanel[] panel_VipReward;           //领取面板    
    public UIPanel panel_Reward;
    public UIPanel panel_Recharege;


    public UIGrid grid_VipRecharge;
    public UIGrid grid_VipReward;

    public GameObject obj_VipRecharge;
    public GameObject obj_VipReward;
    public GameObject obj_VipWelfareLeft;
    public GameObject obj_VipWelfareRight;

    public UIProgressBar pb_VipExp;             //经验条
    public UILabel label_VipExp;                //经验值
    public UILabel label_VipLev;                //vip等级
    public UILabel label_VipLevUp;              //还需充值

    public UIImageButton imageBtn_Recharge;     //充值按钮
    public UIImageButton imageBtn_Welfare;      //权益按钮
    public UIImageButton imageBtn_Reward;       //领取按钮

    public UIButton btn_Close;                  //关闭按钮
    public UIButton btn_Left;                   //左箭头
    public UIButton btn_Right;                  //右箭头

    /// <summary>
    /// Maps each tab to the panels it shows; SwitchPanel expects all three tabs to be present.
    /// </summary>
    private Dictionary<VipPanel, UIPanel[]> panelDic;
    /// <summary>
    /// Lower VIP level of the welfare page; it stays 0 until Init_VipDetail first sets it, then the
    /// arrows step it by two.
    /// </summary>
    private int level;  
    /// <summary>
    /// Latest VIP detail from CVipMgr; nCurState[i] holds the gift state for level i+1, with the
    /// ones digit for the free gift and the tens digit for the paid one.
    /// </summary>
    private CVipMgr.CVipData vipData;
    private VipPanel nowPanel;//当前面板
    private GameObject[] rewardGoArray;
    private GameObject[] rechargeGoArray;
    /// <summary>
    /// Items and counts of the gift last claimed or chosen for purchase, handed to the reward
    /// dialog by UpdateInit.
    /// </summary>
    private Dictionary<int,int> rewardDic;
    #endregion

    #region init function
    void Start()
    {
        panelDic = new Dictionary<VipPanel, UIPanel[]>();
        panelDic.Add(VipPanel.Vip_Recharge, panel_VipRecharge);
        panelDic.Add(VipPanel.Vip_Welfare, panel_VipWelfare);
        panelDic.Add(VipPanel.Vip_Reward, panel_VipReward);        
        UIEventListener.Get(imageBtn_Recharge.gameObject).onClick = OnClickRecharge;
        UIEventListener.Get(imageBtn_Welfare.gameObject).onClick = OnClickWelfare;
        UIEventListener.Get(imageBtn_Reward.gameObject).onClick = OnClickReward;
        UIEventListener.Get(btn_Left.gameObject).onClick = OnClickLeft;
        UIEventListener.Get(btn_Right.gameObject).onClick = OnClickRight;
        UIEventListener.Get(btn_Close.gameObject).onClick = OnClose;

        Init_Data();
    }

    private void Init_Data()
    {
        // 发送Vip详细信息请求
        CTMsg msg = new CTMsg("MsgVipDetailReq");
        // Only sends the request; the panels are built later, when Init or RefreshUI runs.
        CTMsgProc.Instance.SendTMsg(msg);
    }

    private void SwitchPanel(VipPanel panel)
    {
        // Hides every other tab's panels first and then shows the chosen tab's panels, so a panel
        // listed under two tabs ends up visible.
        foreach (VipPanel p in panelDic.Keys)
        {
            if (p != panel)
            {
                for (int i = 0; i < panelDic[p].Length; i++)
                {
                    
                    NGUITools.SetActiveSelf(panelDic[p][i].gameObject, false);
                }
            }
        }
        for (int i = 0; i < panelDic[panel].Length; i++)
        {
            NGUITools.SetActiveSelf(panelDic[panel][i].gameObject, true);
        }
    }
    #endregion

    #region refresh function
    public void Init()
    {
        SwitchPanel(VipPanel.Vip_Recharge);
        Init_Recharge();
    }

    public void UpdateInit()
    {
        // Rebuilds the open tab with fresh VIP data before the reward dialog opens on top of it.
        RefreshUI();       
        
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, null, null, false);
        // The dialog is forced open, then fetched again so its CUIReward component can be given
        // the items in rewardDic.
        CUIBase rewardDlg = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList); 
        if (rewardDlg != null)
        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.ReceiveAwards);
            rewardDlg.GetObj().GetComponent<CUIReward>().InitItem(rewardDic);
        }
    }

    private void Init_Recharge()
    {
        NGUITools.SetActiveSelf(btn_Left.gameObject, false);
        NGUITools.SetActiveSelf(btn_Right.gameObject, false);
        nowPanel = VipPanel.Vip_Recharge;

        Init_VipDetail();
        grid_VipRecharge.ClearUp();  
        rechargeGoArray = new GameObject[CTBLInfo.Inst.GetPayShowCount()];
        // Pay show IDs are looked up starting from 1, so row i shows entry i+1.
        for (int i = 0; i < CTBLInfo.Inst.GetPayShowCount(); i++)
        {

            CTBLInfo.CPayShow show = CTBLInfo.Inst.GetPayShow(i + 1);
            GameObject go = (GameObject)Instantiate(obj_VipRecharge);
            NGUITools.SetActiveSelf(go, true);
            // The template's child order fixes the indices: sprite 2 is the icon, and labels 0 to
            // 3 are the detail, bonus rate, title and price or pick text.
            UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
            sprites[2].spriteName = show.strIcon;
            UILabel[] labels = go.GetComponentsInChildren<UILabel>();
            switch ((RechargeType)show.nType)
            {
                case RechargeType.Recharge_WeekCard:    // 周卡
                    labels[0].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPWeekCardDetail);
                    NGUITools.SetActiveSelf(labels[1].gameObject, false);
                    labels[2].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPWeekCard);
                    labels[3].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPPick);
                    break;
                case RechargeType.Recharge_MonthCard:   // 月卡
                    labels[0].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPMonthCardDetail);
                    NGUITools.SetActiveSelf(labels[1].gameObject, false);
                    labels[2].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPMonthCard);
                    labels[3].text = "￥" + show.nPay;
                    break;
                case RechargeType.Recharge_Multi:       // 固定倍数
                    // The fixed-multiple type passes nGold for both placeholders of the detail
                    // string.
                    labels[0].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeDetail), show.nGold, show.nGold);
                    NGUITools.SetActiveSelf(labels[1].gameObject, true);
                    labels[1].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeMultiRate);
                    labels[2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeTitle), show.nGold);
                    labels[3].text = "￥" + show.nPay;
                    break;
                case RechargeType.Recharge_Normal:      // 通常的
                    // A positive fMulti shows the bonus: with nGold 100 and fMulti 0.1 the detail
                    // gets 100 and 10, and the rate label also gets 10.
                    if (show.fMulti > 0f)
                    {
                        labels[0].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeDetail), show.nGold, show.nGold * show.fMulti);
                        NGUITools.SetActiveSelf(labels[1].gameObject, true);
                        labels[1].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeRate), 100f * show.fMulti);
                    }
                    else
                    {
                        // Without a bonus a different detail string is used and the rate label is
                        // hidden.
                        labels[0].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeNoSendDetail), show.nGold);
                        NGUITools.SetActiveSelf(labels[1].gameObject, false);
                    }
                    labels[2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPRechargeTitle), show.nGold);
                    labels[3].text = "￥" + show.nPay;
                    break;
            }
            // The show ID is stored on the row so a click handler can tell which entry was
            // pressed.
            go.GetComponent<SelectItem>().Index = show.nID;
            UIEventListener.Get(go).onClick = OnRecharge;
            grid_VipRecharge.AddEle(i, go);
            rechargeGoArray[i] = go;
        }
        grid_VipRecharge.Reposition();
    }

    private void Init_Welfare()
    {
        // Left shows only above level 1 and right only below 9, so with odd page starts the pages
        // run from 1 and 2 up to 9 and 10.
        NGUITools.SetActiveSelf(btn_Left.gameObject, level > 1 ? true : false);
        NGUITools.SetActiveSelf(btn_Right.gameObject, level < 9 ? true : false);
        nowPanel = VipPanel.Vip_Welfare;

        Init_VipDetail();
        // The page compares level with level+1; level 3 shows the VIP 3 and VIP 4 perks side by
        // side.
        CTBLInfo.CVipReward leftReward = CTBLInfo.Inst.GetVipReward(level);
        CTBLInfo.CVipReward rightReward = CTBLInfo.Inst.GetVipReward(level + 1);

        // 左侧数据
        UILabel[] leftLabels = obj_VipWelfareLeft.GetComponentsInChildren<UILabel>();
        leftLabels[0].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPWelfare), level);
        leftLabels[1].text = CStringContainer.Replace(ref leftReward.strComment);

        // 右侧数据
        UILabel[] rightLabels = obj_VipWelfareRight.GetComponentsInChildren<UILabel>();
        rightLabels[0].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPWelfare), level + 1);
        rightLabels[1].text = CStringContainer.Replace(ref rightReward.strComment);
               
    }

    private void Init_Reward()
    {
        NGUITools.SetActiveSelf(btn_Left.gameObject, false);
        NGUITools.SetActiveSelf(btn_Right.gameObject, false);
        nowPanel = VipPanel.Vip_Reward;

        Init_VipDetail();
        grid_VipReward.ClearUp();
        // Two rows per level, free then paid, for the first count-1 levels starting at VIP 1.
        rewardGoArray = new GameObject[2 * (CTBLInfo.Inst.GetVipRewardCount() -1)];
        for (int i = 0; i < CTBLInfo.Inst.GetVipRewardCount() - 1; i++)
        {
            CTBLInfo.CVipReward reward = CTBLInfo.Inst.GetVipReward(i + 1);

            GameObject goFreeReward = (GameObject)Instantiate(obj_VipReward);
            NGUITools.SetActiveSelf(goFreeReward, true);
            GameObject goBuyReward = (GameObject)Instantiate(obj_VipReward);
            NGUITools.SetActiveSelf(goBuyReward, true);

            UILabel[] freeLabels = goFreeReward.GetComponentsInChildren<UILabel>();

            // A ones digit of 0 means the free gift is unclaimed and shows the pick text; state 10
            // is unclaimed but bought, and 11 has both done.
            if(vipData.nCurState[i] % 10 == 0)
                freeLabels[0].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPPick);
            else
                freeLabels[0].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPGetOut);

            NGUITools.SetActiveSelf(freeLabels[1].gameObject, false);
            freeLabels[2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPGift), reward.nVipLevel);

            CUIBaseItemSlot[] freeSlots = goFreeReward.GetComponentsInChildren<CUIBaseItemSlot>();
            
            // Slots are filled by position, so the free item lists need at least as many entries
            // as the template has slots.
            for(int j = 0; j < freeSlots.Length; j++)
                freeSlots[j].SetBaseTBInfo(reward.listFreeContent[j], reward.listFreeNum[j]);

            UILabel[] buyLabels = goBuyReward.GetComponentsInChildren<UILabel>();
            // A tens digit of 0 means the gift is not yet bought, so its price shows; otherwise
            // the sold out text shows.
            if (vipData.nCurState[i] / 10 == 0)
                buyLabels[0].text = "￥" + reward.nBuyPrice.ToString();
            else
                buyLabels[0].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPSoldOut);
            // Shown as the percentage off: an fBuyDiscount of 0.5 gives 50.
            buyLabels[1].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPBuyRate), (1f - reward.fBuyDiscount) * 100f);
            buyLabels[2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPGift), reward.nVipLevel);

            CUIBaseItemSlot[] buySlots = goBuyReward.GetComponentsInChildren<CUIBaseItemSlot>();

            for (int j = 0; j < buySlots.Length; j++)
                buySlots[j].SetBaseTBInfo(reward.listBuyContent[j], reward.listBuyNum[j]);

            // Grid slots 2i and 2i+1 keep each level's free and paid rows next to each other.
            grid_VipReward.AddEle(2 * i, goFreeReward);
            grid_VipReward.AddEle(2 * i + 1, goBuyReward);

            rewardGoArray[2 * i] = goFreeReward;
            rewardGoArray[2 * i + 1] = goBuyReward;

            // Both rows carry the VIP level, which OnGet and OnBuy read back as the gift to act
            // on.
            goFreeReward.GetComponent<SelectItem>().Index = reward.nVipLevel;
            goBuyReward.GetComponent<SelectItem>().Index = reward.nVipLevel;
            
            UIEventListener.Get(goFreeReward.gameObject).onClick = OnGet;
            UIEventListener.Get(goBuyReward.gameObject).onClick = OnBuy;
        }
        grid_VipReward.Reposition();
    }

    private void Init_VipDetail()
    {
        vipData = CVipMgr.Instance.getVipDetail(CPlayer.Instance.m_PlayerID);
        // The header uses the player's actual level, while level only chooses the welfare page.
        int lev = CPlayer.Instance.m_info.nVipLevel;
        if (level == 0)
        {
            // level is set only while it is still 0, so it keeps the page the arrows chose across
            // refreshes. Pages start at odd levels (1 and 2, 3 and 4, ...); VIP 0 opens the first.
            level = ((lev % 2) == 1) ? lev : Mathf.Max(lev - 1, 1);
        }
        CTBLInfo.CVipReward _reward = CTBLInfo.Inst.GetVipReward(lev);

        label_VipLev.text = "VIP " + lev.ToString();

        // A zero exp requirement at the current level marks the top level: MAX is shown and the
        // upgrade hint is hidden.
        if (_reward.nVipExp == 0)
        {
            label_VipExp.text = "MAX";
            NGUITools.SetActiveSelf(label_VipLevUp.gameObject, false);
        }
        else
        {
            label_VipExp.text = vipData.nExp + "/" + _reward.nVipExp;
            NGUITools.SetActiveSelf(label_VipLevUp.gameObject, true);
            // Exp still needed is the level's requirement minus current exp, so 300 of 500 asks
            // for 200 more to reach lev+1.
            label_VipLevUp.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPMorePay), (_reward.nVipExp - vipData.nExp), lev + 1);
        }
        
    }

    public void RefreshUI()
    {        
        // Each Init method sets nowPanel again, so a refresh keeps the same tab.
        switch (nowPanel)
        {
            case VipPanel.Vip_Recharge:
                Init_Recharge();                
                break;
            case VipPanel.Vip_Welfare:
                Init_Welfare();
                break;
            case VipPanel.Vip_Reward:
                Init_Reward();                
                break;
        }
    }
    #endregion

    #region update function
    void Update()
    {

    }
    #endregion

    #region click function
    private void OnClickRecharge(GameObject go)
    {
        // SwitchPanel only toggles visibility; RefreshUI then rebuilds the chosen tab from
        // nowPanel.
        SwitchPanel(VipPanel.Vip_Recharge);
        nowPanel = VipPanel.Vip_Recharge;
        RefreshUI();
    }

    private void OnClickWelfare(GameObject go)
    {
        SwitchPanel(VipPanel.Vip_Welfare);
        nowPanel = VipPanel.Vip_Welfare;
        RefreshUI();
    }

    private void OnClickReward(GameObject go)
    {
        SwitchPanel(VipPanel.Vip_Reward);
        nowPanel = VipPanel.Vip_Reward;
        RefreshUI();
    }

    private void OnClickLeft(GameObject go)
    {
        CSGMediaPlayer.Click();
        // One page back; Init_Welfare hides the left arrow on the first page, which keeps level at
        // 1 or above.
        level -= 2;
        RefreshUI();
    }

    private void OnClickRight(GameObject go)
    {
        CSGMediaPlayer.Click();
        // One page forward; the right arrow is shown only while level is below 9.
        level += 2;
        RefreshUI();

    }

    private void OnRecharge(GameObject go)
    {
        CSGMediaPlayer.Click();
        // Only a click sound and a log line; no request is sent for the row.
        Debug.Log("no Recharge");
    }

    private void OnGet(GameObject go)
    {
        // A new dictionary on each click, so UpdateInit shows only this gift's items.
        rewardDic = new Dictionary<int, int>();
        int nIndex = go.GetComponent<SelectItem>().Index;
        CSGMediaPlayer.Click();
        CTBLInfo.CVipReward reward = CTBLInfo.Inst.GetVipReward(nIndex);
        // Gifts of any level up to the player's own can be taken; nCurState is indexed by level-1
        // to match the rows.
        if (CPlayer.Instance.m_info.nVipLevel >= nIndex)
        {
            if (vipData.nCurState[nIndex - 1] % 10 == 0)
            {
                #region 请求领取VIP礼包
                for (int i = 0; i < reward.listFreeContent.Count; i++)
                {
                    // Dictionary.Add throws if the same item ID appears twice in the free list.
                    rewardDic.Add(reward.listFreeContent[i], reward.listFreeNum[i]);
                }
                // The request names the gift's level in nTarget and sends nType 1 from this
                // free-gift handler.
                CTMsg msg = new CTMsg("MsgVipRewardPickReq");
                msg.SetInt("nTarget", nIndex);
                msg.SetInt("nType", 1);
                CTMsgProc.Instance.SendTMsg(msg);
                #endregion
            }
            else
            {
                #region 已领取
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPHasGotten));
                #endregion
            }
        }
        else
        {
            // VIP等级不够,不能领取
            CSGMediaPlayer.Click();
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipNotEnough);
        }
    }

    private void OnBuy(GameObject go)
    {
        rewardDic = new Dictionary<int, int>();
        int nIndex = go.GetComponent<SelectItem>().Index;
        CSGMediaPlayer.Click();
        CTBLInfo.CVipReward reward = CTBLInfo.Inst.GetVipReward(nIndex);
        if (CPlayer.Instance.m_info.nVipLevel >= nIndex)
        {
            if (vipData.nCurState[nIndex - 1] / 10 == 0)
            {
                 // Gold is checked locally first, and rewardDic is filled before the confirm box
                 // so UpdateInit has it later.
                 if (CPlayer.Instance.m_info.nGold >= reward.nBuyPrice)
                 {
                     for (int i = 0; i < reward.listBuyContent.Count; i++)
                     {
                         rewardDic.Add(reward.listBuyContent[i], reward.listBuyNum[i]);
                     }
                     // The int array passes the price, the level and the undiscounted price, which
                     // is price divided by fBuyDiscount; 50 at 0.5 gives 100.
                     CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipBuy, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Original, CUIMessage.EM_MessageCostType.Rice, new int[] { reward.nBuyPrice, nIndex, (int)(reward.nBuyPrice / reward.fBuyDiscount) });
                 }
                 else
                 {
                     // With too little gold, the NoRice message appears instead of the confirm
                     // box.
                     CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice);
                 }
            }
            else
            {
                #region 已购买
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPHasBuy));
                #endregion
            }
        }
        else
        {
            // VIP等级不够,不能购买
            CSGMediaPlayer.Click();
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipNotEnough);
        }

    }

    private void OnClose(GameObject go)
    {
        // Hides the VIP dialog through the UI manager rather than disabling this object directly.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, false, true);
    }
    #endregion

}
