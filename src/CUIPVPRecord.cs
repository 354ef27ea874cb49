/*
 * Shows the player's duel history. Records are kept in a static list that SetDuelInfo updates by
 * nID whether or not the window is open. Each time the window is shown, RefreshRecords sorts that
 * list and rebuilds the grid from it, picking a win or loss row prefab for each record. No request
 * is sent here, so the window shows whatever has been stored so far.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIPVPRecord : IMonoUIBase {

    /// UI
    public UIButton m_uiButtonClose;
    public UIGrid m_uiGridRecords;
    public UIScrollView m_uiPanelRecord;
    public CUIPVPRecordRoot m_uiTargetRoot;

    public class ST_DuelRecord
    {
        public int nID;
        public int nPlayerID;
        public int nEnemyID;
        public int nEnemyLev;
        public int nEnemyRank;
        public int nEnemyCombat;
        public int nRankLerp;
        public int nWin;
        public int nTime;
        public string szEnemyName;

        /// <summary>
        /// Copies every field from info into this instance, so an entry already in the list can be
        /// updated in place.
        /// </summary>
        public void SetInfo(ST_DuelRecord info)
        {
            nID = info.nID;
            nPlayerID = info.nPlayerID;
            nEnemyID = info.nEnemyID;
            nEnemyLev = info.nEnemyLev;
            nEnemyRank = info.nEnemyRank;
            nEnemyCombat = info.nEnemyCombat;
            nRankLerp = info.nRankLerp;
            nWin = info.nWin;
            nTime = info.nTime;
            szEnemyName = info.szEnemyName;
        }
    }
    public static List<ST_DuelRecord> m_listRecords = new List<ST_DuelRecord>();
    // Use this for initialization
    void Start () {
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRecord, false, true);
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            m_uiPanelRecord.ResetPosition();
            RefreshRecords();
        }
    }

    /// 因为要根据时间排序 - 最新的在前
    public void RefreshRecords()
    {
        m_listRecords.Sort(UIHelpVars.CompareDuelRecord);
        m_uiGridRecords.ClearUp();
        foreach (var record in m_listRecords)
        {
            GameObject targetGO = null;
            // Only nWin equal to 1 uses the win prefab; 0 or any other value uses the loss prefab.
            if (record.nWin == 1)
            {
                targetGO = Instantiate(m_uiTargetRoot.objTargetW) as GameObject;
            }
            else
            {
                targetGO = Instantiate(m_uiTargetRoot.objTargetL) as GameObject;
            }

            CUIPVPRecordSlot slot = targetGO.GetComponent<CUIPVPRecordSlot>();
            slot.SetRecordInfo(record);
            m_uiGridRecords.AddEle(record.nID, targetGO);
        }
        m_uiGridRecords.repositionNow = true;
    }

    /// <summary>
    /// Overwrites the fields of the first stored record with the same nID and keeps that object in
    /// the list, or appends stInfo when no record matches. Receiving the same ID twice therefore
    /// leaves one entry.
    /// </summary>
    public static void SetDuelInfo(CUIPVPRecord.ST_DuelRecord stInfo)
    {
        foreach (var info in m_listRecords)
        {
            if (info.nID == stInfo.nID)
            {
                info.SetInfo(stInfo);
                return;
            }
        }
        m_listRecords.Add(stInfo);
    }
}
