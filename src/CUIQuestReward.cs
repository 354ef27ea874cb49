/*
 * Reward popup that fills a fixed set of slots with the rewards of one quest or one guild quest.
 * Init reads a quest's rewards and maps attribute rewards by second type to global icon indexes
 * and fixed names, and item rewards to the bag object table. InitGuildQuest does the same from the
 * guild quest table's reward array. Each filled slot starts an icon load whose CIconData carries
 * the slot index back to SetIcon, and unused trailing slots are hidden; the OK and close buttons
 * both just hide the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIQuestReward : MonoBehaviour
{
	/// <summary>
	/// Adds the slot index to the picture data so SetIcon knows which sprite to update when the
	/// load finishes.
	/// </summary>
	public class CIconData : FactoryManager.PictrueBaseData
	{
		public int nIndx;
	}

	public UIButton m_UIButtonClose;

	public UIImageButton m_UIButtonOK;

	/// <summary>
	/// The three lists are read by the same slot index, so each needs at least as many entries as
	/// rewards shown.
	/// </summary>
	public List<UISprite> m_listSprite;

	public List<UILabel> m_listLabelNum;

	public List<UILabel> m_listLabelName;

	private void Awake()
	{
		UIEventListener listener = UIEventListener.Get(m_UIButtonClose.gameObject);
		listener.onClick += OnClickClose;
		listener = UIEventListener.Get(m_UIButtonOK.gameObject);
		listener.onClick += OnClickOK;
	}

	private void OnClickClose(GameObject go)
	{
		CSGMediaPlayer.Close();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward, false, true);
	}

	private void OnClickOK(GameObject go)
	{
		CSGMediaPlayer.Close();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward, false, true);
	}

	public void Init(int nQuestID)
	{
		CQuest quest = CRoleQuest.QuestSet.GetQuest(nQuestID);
		if (quest == null)
		{
			// An unknown quest id leaves the slots as they were and plays no sound.
			return;
		}
		CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.ReceiveAwards);
		// nSlot advances only for rewards that were read, so the filled slots stay packed, e.g.
		// valid rewards 0 and 2 fill slots 0 and 1.
		int nSlot = 0;
		for (int i = 0; i < quest.GetQuestConst().GetRewardSize(); i++)
		{
			CQuestConst.ST_Reward outReward = null;
			if (quest.GetQuestConst().GetReward(i, out outReward))
			{
				int nIconID = 0;
				int nCount = 0;
				string strName = string.Empty;
				if (outReward.emType == EM_QuestRewardType.EM_QuestRewardType_Attr)
				{
					// Second types other than 0, 1, 3, 9 and 10 keep icon id 0 and an empty name,
					// but the slot is still filled.
					if (outReward.nSecType == 1)
					{
						nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold);
						strName = "元宝";
					}
					else if (outReward.nSecType == 0)
					{
						nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money);
						strName = "金钱";
					}
					else if (outReward.nSecType == 3)
					{
						nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience);
						strName = "经验";
					}
					else if (outReward.nSecType == 9)
					{
						nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
						strName = "将魂";
					}
					else if (outReward.nSecType == 10)
					{
						nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
						strName = "功勋";
					}
					// For attribute rewards fData is the amount, truncated to int; for item
					// rewards it holds the item table id and nNum is the count.
					nCount = (int)outReward.fData;
				}
				else if (outReward.emType == EM_QuestRewardType.EM_QuestRewardType_Item)
				{
					CTBLInfo.ST_BagObjInfo bagObjInfo = CTBLInfo.Inst.GetBagObjInfo((int)outReward.fData);
					nIconID = bagObjInfo.m_nIconID;
					nCount = outReward.nNum;
					strName = bagObjInfo.m_strName;
				}
				else
				{
					// An unknown reward type is logged but still fills a slot with icon id 0 and
					// count 0.
					Debug.LogError("CUIQuestReward error reward!");
				}
				CIconData cIconData = new CIconData();
				cIconData.nIndx = nSlot;
				FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, cIconData);
				NGUITools.SetActiveByEnable(m_listSprite[nSlot].gameObject, true, false);
				m_listLabelNum[nSlot].text = nCount.ToString();
				m_listLabelName[nSlot].text = strName;
				nSlot++;
			}
		}
		// Slots past the last filled one are hidden, so a shorter reward list does not leave
		// earlier values showing.
		for (int j = nSlot; j < m_listSprite.Count; j++)
		{
			NGUITools.SetActiveByEnable(m_listSprite[j].gameObject, false, false);
		}
	}

	public void InitGuildQuest(int nType)
	{
		CTBLInfo.ST_GuildQuest guildQuest = CTBLInfo.Inst.GetGuildQuest(nType);
		CTCheck.CHECK(guildQuest != null);
		int nSlot = 0;
		// Each row of arryReward holds a type code in column 0 and an amount in column 1, e.g. {2,
		// 100} shows the gold icon with "100"; these codes differ from the quest second types
		// above (money is 1 here, 0 there).
		for (int i = 0; i < guildQuest.nRewardCount; i++)
		{
			int nCount = guildQuest.arryReward[i, 1];
			int nIconID = 0;
			string strName = string.Empty;
			if (guildQuest.arryReward[i, 0] == 1)
			{
				nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money);
				strName = "金钱";
			}
			else if (guildQuest.arryReward[i, 0] == 2)
			{
				nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold);
				strName = "元宝";
			}
			else if (guildQuest.arryReward[i, 0] == 3)
			{
				nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
				strName = "将魂";
			}
			else if (guildQuest.arryReward[i, 0] == 4)
			{
				nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience);
				strName = "经验";
			}
			else if (guildQuest.arryReward[i, 0] == 5)
			{
				nIconID = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
				strName = "功勋";
			}
			CIconData cIconData = new CIconData();
			cIconData.nIndx = nSlot;
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, cIconData);
			m_listLabelNum[nSlot].text = nCount.ToString();
			m_listLabelName[nSlot].text = strName;
			NGUITools.SetActiveByEnable(m_listSprite[nSlot].gameObject, true, false);
			nSlot++;
		}
		for (int j = nSlot; j < m_listSprite.Count; j++)
		{
			NGUITools.SetActiveByEnable(m_listSprite[j].gameObject, false, false);
		}
	}

	public void SetIcon(UnityEngine.Object obj, object data)
	{
		// Expects the CIconData passed to LoadPictrue and takes the atlas from the loaded
		// GameObject.
		CIconData cIconData = data as CIconData;
		m_listSprite[cIconData.nIndx].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
		m_listSprite[cIconData.nIndx].spriteName = cIconData.name;
	}
}
