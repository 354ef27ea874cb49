/*
 * Shows the PVP shop: it asks the server for the PVP shop list, shows the player's medal count,
 * and builds one grid entry per shop item when RefreshInit or Init receives the list. Start sends
 * the request, wires the refresh and close buttons, and subscribes the medal label to player
 * base-info changes. Refresh asks for confirmation only when the player has at least 20 medals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CUIPVPShop : MonoBehaviour {

	public UILabel m_uiLabelMedal;
	public UIButton m_uiButtonClose;
	public UIImageButton m_uiButtonRefresh;
	public CUICommonRoot m_uiTargetRoot;
	public UIGrid m_uiGridItems;

	int itemCount;
	float startX;
	/// <summary>
	/// The list request goes out before any items exist; the grid is filled later, when RefreshInit
	/// or Init is called with the received list.
	/// </summary>
	void Start() {
		InitData(gameObject);
		UIEventListener.Get(m_uiButtonRefresh.gameObject).onClick = OnClickRefresh;
		UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
		RefreshBaseInfo();
		// Keeps the medal label current after a purchase or a refresh changes the player's medals.
		CPlayer.Instance.RegisterBaseInfoChgDel(RefreshBaseInfo);
	}

	void Update() {

	}

	public void RefreshBaseInfo() {
		m_uiLabelMedal.text = "" +CPlayer.Instance.m_info.nMedal;
	}
	
	/// <summary>
	/// nType 1 plays the Goods sound and 2 plays the Shopping sound before rebuilding; any other
	/// value plays nothing and leaves the grid untouched.
	/// </summary>
	public void RefreshInit(List<CTBLInfo.ST_PvPShopItem> shopInfo,int nType = 1) {
		if (nType == 1) {
			CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Goods);
			Init(shopInfo);
		} else if (nType == 2) {
			CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Shopping);
			Init(shopInfo);
		}

	}


	/// <summary>
	/// The grid is cleared first, so each call replaces the whole list rather than appending to it.
	/// </summary>
	public void Init(List<CTBLInfo.ST_PvPShopItem> shopDic) {
		m_uiGridItems.ClearUp();
		// This local counter shadows the field and is copied to it after the loop.
		int itemCount = 0;
		foreach (var item in shopDic) {
			GameObject goItem = Instantiate(m_uiTargetRoot.objTarget) as GameObject;
			NGUITools.SetActiveSelf(goItem, true);
			// Entries are keyed by position, so three items get keys 0, 1 and 2, and each key
			// matches the Index given to the item.
			m_uiGridItems.AddEle(itemCount, goItem);
			goItem.GetComponent<CUIShopItem>().InitPvPItem(item.nID,item);
			goItem.GetComponent<CUIShopItem>().Index = itemCount;
			itemCount++;
		}
		// After three items the field holds 3.
		this.itemCount = itemCount;
		// Called once after all entries are added, so the layout is computed a single time.
		m_uiGridItems.Reposition();
	}


	void OnClickClose(GameObject go) {
		CSGMediaPlayer.Close();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPShop, false, true);

	}

	void OnClickRefresh(GameObject go) {

		// With 20 or more medals a confirmation box opens and the refresh happens through that
		// message type; below 20 the invalid sound plays and the not-enough-medals box is shown
		// instead.
		if (CPlayer.Instance.m_info.nMedal >= 20) {

			CSGMediaPlayer.Click();
			CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PvPShopRefresh, "", "");
		} else {

			CSGMediaPlayer.Invalid();
			CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.PvPShopRefreshNoMedal, "", "");
		}
		
	}

	void ScrollBarVal(float horizontalVal, float verticalVal) {

	}

	void InitData(UnityEngine.Object obj) {
		Debug.Log("Req Shop List");
		CTMsg msg = new CTMsg("MsgShopInfoReq");
		// The shop type tells the server which shop list to return.
		msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP);
		CTMsgProc.Instance.SendTMsg(msg);
	}
}
