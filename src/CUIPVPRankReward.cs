/*
 * Shows the player's current rank and its reward, followed by a fixed board of reward rows for
 * ranks 1 to 20. Both are built once in OnLoadComplete. After that, only the player section
 * updates, through the delegate registered with CPlayer, and showing the window again just resets
 * the board's scroll position. The rank button swaps this window for the CUIPVPRank list.
 */
using UnityEngine;

public class CUIPVPRankReward : IMonoUIBase {

    /// UI
    public UILabel m_uiLabelRank;
    public UIImageButton m_uiButtonRank;
    public UIButton m_uiButtonClose;
    // Shown is Gold , Money , Soul , PVPPoint.
    public UISprite[] m_uiIcon;
    /// <summary>
    /// Filled in the order gold, money, soul, PVP point, which is not the order CUIPVPRank uses for
    /// its labels.
    /// </summary>
    public UILabel[] m_uiLabelCount;

    /// 奖励列表
    public CUIPVPRankRewardRoot m_uiTargetRoot;
    public UIGrid m_uiGridReward;
    public UIScrollView m_uiPanelReward;

    // Use this for initialization
    void Start () {
        UIEventListener.Get(m_uiButtonRank.gameObject).onClick = OnClickRank;
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    // Refresh :   It is Gold -- Money -- Soul -- PVPPoint
    public void RefreshPlayerBaseInfo()
    {
        m_uiLabelRank.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPPlayerRank) + "\r\n" + CPlayer.Instance.m_info.nRank;
        CTBLInfo.ST_PVPRankReward stRankReward = CTBLInfo.Inst.GetPVPRankRewardInfoByRank(CPlayer.Instance.m_info.nRank);
        /// 10Gold
        m_uiLabelCount[0].text = string.Empty + stRankReward.nGold;
        /// 20Money
        m_uiLabelCount[1].text = string.Empty + stRankReward.nMoney;
        /// 30Soul
        m_uiLabelCount[2].text = string.Empty + stRankReward.nSoul;
        /// 40PVPPoint
        m_uiLabelCount[3].text = string.Empty + stRankReward.nPVPPoint;
    }

    /// <summary>
    /// Looks up the reward table once for each rank from 1 to 20 and clones one slot per rank,
    /// keyed by that rank, so the board always holds 20 rows.
    /// </summary>
    protected void RefreshRankRewardBoard()
    {
        m_uiGridReward.ClearUp();

        for (int i = 1; i <= 20; ++i)
        {
            GameObject targetGO = Instantiate(m_uiTargetRoot.objTarget) as GameObject;
            CUIPVPRankRewardSlot slot = targetGO.GetComponent<CUIPVPRankRewardSlot>();
            slot.SetRewardInfo(CTBLInfo.Inst.GetPVPRankRewardInfoByRank(i));
            m_uiGridReward.AddEle(i, targetGO); 
        }
        m_uiGridReward.repositionNow = true;
    }

    public override void OnLoadComplete(object data)
    {
        RefreshPlayerBaseInfo();
        RefreshRankRewardBoard();
        CPlayer.Instance.RegisterBaseInfoChgDel(RefreshPlayerBaseInfo);
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            m_uiPanelReward.ResetPosition();
        }
    }

    #region Event
    private void OnClickRank(GameObject go)
    {
        CSGMediaPlayer.Click();
        // This window is hidden first, then CUIPVPRank is opened through EnforceOpenUI.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRankReward, false, true);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRank, null, null, false);
    }

    private void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRankReward, false, true);
    }
    #endregion
}
