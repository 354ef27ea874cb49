/*
 * One skill slot: InitItem with -1 hides the slot and marks it empty; any other id shows the icon
 * and name for the player's level of that skill (level 1 if the player does not own it), using a
 * default sprite and an empty name when no table row exists, and marks the slot locked when the
 * player's level is below the unlock level.
 */
using UnityEngine;

public class CUIPlayerSkillItem : MonoBehaviour
{
	public UISprite m_uiIcon;

	public UILabel m_uiName;

	public UISprite m_uiLock;

	[HideInInspector]
	public bool m_bIsLock;

	[HideInInspector]
	public bool m_bHasItem;

	[HideInInspector]
	public int m_nID;

	public void InitItem(int nID)
	{
		m_nID = nID;
		base.gameObject.SetActive(nID != -1);
		m_bHasItem = nID != -1;
		if (nID != -1)
		{
			CPlayerSkillManager.ST_PlayerSkillData skillData = CPlayerSkillManager.Instance.m_listSelfSkills.Find((CPlayerSkillManager.ST_PlayerSkillData item) => item.m_pSkillInfo.nSkillID == m_nID);
			int nLevel = (skillData != null) ? skillData.m_pSkillInfo.nLevel : 1;
			CTBLInfo.ST_PlayerSkill playerSkill = CTBLInfo.Inst.GetPlayerSkill(nID, nLevel);
			if (playerSkill != null)
			{
				m_uiIcon.spriteName = playerSkill.strIcon;
			}
			else
			{
				m_uiIcon.spriteName = "SGPIC-magic00";
			}
			if (m_uiName != null)
			{
				m_uiName.text = (playerSkill != null) ? playerSkill.strName : string.Empty;
			}
			// A skill with no table row is never marked locked.
			m_bIsLock = (playerSkill != null && CPlayer.Instance.m_info.nLev < playerSkill.nUnlockLevel);
			if (m_uiLock != null)
			{
				m_uiLock.gameObject.SetActive(m_bIsLock);
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
