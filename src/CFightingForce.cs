/*
 * Computes one combat-power value for the player's army and tells subscribers when it rises. A
 * private singleton reads a global modulus once, at construction. Init seeds the last and current
 * values and starts the timer. After that, Update runs repeatedly but recomputes only when Chg has
 * been set or the timer reports its next tick. CalcFightingForce adds up CalcGeneralFightingForce
 * over the chosen heroes, adds the active player skills and scales the total by the modulus.
 */
using System.Collections.Generic;
using UnityEngine;

public class CFightingForce
{
	//不同兵力K值.
	const float m_k1 = 1.6f;
	/// <summary>
	/// These constants and m_k1 are the factors GetSoldierNumModulus returns for 2, 4, 6, 8 and 10
	/// soldiers; no other count has a factor.
	/// </summary>
	const float m_k2 = 2.6666667f;
	const float m_k3 = 4.8f;
	const float m_k4 = 8f;
	const float m_k5 = 8.181818f;

	//战斗力价值更改回调
	public delegate void OnValueChg(float fCurValue, float fLastValue);
	public OnValueChg m_dlgOnValueChg;

	/// <summary>
	/// The getter is private, so callers can only set it; setting it true makes the next Update
	/// recompute whatever the timer says, and Update clears it afterwards.
	/// </summary>
	public bool Chg
	{
		private get;
		set;
	}

	private float m_lastFightingValue;
	private float m_curFightingValue;
	private float m_modulus = 1.0f;

	//秒计时器
	private CGameTimeout m_timeOut
		= new CGameTimeout(1000, false);

	private CFightingForce()
	{
		Chg = false;

		m_modulus = GlobalParam.Instance.GetFloat(GlobalParam.EM.FIGHTINGFORCE_MODULUS);
	}

	//实例对象
	private static CFightingForce s_instance = null;

	public static CFightingForce GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new CFightingForce();
		}

		return s_instance;
	}

	/// <summary>
	/// Drops the instance, so the next GetInstance builds a fresh one with zeroed values and
	/// rereads the modulus, and Init then seeds the baseline again.
	/// </summary>
	public static void Release()
	{
		s_instance = null;
	}

	/// <summary>
	/// 能力计算活动开关
	/// </summary>
	public void Active(bool active = true)
	{
		if (active)
		{
			m_timeOut.Update();
		}
		else
		{
			m_timeOut.Inactive();
		}
	}

	/// <summary>
	/// 关心某个对象改变的时候调用的函数
	/// </summary>
	public void AddCare(OnValueChg dlg)
	{
		m_dlgOnValueChg += dlg;
	}

	/// <summary>
	/// 不关心某一个对象的变化
	/// </summary>
	public void LeaveCare(OnValueChg dlg)
	{
		if (m_dlgOnValueChg == null)
		{
			return;
		}

		m_dlgOnValueChg -= dlg;
	}

	/// <summary>
	/// 刚进入游戏的适合调用,用于计算军团战斗力数值初始化，用于处理类似角色属性变化较大的，
	/// 某些功能开启后使其战斗力值变大不但让玩家感受到功能强大，还能提示玩家升级功能能提高战斗力
	/// </summary>
	public void Init()
	{
		//从服务器发送过来的更新战斗力为0，只有第一次刚登陆时才为0.其它时候都不为0
		if (m_lastFightingValue == 0 && m_curFightingValue == 0)
		{
			// Seeding both values with the same number keeps the first Update from reporting a
			// rise from 0.
			m_curFightingValue = m_lastFightingValue = CalcFightingForce();
		}

		//激活计算
		Active(true);
	}

	/// <summary>
	/// Returns early unless Chg is true or the active timer reports its next tick. It calls
	/// m_dlgOnValueChg with (current, last) only on a rise, e.g. 1200 after 1000, while a drop to
	/// 900 silently becomes the new baseline.
	/// </summary>
	public void Update()
	{
		//还没改变
		if (Chg != true && (!m_timeOut.IsActive() || !m_timeOut.ToNextTime()))
		{
			return;
		}

		//战斗力改变
		m_curFightingValue = CalcFightingForce();
        if (m_curFightingValue > m_lastFightingValue)
        {
            string str = "战斗力提升到" + ((int)m_curFightingValue).ToString("D") + "点了!";
            Debug.LogWarning(str);

            if (m_dlgOnValueChg != null)
            {
                m_dlgOnValueChg(m_curFightingValue, m_lastFightingValue);
            }
        }

		m_lastFightingValue = m_curFightingValue;

		//还原默认的状态和定时器
		Chg = false;
		m_timeOut.Update();
	}

	/// <summary>
	/// 计算单挑武将的战斗力值
	/// </summary>
	public float CalcGeneralFightingForce(CCharactorBaseData general, bool dotModulus = false)
	{
		// The attack intervals of the general and of its soldier type come from table data and are
		// divisors, which is why both are checked against 0.
		float fHpMax = general.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final);  /**<武将HP*/
		float fAtk = general.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final);    /**<武将攻击强度*/
		float fDef = general.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final);    /**<武将防御*/
		float fInterval = CTBLInfo.Inst.GetGeneralInfo(general.nTBLID).fAtkInterval;
		CTCheck.CHECK(fInterval != 0);                    /**<武将间隔*/

		float fSoldierHp = (float)general.nSoldierHp;     /**<武将尺兵的HP*/
		float fSoldierAtk = (float)general.nSoldierAtk;   /**<武将尺兵的攻击强度*/
		float fSoldierDef = (float)general.nSoldierDef;   /**<武将尺兵的防御力*/
		float fSoldierInterval = CTBLInfo.Inst.GetSoliderInfoByID(general.nCurSoldier).fAtkInterval;
		CTCheck.CHECK(fSoldierInterval != 0);            /**<武将尺兵的间隔*/
		float fSoldierNumModulus = GetSoldierNumModulus(general.nSoldierNum); /**<兵数量影响系数, 一兵a* ,二兵b*, 三兵c*, 四兵d*, 五兵e*  */

		//武将技能战斗力加成
		float troopFightingForce = 0.0f;
		// Each skill is looked up at table level 1 and only type 1 skills count, each adding
		// nFightingForce times its level; e.g. 50 at level 3 adds 150.
		for (int i = 0; i < general.m_listSkill.Count; ++i)
		{
			CSkill pSkill = CSkillMgr.Instance.GetSkill(general.m_listSkill[i]);
			CTCheck.CHECK(pSkill != null);

			CTBLInfo.CSkillInfo skillAttr = CTBLInfo.Inst.GetSkillInfo(pSkill.nTBID, 1);
			if (null == skillAttr)
			{
				continue;
			}

			float level = (float)pSkill.nLev;
			if (skillAttr.nType == 1)
			{
				troopFightingForce = troopFightingForce + skillAttr.nFightingForce * level;
			}
		}

		//武将个体战力 = A * (C/B) / (1 - E/(300 + 1.2*E)) + H * (I/G) / (1 - K/(300 + 1.2*K)) * M + Q
		//A:标记为1 的 武卡 的  气血
		//B:标记为1               的   武卡    格斗间隔
		//C:标记为1               的   武卡    格斗强度
		//E:标记为1               的   武卡    防御
		//H：武将的 1 兵 的 气血
		//I：武将的 1 兵 的 格斗强度
		//G：武将的 1 兵 的 格斗间隔
		//K：武将的 1 兵 的 防御.
		//M：尺兵数量影响系数，与兵数量成正比.
		//Q：武将技能属性加成后的值.
		float fightingForce = fHpMax * (fAtk / fInterval) / (1 - fDef / (300.0f + 1.2f * fDef))
			+ fSoldierHp * (fSoldierAtk / fSoldierInterval) / (1 - fSoldierDef / (300.0f + 1.2f * fSoldierDef)) * fSoldierNumModulus
			+ troopFightingForce;

		// In the sum above, the defence factor 1/(1 - D/(300 + 1.2D)) is 1 for defence 0, about
		// 1.83 for defence 300 (300/660 ≈ 0.4545), and nears 6 as defence grows.
		if (dotModulus)
		{
			fightingForce *= m_modulus;
		}

		return fightingForce;
	}

	/// <summary>
	/// 计算军团战斗力价值
	/// </summary>
	public float CalcFightingForce(IEnumerable<int> generals = null)
	{
		float fightingForce = 0.0f;

		// With no list, the heroes come from the summit slots of the player's current army; in
		// both branches an id of 0 or an unknown character is skipped.
		if (generals == null)
		{
			int[] heroIDArr = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID).GetHeroIDArryByType((int)(ArmyProperty.EM_HeroType.EM_Loc_Summit));
			foreach (var heroID in heroIDArr)
			{
				if (heroID == 0)
				{
					continue;
				}

				CCharactorBaseData charMainData = CCharactorMgr.Instance.GetChar(heroID);
				if (charMainData == null)
				{
					continue;
				}

				// dotModulus stays false so the modulus is applied once, to the whole total
				// including player skills.
				fightingForce += CalcGeneralFightingForce(charMainData);
			}
		}
		else
		{
			foreach (var heroID in generals)
			{
				if (heroID == 0)
				{
					continue;
				}

				var charData = CCharactorMgr.Instance.GetChar(heroID);
				if (charData == null)
				{
					continue;
				}

				fightingForce += CalcGeneralFightingForce(charData);
			}
		}

		// Each of the three player skill slots adds its table fightingForce for its skill id and
		// level, but only when the slot exists and is active.
		CTBLInfo.ST_PlayerSkill playerSkillAtb = null;
		//玩家主动技能战斗力加成 
		if (CPlayerSkillManager.Instance.m_pPlayerSkill1 != null
			&& CPlayerSkillManager.Instance.m_pPlayerSkill1.IsActive)
		{
			playerSkillAtb = CTBLInfo.Inst.GetPlayerSkill(
				CPlayerSkillManager.Instance.m_pPlayerSkill1.m_pSkillInfo.nSkillID,
				CPlayerSkillManager.Instance.m_pPlayerSkill1.m_pSkillInfo.nLevel);

			CTCheck.CHECK(null != playerSkillAtb);
			fightingForce += playerSkillAtb.fightingForce;
		}
		if (CPlayerSkillManager.Instance.m_pPlayerSkill2 != null
			&& CPlayerSkillManager.Instance.m_pPlayerSkill2.IsActive)
		{
			playerSkillAtb = CTBLInfo.Inst.GetPlayerSkill(
				CPlayerSkillManager.Instance.m_pPlayerSkill2.m_pSkillInfo.nSkillID,
				CPlayerSkillManager.Instance.m_pPlayerSkill2.m_pSkillInfo.nLevel);

			CTCheck.CHECK(null != playerSkillAtb);
			fightingForce += playerSkillAtb.fightingForce;
		}
		if (CPlayerSkillManager.Instance.m_pPlayerSkill3 != null
			&& CPlayerSkillManager.Instance.m_pPlayerSkill3.IsActive)
		{
			playerSkillAtb =
				CTBLInfo.Inst.GetPlayerSkill(
				CPlayerSkillManager.Instance.m_pPlayerSkill3.m_pSkillInfo.nSkillID,
				CPlayerSkillManager.Instance.m_pPlayerSkill3.m_pSkillInfo.nLevel);

			CTCheck.CHECK(null != playerSkillAtb);
			fightingForce += playerSkillAtb.fightingForce;
		}

		return fightingForce * m_modulus;
	}

	/// <summary>
	/// Any other count, such as 3, reaches CTCheck.CHECK(false) and returns 0, which removes the
	/// soldier term if execution continues.
	/// </summary>
	private float GetSoldierNumModulus(int soldierNum)
	{
		if (soldierNum == 2) return m_k1;
		if (soldierNum == 4) return m_k2;
		if (soldierNum == 6) return m_k3;
		if (soldierNum == 8) return m_k4;
		if (soldierNum == 10) return m_k5;

		CTCheck.CHECK(false);
		return 0.0f;
	}
}
