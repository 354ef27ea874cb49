/*
 * Sets up combat effects on objects that CEffectManager supplies. Floating words and blood
 * splashes dispose of themselves when their sprite animation completes. Skill chains run in
 * stages: InitReleaseNew, then ReleaseFinishedNew (one cast per attacking formation member), then
 * InitNew (cast), then FinishedNew, then InitHitNew (hit). Each stage hands its CSkillAni to the
 * next effect's own component through pAni, then passes its own object to CEffectManager.Desotry
 * and removes it from BattleTest.listAllRoles. HitFrameNew is wired to both the cast and hit
 * timelines and applies damage and buffs according to nChooseType.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSkillAnimation : MonoBehaviour
{
	private CSkillAni pAni;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void End()
	{
		DestroyEffect();
	}

	public void InitWord(CRole pAtker, GameObject objWord)
	{
		// A zero or negative x scale gives -1. Because the word becomes a child of the role, its
		// world x scale is the role's scale times nFacing. A role at -1 therefore yields +1, and
		// the word is never mirrored.
		int nFacing = (!(pAtker.ObjRole.transform.localScale.x > 0f)) ? (-1) : 1;
		objWord.transform.parent = pAtker.ObjRole.transform;
		// This is set in world space after parenting: the role's position raised by 0.5.
		objWord.transform.position = new Vector3(pAtker.ObjRole.transform.position.x, pAtker.ObjRole.transform.position.y + 0.5f, pAtker.ObjRole.transform.position.z);
		objWord.transform.localScale = new Vector3(nFacing, 1f, 1f);
		if (pAtker.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
		{
			// Heroes, long-range roles and all other roles each get their own word animation.
			objWord.GetComponent<SpriteAtlas>().Play = "chongfeng";
		}
		else if (CTBLInfo.IsLongRange(pAtker.RoleSecondType))
		{
			objWord.GetComponent<SpriteAtlas>().Play = "sheji";
		}
		else
		{
			objWord.GetComponent<SpriteAtlas>().Play = "chonga";
		}
		objWord.GetComponent<SpriteRenderer>().sortingLayerName = "Word";
		// The handler comes from objWord's own component, so objWord disposes of itself through
		// End and then DestroyEffect.
		objWord.GetComponent<SpriteAtlas>().Complete = objWord.GetComponent<CSkillAnimation>().End;
	}

	public void InitBlood(CRole pTarget, GameObject objBlood)
	{
		// For an inactive target, objBlood is left untouched and gets no Complete handler.
		if (pTarget.ObjRole.activeSelf)
		{
			objBlood.transform.parent = pTarget.ObjRole.transform;
			objBlood.transform.position = pTarget.ObjRole.transform.position;
			objBlood.transform.localScale = new Vector3(-1f, 1f, 1f);
			if (pTarget.RoleSecondType == CTBLInfo.EM_CharType.EM_CharType_Rider)
			{
				objBlood.GetComponent<SpriteAtlas>().Play = "xue1";
			}
			else
			{
				objBlood.GetComponent<SpriteAtlas>().Play = "xue";
			}
			objBlood.GetComponent<SpriteAtlas>().Complete = objBlood.GetComponent<CSkillAnimation>().End;
		}
	}

	public void InitArchery(CSkillAni ani, GameObject objSkill)
	{
		pAni = ani;
		objSkill.GetComponent<CSkillAnimation>().pAni = pAni;
		objSkill.GetComponent<SpriteAtlas>().PlayIndexInAniList(26, 0);
	}

	public void DestroyEffect()
	{
		// The sprite-atlas path clears the atlas info before disposal. DestroyEffectNew, used by
		// the timeline stages, skips this step.
		SpriteAtlas spriteAtlas = GetComponent<SpriteAtlas>();
		spriteAtlas.ClearInfo();
		CEffectManager.Instance.Desotry(base.gameObject);
		BattleTest.listAllRoles.Remove(base.gameObject);
	}

	public void DestroyEffectNew()
	{
		CEffectManager.Instance.Desotry(base.gameObject);
		BattleTest.listAllRoles.Remove(base.gameObject);
	}

	public void InitReleaseNew(CSkillAni ani, GameObject objSkill)
	{
		// The 1.5 is paired with ZoomHero(..., 0.667), which ReleaseFinishedNew runs for choose
		// type 32 and FinishedNew runs otherwise. Note that 1.5 × 0.667 ≈ 1.
		CFight.ZoomHero(ani.m_atker, 1.5f);
		pAni = ani;
		objSkill.GetComponent<CSkillAnimation>().pAni = pAni;
		// The effect is unparented so that the formation centre is applied as a world position.
		objSkill.transform.parent = null;
		objSkill.transform.position = CFight.getFormationCenter(ani.m_atker.GetMyFormation());
		// A non-red attacker mirrors the effect. InitNew applies the same rule, and InitHitNew
		// uses the inverse rule based on the target.
		if (!pAni.m_atker.m_isRed)
		{
			objSkill.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			objSkill.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		objSkill.GetComponent<EffectTimeLine>().Play();
		objSkill.GetComponent<EffectTimeLine>().Complete = objSkill.GetComponent<CSkillAnimation>().ReleaseFinishedNew;
	}

	public void InitNew(CSkillAni ani, GameObject objSkill)
	{
		pAni = ani;
		objSkill.GetComponent<CSkillAnimation>().pAni = pAni;
		// Choose type 64 casts from the centre of the attacker's formation, and all other types
		// cast from the attacker. Both are shifted by fCasXCorrect and fCasYCorrect.
		if (ani.m_cSkill.nChooseType != 64)
		{
			objSkill.transform.position = new Vector3(pAni.m_atker.ObjRole.transform.position.x + pAni.m_cSkill.fCasXCorrect, pAni.m_atker.ObjRole.transform.position.y + pAni.m_cSkill.fCasYCorrect, pAni.m_atker.ObjRole.transform.position.z);
		}
		else
		{
			objSkill.transform.position = new Vector3(CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).x + pAni.m_cSkill.fCasXCorrect, CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).y + pAni.m_cSkill.fCasYCorrect, CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).z);
		}
		if (!pAni.m_atker.m_isRed)
		{
			objSkill.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			objSkill.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		// An "Effect_cas" cast has no separate wind-up, so the hit stage is started straight away;
		// the cast timeline is not played, since FinishedNew has already returned it.
		if (pAni.m_cSkill.strCasAnime == "Effect_cas")
		{
			FinishedNew();
			return;
		}
		objSkill.GetComponent<EffectTimeLine>().Play();
		objSkill.GetComponent<EffectTimeLine>().CBEvent = objSkill.GetComponent<CSkillAnimation>().HitFrameNew;
		objSkill.GetComponent<EffectTimeLine>().Complete = objSkill.GetComponent<CSkillAnimation>().FinishedNew;
	}

	public void ReleaseFinishedNew()
	{
		CTBLInfo.CSkillInfo cSkill = pAni.m_cSkill;
		if (pAni.m_cSkill.nChooseType == 32)
		{
			CFight.ZoomHero(pAni.m_atker, 0.667f);
		}
		// Every living member of the caster's formation moves (when nIsGather is 2) and plays its
		// attack animation. Only members whose target is alive go on to get a cast effect.
		foreach (CRole item in pAni.m_atker.m_myFormation.GetAllRole())
		{
			if (item.IsDead())
			{
				continue;
			}
			CRole targetRole = item.GetTargetRole();
			float fDamage = 0f;
			if (targetRole != null && !targetRole.IsDead())
			{
				fDamage = pAni.m_fDamage;
			}
			CSkillAni ani = new CSkillAni
			{
				m_atker = item,
				m_target = targetRole,
				m_fDamage = fDamage,
				m_cSkill = cSkill
			};
			if (cSkill.nIsGather == 2)
			{
				item.MoveToForce(item.vForceMoveTarget, item.fForceMoveLerp);
			}
			item.PlayForceAtkAni();
			if (targetRole == null || targetRole.IsDead())
			{
				continue;
			}
			// For type 64, only the hero member spawns a cast effect. For all other types, every
			// member with a live target spawns its own.
			if (cSkill.nChooseType == 64)
			{
				if (item.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
				{
					GameObject objCast = CEffectManager.Instance.GetEffect(cSkill.strCasAnime, cSkill.strPath);
					objCast.GetComponent<CSkillAnimation>().InitNew(ani, objCast);
				}
			}
			else
			{
				GameObject objCast = CEffectManager.Instance.GetEffect(cSkill.strCasAnime, cSkill.strPath);
				objCast.GetComponent<CSkillAnimation>().InitNew(ani, objCast);
			}
		}
		// The release effect is disposed only after all casts have been started from it.
		DestroyEffectNew();
	}

	public void FinishedNew()
	{
		// Type 32 already restored the zoom in ReleaseFinishedNew, so it is skipped here.
		if (pAni.m_cSkill.nChooseType != 32)
		{
			CFight.ZoomHero(pAni.m_atker, 0.667f);
		}
		GameObject objHit = null;
		// A hit effect is spawned only for a hero attacker with a non-empty strHitAnime and a
		// target. Otherwise, only skill 509 with a target gets one. When neither case applies, the
		// chain ends with this cast.
		if (pAni.m_cSkill.strHitAnime != string.Empty && pAni.m_atker.RoleType == CRoleManager.EM_RoleType.EM_RoleType_Hero)
		{
			if (pAni.m_target != null)
			{
				objHit = CEffectManager.Instance.GetEffect(pAni.m_cSkill.strHitAnime, pAni.m_cSkill.strPath);
				objHit.GetComponent<CSkillAnimation>().InitHitNew(pAni, objHit);
			}
		}
		else if (pAni.m_cSkill.idSkill == 509 && pAni.m_target != null)
		{
			objHit = CEffectManager.Instance.GetEffect(pAni.m_cSkill.strHitAnime, pAni.m_cSkill.strPath);
			objHit.GetComponent<CSkillAnimation>().InitHitNew(pAni, objHit);
		}
		DestroyEffectNew();
	}

	public void EndNew()
	{
		DestroyEffectNew();
	}

	public void HitFrameNew(FrameEvent atk)
	{
		if (atk == FrameEvent.Attack)
		{
			// Attack frames deal damage. Types 1 and 32 hit the single pAni.m_target.
			if (pAni.m_cSkill.nChooseType == 1 || pAni.m_cSkill.nChooseType == 32)
			{
				CFight.Instance.SkillHited(pAni);
			}
			else if (pAni.m_cSkill.nChooseType == 64)
			{
				// Type 64 hits every member of the target's formation by reassigning
				// pAni.m_target. This mutates the shared CSkillAni, so later frames and stages see
				// the last member as the target.
				CFormation myFormation = pAni.m_target.GetMyFormation();
				int nDamage = CFight.CalcFinalDamage(pAni);
				foreach (CRole item in myFormation)
				{
					pAni.m_target = item;
					CFight.Instance.SkillHited(pAni);
				}
			}
		}
		else if (atk == FrameEvent.Effect)
		{
			// Effect frames add each listed buff at level nLev. Type 1 buffs the target, types 32
			// and 64 buff the target's formation, and type 128 buffs the attacker's formation. Any
			// other type adds nothing.
			if (pAni.m_cSkill.nChooseType == 1)
			{
				if (pAni.m_cSkill.listBuffs.Count != 0)
				{
					for (int i = 0; i < pAni.m_cSkill.listBuffs.Count; i++)
					{
						// The role's own CBuffManager, added with the role, takes the buff.
						pAni.m_target.ObjRole.GetComponent<CBuffManager>().Initialization(pAni.m_target);
						pAni.m_target.ObjRole.GetComponent<CBuffManager>().AddBuff(pAni.m_cSkill.listBuffs[i], pAni.m_cSkill.nLev);
					}
				}
			}
			else if (pAni.m_cSkill.nChooseType == 32 || pAni.m_cSkill.nChooseType == 64)
			{
				CFormation myFormation = pAni.m_target.GetMyFormation();
				foreach (CRole item in myFormation)
				{
					if (pAni.m_cSkill.listBuffs.Count != 0)
					{
						for (int j = 0; j < pAni.m_cSkill.listBuffs.Count; j++)
						{
							item.ObjRole.GetComponent<CBuffManager>().Initialization(item);
							item.ObjRole.GetComponent<CBuffManager>().AddBuff(pAni.m_cSkill.listBuffs[j], pAni.m_cSkill.nLev);
						}
					}
				}
			}
			else
			{
				if (pAni.m_cSkill.nChooseType != 128)
				{
					return;
				}
				CFormation myFormation = pAni.m_atker.GetMyFormation();
				foreach (CRole item in myFormation)
				{
					if (pAni.m_cSkill.listBuffs.Count != 0)
					{
						for (int k = 0; k < pAni.m_cSkill.listBuffs.Count; k++)
						{
							item.ObjRole.GetComponent<CBuffManager>().Initialization(item);
							item.ObjRole.GetComponent<CBuffManager>().AddBuff(pAni.m_cSkill.listBuffs[k], pAni.m_cSkill.nLev);
							Debug.Log(pAni.m_cSkill.nLev);
						}
					}
				}
			}
		}
	}

	public void InitHitNew(CSkillAni ani, GameObject objSkill)
	{
		pAni = ani;
		objSkill.GetComponent<CSkillAnimation>().pAni = pAni;
		// With no target, nothing is positioned or played, and no Complete handler is wired.
		if (ani.m_target != null)
		{
			objSkill.transform.parent = null;
			// Choose types not listed here keep whatever position the object already had. Each
			// position is shifted by fHitXCorrect and fHitYCorrect.
			switch (pAni.m_cSkill.nChooseType)
			{
			case 1:
			case 2:
				objSkill.transform.position = new Vector3(pAni.m_target.ObjRole.transform.position.x + pAni.m_cSkill.fHitXCorrect, pAni.m_target.ObjRole.transform.position.y + pAni.m_cSkill.fHitYCorrect, pAni.m_target.ObjRole.transform.position.z);
				break;
			case 32:
			case 64:
				objSkill.transform.position = new Vector3(CFight.getFormationCenter(pAni.m_target.GetMyFormation()).x + pAni.m_cSkill.fHitXCorrect, CFight.getFormationCenter(pAni.m_target.GetMyFormation()).y + pAni.m_cSkill.fHitYCorrect, CFight.getFormationCenter(pAni.m_target.GetMyFormation()).z);
				break;
			case 128:
				objSkill.transform.position = new Vector3(CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).x + pAni.m_cSkill.fHitXCorrect, CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).y + pAni.m_cSkill.fHitYCorrect, CFight.getFormationCenter(pAni.m_atker.GetMyFormation()).z);
				break;
			}
			// This is the inverse of InitNew's rule, applied to the target. A red attacker hitting
			// a non-red target gets scale 1 for both the cast and the hit.
			if (!pAni.m_target.m_isRed)
			{
				objSkill.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				objSkill.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			objSkill.GetComponent<EffectTimeLine>().Play();
			objSkill.GetComponent<EffectTimeLine>().CBEvent = objSkill.GetComponent<CSkillAnimation>().HitFrameNew;
			// EndNew disposes of the hit effect once its timeline completes.
			objSkill.GetComponent<EffectTimeLine>().Complete = objSkill.GetComponent<CSkillAnimation>().EndNew;
		}
	}
}
