/*
 * Spawns a skill effect at a screen position, places it under a parent and plays its timeline,
 * relaying the timeline's attack and effect frames to the caller's two handlers. Initialization
 * takes the skill from the player's slots 1 to 3, and InitializationEnemy takes it from the enemy
 * slots 0 to 2. Either method runs at most once per component, because both share m_bInited. After
 * placement, the effect's local position and the skill's choose range define an ellipse, which
 * IsInSkill tests points against.
 */
using System;
using UnityEngine;

public class CPlayerSkill : MonoBehaviour
{
	public delegate void OnAtkHandler(CPlayerSkill skill);

	public CTBLInfo.ST_PlayerSkill m_pSkillData;

	private GameObject m_objSkill;

	private Vector3 m_pointCenter;

	private float m_fRx;

	private float m_fRy;

	private bool m_bInited;

	public bool m_bIsSelf;

	public int m_nDamage;

	private int m_nLooped;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Initialization(GameObject parent, OnAtkHandler atkHandler, OnAtkHandler debuffHandler, int usedSkill, Vector3 position)
	{
		if (m_bInited)
		{
			return;
		}
		m_bInited = true;
		// Each of the three assignments keeps the previous value unless usedSkill equals its slot
		// and that slot is filled. An unmatched usedSkill, such as 4, therefore leaves the
		// existing m_pSkillData in place.
		m_pSkillData = ((usedSkill == 1 && CPlayerSkillManager.Instance.m_pPlayerSkill1 != null) ? CPlayerSkillManager.Instance.m_pPlayerSkill1.m_pSkillInfo : m_pSkillData);
		m_pSkillData = ((usedSkill == 2 && CPlayerSkillManager.Instance.m_pPlayerSkill2 != null) ? CPlayerSkillManager.Instance.m_pPlayerSkill2.m_pSkillInfo : m_pSkillData);
		m_pSkillData = ((usedSkill == 3 && CPlayerSkillManager.Instance.m_pPlayerSkill3 != null) ? CPlayerSkillManager.Instance.m_pPlayerSkill3.m_pSkillInfo : m_pSkillData);
		if (m_pSkillData != null)
		{
			// For a player cast, every choose type except 1 sets m_bIsSelf. InitializationEnemy
			// uses the opposite test.
			m_bIsSelf = m_pSkillData.nChooseType != 1;
			m_nDamage = m_pSkillData.nDamage;
			PartInfo partInfo = FactoryManager.Instance.Load(m_pSkillData.strPath, m_pSkillData.strRes, FactoryManager.FactoryType.Type_FactoryLocalRes);
			m_objSkill = partInfo.data as GameObject;
			// ScreenToWorldPoint uses the z of position as the distance from the camera. The z of
			// the result is then forced to 0.
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(position);
			worldPos.z = 0f;
			m_objSkill.transform.position = worldPos;
			EffectTimeLine timeLine = m_objSkill.GetComponent<EffectTimeLine>();
			timeLine.Complete = delegate
			{
				// The test uses the value before the increment, so the effect is destroyed on the
				// (nCount + 1)th Complete. With nCount 2, completions 0 and 1 pass and the third
				// destroys it.
				if (m_nLooped++ >= m_pSkillData.nCount)
				{
					UnityEngine.Object.Destroy(m_objSkill);
				}
			};
			timeLine.CBEvent = delegate(FrameEvent evt)
			{
				if (evt == FrameEvent.Attack)
				{
					atkHandler(this);
				}
				else if (evt == FrameEvent.Effect)
				{
					debuffHandler(this);
				}
			};
			timeLine.Play();
			m_objSkill.transform.parent = parent.transform;
			// This is read after reparenting, so the centre is in the parent's local space, which
			// is the space IsInSkill expects its argument in.
			m_pointCenter = m_objSkill.transform.localPosition;
			m_fRx = m_pSkillData.nChooseRange;
			// The vertical radius is half the horizontal one, so a range of 4 gives radii of 4 and
			// 2.
			m_fRy = m_fRx / 2f;
			CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)m_pSkillData.nAudioID);
		}
	}

	public void InitializationEnemy(GameObject parent, OnAtkHandler atkHandler, OnAtkHandler debuffHandler, int usedSkill, Vector3 position)
	{
		if (m_bInited)
		{
			return;
		}
		m_bInited = true;
		// Enemy slots are zero-based, unlike the player slots 1 to 3.
		m_pSkillData = ((usedSkill == 0 && CEnemySkillMgr.Instance.pSkills[0] != null) ? CEnemySkillMgr.Instance.pSkills[0] : m_pSkillData);
		m_pSkillData = ((usedSkill == 1 && CEnemySkillMgr.Instance.pSkills[1] != null) ? CEnemySkillMgr.Instance.pSkills[1] : m_pSkillData);
		m_pSkillData = ((usedSkill == 2 && CEnemySkillMgr.Instance.pSkills[2] != null) ? CEnemySkillMgr.Instance.pSkills[2] : m_pSkillData);
		if (m_pSkillData != null)
		{
			m_bIsSelf = m_pSkillData.nChooseType == 1;
			m_nDamage = m_pSkillData.nDamage;
			PartInfo partInfo = FactoryManager.Instance.Load(m_pSkillData.strPath, m_pSkillData.strRes, FactoryManager.FactoryType.Type_FactoryLocalRes);
			m_objSkill = partInfo.data as GameObject;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(position);
			worldPos.z = 0f;
			m_objSkill.transform.position = worldPos;
			EffectTimeLine timeLine = m_objSkill.GetComponent<EffectTimeLine>();
			timeLine.Complete = delegate
			{
				if (m_nLooped++ >= m_pSkillData.nCount)
				{
					UnityEngine.Object.Destroy(m_objSkill);
				}
			};
			timeLine.CBEvent = delegate(FrameEvent evt)
			{
				if (evt == FrameEvent.Attack)
				{
					atkHandler(this);
				}
				else if (evt == FrameEvent.Effect)
				{
					debuffHandler(this);
				}
			};
			timeLine.Play();
			m_objSkill.transform.parent = parent.transform;
			m_pointCenter = m_objSkill.transform.localPosition;
			m_fRx = m_pSkillData.nChooseRange;
			m_fRy = m_fRx / 2f;
			CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)m_pSkillData.nAudioID);
		}
	}

	public bool IsInSkill(Vector3 localPosition)
	{
		// This is the standard point-in-ellipse test. With centre (0,0) and radii 4 and 2, the
		// point (2,1) gives 4/16 + 1/4 = 0.5, which is at most 1, so the point counts as inside.
		return Mathf.Pow(localPosition.x - m_pointCenter.x, 2f) / Mathf.Pow(m_fRx, 2f) + Mathf.Pow(localPosition.y - m_pointCenter.y, 2f) / Mathf.Pow(m_fRy, 2f) <= 1f;
	}
}
