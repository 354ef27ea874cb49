/*
 * Shows the player ranking list along with the player's own rank and the reward tied to it.
 * Showing the window sends a MsgDuelEvent rank-list request, and RefreshRankList draws the
 * returned array, choosing each row's prefab by rank through CUIPVPRankRoot. The player section is
 * filled on load and filled again whenever CPlayer reports a base-info change.
 */
using UnityEngine;

public class CUIPVPRank : IMonoUIBase {

    /// UI
    public UIButton m_uiButtonClose;
    public CUIPVPRankRoot m_uiPVPRankRoot;
    public UIGrid m_uiGridList;
    public UIScrollView m_uiPanelList;

    /// PlayerInfo
    public UILabel m_uiLabelRank;
    public UILabel m_uiLabelDes;
    /// <summary>
    /// Needs at least four entries, since RefreshPlayerBaseInfo writes indexes 0 to 3.
    /// </summary>
    public UILabel[] m_uiLabelCount;
    /// 1Money - 2Gold - 3PVPPoint - 4Soul
    public UISprite[] m_uiIcon;
    // Use this for initialization
    void Start () {
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Rows are keyed by rank. Ranks 1 to 3 each get their own prefab, and every other rank shares
    /// one.
    /// </summary>
    public void RefreshRankList(CUIPVP.ST_PlayerRankInfo[] infos)
    {
        m_uiGridList.ClearUp();

        foreach(CUIPVP.ST_PlayerRankInfo info in infos)
        {
            GameObject targetGO = Instantiate(m_uiPVPRankRoot.GetTarget(info.nRank)) as GameObject;
            CUIPVPRankSlot slot = targetGO.GetComponent<CUIPVPRankSlot>();
            slot.SetRankInfo(info);
            m_uiGridList.AddEle(info.nRank, targetGO);
        }
        m_uiGridList.repositionNow = true;
    }

    /// <summary>
    /// Only showing does work here: it resets the scroll view and sends the rank-list request.
    /// Hiding does nothing.
    /// </summary>
    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            UIWaitMgr.WaitTime(null, 0.0f, 20.0f);
            m_uiPanelList.ResetPosition();
            CTMsg msg = new CTMsg("MsgDuelEvent");
            msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_RankList);
            CTMsgProc.Instance.SendTMsg(msg);
        }
    }

    public override void OnLoadComplete(object data)
    {
        RefreshPlayerBaseInfo();
        // Registered after the first fill, so later base-info changes update the rank and reward
        // labels.
        CPlayer.Instance.RegisterBaseInfoChgDel(RefreshPlayerBaseInfo);
    }

    public void RefreshPlayerBaseInfo()
    {
        // The title and the rank number sit on two lines, split by \r\n.
        m_uiLabelRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPPlayerRank) + "\r\n" + CPlayer.Instance.m_info.nRank;
        /// 10Money - 20Gold - 30PVPPoint - 40Soul
        CTBLInfo.ST_PVPRankReward stRankReward = CTBLInfo.Inst.GetPVPRankRewardInfoByRank(CPlayer.Instance.m_info.nRank);
        /// 10Money
        m_uiLabelCount[0].text = string.Empty + stRankReward.nMoney;
        /// 20Gold
        m_uiLabelCount[1].text = string.Empty + stRankReward.nGold;
        /// 30PVPPoint
        m_uiLabelCount[2].text = string.Empty + stRankReward.nPVPPoint;
        /// 40Soul
        m_uiLabelCount[3].text = string.Empty + stRankReward.nSoul;
        m_uiLabelDes.text = "保持" + stRankReward.szDes + "每日可获得";
    }

    private void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRank, false, true);
    }

}
