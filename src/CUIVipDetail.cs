using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Screen listing one membership tier's gift pack, with the member's progress and the claim, buy or
/// recharge buttons. The shown tier is browsed with the upper and lower buttons, separately from
/// the member's real tier.
/// </summary>
public class CUIVipDetail : MonoBehaviour {

    public UILabel vipGiftLev;
    public UILabel vipWelfareLev;
    public UILabel vipWelfare;
    public UILabel vipLev;
    public UILabel vipExp;
    public UILabel vipLackMoney;

    public GameObject vipGift;  
    public UIImageButton upperLev;       
    public UIImageButton lowerLev;

    public UIImageButton pay;   
    public UIImageButton pick;   

    public UIButton close;
    public UIProgressBar vipExpProgress;

    public UIPanel panel_vipGift;
    public UIGrid grid_vipGift;

    /// <summary>
    /// Tier being shown, starting at the member's own tier. Start and Init raise anything below 1
    /// to 1 because nCurState is indexed with level - 1.
    /// </summary>
    public int vipLevel = 0;  
   
    private CVipMgr.CVipData vipData = null;
    // Saving the reward that VIP discount betweens after getting. 
    Dictionary<int, int> rewardDic = null;
	void Start () 
    {
        vipLevel = CPlayer.Instance.m_info.nVipLevel;
        if (vipLevel < 1)
            vipLevel = 1;
        // Handlers are added with += here, so Start must run only once per instance or each click
        // fires twice.
        Init(vipLevel);
        UIEventListener.Get(close.gameObject).onClick += OnClose;

        UIEventListener.Get(pay.gameObject).onClick += OnPay;
        UIEventListener.Get(upperLev.gameObject).onClick += OnUpper;
        UIEventListener.Get(lowerLev.gameObject).onClick += OnLower;
	}

    /// <summary>
    /// Rebuilds the gift grid for one tier from its claim state. State 0 shows the free pack, 1 the
    /// paid pack, and 11 the paid pack marked sold out. The progress bar always reflects the
    /// member's real tier.
    /// </summary>
    public void Init(int level)
    {
        if (level < 1)
        {
            level = 1;
        }

        // Getting the VIP reward info according to the VIP level.
        CTBLInfo.CVipReward cInfo = CTBLInfo.Inst.GetVipReward(level);
       
        // Getting the  VIP player info.
        vipData = CVipMgr.Instance.getVipDetail(CPlayer.Instance.m_PlayerID);

        List<int> itemTBIDList = new List<int>();
        List<int> itemQuantityList = new List<int>();
        // Not have getted the reward.
        if (vipData.nCurState[level - 1] == 0)
        {
            itemTBIDList = cInfo.listFreeContent;
            itemQuantityList = cInfo.listFreeNum;

            // Lower then the player's level.
            if (CPlayer.Instance.m_info.nVipLevel >= level)
            {
                pick.isEnabled = true;
                // Handlers here are assigned with =, replacing the previous one, because Init runs
                // again on every tier change.
                UIEventListener.Get(pick.gameObject).onClick = OnPick;
            }
            else
            {
                pick.isEnabled = true;
                UIEventListener.Get(pick.gameObject).onClick = OnRollToPay;
            }
            pick.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPPick);
            
           
        }
        // free welfare have got && buy welfare don't got.
        else if (vipData.nCurState[level - 1] == 1)
        {
            itemTBIDList = cInfo.listBuyContent;
            itemQuantityList = cInfo.listBuyNum;

            pick.isEnabled = true;
            UIEventListener.Get(pick.gameObject).onClick = OnPick;

            pick.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPBuy);
        }
        // free welfare and buy welfare got
        else if (vipData.nCurState[level - 1] == 11)
        {
            itemTBIDList = cInfo.listBuyContent;
            itemQuantityList = cInfo.listBuyNum;
            pick.isEnabled = false;
            pick.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPSoldOut);
        }

        // Clears the old gift tiles before adding new ones, so moving between tiers does not stack
        // them.
        grid_vipGift.ClearUp();

        // According to the itemID and itemNum.

        for (int i = 0; i < itemTBIDList.Count; ++i)
        {
            GameObject item = (GameObject)Object.Instantiate(vipGift);
            NGUITools.SetActiveSelf(item, true);
            grid_vipGift.AddEle(i, item);

            item.transform.parent = grid_vipGift.transform;
            item.transform.localScale = Vector3.one;

            // Getting the specified item infomation. 
            CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(itemTBIDList[i]);
            // The gift template must hold at least two labels: the first is the name and the
            // second the quantity.
            UILabel[] timeAndNameList = item.GetComponentsInChildren<UILabel>();

            timeAndNameList[0].text = objInfo.m_strName;
            timeAndNameList[1].text = itemQuantityList[i].ToString();
            item.GetComponent<SelectItem>().Index = (int)itemTBIDList[i];
            item.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(itemTBIDList[i], 0);
            UIEventListener.Get(item.gameObject).onClick += OnShow;
        }
        grid_vipGift.Reposition();
        
        vipGiftLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPGift), level);
        vipWelfareLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPWelfare), level);
        vipWelfare.text = cInfo.strComment;
       
        // For the progress bar of VIP.
        CTBLInfo.CVipReward vipCurInfo = CTBLInfo.Inst.GetVipReward(CPlayer.Instance.m_info.nVipLevel);
        vipLev.text = "VIP "+ CPlayer.Instance.m_info.nVipLevel.ToString();
        // Worked example: with nExp 300 and a threshold of 1000, this shows "300/1000", the bar
        // reads 0.3 and the shortfall is 700.
        vipExp.text = vipData.nExp + "/" + vipCurInfo.nVipExp;
        vipExpProgress.value = (float)vipData.nExp / (float)vipCurInfo.nVipExp;
        vipLackMoney.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPMorePay), vipCurInfo.nVipExp - vipData.nExp, CPlayer.Instance.m_info.nVipLevel + 1);
    }

    // Updating the VIP infomation display.
    public void UpdateInit(int level)
    {
        Init(level);

        // Supposed the VIP's infomation updated, displaying the reward you got.

        // Jump out the awards get page.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);

        CUIBase reward_ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);

        if (reward_ui != null)
        {
            // Play the audio.
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.ReceiveAwards);
            reward_ui.GetObj().GetComponent<CUIReward>().InitItem(rewardDic);
        }
    }

    /// <summary>
    /// Puts a loaded atlas on the first sprite of the grid element at index picBase.nAddi.
    /// </summary>
    private void OnLoadIconComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData picBase = (FactoryManager.PictrueBaseData)data;

        UISprite[] sprite = grid_vipGift.GetEle(picBase.nAddi).objEle.GetComponentsInChildren<UISprite>();
        sprite[0].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        sprite[0].spriteName = picBase.name;

    }

    void Update()
    {
        // Browsing is limited to tiers 1 through 10 by hiding the arrows at the ends; OnUpper and
        // OnLower do no bounds check of their own.
        NGUITools.SetActiveSelf(lowerLev.gameObject, vipLevel > 1 ? true : false);
        NGUITools.SetActiveSelf(upperLev.gameObject, vipLevel < 10 ? true : false);
    }

    // Quit page
    void OnClose(GameObject obj)
    {
        // Sound. 
        if (obj != null)
        {
            CSGMediaPlayer.Close();
        }
             //Jump out

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIVIPDetail, false);
    }

    // Recharge.
    void OnPay(GameObject obj)
    {
        CSGMediaPlayer.Click();

        // Jump out the VIP page.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIVIPDetail, false);

        // Jump int the recharge page.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay, true);
    }

    // Up the VIP level.
    void OnUpper(GameObject obj)
    {
        CSGMediaPlayer.Click();
        vipLevel++;
        Init(vipLevel);
    }

    // Down the VIP level.
    void OnLower(GameObject obj)
    {
        CSGMediaPlayer.Click();
        vipLevel--;
        Init(vipLevel);
    }

    // Getting the Award.
    void OnPick(GameObject obj)
    {
        // Storage the rewards according to the VIP content.
        rewardDic = new Dictionary<int, int>();

        // Play the audio.
        CSGMediaPlayer.Click();
        // Getting the qualifications.
        CTBLInfo.CVipReward cInfo = CTBLInfo.Inst.GetVipReward(vipLevel);

        // Free rewards.
        if (vipData.nCurState[vipLevel - 1] == 0)
        {
            for (int i = 0; i < cInfo.listFreeContent.Count; ++i)
            {
                // Dictionary.Add throws if the same item ID appears twice in one pack.
                rewardDic.Add(cInfo.listFreeContent[i], cInfo.listFreeNum[i]);
            }

            // Send the message to server, recording which VIP level reward has been getted. 
            CTMsg Msg = null;
            Msg = new CTMsg("MsgVipRewardPickReq");
            Msg.SetInt("nTarget", vipLevel);
            CTMsgProc.Instance.SendTMsg(Msg);
        }
        // Reward to be bought.
        else if (vipData.nCurState[vipLevel - 1] == 1)
        {
            // Gold is checked here only to choose between the purchase prompt and the "no rice"
            // message. The purchase itself runs through the message box, which gets the price and
            // tier.
            if (CPlayer.Instance.m_info.nGold >= cInfo.nBuyPrice)
            {
                for (int j = 0; j < cInfo.listBuyContent.Count; ++j)
                {
                    rewardDic.Add(cInfo.listBuyContent[j], cInfo.listBuyNum[j]);
                }
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipBuy, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice, new int[] { cInfo.nBuyPrice, vipLevel });
            }

            else
            {
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice);
            }
        }
    }

    // See the specific infomation of the Items.
    void OnShow(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo);
        CUIBase item_ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo);

        if (item_ui != null)
        {
            item_ui.GetObj().GetComponent<CUIItemInfo>().SetItemInfo(go.GetComponent<SelectItem>().Index);
        }
    }

    void OnRollToPay(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.VipNotEnough);
    }
	
}
