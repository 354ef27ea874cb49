/*
 * Runs one battle scene from setup to result report. OnSceneAwake opens the fight UI, and
 * OnSceneStart resets the battle flags, builds the red and blue army groups, registers their role
 * objects for draw ordering and preloads effects. Each OnSceneUpdate keeps the loading UI open
 * until loading completes, then starts both armies once and runs them every frame, releases player
 * skills on click, re-sorts sprite order and pushes army HP to the UI. Once State leaves DEFAULT,
 * WinLoseCallback sends the result message, and after a delay the win or lose UI opens. The armies
 * and battle flags are static so other code can reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// 战斗的主场景脚本。
/// </summary>
public class BattleTest : CSceneBase
{
    /// <summary>
    /// Passed to m_startTimeout in OnSceneStart; the battle start itself waits on
    /// m_bIsLoadingComplete, not on this timer.
    /// </summary>
    public int m_startDelayTime = 3000;

    public int m_formationCount = 4;
    public int Speed = 1;
    /// <summary>
    /// Started in OnSceneStart and cleared on the frame the battle begins.
    /// </summary>
    private CTimeOut m_startTimeout = new CTimeOut(0);
    /// <summary>
    /// Armed with 133 at battle start and re-armed with 133 each time it expires.
    /// </summary>
    private CGameTimeout m_angerTimeout = new CGameTimeout(0);

    private CRole m_BlueInfantry;
    private CRole m_RedInfantry;

    private UnityEngine.Camera camera;
    public CUIFightLoading m_pFightLoading;
    public CUIFight m_fightUI;
    public UILabel m_UILabel_Fps;

    /// <summary>
    /// Static so GetArmyGroup, IsExistsEnemy and ShowHPBar can reach them; replaced with new groups
    /// on every OnSceneStart and null before the first one.
    /// </summary>
    private static CArmyGroup m_blueArmy = null;
    private static CArmyGroup m_redArmy = null;
    public GameObject m_objParent;


	/// <summary>
	/// DEFAULT while the fight runs; either win value makes OnSceneUpdate end the fight and report
	/// the result.
	/// </summary>
	public enum FightState
	{
		DEFAULT,
		RED_WIN,
		BLUE_WIN,
	}

    CBattleBGMgr battleBackGroup;
    /// <summary>
    /// Applied to the background manager in OnSceneAwake.
    /// </summary>
    public static string lastBGName = "";

    /// <summary>
    /// Stays false until the first update after loading completes, so IsExistsEnemy reports no
    /// enemy during loading.
    /// </summary>
    private static bool s_isBattleStarted = false;

    public bool IsPause = false;
    public bool IsOver = false;

    /// <summary>
    /// Until this is true, OnSceneUpdate only keeps the loading UI open and returns early.
    /// </summary>
    public bool m_bIsLoadingComplete = false;
    public bool m_bCanShowComplete = false;
    public bool m_bDataRes = false;
    public FightState State;

    /// <summary>
    /// Role objects of both armies, added in OnSceneStart and emptied in OnSceneLeave;
    /// RefreshRolesLayer drops null or inactive entries each frame.
    /// </summary>
    public static List<GameObject> listAllRoles = new List<GameObject>();

    private static BattleTest _instance = null;

    public static BattleTest Instance { get { return _instance; } }

    /// <summary>
    /// Set false in OnSceneAwake and true in OnSceneLeave.
    /// </summary>
    public static bool isLeave = false;
    /// <summary>
    /// True from battle start until a result is decided; the enemy skill update runs only while it
    /// is true.
    /// </summary>
    public static bool isBattleIng = false;
    /// <summary>
    /// Set when the win or lose UI opens: true for RED_WIN, false otherwise.
    /// </summary>
    public static bool isWin = false;
    public static ITMsgProc.ENUM_BattleType emBattleType = ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE;
    public static int nPVPPlayerID = 0;
    public static int nPVPArmyID = 0;


    /// <summary>
    /// Maps the battle type to the army type used by CArmy.GetCharID. PVE, Activity, GuildRaid and
    /// any other type give 0, PVP and PVPGuild give 1, and Trials gives 6.
    /// </summary>
    public static int BattleType2ArmyType()
    {
        switch (emBattleType)
        {
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE://关卡
                return 0;
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP://竞技场
                    return 1;
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials://试炼
                    return 6;
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity://活动战斗
                    return 0;
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid://工会大战
                    return 0;
            case ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild://工会战
                    return 1;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Maps the current activity ID to an army type: Exp, Money and unknown activities give 0, and
    /// the four country fights give 2 to 5.
    /// </summary>
    private static int ActivBattleType2ArmyType()
    {
        switch ((CUIActivityDetail.ActivityType)CMNGlobalUpdate.BattleValueEx.CurrActivID)
        {
            case CUIActivityDetail.ActivityType.ACTIVITY_Exp:
            case CUIActivityDetail.ActivityType.ACTIVITY_Money:
                return 0;
            case CUIActivityDetail.ActivityType.ACTIVITY_CountryFight_Saber:
                return 2;
            case CUIActivityDetail.ActivityType.ACTIVITY_CountryFight_Rider:
                return 3;
            case CUIActivityDetail.ActivityType.ACTIVITY_CountryFight_Lancer:
                return 4;
            case CUIActivityDetail.ActivityType.ACTIVITY_CountryFight_Archar:
                return 5;
            default:
                return 0;
        }
    }

    public static bool bShowHPBar = true;

    /// <summary>
    /// Unit count per character type, kept by AddUnit and DelUnit and read by PlayScream and
    /// CheckScream.
    /// </summary>
    public Dictionary<CTBLInfo.EM_CharType, int> m_dicUnitNum = new Dictionary<CTBLInfo.EM_CharType, int>();
    public void ClearUnitNum()
    {
        // Keys are copied first because assigning through the dictionary while enumerating its
        // Keys invalidates the enumerator; types stay present with a count of 0.
        foreach (var key in new List<CTBLInfo.EM_CharType>(m_dicUnitNum.Keys))
        {
            m_dicUnitNum[key] = 0;
        }
    }
    /// <summary>
    /// An unseen type starts at 1, and later calls add one.
    /// </summary>
    public void AddUnit(CTBLInfo.EM_CharType type)
    {
        if (!m_dicUnitNum.ContainsKey(type))
        {
            m_dicUnitNum.Add(type, 1);
        }
        else
        {
            m_dicUnitNum[type]++;
        }
    }

    /// <summary>
    /// Unknown types are ignored and a count never drops below zero.
    /// </summary>
    public void DelUnit(CTBLInfo.EM_CharType type)
    {
        if (m_dicUnitNum.ContainsKey(type) && m_dicUnitNum[type] > 0)
        {
            m_dicUnitNum[type]--;
        }
    }

    public static bool IsBattleStart()
    {
        return s_isBattleStarted;
    }

    /// <summary>
    /// true returns the red group, false the blue one; either may be null before OnSceneStart.
    /// </summary>
    public static CArmyGroup GetArmyGroup(bool isRed)
    {
        if (isRed)
        {
            return m_redArmy;
        }
        return m_blueArmy;
    }

    public static CArmyGroup GetOppositeArmy(bool isRed)
    {
        return GetArmyGroup(!isRed);
    }

    /// <summary>
    /// False before the battle starts or when the opposite group is missing; otherwise the opposite
    /// group decides if a formation is still fighting.
    /// </summary>
    public static bool IsExistsEnemy(CFormation fmt)
    {
        if (!s_isBattleStarted)
        {
            return false;
        }
        CArmyGroup oppositeArmy = GetOppositeArmy(fmt.IsRed());
        if (oppositeArmy != null)
        {
            return oppositeArmy.IsExistsFightingFormation();
        }
        return false;
    }

    /// <summary>
    /// m_objParent must exist in the scene with a CBattleBGMgr below it. The fight UI opens through
    /// a callback, and m_fightUI, which OnSceneStart dereferences, is assigned only in
    /// OnUIComplete.
    /// </summary>
    public override void OnSceneAwake()
    {		
        m_objParent = GameObject.Find("ObjParent");
        if (battleBackGroup == null)
            battleBackGroup = m_objParent.GetComponentInChildren<CBattleBGMgr>();

        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFight, OnUIComplete, null);
        _instance = this;
        isLeave = false;
        battleBackGroup.SetBackGroup(lastBGName);
    }

    /// <summary>
    /// Stores and initialises the CUIFight component of the opened fight UI.
    /// </summary>
    void OnUIComplete(UnityEngine.Object obj, object data)
    {
        m_fightUI = (obj as GameObject).GetComponent<CUIFight>();
        m_fightUI.Init();
    }


    /// <summary>
    /// Stores the loading UI component and shows it.
    /// </summary>
    void OnLoadingUIComplete(UnityEngine.Object obj, object data)
    {
        m_pFightLoading = (obj as GameObject).GetComponent<CUIFightLoading>();
        m_pFightLoading.ShowUI();
    }

    /// <summary>
    /// Instance and static flags keep their values between battles, so every one is reset before
    /// the armies are built.
    /// </summary>
    public override void OnSceneStart()
    {
        CMNGlobalUpdate.pBattleCamera.orthographicSize = 3.8f;
        Speed = 1;
        IsOver = false;
        IsPause = false;
        bOpenResultUI = false;
        State = FightState.DEFAULT;
        isWin = false;
        m_bIsLoadingComplete = false;
        m_bCanShowComplete = false;
        m_bDataRes = false;

        bShowHPBar = true;
        s_isBattleStarted = false;
        CRoleManager.Instance.SetRoleObjParent(m_objParent);
        BulletPool.Instance.SetRoleObjParent(m_objParent);
        // Roles are cleaned before the new armies are created so old roles do not mix with the new
        // ones.
        CRoleManager.Instance.Cleanup();

        CSMOwnerMgr.Inst().Cleanup();

        m_startTimeout.Startup(m_startDelayTime);

        ClearUnitNum();
        m_redArmy = new CArmyGroup(true);
        m_redArmy.Init();
        m_blueArmy = new CArmyGroup(false);
        m_blueArmy.Init();
        // Red feeds the 1P HP bar and blue the 2P bar; current HP starts equal to the maximum.
        m_fightUI.MaxHp1P = m_redArmy.AllHp;
        m_fightUI.MaxHp2P = m_blueArmy.AllHp;
        m_fightUI.NowHp1P = m_redArmy.AllHp;
        m_fightUI.NowHp2P = m_blueArmy.AllHp;

        foreach (var formationNode in m_redArmy.GetAllFormation())
        {
            foreach (var role in formationNode.formation.GetAllRole())
            {
                listAllRoles.Add(role.ObjRole);
            }
        }

        foreach (var formationNode in m_blueArmy.GetAllFormation())
        {
            foreach (var role in formationNode.formation.GetAllRole())
            {
                listAllRoles.Add(role.ObjRole);
            }
        }
        // Both armies are queued for effect preload before ReadyLoad runs.
        CEffectManager.Instance.InitReadyLoad(m_blueArmy, 0.2f);
        CEffectManager.Instance.InitReadyLoad(m_redArmy, 0.2f);
        CEffectManager.Instance.InitBeastReadyLoad(8);
        CEffectManager.Instance.ReadyLoad();
        CSGMediaPlayer.Instance.PlayBGM(CSGMediaPlayer.Layer.BGM, CSGMediaPlayer.AudioID.BattleBGM, true);

        RefreshRolesLayer();
    }


    /// <summary>
    /// Called once at battle start; starts the scream sound of each character type with more than 3
    /// units. For example 4 Sabers start the Saber scream, 3 do not.
    /// </summary>
    private void PlayScream()
    {
        foreach (KeyValuePair<CTBLInfo.EM_CharType, int> item in m_dicUnitNum)
        {
            if (item.Value > 3)
            {
                switch (item.Key)
                {
                    case CTBLInfo.EM_CharType.EM_CharType_Saber:
                        CSGMediaPlayer.Instance.PlayScream(CSGMediaPlayer.Layer.ScreamBegin, CSGMediaPlayer.AudioID.Scream_Saber, 0, 3);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Rider:
                        CSGMediaPlayer.Instance.PlayScream(CSGMediaPlayer.Layer.Scream_Rider, CSGMediaPlayer.AudioID.Scream_Rider, 0, 3);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Lancer:
                        CSGMediaPlayer.Instance.PlayScream(CSGMediaPlayer.Layer.Scream_Lancer, CSGMediaPlayer.AudioID.Scream_Lancer, 0, 3);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Archar:
                        CSGMediaPlayer.Instance.PlayScream(CSGMediaPlayer.Layer.Scream_Archar, CSGMediaPlayer.AudioID.Scream_Archar, 0, 3);
                        break;
                    default:
                        break;
                }

            }
        }
    }

    /// <summary>
    /// Runs every frame and fades out, over 2f, the scream of each type with fewer than 3 units; a
    /// count of exactly 3 neither starts nor stops a scream.
    /// </summary>
    private void CheckScream()
    {
        foreach (KeyValuePair<CTBLInfo.EM_CharType, int> item in m_dicUnitNum)
        {
            if (item.Value < 3)
            {
                switch (item.Key)
                {
                    case CTBLInfo.EM_CharType.EM_CharType_Saber:
                        CSGMediaPlayer.Instance.StopScream(CSGMediaPlayer.Layer.ScreamBegin, 2f);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Rider:
                        CSGMediaPlayer.Instance.StopScream(CSGMediaPlayer.Layer.Scream_Rider, 2f);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Lancer:
                        CSGMediaPlayer.Instance.StopScream(CSGMediaPlayer.Layer.Scream_Lancer, 2f);
                        break;
                    case CTBLInfo.EM_CharType.EM_CharType_Archar:
                        CSGMediaPlayer.Instance.StopScream(CSGMediaPlayer.Layer.Scream_Archar, 2f);
                        break;
                    default:
                        break;
                }
            }
        }
    }



    public override void OnSceneUpdate()
    {
		if (!m_bIsLoadingComplete)
		{
			var loadUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLoading);
			// The loading UI is reopened on any frame it is missing or hidden.
			if (loadUI == null || !loadUI.GetVisiable())
			{
				CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLoading, OnLoadingUIComplete, null);
			}
			return;
		}

		// One-time start: both armies begin fighting, the camera gesture lock is released and the
		// screams start.
		if (!s_isBattleStarted)
		{
			m_startTimeout.Clear();
			s_isBattleStarted = true;	
			m_redArmy.StartBattle();
			m_blueArmy.StartBattle();
            m_angerTimeout.Startup(133);
            isBattleIng = true;
            GestureCamera.Lock = false;
            PlayScream();
		}

        if (m_angerTimeout.IsActive() && m_angerTimeout.IsTimeOut())
        {
            m_angerTimeout.Clear();
            m_angerTimeout.Startup(133);
        }

        // m_MouseDowned holds the previous frame's press, so this fires on the frame after a click
        // once the button-down flag is gone. If the ready skill passes IsSkillInCD and the pointer
        // is not over the UI, a new CPlayerSkill component is added with OnRangeSkill and OnDebuff
        // as its callbacks.
        if (m_MouseDowned && !Input.GetMouseButtonDown(0))
        { 
            if (m_fightUI.IsSkillInCD(m_fightUI.SkillReady) && !m_fightUI.IsHovering)
            {
                int skill = m_fightUI.Used();
                CPlayerSkill pPlayerSkill = m_objParent.AddComponent<CPlayerSkill>();
                pPlayerSkill.Initialization(m_objParent, OnRangeSkill, OnDebuff, skill, Input.mousePosition);
            }
        }
        m_MouseDowned = Input.GetMouseButtonDown(0);

        m_redArmy.Run();
        m_blueArmy.Run();
        // The enemy's lord skills, installed by OnTMsgBattleAsk, run beside the armies while the fight runs.
        if (isBattleIng)
        {
            CEnemySkillMgr.Instance.Update();
        }

        // Delayed messages are delivered after both armies have run for this frame.
        CSMMsgRoute.Inst().DeliverDelayedMessages();
        CMoveSimMgr.Inst().Update();

        CheckScream();

        RefreshRolesLayer();
		m_fightUI.NowHp1P = m_redArmy.AllHp;
		m_fightUI.NowHp2P = m_blueArmy.AllHp;
        // Pause sets the time scale to 0. Fixed step scales with it, so at Speed 2 it becomes 0.04
        // and the physics steps per real second stay the same.
        Time.timeScale = IsPause ? 0 : Speed;
        Time.fixedDeltaTime = 0.02F * Time.timeScale;

        // The first frame with a decided State sends the result once; IsOver keeps later frames
        // out of this branch.
        if (State != FightState.DEFAULT && !IsOver)
        {
            isBattleIng = false;
            IsOver = true;
            WinLoseCallback();
        }
        else if (State != FightState.DEFAULT && IsOver && !bOpenResultUI)
        {
            // Counts down the 2 seconds set in WinLoseCallback in scaled time, so a pause holds
            // the result UI back.
            fDelayOpenResultUITime -= Time.deltaTime;
            if (fDelayOpenResultUITime <= 0.0f)
            {
                bOpenResultUI = true;

                if(State == FightState.RED_WIN)
                {
                    
                    isWin = true;
                    CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.BattleWin);
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFightWin, WinLoseAnimationCallback, null);
                }
                else
                {
                    isWin = false;
                    CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.BattleLose);
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLose, WinLoseAnimationCallback, null);
                }
            }
            // Heroes flagged for zoom are scaled each frame of the wait, up to and including the
            // frame the result UI opens.
            foreach (var formationNode in m_redArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role => { if (role.bHero && role.Zoom) { CFight.ZoomHero(role, 0.667f);}});
            }
            foreach (var formationNode in m_blueArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role => { if (role.bHero && role.Zoom) { CFight.ZoomHero(role, 0.667f); } });
            }
        }


        // Opens the result panel once, with the message stored by PlayWinLose; clearing the flag
        // keeps it from reopening.
        if (m_bCanShowComplete && m_bDataRes)
        {
            m_bCanShowComplete = false;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIWinLose, WinLoseCallback, this.pResultMsg);
        }
    }

    /// <summary>
    /// Locks camera gestures and replays the result UI's scale tween over 0.3 seconds.
    /// </summary>
    void WinLoseAnimationCallback(UnityEngine.Object obj, object data)
    {
        GestureCamera.Lock = true;
        var comp = (obj as GameObject).GetComponentInChildren<TweenScale>();
        comp.ResetToBeginning();
        comp.duration = 0.3f;
        comp.Toggle();
    }

    /// <summary>
    /// Builds and sends MsgFightWinReq for the decided State. Speed goes back to 1 so the 2-second
    /// result delay runs in real time.
    /// </summary>
    public void WinLoseCallback()
    {
        Speed = 1;
        fDelayOpenResultUITime = 2f;
        CSGMediaPlayer.Instance.StopAll(fDelayOpenResultUITime);

        // Stars from the 1P HP rate: below 0 gives 0, below 0.3 gives 1, below 0.5 gives 2,
        // otherwise 3. A rate of 0.42 gives 2 stars.
        int star = m_fightUI.HPRateP1 < 0f ? 0 : m_fightUI.HPRateP1 < 0.3f ? 1 : m_fightUI.HPRateP1 < 0.5f ? 2 : 3;
        bool needWin = false;
        // Res is 1 only for RED_WIN, the player side's win.
        int resu = State == FightState.RED_WIN ? 1 : 0;
        CTMsg msg = new CTMsg("MsgFightWinReq");
        msg.SetInt("type", (int)emBattleType);
        if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE)
        {
            ProjectAnalytics.MissionEnd(CMNGlobalUpdate.BattleValueEx.CurrLevel, State == FightState.RED_WIN);
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE);
            msg.SetInt("fId", CMNGlobalUpdate.BattleValueEx.CurrLevel);
            msg.SetString("chkVal", "");
            msg.SetInt("star", star);
            msg.SetInt("Res", resu);
            Debug.LogWarning("Star " + star + "Res " + resu);
        }
        else if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP)
        {
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP);
            msg.SetInt("PVPPlayerID", nPVPPlayerID);
            msg.SetInt("PVPArmyID", nPVPArmyID);
            msg.SetInt("Res", resu);
        }
        else if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials)
        {
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials);
            msg.SetInt("Res", resu);
            if (resu == 1 && CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.trialsFloor) == 1)
            {
            }
            needWin = true;
        }
        else if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid)
        {
            msg.SetInt("fId", CMNGlobalUpdate.BattleValueEx.CurrGuildRaid);
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid);
            msg.SetInt("Res", resu);
            needWin = true;
        }
        else if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild)
        {
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild);
            msg.SetInt("Res", resu);
        }
        else if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity)
        {
            msg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity);
            msg.SetInt("fId",CMNGlobalUpdate.BattleValueEx.CurrActivFightID);
            msg.SetInt("star", star);
            msg.SetInt("Res", resu);
        }
        // Only Trials and GuildRaid send per-formation survivor data; every other type sends zero
        // counts.
        if (needWin)
        {
            CArmy playerArmyData = null;
            playerArmyData = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
            if (playerArmyData != null)
            {
                int index = 0;
                // Walks 20 slots of the player's army and reports each filled slot's red
                // formation, found by its character ID. Index stays compact while Pos keeps the
                // slot number.
                for (int i = 0; i < 20; i++)
                {
                    int monsterID = playerArmyData.GetCharID(i, BattleType2ArmyType());
                    if (monsterID != 0)
                    {
                        CFormation formation = m_redArmy.GetFormation(monsterID);
                        // Alive count includes a living hero, so one is subtracted: 5 alive with
                        // the hero standing reports 4 soldiers. With the hero dead and 3 alive, it
                        // reports 3 soldiers and HP 0.
                        int soldierNum = formation.GetAliveCount();
                        int heroHP = (int)formation.GetHero().HP;
                        if (formation.GetHero().IsDead())
                        {
                            heroHP = 0;
                        }
                        else
                        {
                            soldierNum--;
                        }
                        msg.SetInt("redDeads[" + index + "].Pos", i);
                        msg.SetInt("redDeads[" + index + "].MonsterID", monsterID);
                        // 如果英雄死亡，那么血量应该为0
                        msg.SetInt("redDeads[" + index + "].MonsterHP", heroHP);
                        msg.SetInt("redDeads[" + index + "].SoldierNum", soldierNum);
                        index++;
                    }
                }
                msg.SetInt("redCount", index);
            }

            // Starts at 1 and, unlike the static isWin, lives only in this method.
            int isWin = 1;
            playerArmyData = null;
            playerArmyData = CArmyMgr.Instance.GetArmy(CTMsgProc.ArmyID);
            if (playerArmyData != null)
            {
                int index = 0;
                // In a trial, only an enemy general still standing clears isWin, so a trial is lost
                // only while an enemy general stands.
                for (int i = 0; i < 20; i++)
                {
                    // Slot i maps to a 5-column grid: slot 13 is column 3, row 2.
                    int col = i % 5;
                    int row = i / 5;
                    CFormation formation = m_blueArmy.GetFormationByIndx(col, row);
                    if (formation != null)
                    {
                        int soldierNum = formation.GetAliveCount();
                        int heroHP = (int)formation.GetHero().HP;
                        if (formation.GetHero().IsDead())
                        {
                            heroHP = 0;
                        }
                        else
                        {
                            soldierNum--;
                        }
                        if (emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials)
                        {
                            if (isWin == 1 && !formation.GetHero().IsDead())
                            {
                                isWin = 0;
                            }
                        }
                        else
                        {
                            // Outside trials, any blue formation found clears isWin.
                            isWin = 0;
                        }

                        Debug.Log("blueDeads[" + i + "].MonsterID = " + formation.GetHero().m_nID + " MonsterHp " + heroHP);
                        msg.SetInt("blueDeads[" + index + "].Pos", i);
                        msg.SetInt("blueDeads[" + index + "].MonsterID", formation.GetHero().m_nID);
                        // 如果英雄死亡，那么血量应该为0
                        msg.SetInt("blueDeads[" + index + "].MonsterHP", heroHP);
                        msg.SetInt("blueDeads[" + index + "].SoldierNum", soldierNum);
                        index++;
                    }
                }
                Debug.LogWarning(emBattleType + "  " + resu + "   " + isWin);
                // When isWin survives, State is forced to RED_WIN and Res is rewritten to 1. A
                // trial where every enemy general has fallen is therefore sent as a win.
                if (isWin != 0)
                {
                    State = FightState.RED_WIN;
                    msg.SetInt("Res", isWin);
                }
  
                msg.SetInt("blueCount", index);
            }
        }
        else
        {
            msg.SetInt("redCount", 0);
            msg.SetInt("blueCount", 0);
        }
        // Dead hero lists of both armies are cleared after the result is sent.
        CTMsgProc.Instance.SendTMsg(msg);
        m_redArmy.m_listDeadHeros.Clear();
        m_blueArmy.m_listDeadHeros.Clear();
    }


    CTMsg pResultMsg;
    /// <summary>
    /// Keeps the server's result message for the result panel opened from OnSceneUpdate.
    /// </summary>
    public void PlayWinLose(CTMsg msg)
    {
        bool isWin = State == FightState.RED_WIN;
        pResultMsg  = msg;
    }
    public void OnWinLose()
    {
    }

    /// <summary>
    /// UI callback overload: passes the stored result message to the CUIWinLose panel.
    /// </summary>
    void WinLoseCallback(UnityEngine.Object obj, object data)
    {
        CUIWinLose comp = (obj as GameObject).GetComponent<CUIWinLose>();
        comp.OnData(data);
    }

    /// <summary>
    /// Restores the camera to size 6 at the origin and sets time scale back to 1, since a pause may
    /// have left it at 0. It then clears roles, effects and battle flags and hides the fight UI.
    /// </summary>
    public override void OnSceneLeave()
    {
        CMNGlobalUpdate.pBattleCamera.orthographicSize = 6f;
        CMNGlobalUpdate.pBattleCamera.transform.position = Vector3.zero;
        Time.timeScale = 1f;
        CMoveSimMgr.Inst().CleanUp();
        CRoleManager.Instance.Cleanup();
        CEffectManager.Instance.Clear();
        listAllRoles.Clear();
        CSGMediaPlayer.Instance.Stop(CSGMediaPlayer.Layer.BGM);
        isLeave = true;
        s_isBattleStarted = false;

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFight, false, true);
    }

    /// <summary>
    /// Assigns draw order to roles by height. The removal loop advances i only when nothing was
    /// removed, so adjacent dead entries are all dropped.
    /// </summary>
    void RefreshRolesLayer(int nLerp = 1)
    {
        //update list
        for (int i = 0; i < listAllRoles.Count;)
        {
            if (listAllRoles[i] == null || !listAllRoles[i].activeSelf)
                listAllRoles.RemoveAt(i);
            else
                ++i;
        }
        listAllRoles.Sort(SortRoleByPosY);

        // Order starts at -9999 and rises by one every nLerp roles: with nLerp 2 three roles get
        // -9999, -9999 and -9998.
        int nTempLerp = 0;
        int nCurNewOrder = -9999;
        Action<GameObject> OnSetRoleOrder = new Action<GameObject>((role) =>
        {
            bool isEffect = role.tag.Equals("AEEffect");
            SpriteAtlas sa_boss = role.GetComponent<SpriteAtlas>();
            if (sa_boss == null)
                return;
            // Effects tagged AEEffect take their parent's order plus 2 and do not advance the
            // counter; objects without a SpriteAtlas are skipped.
            if (isEffect)
            {
                SpriteAtlas sa_parent = role.transform.parent.GetComponent<SpriteAtlas>();
                sa_boss.Order = sa_parent.Order+ 2;
                return;
            }

            sa_boss.Order = nCurNewOrder;
            if(++nTempLerp >= nLerp)
            {
                nTempLerp = 0;
                nCurNewOrder += 1;
            }
        });

        for (int i = 0; i < listAllRoles.Count; ++i)
        {
            OnSetRoleOrder(listAllRoles[i]);
        }

    }

    int SortRoleByPosY(GameObject lhs, GameObject rhs)
    {
        // Comparing rhs to lhs sorts by descending y, so higher roles come first and get the lower
        // orders.
        return Comparer<float>.Default.Compare(rhs.transform.position.y, lhs.transform.position.y);
    }

    /// <summary>
    /// Previous frame's GetMouseButtonDown(0), read by the skill release check.
    /// </summary>
    bool m_MouseDowned;

    /// <summary>
    /// Set to 2 by WinLoseCallback and counted down before the win or lose UI opens.
    /// </summary>
    float fDelayOpenResultUITime;
    bool bOpenResultUI = false;

    /// <summary>
    /// A self skill hits red roles and any other hits blue roles, when the role's local position
    /// falls inside the skill area.
    /// </summary>
    public void OnRangeSkill(CPlayerSkill skill)
    {
        if (skill.m_bIsSelf == true)
        {
            foreach (var formationNode in m_redArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role =>
                {
                    if (skill.IsInSkill(role.ObjRole.gameObject.transform.localPosition))
                    {
                        role.BeSkillAttacked(skill.m_pSkillData, skill.m_nDamage);
                    }
                });
            }
        }
        else
        {
            foreach (var formationNode in m_blueArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role =>
                {
                    if (skill.IsInSkill(role.ObjRole.gameObject.transform.localPosition))
                    {
                        role.BeSkillAttacked(skill.m_pSkillData, skill.m_nDamage);
                    }
                });
            }
        }
    }
    public void OnCall(CPlayerSkill skill)
    {
    }

    /// <summary>
    /// Same side selection and area test as OnRangeSkill, applying the skill's debuff instead of
    /// damage.
    /// </summary>
    public void OnDebuff(CPlayerSkill skill)
    {
        if (skill.m_bIsSelf == true)
        {
            foreach (var formationNode in m_redArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role =>
                {
                    if (skill.IsInSkill(role.ObjRole.gameObject.transform.localPosition))
                    {
                        role.BeSkillDebuffed(skill.m_pSkillData);
                    }
                });
            }
        }
        else
        {
            foreach (var formationNode in m_blueArmy.GetAllFormation())
            {
                formationNode.formation.Roles.ForEach(role =>
                {
                    if (skill.IsInSkill(role.ObjRole.gameObject.transform.localPosition))
                    {
                        role.BeSkillDebuffed(skill.m_pSkillData);
                    }
                });
            }
        }
    }


    /// <summary>
    /// Stores the flag for later roles and toggles the bars of every existing role; both army
    /// groups must already be built.
    /// </summary>
    public static void ShowHPBar(bool bShow)
    {
        bShowHPBar = bShow;
        foreach (var formationNode in m_redArmy.GetAllFormation())
        {
            formationNode.formation.Roles.ForEach(role => { NGUITools.SetActive(role.objHPBar.gameObject, bShow); });
        }
        foreach (var formationNode in m_blueArmy.GetAllFormation())
        {
            formationNode.formation.Roles.ForEach(role => { NGUITools.SetActive(role.objHPBar.gameObject, bShow); });
        }
    }


    /// <summary>
    /// The red infantry attacks once the blue one is within its attack distance and otherwise moves
    /// toward it; nothing happens once blue HP reaches 0.
    /// </summary>
    void EasyLogic()
    {
        if (m_BlueInfantry.HP > 0)
        {
            var d = (m_RedInfantry.ObjRole.transform.position - m_BlueInfantry.ObjRole.transform.position).magnitude;
            if (d <= m_RedInfantry.AtkDistance)
            {
                m_RedInfantry.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Attack;
            }
            else
            {
                m_RedInfantry.MoveTo(m_BlueInfantry.ObjRole.transform.position, null);
            }
        }
    }


    private void OnGUI()
    {

    }

}
