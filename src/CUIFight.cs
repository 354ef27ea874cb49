/*
 * Battle HUD showing both sides' HP, three player-skill slots with cooldowns, and the speed,
 * pause, auto-fight and HP-bar toggles. Init must run before each battle: it copies the skill
 * slots from CPlayerSkillManager and starts every slot's cooldown. The countdown itself waits
 * until the static bStartRefreshCD is turned on, which CUIFightLoading does. Each Update drains
 * cooldowns, redraws HP and, with auto-fight on, casts the highest-numbered ready slot at a target
 * it picks. A manual click only marks a slot in SkillReady; Used() consumes that mark, restarts
 * the slot's cooldown and returns the slot number.
 */
using UnityEngine;
using System;

public class CUIFight : MonoBehaviour
{
    public UIToggle m_autoFightBtn;
    public UIToggle m_pauseBtn;
    public UIButton m_speedUpBtn;
    public UIImageButton m_uiButtonHPBar;
    public UILabel m_nameP1;
    public UILabel m_nameP2;

    public UISlider m_progHpP1;
    public UISlider m_progHpP2;

    public UIButton m_uiButtonSkill1;
    public UIButton m_uiButtonSkill2;
    public UIButton m_uiButtonSkill3;

    public UISprite m_uiSpriteSkill1Icon;
    public UISprite m_uiSpriteSkill2Icon;
    public UISprite m_uiSpriteSkill3Icon;
    public UISprite m_uiSpriteSkill1CD;
    public UISprite m_uiSpriteSkill2CD;
    public UISprite m_uiSpriteSkill3CD;

    public UILabel m_uiLabelSkill1;
    public UILabel m_uiLabelSkill2;
    public UILabel m_uiLabelSkill3;

    public UISprite m_uiSprite1LockSign;
    public UISprite m_uiSprite2LockSign;
    public UISprite m_uiSprite3LockSign;

    public UISpriteAnimation m_uiSprite1Shining;
    public UISpriteAnimation m_uiSprite2Shining;
    public UISpriteAnimation m_uiSprite3Shining;

    public UISprite m_uiSpriteSkillSelect;

    /// <summary>
    /// Cached from CPlayerSkillManager in Init. A null slot is empty, and every readiness check
    /// below treats it as never castable.
    /// </summary>
    protected CPlayerSkillManager.ST_PlayerSkillData pSkillInfo1;
    protected CPlayerSkillManager.ST_PlayerSkillData pSkillInfo2;
    protected CPlayerSkillManager.ST_PlayerSkillData pSkillInfo3;
    
    /// <summary>
    /// Seconds left on each slot's cooldown. A slot is ready at zero or below, and
    /// RefreshSkillCDTime clamps the value to exactly 0 once it runs out.
    /// </summary>
    protected float fCurSkillCD1;
    protected float fCurSkillCD2;
    protected float fCurSkillCD3;

    /// <summary>
    /// Set once the ready flash has been started for a slot, so RefreshSkillCDTime starts it only
    /// once per cooldown; ActiveSkillCD clears it again.
    /// </summary>
    protected bool bShowShining1;
    protected bool bShowShining2;
    protected bool bShowShining3;

    /// <summary>
    /// Static so the loading screen can start the countdown without holding a reference to this
    /// HUD; Init turns it off again for each battle.
    /// </summary>
    public static bool bStartRefreshCD = false;

    /// <summary>
    /// Not set in this class. Update divides Now by Max every frame for the slider values, so a Max
    /// of zero gives a non-finite rate.
    /// </summary>
    public float MaxHp1P { get; set; }
    public float MaxHp2P { get; set; }
    public float NowHp1P { get; set; }
    public float NowHp2P { get; set; }

    /// <summary>
    /// Current speed multiplier, cycled by OnSpeedUp and pushed to BattleTest.
    /// </summary>
    public int Speed { get; set; }
    public bool IsPause { get; set; }
    public bool IsAutoSkill { get; set; }
    /// <summary>
    /// Slot number from 1 to 3 marked for casting, or 0 when none is marked.
    /// </summary>
    public int SkillReady { get; set; }
    /// <summary>
    /// Fed by the onPress events of the auto-fight, pause and speed buttons, so it is true while
    /// one of them is held down.
    /// </summary>
    public bool IsHovering { get; set; }
    /// <summary>
    /// Restarts the marked slot's cooldown through ActiveSkillCD, clears the mark, hides the
    /// selection frame and returns the slot that was marked. With nothing marked it returns 0, and
    /// ActiveSkillCD(0) does nothing.
    /// </summary>
    public int  Used()
    {
        int ready = SkillReady;
        ActiveSkillCD(SkillReady);
        SkillReady = 0;
        NGUITools.SetActive(m_uiSpriteSkillSelect.gameObject, false);
        return ready;
    }
    /// <summary>
    /// Reads whatever value the slider stored in the last Update, not the raw Now/Max fields.
    /// </summary>
    public float HPRateP1 { get { return m_progHpP1.value; } }
    public float HPRateP2 { get { return m_progHpP2.value; } }

    private BattleTest battle;

    // Use this for initialization
    void Start()
    {
        Speed = 1;

        UIEventListener.Get(m_autoFightBtn.gameObject).onClick += OnAutoFight;
        UIEventListener.Get(m_pauseBtn.gameObject).onClick += OnPause;
        UIEventListener.Get(m_speedUpBtn.gameObject).onClick += OnSpeedUp;
        // All three skill buttons share OnSkill, which tells them apart by comparing the sender
        // with each button's GameObject.
        UIEventListener.Get(m_uiButtonSkill1.gameObject).onClick += OnSkill;
        UIEventListener.Get(m_uiButtonSkill2.gameObject).onClick += OnSkill;
        UIEventListener.Get(m_uiButtonSkill3.gameObject).onClick += OnSkill;
        UIEventListener.Get(m_uiButtonHPBar.gameObject).onClick += OnHPBarShow;

        UIEventListener.Get(m_autoFightBtn.gameObject).onPress += OnHover;
        UIEventListener.Get(m_pauseBtn.gameObject).onPress += OnHover;
        UIEventListener.Get(m_speedUpBtn.gameObject).onPress += OnHover;

        Debug.Log("FightUI Start");
    }
    /// <summary>
    /// Resets the HUD for a new battle. Every slot is put into cooldown at once, so no skill is
    /// usable at the start, and the countdown stays frozen until bStartRefreshCD is turned on
    /// again.
    /// </summary>
    public void Init()
    {
        Speed = 1;
        IsAutoSkill = false;
        IsPause = false;
        SkillReady = 0;
        bStartRefreshCD = false;
        CEnemySkillMgr.Instance.bStartRefreshCD = false;

        m_autoFightBtn.value = false;
        m_pauseBtn.value = false;
        UILabel lblSpeedUp = m_speedUpBtn.GetComponentInChildren<UILabel>();
        lblSpeedUp.text = "x" + Speed;
        // Speed is 1 at this point, so the multiplier label ends up hidden.
        lblSpeedUp.enabled = Speed != 1;


        pSkillInfo1 = CPlayerSkillManager.Instance.m_pPlayerSkill1;
        pSkillInfo2 = CPlayerSkillManager.Instance.m_pPlayerSkill2;
        pSkillInfo3 = CPlayerSkillManager.Instance.m_pPlayerSkill3;

        // These calls must follow the three assignments above, because ActiveSkillCD reads the
        // cached slot data to load each full cooldown.
        ActiveSkillCD(1);
        ActiveSkillCD(2);
        ActiveSkillCD(3);

        SetSkillButton(m_uiSpriteSkill1Icon, m_uiLabelSkill1, pSkillInfo1);
        SetSkillButton(m_uiSpriteSkill2Icon, m_uiLabelSkill2, pSkillInfo2);
        SetSkillButton(m_uiSpriteSkill3Icon, m_uiLabelSkill3, pSkillInfo3);

        m_uiSprite1LockSign.spriteName = "SGPIC-jimou02";
        m_uiSprite2LockSign.spriteName = "SGPIC-jimou02";
        m_uiSprite3LockSign.spriteName = "SGPIC-jimou02";

        m_uiSprite1Shining.realMakePixelPerfect = false;
        m_uiSprite2Shining.realMakePixelPerfect = false;
        m_uiSprite3Shining.realMakePixelPerfect = false;

        NGUITools.SetActive(m_uiSpriteSkillSelect.gameObject, false);
    }

    private void SetSkillButton(UISprite btn, UILabel labelName, CPlayerSkillManager.ST_PlayerSkillData skill)
    {
        // An empty slot gets a fallback icon and a blank name instead of dereferencing the null
        // skill.
        btn.spriteName = skill == null ? "SGPIC-magic00" : skill.m_pSkillInfo.strIcon;
        labelName.text = skill == null ? string.Empty : skill.m_pSkillInfo.strName;
    }

    /// <summary>
    /// A click only marks or unmarks a slot; the cast itself goes through Used(). Clicking the
    /// already marked slot, or a slot with no skill, sets the mark to 0. A click on a slot still
    /// cooling down leaves t null, so SkillReady and the frame stay unchanged apart from the log
    /// line.
    /// </summary>
    private void OnSkill(GameObject go)
    {
        Transform t = null;
        if (m_uiButtonSkill1.gameObject == go && fCurSkillCD1 <= 0)
        {
            SkillReady = SkillReady != 1 && pSkillInfo1 != null ? 1 : 0;
            t = m_uiButtonSkill1.transform;
        }
        else if (m_uiButtonSkill2.gameObject == go && fCurSkillCD2 <= 0)
        {
            SkillReady = SkillReady != 2 && pSkillInfo2 != null ? 2 : 0;
            t = m_uiButtonSkill2.transform;
        }
        else if (m_uiButtonSkill3.gameObject == go && fCurSkillCD3 <= 0)
        {
            SkillReady = SkillReady != 3 && pSkillInfo3 != null ? 3 : 0;
            t = m_uiButtonSkill3.transform;
        }

        Debug.Log("SkillReady:" + SkillReady);
        if (t == null)
        {
            return;
        }

        if (SkillReady > 0)
        {
            NGUITools.SetActive(m_uiSpriteSkillSelect.gameObject, true);
            // The selection frame is placed by copying the clicked button's local position.
            m_uiSpriteSkillSelect.transform.localPosition = t.localPosition;
        }
        else
        {
            NGUITools.SetActive(m_uiSpriteSkillSelect.gameObject, false);
        }
    }

    /// <summary>
    /// Cycles Speed through 1 to nMaxSpeed. The cap is 1 up to player level 10 and 2 above it,
    /// unless the VIP table gives a nonzero nParam, which replaces the cap. With a cap of 2, Speed
    /// goes from 1 to 2; the next click makes 3, which exceeds the cap, and 3 - 2 gives 1 again.
    /// With a cap of 1, Speed always returns to 1.
    /// </summary>
    private void OnSpeedUp(GameObject go)
    {
        int nMaxSpeed;
        if (CPlayer.Instance.m_info.nLev <= 10)
        {
            nMaxSpeed = 1;
        }
        else
        {
            nMaxSpeed = 2;
        }

        CTBLInfo.ST_VipConfig pCongif = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_BattleSpeed);
        nMaxSpeed = pCongif.nParam == 0 ? nMaxSpeed : pCongif.nParam;

        if (++Speed > nMaxSpeed)
        {
            Speed -= nMaxSpeed;
        }

        BattleTest.Instance.Speed = Speed;

        UILabel lblSpeedUp = m_speedUpBtn.GetComponentInChildren<UILabel>();
        lblSpeedUp.text = "x" + Speed;
        // The label is shown only when Speed is not 1.
        lblSpeedUp.enabled = Speed != 1;
    }

    /// <summary>
    /// Toggles pause in both this HUD and BattleTest. A click with a non-null sender is ignored
    /// when no battle is running. Update passes null to force the unpause after a battle ends while
    /// paused.
    /// </summary>
    private void OnPause(GameObject go)
    {
        if (go != null)
        {
            if (BattleTest.isBattleIng == false)
                return;
        }
        CAudio.Instance.Pause();

        IsPause = !IsPause;
        BattleTest.Instance.IsPause = IsPause;

        Debug.Log("OnPause: " + IsPause);
    }

    private void OnAutoFight(GameObject go)
    {
        // This only flips the flag; Update does the auto-casting.
        IsAutoSkill = !IsAutoSkill;
        Debug.Log("OnAutoFight: " + IsAutoSkill);
    }

    private void OnHover(GameObject go, bool isOver)
    {
        IsHovering = isOver;
    }

    private void OnHPBarShow(GameObject go)
    {
        // Passes the inverse of BattleTest's current HP-bar state, so each click toggles the bars.
        BattleTest.ShowHPBar(!BattleTest.bShowHPBar);
    }

    private void Update()
    {
        // A battle that ends while paused is unpaused here, and the return skips the rest of this
        // frame.
        if (BattleTest.isBattleIng == false && IsPause == true)
        {
            OnPause(null);
            return;
        }

        // Reads the manager's slots directly. These match pSkillInfo1 to pSkillInfo3 only as long
        // as the manager's slots have not changed since Init.
        bool bHasSkill = CPlayerSkillManager.Instance.m_pPlayerSkill1 != null ||
            CPlayerSkillManager.Instance.m_pPlayerSkill2 != null ||
            CPlayerSkillManager.Instance.m_pPlayerSkill3 != null;


        if (bHasSkill == true)
        {
            RefreshSkillCDTime();
        }

        m_progHpP1.value = NowHp1P / MaxHp1P;
        m_progHpP2.value = NowHp2P / MaxHp2P;

        // The name labels display each side's current HP as text.
        m_nameP1.text = NowHp1P + "";
        m_nameP2.text = NowHp2P + "";

        // IsSkillInCD returns true for a filled slot whose cooldown has run out, so bSkillReady is
        // true when any slot can be cast.
        bool bSkillReady = IsSkillInCD(1) ||
            IsSkillInCD(2) ||
            IsSkillInCD(3);

        if (IsAutoSkill == true && bSkillReady == true)
        {
            if (bHasSkill == false)
            {
                return;
            }

            CTBLInfo.ST_PlayerSkill skill = null;

            int n = 0;
            bool bIsInCD1 = IsSkillInCD(1);
            bool bIsInCD2 = IsSkillInCD(2);
            bool bIsInCD3 = IsSkillInCD(3);
            // Slot 3 takes priority over 2, and 2 over 1; n remembers which slot is being cast.
            if (bIsInCD3)
            {
                skill = CPlayerSkillManager.Instance.m_pPlayerSkill3.m_pSkillInfo;
                n = 3;
            }
            else if (bIsInCD2)
            {
                skill = CPlayerSkillManager.Instance.m_pPlayerSkill2.m_pSkillInfo;
                n = 2;
            }
            else if (bIsInCD1)
            {
                skill = CPlayerSkillManager.Instance.m_pPlayerSkill1.m_pSkillInfo;
                n = 1;
            }

            if (skill != null)
            {
                // Enemy formations come from GetArmyGroup(false), and the player's from
                // GetArmyGroup(true).
                var lstEnemyForamtion = BattleTest.GetArmyGroup(false).GetAllFormation();
                var lstPlayerForamtion = BattleTest.GetArmyGroup(true).GetAllFormation();
                switch (skill.nType)
                {
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_DAMAGE:
                        {
                            //范围伤害，选择存活数目最多的敌方兵团
                            CFormation pTargetFormation = null;
                            // Keeps the enemy formation with the most living units and breaks ties
                            // by the lower HP rate. Example: alive counts 5, 7, 7 with HP rates
                            // 0.9, 0.8, 0.5 pick the third. Because the search starts from 0 and
                            // 1.0, a formation with no survivors is picked only if no formation
                            // has survivors and its HP rate is below 1.0.
                            int nTargetCount = 0;
                            float fHPRate = 1.0f;
                            for (int i = 0; i < lstEnemyForamtion.Count; ++i)
                            {
                                int nCur = lstEnemyForamtion[i].formation.GetAliveCount();
                                if (nCur > nTargetCount)
                                {
                                    nTargetCount = nCur;
                                    fHPRate = lstEnemyForamtion[i].formation.GetHPRate();
                                    pTargetFormation = lstEnemyForamtion[i].formation;
                                }
                                else if (nCur == nTargetCount)
                                {
                                    float fCurHP = lstEnemyForamtion[i].formation.GetHPRate();
                                    if (fCurHP < fHPRate)
                                    {
                                        fHPRate = fCurHP;
                                        pTargetFormation = lstEnemyForamtion[i].formation;
                                    }
                                }
                            }
                            if (pTargetFormation != null)
                            {
                                // Marking slot n just before Used() makes Used() return n and
                                // restart that slot's cooldown. A new CPlayerSkill component is
                                // added to BattleTest's parent object for every cast, and it
                                // receives the target's centre converted to screen space.
                                SkillReady = n;
                                var scrip = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                                Vector3 v = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(pTargetFormation));
                                scrip.Initialization(BattleTest.Instance.m_objParent, BattleTest.Instance.OnRangeSkill, BattleTest.Instance.OnDebuff, Used(), v);
                            }
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_SELF:
                        {
                            //治疗，选择存活最多且生命值最少的我方兵团
                            CFormation pTargetFormation = null;
                            int nTargetCount = 0;
                            float fHPRate = 1.0f;
                            for (int i = 0; i < lstPlayerForamtion.Count; ++i)
                            {
                                int nCur = lstPlayerForamtion[i].formation.GetAliveCount();
                                // Only formations for which HasDie() returns true are considered.
                                // Among them, the same most-alive, lowest-HP-rate rule as in the
                                // damage case applies.
                                if (lstPlayerForamtion[i].formation.HasDie() == false)
                                {
                                    continue;
                                }

                                if (nCur > nTargetCount)
                                {
                                    nTargetCount = nCur;
                                    fHPRate = lstPlayerForamtion[i].formation.GetHPRate();
                                    pTargetFormation = lstPlayerForamtion[i].formation;
                                }
                                else if (nCur == nTargetCount)
                                {
                                    float fCurHP = lstPlayerForamtion[i].formation.GetHPRate();
                                    if (fCurHP < fHPRate)
                                    {
                                        fHPRate = fCurHP;
                                        pTargetFormation = lstPlayerForamtion[i].formation;
                                    }
                                }
                            }
                            if (pTargetFormation != null)
                            {
                                SkillReady = n;
                                var scrip = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                                Vector3 v = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(pTargetFormation));
                                scrip.Initialization(BattleTest.Instance.m_objParent, BattleTest.Instance.OnRangeSkill, BattleTest.Instance.OnDebuff, Used(), v);
                            }
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_SHORT:
                        {
                            //召唤：随机选择一个敌方远程兵团作为目标
                            CFormation pTargetFormation = null;
                            // Collects the enemy formations whose character type
                            // CTBLInfo.IsLongRange accepts. With none, nothing is cast and the
                            // slot stays ready, so the same slot is tried again next frame and the
                            // lower slots are not reached.
                            CArmyGroup.ST_FormationNode[] ruantuan = System.Array.FindAll(lstEnemyForamtion.ToArray(), delegate (CArmyGroup.ST_FormationNode formation)
                            {
                                return CTBLInfo.IsLongRange(formation.formation.em_charType);
                            });
                            if (ruantuan.Length > 0)
                            {
                                // The int overload of Random.Range excludes the upper bound, so
                                // nIndex runs from 0 to Length - 1.
                                int nIndex = UnityEngine.Random.Range(0, ruantuan.Length);
                                pTargetFormation = ruantuan[nIndex].formation;
                            }

                            if (pTargetFormation != null)
                            {
                                SkillReady = n;
                                var scrip = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                                Vector3 v = Camera.main.WorldToScreenPoint(CFight.getFormationCenter(pTargetFormation));
                                scrip.Initialization(BattleTest.Instance.m_objParent, BattleTest.Instance.OnCall, BattleTest.Instance.OnDebuff, Used(), v);
                            }
                        }
                        break;
                    case CTBLInfo.EM_PlayerSkillType.EM_TYPE_REMOTE:
                        {
                            // Starts at the largest x so that any finite centroid replaces it; the
                            // loop keeps the enemy centroid with the smallest x. With no enemy
                            // formations, vPos keeps this starting value.
                            Vector3 vPos = Vector3.right * float.MaxValue;
                            //以最远端敌兵团中心点为基础，按施放距离偏移
                            foreach (var item in lstEnemyForamtion)
                            {
                                Vector3 vCurPos = item.formation.CalcCentroidPos();
                                if (vCurPos.x < vPos.x)
                                {
                                    vPos = vCurPos;
                                }
                            }

                            // The cast point moves 0.86 of the skill's use distance toward
                            // negative x and gets a random vertical jitter of up to 5% of that
                            // distance. For nUseDistance 10, x drops by 8.6 and y moves by between
                            // -0.5 and 0.5.
                            float fXOffsetRate = 0.86f;
                            float fYOffsetRate = UnityEngine.Random.Range(-0.05f, 0.05f);

                            vPos.x -= skill.nUseDistance * fXOffsetRate;
                            vPos.y += skill.nUseDistance * fYOffsetRate;

                            // Unlike the other branches, this one casts without any target check
                            // whenever slot n is ready.
                            SkillReady = n;
                            var scrip = BattleTest.Instance.m_objParent.AddComponent<CPlayerSkill>();
                            // Like the other branches, the world position is converted with
                            // WorldToScreenPoint.
                            scrip.Initialization(BattleTest.Instance.m_objParent, BattleTest.Instance.OnCall, BattleTest.Instance.OnDebuff, Used(), Camera.main.WorldToScreenPoint(vPos));
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void OnGUI()
    {

    }

    /// <summary>
    /// Drains each filled slot's cooldown by Time.deltaTime and sets its overlay fill to remaining
    /// over total. For example, 2.5 s left of a 10 s cooldown gives a fillAmount of 0.25. Nothing
    /// changes until bStartRefreshCD is set.
    /// </summary>
    private void RefreshSkillCDTime()
    {
        if (!bStartRefreshCD)
        {
            return;
        }

        if (pSkillInfo1 != null)
        {
            if (fCurSkillCD1 > 0)
            {
                fCurSkillCD1 -= Time.deltaTime;
                float fRate = fCurSkillCD1 / pSkillInfo1.m_pSkillInfo.fCDTime;
                m_uiSpriteSkill1CD.fillAmount = fRate;
            }
            else
            {
                // Clamping to 0 keeps a ready slot at exactly zero. The lock sign then switches
                // sprite, and the flash starts only once, guarded by bShowShining1; slots 2 and 3
                // below follow the same steps.
                fCurSkillCD1 = 0;
                m_uiSprite1LockSign.spriteName = "SGPIC-jimou01";

                if (!bShowShining1)
                {
                    SetSpriteShingState(1, true);
                }
            }
        }
        if (pSkillInfo2 != null)
        {
            if (fCurSkillCD2 > 0)
            {
                fCurSkillCD2 -= Time.deltaTime;
                float fRate = fCurSkillCD2 / pSkillInfo2.m_pSkillInfo.fCDTime;
                m_uiSpriteSkill2CD.fillAmount = fRate;
            }
            else
            {
                fCurSkillCD2 = 0;
                m_uiSprite2LockSign.spriteName = "SGPIC-jimou01";

                if (!bShowShining2)
                {
                    SetSpriteShingState(2, true);
                }
            }
        }
        if (pSkillInfo3 != null)
        {
            if (fCurSkillCD3 > 0)
            {
                fCurSkillCD3 -= Time.deltaTime;
                float fRate = fCurSkillCD3 / pSkillInfo3.m_pSkillInfo.fCDTime;
                m_uiSpriteSkill3CD.fillAmount = fRate;
            }
            else
            {
                fCurSkillCD3 = 0;
                m_uiSprite3LockSign.spriteName = "SGPIC-jimou01";

                if (!bShowShining3)
                {
                    SetSpriteShingState(3, true);
                }
            }
        }

        // Each flash is hidden once its animation has stopped. bShowShining stays true, so the
        // flash does not restart until ActiveSkillCD clears it.
        if (NGUITools.GetActive(m_uiSprite1Shining) && !m_uiSprite1Shining.isPlaying)
        {
            NGUITools.SetActive(m_uiSprite1Shining.gameObject, false);
        }
        if (NGUITools.GetActive(m_uiSprite2Shining) && !m_uiSprite2Shining.isPlaying)
        {
            NGUITools.SetActive(m_uiSprite2Shining.gameObject, false);
        }
        if (NGUITools.GetActive(m_uiSprite3Shining) && !m_uiSprite3Shining.isPlaying)
        {
            NGUITools.SetActive(m_uiSprite3Shining.gameObject, false);
        }
    }

    /// <summary>
    /// True when the slot holds a skill and its cooldown is at or below zero, meaning it can be
    /// cast; any index other than 1 to 3 gives false.
    /// </summary>
    public bool IsSkillInCD(int nIdx)
    {
        switch (nIdx)
        {
            case 1:
                return fCurSkillCD1 <= 0 && pSkillInfo1 != null;
            case 2:
                return fCurSkillCD2 <= 0 && pSkillInfo2 != null;
            case 3:
                return fCurSkillCD3 <= 0 && pSkillInfo3 != null;
        }

        return false;
    }

    /// <summary>
    /// Restarts a slot's full cooldown, shows its overlay at full fill, puts back the locked sprite
    /// and hides its flash. For an empty slot, only the sprite and the flash are reset and the
    /// countdown is left as it is. Indices outside 1 to 3 are ignored.
    /// </summary>
    private void ActiveSkillCD(int nIdx)
    {
        switch (nIdx)
        {
            case 1:
                if (pSkillInfo1 != null)
                {
                    fCurSkillCD1 = pSkillInfo1.m_pSkillInfo.fCDTime;
                    NGUITools.SetActive(m_uiSpriteSkill1CD.gameObject, true);
                    m_uiSpriteSkill1CD.fillAmount = 1;
            }
                m_uiSprite1LockSign.spriteName = "SGPIC-jimou02";

                SetSpriteShingState(1, false);

                break;
            case 2:
                if (pSkillInfo2 != null)
                {
                    fCurSkillCD2 = pSkillInfo2.m_pSkillInfo.fCDTime;
                    NGUITools.SetActive(m_uiSpriteSkill2CD.gameObject, true);
                    m_uiSpriteSkill2CD.fillAmount = 1;
                }
                m_uiSprite2LockSign.spriteName = "SGPIC-jimou02";
                SetSpriteShingState(2, false);

                break;
            case 3:
                if (pSkillInfo3 != null)
                {
                    fCurSkillCD3 = pSkillInfo3.m_pSkillInfo.fCDTime;
                    NGUITools.SetActive(m_uiSpriteSkill3CD.gameObject, true);
                    m_uiSpriteSkill3CD.fillAmount = 1;
                }
                m_uiSprite3LockSign.spriteName = "SGPIC-jimou02";
                SetSpriteShingState(3, false);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows or hides a slot's flash and records the state in bShowShining. Showing also calls
    /// Reset, so the animation plays from its first frame.
    /// </summary>
    private void SetSpriteShingState(int nIdx, bool bShow)
    {
        switch (nIdx)
        {
            case 1:
                NGUITools.SetActive(m_uiSprite1Shining.gameObject, bShow);
                bShowShining1 = bShow;
                if (bShow)
                {
                    m_uiSprite1Shining.Reset();
                }
                break;
            case 2:
                NGUITools.SetActive(m_uiSprite2Shining.gameObject, bShow);
                bShowShining2 = bShow;
                if (bShow)
                {
                    m_uiSprite2Shining.Reset();
                }
                break;
            case 3:
                NGUITools.SetActive(m_uiSprite3Shining.gameObject, bShow);
                bShowShining3 = bShow;
                if (bShow)
                {
                    m_uiSprite3Shining.Reset();
                }
                break;
            default:
                break;
        }
    }
}
