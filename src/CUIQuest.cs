/*
 * Quest window with an achievement tab (NewFish quests), a task tab (HighEnd quests) and a
 * separate guild mode. Init rebuilds both grids from the role's quest set, sorts the rows, picks
 * the starting tab and subscribes to quest success and done events. Those events move the per-type
 * counts of quests in the Succ state, which SetShowNum shows as tab badges and as a prompt on the
 * home menu. InitGuildQuest hides both tabs and fills the guild grid from the guild quest table
 * instead. Awake wires the close and tab buttons once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIQuest : MonoBehaviour
{
	public UIButton m_UIButtonClose;

	public UIImageButton m_UIButtonAch;

	public UIImageButton m_UIButtonTask;

	public UIImageButton m_UIButtonGuild;

	public UILabel m_UILabelAch;

	public UILabel m_UILabelTask;

	public UILabel m_UILabelGuild;

	public GameObject m_objAchNum;

	public GameObject m_objTaskNum;

	public GameObject m_objGuildNum;

	public UIGrid m_UIGridAch;

	public UIGrid m_UIGridTask;

	public UIGrid m_UIGridGuild;

	public GameObject m_objItemAch;

	public GameObject m_objItemTask;

	public GameObject m_objItemGuild;

	/// <summary>
	/// Counts of quests in the Succ state per tab; Init sets them and the quest events move them up
	/// or down.
	/// </summary>
	private int nAchNum;

	private int nTaskNum;

	private bool m_bInit;

	/// <summary>
	/// Quests listed in each tab, refilled and sorted by each Init call.
	/// </summary>
	private List<CQuest> m_listAch = new List<CQuest>();

	private List<CQuest> m_listTask = new List<CQuest>();

	private void Awake()
	{
		UIEventListener listener = UIEventListener.Get(m_UIButtonClose.gameObject);
		// += appends to any handlers already on the button, so this wiring relies on
		// Awake running once per instance.
		listener.onClick += OnClickClose;
		listener = UIEventListener.Get(m_UIButtonAch.gameObject);
		listener.onClick += OnClickAch;
		listener = UIEventListener.Get(m_UIButtonTask.gameObject);
		listener.onClick += OnClickTask;
	}

	private void OnClickClose(GameObject go)
	{
		// The close sound plays only when a GameObject is passed; a call with null hides the
		// window silently.
		if (go != null)
		{
			CSGMediaPlayer.Close();
		}
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest, false, true);
	}

	/// <summary>
	/// The disabled button marks the tab currently shown.
	/// </summary>
	private void OnClickAch(GameObject go)
	{
		CSGMediaPlayer.Click();
		NGUITools.SetActive(m_UIGridAch.gameObject, true);
		NGUITools.SetActive(m_UIGridTask.gameObject, false);
		m_UIButtonAch.isEnabled = false;
		m_UIButtonTask.isEnabled = true;
	}

	private void OnClickTask(GameObject go)
	{
		CSGMediaPlayer.Click();
		NGUITools.SetActive(m_UIGridAch.gameObject, false);
		NGUITools.SetActive(m_UIGridTask.gameObject, true);
		m_UIButtonAch.isEnabled = true;
		m_UIButtonTask.isEnabled = false;
	}

	public void Init()
	{
		NGUITools.SetActive(m_UIButtonAch.gameObject, true);
		NGUITools.SetActive(m_UIButtonTask.gameObject, true);
		NGUITools.SetActive(m_UILabelAch.gameObject, true);
		NGUITools.SetActive(m_UILabelTask.gameObject, true);
		NGUITools.SetActive(m_UILabelGuild.gameObject, false);
		NGUITools.SetActive(m_objAchNum, true);
		NGUITools.SetActive(m_objTaskNum, true);
		NGUITools.SetActive(m_objGuildNum, false);
		NGUITools.SetActive(m_UIGridAch.gameObject, true);
		NGUITools.SetActive(m_UIGridTask.gameObject, true);
		// This window's own callbacks are taken off before they are added again, so calling Init again
		// does not leave them attached twice; the other listeners (CLevelQuest, the rows) stay.
		CRoleQuest.m_dlgtQuestSuc -= OnQuestSucc;
		CRoleQuest.m_dlgtQuestDone -= OnQuestDone;
		// Grids, lists and counts are reset so a second Init rebuilds from scratch instead of
		// appending.
		m_UIGridAch.ClearUp();
		m_UIGridTask.ClearUp();
		m_listAch.Clear();
		m_listTask.Clear();
		nAchNum = 0;
		nTaskNum = 0;
		using (Dictionary<int, CQuest>.Enumerator enumerator = CRoleQuest.QuestSet.m_mQuestVar.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CQuest quest = enumerator.Current.Value;
				if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_NewFish)
				{
					// Hidden and Done achievements get no row, but a hidden quest in Succ still
					// adds to the badge count below.
					if (!quest.m_isHideByDepend && quest.GetState() != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
					{
						m_listAch.Add(quest);
					}
					if (quest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
					{
						nAchNum++;
					}
				}
				else if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_HighEnd && quest.GetState() != CQuest.EM_QUESTSTATE.EM_QUESTSTATE_NoActive)
				{
					// Task rows include Done quests, unlike achievement rows; only NoActive ones
					// are left out.
					m_listTask.Add(quest);
					if (quest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
					{
						nTaskNum++;
					}
				}
			}
		}
		m_listAch.Sort(CompareQuestList);
		m_listTask.Sort(CompareQuestList);
		for (int i = 0; i < m_listAch.Count; i++)
		{
			GameObject objAch = (GameObject)UnityEngine.Object.Instantiate(m_objItemAch);
			NGUITools.SetActive(objAch, true);
			CUIQuest_ItemAch achItem = objAch.GetComponent<CUIQuest_ItemAch>();
			achItem.Init(m_listAch[i].GetID());
			m_UIGridAch.AddEle(m_listAch[i].GetID(), objAch);
			// The reposition flag is set again after both loops so an empty list still lays out.
			m_UIGridAch.repositionNow = true;
		}
		for (int i = 0; i < m_listTask.Count; i++)
		{
			GameObject objTask = (GameObject)UnityEngine.Object.Instantiate(m_objItemTask);
			NGUITools.SetActive(objTask, true);
			CUIQuest_ItemTask taskItem = objTask.GetComponent<CUIQuest_ItemTask>();
			taskItem.Init(m_listTask[i].GetID());
			m_UIGridTask.AddEle(m_listTask[i].GetID(), objTask);
			m_UIGridTask.repositionNow = true;
		}
		m_UIGridAch.repositionNow = true;
		m_UIGridTask.repositionNow = true;
		// The task tab opens first only when no achievement is in Succ and at least one task is,
		// e.g. 0 and 2 open tasks, while 0 and 0 or 1 and 3 open achievements.
		if (nAchNum <= 0 && nTaskNum > 0)
		{
			NGUITools.SetActive(m_UIGridAch.gameObject, false);
			NGUITools.SetActive(m_UIGridTask.gameObject, true);
			m_UIButtonAch.isEnabled = true;
			m_UIButtonTask.isEnabled = false;
		}
		else
		{
			NGUITools.SetActive(m_UIGridAch.gameObject, true);
			NGUITools.SetActive(m_UIGridTask.gameObject, false);
			m_UIButtonAch.isEnabled = false;
			m_UIButtonTask.isEnabled = true;
		}
		SetShowNum();
		// Subscribed last, after the initial counts are shown; the matching removals at the top
		// keep one subscription per window.
		CRoleQuest.m_dlgtQuestSuc += OnQuestSucc;
		CRoleQuest.m_dlgtQuestDone += OnQuestDone;
		NGUITools.SetActive(m_UIButtonGuild.gameObject, false);
		NGUITools.SetActive(m_UIGridGuild.gameObject, false);
	}

	/// <summary>
	/// Orders Succ quests first by id, Done quests last by id, and in between quests with a nonzero
	/// second type first by id, then the rest by state; e.g. Succ id 5, Done id 1 and an active
	/// quest sort as 5, the active one, then 1.
	/// </summary>
	private int CompareQuestList(CQuest quest01, CQuest quest02)
	{
		if (quest01.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ && quest02.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
		{
			return quest01.GetID().CompareTo(quest02.GetID());
		}
		if (quest01.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
		{
			return -1;
		}
		if (quest02.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
		{
			return 1;
		}
		if (quest01.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done && quest02.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
		{
			return quest01.GetID().CompareTo(quest02.GetID());
		}
		if (quest01.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
		{
			return 1;
		}
		if (quest02.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
		{
			return -1;
		}
		if (quest01.GetQuestConst().GetQuestSecondType() != 0 && quest02.GetQuestConst().GetQuestSecondType() != 0)
		{
			return quest01.GetID().CompareTo(quest02.GetID());
		}
		if (quest01.GetQuestConst().GetQuestSecondType() != 0)
		{
			return -1;
		}
		if (quest02.GetQuestConst().GetQuestSecondType() != 0)
		{
			return 1;
		}
		return quest01.GetState().CompareTo(quest02.GetState());
	}

	/// <summary>
	/// Only the badge counts change; rows stay as built until the next Init, and ids missing from
	/// the quest set are ignored.
	/// </summary>
	private void OnQuestSucc(int idQuest)
	{
		CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
		if (quest != null)
		{
			if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_NewFish)
			{
				nAchNum++;
			}
			else if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_HighEnd)
			{
				nTaskNum++;
			}
			SetShowNum();
		}
	}

	/// <summary>
	/// Decrements without checking the quest was counted; SetShowNum hides a badge whenever its
	/// count is zero or below.
	/// </summary>
	private void OnQuestDone(int idQuest)
	{
		CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
		if (quest != null)
		{
			if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_NewFish)
			{
				nAchNum--;
			}
			else if (quest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_HighEnd)
			{
				nTaskNum--;
			}
			SetShowNum();
		}
	}

	/// <summary>
	/// The home menu prompt is updated only when the home UI exists, and is shown if either tab has
	/// a positive count.
	/// </summary>
	private void SetShowNum()
	{
		if (nAchNum > 0)
		{
			m_UILabelAch.text = nAchNum.ToString();
			NGUITools.SetActiveByEnable(m_UILabelAch.gameObject, true, false);
			NGUITools.SetActiveByEnable(m_objAchNum.gameObject, true, false);
		}
		else
		{
			NGUITools.SetActiveByEnable(m_UILabelAch.gameObject, false, false);
			NGUITools.SetActiveByEnable(m_objAchNum.gameObject, false, false);
		}
		if (nTaskNum > 0)
		{
			m_UILabelTask.text = nTaskNum.ToString();
			NGUITools.SetActiveByEnable(m_UILabelTask.gameObject, true, false);
			NGUITools.SetActiveByEnable(m_objTaskNum.gameObject, true, false);
		}
		else
		{
			NGUITools.SetActiveByEnable(m_UILabelTask.gameObject, false, false);
			NGUITools.SetActiveByEnable(m_objTaskNum.gameObject, false, false);
		}
		CUIBase uiHome = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
		if (uiHome != null)
		{
			CUIMainMenu mainMenu = uiHome.GetObj().GetComponent<CUIMainMenu>();
			if (nAchNum > 0 || nTaskNum > 0)
			{
				NGUITools.SetActiveByEnable(mainMenu.m_objQuestPrompt, true, false);
            }
            else
            {
                NGUITools.SetActiveByEnable(mainMenu.m_objQuestPrompt, false, false);
            }
        }
	}

	/// <summary>
	/// Guild mode shows only the guild grid; the achievement and task grids keep their rows but are
	/// hidden.
	/// </summary>
	public void InitGuildQuest()
	{
		NGUITools.SetActive(m_UIButtonGuild.gameObject, true);
		NGUITools.SetActive(m_UIGridGuild.gameObject, true);
		NGUITools.SetActive(m_UIButtonAch.gameObject, false);
		NGUITools.SetActive(m_UIButtonTask.gameObject, false);
		NGUITools.SetActive(m_UILabelAch.gameObject, false);
		NGUITools.SetActive(m_UILabelTask.gameObject, false);
		NGUITools.SetActive(m_UILabelGuild.gameObject, false);
		NGUITools.SetActive(m_objAchNum, false);
		NGUITools.SetActive(m_objTaskNum, false);
		NGUITools.SetActive(m_objGuildNum, false);
		NGUITools.SetActive(m_UIGridAch.gameObject, false);
		NGUITools.SetActive(m_UIGridTask.gameObject, false);
		m_UIGridGuild.ClearUp();
		CGuild guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
		// The guild is read from the player's guild id; its level decides which table entries
		// appear.
		CTCheck.CHECK(guild != null);
		// Table indices 0 to 6 are tried; missing entries and those whose nNeedLev exceeds the
		// guild level are skipped, e.g. guild level 3 skips an entry needing 5. The index is both
		// the grid key and the row's argument.
		for (int i = 0; i < 7; i++)
		{
			CTBLInfo.ST_GuildQuest guildQuest = CTBLInfo.Inst.GetGuildQuest(i);
			if (guildQuest != null && guild.Lev >= guildQuest.nNeedLev)
			{
				GameObject objGuild = (GameObject)UnityEngine.Object.Instantiate(m_objItemGuild);
				NGUITools.SetActive(objGuild, true);
				CUIQuest_ItemGuild guildItem = objGuild.GetComponent<CUIQuest_ItemGuild>();
				guildItem.Init(i);
				m_UIGridGuild.AddEle(i, objGuild);
				m_UIGridGuild.repositionNow = true;
			}
		}
	}
}
