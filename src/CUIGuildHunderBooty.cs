/*
 * Lists one guild raid's drop items in a grid and shows how many rolls remain. OtherOpen selects
 * the raid, fills the grid from CGuildDropItem, subscribes to raid and quest changes and reads
 * used rolls from quest variable 7. ChangeDropItem then adds or updates single entries. An entry
 * is enabled only while the raid allows picking and used rolls stay below the roll count, and
 * OnDestroy drops all three subscriptions.
 */
using UnityEngine;

public class CUIGuildHunderBooty : IMonoUIBase
{
	public GameObject go_Close;
	public GameObject m_goDropItem;

	public UIScrollView ui_SV;
	public UIGrid m_grid;

	public UILabel m_txtTime;
	public UILabel m_txtRoll;

	/// <summary>
	/// Rolls already used, read from quest variable 7 at m_QstIdx.
	/// </summary>
	private int m_useRoll = 0;
	
	private int m_RollCount = 0;

	/// <summary>
	/// Stays -1 until OtherOpen, so drop changes arriving before then are ignored.
	/// </summary>
	private int m_RaidID = -1;
	private int m_QstIdx = -1;
	
	private void Start()
	{
		UIEventListener.Get(go_Close).onClick = OnUIClose;

		
		CGuildDropItem.Instance.RegChangeDropItem(ChangeDropItem);
	}

	private void Destroy()
	{
		CGuildDropItem.Instance.UnregChangeDropItem(ChangeDropItem);
		CGuildRaid.Instance.UnRegChangeDlg(UpdateRaid);
		CLevelQuest.Instance.UnregUesrDlg(UseRollCount);
	}

	private void OnDestroy()
	{
		Destroy();
	}
	
	private void OnUIClose(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable (CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty, false);
	}
	
	/// <summary>
	/// A new drop ID gets a fresh copy of m_goDropItem and a grid reposition; a known ID is updated
	/// in place.
	/// </summary>
	private void ChangeDropItem(int raidID,int dropID,CGuildDropItem.DropItem dropItem)
	{
		
		if(!CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty).GetVisiable())
		{
			return;
		}
		
		if(raidID!=m_RaidID)
		{
			return;
		}

		bool bReposition = false;
		UIGrid.ST_GridItem stGridItem = m_grid.GetEle(dropID);
		
		if(stGridItem == null)
		{
			bReposition = true;
			m_grid.AddEle(dropID, (GameObject)(GameObject.Instantiate(m_goDropItem)));
			stGridItem = m_grid.GetEle(dropID);
		}
		
		UIRaidDorp dorp = stGridItem.objEle.GetComponent<UIRaidDorp>();


		if (dorp != null) 
		{

			CRaid raidData = CGuildRaid.Instance.GetRaid(raidID);
			dorp.DropItem(raidData.ID,dropID,dropItem);
			dorp.IsEnabled = raidData.PickPro && m_useRoll<m_RollCount;
			
		}

		m_grid.repositionNow = bReposition;
		
	}

	public void OtherOpen(int raidID)
	{
		
		// Only a switch to another raid empties the grid; reopening the same raid updates the
		// existing entries.
		if(m_RaidID!=raidID)
		{
			m_grid.ClearUp();
		}
		m_RaidID = raidID;
		
		
		CGuildDropItem.DropItem[] dropItems = CGuildDropItem.Instance.GetRaidDrop(m_RaidID);
		
		
		
		if(dropItems!=null && dropItems.Length!=0)
		{
			foreach(CGuildDropItem.DropItem temp in dropItems)
			{
				ChangeDropItem(m_RaidID, temp.m_nDropID, temp);
			}
		}

		// Unregistering first keeps a single registration across repeated opens.
		CGuildRaid.Instance.UnRegChangeDlg (UpdateRaid);
		CGuildRaid.Instance.RegChangeDlg (UpdateRaid);

		CLevelQuest.Instance.UnregUesrDlg(UseRollCount);
		CLevelQuest.Instance.RegUesrDlg(UseRollCount);

		CRaid raidData = CGuildRaid.Instance.GetRaid (m_RaidID);

		CTBLInfo.Raid raidInfo = CTBLInfo.Inst.GetRaidInfo (raidData.RaidDesID);

		m_QstIdx = raidInfo.QstIdx;

		double dbValue = 0;
		CRoleQuest.QuestSet.GetQuestVar (7, m_QstIdx, out dbValue);

		m_useRoll = (int)dbValue;

		UpdateRaid (m_RaidID);
	}

	/// <summary>
	/// Only variable 7 at this raid's quest index changes the used-roll count.
	/// </summary>
	private void UseRollCount(int idQuest,int nIdx,int nValue)
	{
		Debug.LogWarning (idQuest+"  "+nIdx+"   "+nValue);
		if (idQuest != 7) {
			return;
		}

		if (m_QstIdx != nIdx) {
			return;		
		}

		m_useRoll = nValue;

		UpdateRoll ();

	}

	private void UpdateRaid(int raidID)
	{
		if(raidID!=m_RaidID)
		{
			return;
		}
		CRaid raidData = CGuildRaid.Instance.GetRaid(raidID);
		
		m_RollCount = raidData.RollCount;
		
		
		UpdateRoll ();
	}

	private void UpdateRoll()
	{
		// Shows remaining/total, e.g. 2 of 5 used gives 3/5, then re-checks the enabled state of
		// every entry.
		m_txtRoll.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_OverRoll) + (m_RollCount - m_useRoll) + "/" + m_RollCount;
		foreach (UIGrid.ST_GridItem dorp in m_grid.m_listElement) {
			CRaid raidData = CGuildRaid.Instance.GetRaid(m_RaidID);
			if(raidData == null)
			{
				return;
			}



			Debug.Log("Element:"+dorp.nId+" Obj = NULL("+ (dorp.objEle == null) +")");
			UIRaidDorp dorpScript = dorp.objEle.GetComponent<UIRaidDorp>();
			Debug.Log("UIRaidDorp = NULL(" + (dorpScript == null) +") Raid = NULL("+ (raidData == null) + ")");
			dorpScript.IsEnabled = raidData.PickPro && m_useRoll<m_RollCount;		
		}

	}




}
