/*
 * Shows one guild raid entry: its name, remaining join count, difficulty label and icon, drop
 * slots and remaining kills, plus a booty button and an enter button. SetRaid fills everything
 * through ChangeRaid, starts the icon load and stores the raid id and quest index. Start wires
 * both buttons and registers ChangeDropItem with CGuildDropItem, and OnDestroy unregisters it so
 * the destroyed component is no longer called back. The booty button is enabled only when the raid
 * has PickPro set and a drop exists for it.
 */
using UnityEngine;

public class CUIGuildRaid : MonoBehaviour
{
	public UIImageButton m_GuildHG_Booty;
	public UIImageButton m_BattleRaid;
	public UISprite	m_Icon;
    	
	public UISprite m_imgStatus;

	public UILabel m_txtRaidName;
	public UILabel m_txtJoinCount;	
	public UILabel m_txtStatus;
	public UILabel m_Kill;
	
	public CUIBaseItemSlot[] items; 	   // 掉落物品
	
	/// <summary>
	/// Set by SetRaid; both button handlers and the drop-change callback act on this raid.
	/// </summary>
	private int nRaidID;
	/// <summary>
	/// Description id of the raid last shown; ChangeRaid rebuilds the drop slots and difficulty
	/// only when this changes.
	/// </summary>
	private int nRaidDesID;
	
	private int nQstIdx;
	
	void Start()
	{
		UIEventListener listener = null;
		
		listener = UIEventListener.Get(m_GuildHG_Booty.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(Booty);
		
		listener = UIEventListener.Get(m_BattleRaid.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(BattleRaid);
		
		CGuildDropItem.Instance.RegChangeDropItem(ChangeDropItem);
	}
	
	void OnDestroy()
	{
		CGuildDropItem.Instance.UnregChangeDropItem(ChangeDropItem);
	}
	
	/// <summary>
	/// Ignores its arguments and re-checks the booty button for the raid stored in nRaidID.
	/// </summary>
	private void ChangeDropItem(int raidID, int dropID, CGuildDropItem.DropItem item)
	{
		CRaid raid = CGuildRaid.Instance.GetRaid(nRaidID);
		if(raid.PickPro)
		{
			m_GuildHG_Booty.isEnabled = CGuildDropItem.Instance.GetRaidDrop(raid.ID) != null;
		}
		else
			m_GuildHG_Booty.isEnabled = false;	
	}
	
	// 帮会宝箱
	private void Booty(GameObject go)
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty, new XTLoadTask.OnComplate(OpenBooty));
	}
	/// <summary>
	/// Opens the booty view on the loaded UI object for the stored raid.
	/// </summary>
	private void OpenBooty(Object obj, object data)
	{
		GameObject objBooty = (GameObject)obj;
        CUIGuildHunderBooty ui = objBooty.GetComponent<CUIGuildHunderBooty>();
        ui.OtherOpen(nRaidID);
	}
	
	private void BattleRaid(GameObject go)
	{
		// 检查次数是否已到上线
		double usedCount = 0;
		CTBLInfo.Raid raidInfo = CTBLInfo.Inst.GetRaidInfo(nRaidDesID);
		
		CRoleQuest.QuestSet.GetQuestVar((int)QuestType.RaidJionCount/*帮会副本*/, raidInfo.QstIdx, out usedCount);
		
		// Entering is allowed while the used count is below Dare: with Dare 3, a used count of 2
		// sends the request, and 3 shows a message box instead.
		if( (int)usedCount < raidInfo.Dare )
		{
			UIWaitMgr.WaitTime(null, 0.6f);

			CTMsg tmsg   = new CTMsg(CTMsg.EMMsg.MsgValue.ToString());
			tmsg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_GuildRaid);
			tmsg.SetInt("Value", nRaidID);
			CTMsgProc.Instance.SendTMsg(tmsg);		
		}
		else
		{
			// At the maximum VIP level the use-count-max message shows; below it, the message for
			// buying VIP.
			if(CPlayer.Instance.m_info.nVipLevel == GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.VipLvMax))
			{
				CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UseCountMax);
			}
			else
				CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoCountBuyVip);
		}

	}
			
	private void ChangeRaid(CRaid raid)
	{
		Debug.LogWarning("ChangeRaid " + raid.ID + "  " + raid.GuildID + "  "  + raid.RaidDesID + "  " + raid.Kill + "  " + raid.PickPro + "  " + raid.RollCount);
		
		CTBLInfo.Raid info = CTBLInfo.Inst.GetRaidInfo(raid.RaidDesID);
		m_txtRaidName.text = info.RaidName;
		
		double usedCount = 0;
		CRoleQuest.QuestSet.GetQuestVar((int)QuestType.RaidJionCount, info.QstIdx, out usedCount);
		
		if(raid.PickPro)
		{
			m_GuildHG_Booty.isEnabled = CGuildDropItem.Instance.GetRaidDrop(raid.ID) != null;	
		}
		else
			m_GuildHG_Booty.isEnabled = false;		
		
		// Remaining joins over the limit: Dare 3 with 1 used gives "2/3".
		m_txtJoinCount.text = (info.Dare - (int)usedCount) + "/" + info.Dare;
		
		// 初始掉落列表
		if(nRaidDesID != raid.RaidDesID)
		{
			for(int i = 0; i < items.Length; i++)
			{
				// Slots beyond the table's drop list get 0: with four slots and two drops, slots 2
				// and 3 are set to 0.
				items[i].SetBaseTBInfo(i < info.Drop.Count ? info.Drop[i] : 0,  0);
			}
			
			// The difficulty text and the icon name are both localized strings whose content ids
			// come from GlobalParam.
			switch(info.Difficulty)
			{
			case CTBLInfo.RaidDiff.First:
				m_txtStatus.text = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.First));
				m_imgStatus.spriteName = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.FirstIcon));
				break;
			case CTBLInfo.RaidDiff.Second:
				m_txtStatus.text = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.Second)); 
				m_imgStatus.spriteName = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.SecondIcon));
				
				break;
			case CTBLInfo.RaidDiff.Third:
				m_txtStatus.text = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.Third)); 
				m_imgStatus.spriteName = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.ThirdIcon));
				break;
			case CTBLInfo.RaidDiff.Last:
				m_txtStatus.text = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.Last)); 
				m_imgStatus.spriteName = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt((int)GlobalParam.emRaidDifficulty.LastIcon));
				break;
			}
		}

		string strColor = "";
		// Zero or fewer remaining kills turn red: info.Kill 10 with raid.Kill 10 prints a red 0,
		// then "/10" in white through the [FFFFFF] tag.
		if(info.Kill - raid.Kill <= 0)
		{
			strColor = UIHelpVars.Color2Encoding(Color.red);
		}
		else
            strColor = UIHelpVars.Color2Encoding(Color.white);

        m_Kill.text = strColor + (info.Kill - raid.Kill) + "[FFFFFF]/" + info.Kill;
		// Stored last, so the next call compares against the raid shown now.
		nRaidDesID = raid.RaidDesID;
	}
	
	/// <summary>
	/// ChangeRaid reads only its argument, so it can run before nRaidID is updated here.
	/// </summary>
	public void SetRaid(int raidID)
	{
		CRaid raid = CGuildRaid.Instance.GetRaid(raidID); 
		
		ChangeRaid(raid);
		
		CTBLInfo.Raid info = CTBLInfo.Inst.GetRaidInfo(raid.RaidDesID);

        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(info.Icon), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete, null);

        nRaidID = raid.ID;
        nQstIdx = info.QstIdx;
	}

    /// <summary>
    /// Shows the icon once the picture load returns; the loaded object must carry a UIAtlas, and
    /// data names the sprite.
    /// </summary>
    void OnLoadIconComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData PicData = (FactoryManager.PictrueBaseData)data;
        m_Icon.gameObject.SetActive(true);
        m_Icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_Icon.spriteName = PicData.name;
	}
}
