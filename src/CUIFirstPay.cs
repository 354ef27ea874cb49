/*
 * Shows a first-pay panel. Start asks the server for VIP details and wires the close and detail
 * buttons. Init fills the VIP level, the experience bar and the amount still needed, then builds
 * one clickable slot for each entry in firstPayGift. Clicking a slot opens the item info window
 * for that slot's table ID, and the detail button swaps this panel for the VIP detail window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIFirstPay : MonoBehaviour
{
    public GameObject payGift;
    /// <summary>
    /// Bag-object table IDs shown as gift slots, in display order.
    /// </summary>
    private int[] firstPayGift = { 11305, 11304, 12203, 12205, 11402 };

    public List<GameObject> payConfigList;

    public UIProgressBar vipExpProgress;
    public UILabel vipExp;
    public UILabel payDetail;
    public UILabel vipLevel;
    public UILabel vipLackMoney;

    public UIImageButton vipDetail;
    public UIButton close;

    public UIPanel panel_payGift;
    public UIGrid grid_payGift;

	void Start ()
    {
        InitData();

        UIEventListener.Get(close.gameObject).onClick += OnClose;
        UIEventListener.Get(vipDetail.gameObject).onClick += OnDetail;
	}

    public void Init()
    {
        CVipMgr.CVipData vipData = CVipMgr.Instance.getVipDetail(CPlayer.Instance.m_PlayerID);
        int nVip = CPlayer.Instance.m_info.nVipLevel;
        vipLevel.text = "VIP " + nVip.ToString();
        CTBLInfo.CVipReward vipInfo = CTBLInfo.Inst.GetVipReward(nVip);

        // The amount still needed is the level requirement minus current experience, shown next to
        // the next level nVip + 1. For example, 300 of 500 shows 200 more for the next level.
        vipLackMoney.text = string.Format(CStringContainer.Instance.GetStringContent(
            CStringContainer.EMCONTENT.EMCONTENT_UI_VIPMorePay), vipInfo.nVipExp - vipData.nExp, nVip + 1);
        vipExp.text = vipData.nExp + "/" + vipInfo.nVipExp;
        // The same numbers drive the bar: 300 / 500 gives 0.6.
        vipExpProgress.value = (float)vipData.nExp / (float)vipInfo.nVipExp;

        // Clearing first keeps repeated Init calls from stacking duplicate slots.
        grid_payGift.ClearUp();
        for (int i = 0; i < firstPayGift.Length; i++)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(payGift);
            NGUITools.SetActiveSelf(obj, true);
            grid_payGift.AddEle(i, obj);
            obj.transform.parent = grid_payGift.transform;
            obj.transform.localScale = Vector3.one;

            CTBLInfo.ST_BagObjInfo payGiftInfo = CTBLInfo.Inst.GetBagObjInfo(firstPayGift[i]);

            UILabel lable = obj.GetComponentInChildren<UILabel>();
            lable.text = payGiftInfo.m_strName;
            //SelectItem
            obj.GetComponent<SelectItem>().Index = firstPayGift[i];
            obj.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(firstPayGift[i], 0);
            // OnShow reads back the table ID stored on SelectItem above to choose what the item
            // info window displays.
            UIEventListener.Get(obj.gameObject).onClick += OnShow;
        }
        grid_payGift.Reposition();
    }

	void Update ()
    {
		
	}
    private void InitData()
    {
        CTMsg tMsg = new CTMsg("MsgVipDetailReq");
        CTMsgProc.Instance.SendTMsg(tMsg);
    }

    /// <summary>
    /// Icon-load callback. nAddi on the data selects the grid element, and that element's first
    /// UISprite gets the loaded atlas and sprite name.
    /// </summary>
    private void OnLoadIconComplete(UnityEngine.Object obj, System.Object data)
    {
        FactoryManager.PictrueBaseData cpbd = (FactoryManager.PictrueBaseData)data;
        GameObject gObj = (GameObject)obj;
        GameObject itemObj = grid_payGift.GetEle(cpbd.nAddi).objEle;
        UISprite[] sprites = itemObj.GetComponentsInChildren<UISprite>();
        sprites[0].atlas = gObj.GetComponent<UIAtlas>();
        sprites[0].spriteName = cpbd.name;
    }

    private void OnDetail(GameObject obj)
    {
        // The click sound plays only for a real sender. A null sender switches windows silently,
        // and OnClose behaves the same way.
        if (obj != null)
        {
            CSGMediaPlayer.Click();
        }
        // This panel is hidden before the VIP detail window is forced open.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay, false, true);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVIPDetail, null, null, false);
    }

    private void OnClose(GameObject obj)
    {
        if (obj != null)
        {
            CSGMediaPlayer.Close();
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay, false, true);
    }

    private void OnShow(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, null, null, false);
        CUIBase obj = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo);
        if (null != obj)
        {
            obj.GetObj().GetComponent<CUIItemInfo>().SetItemInfo(go.GetComponent<SelectItem>().Index);
        }
    }
}
