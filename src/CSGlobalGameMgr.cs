/*
 * Scene lifecycle classes for the home screen, the login screen and battles, each overriding the
 * CSceneBase hooks (awake, preload, start, per-frame update, late update, leave) that the scene
 * framework calls. CSGHome reads the static BattleTest results during preload to decide which
 * screens to reopen after a battle, then fires help triggers. Its start and leave hooks pair up
 * background music, the fighting-force listener and the platform toolbar. LoginTest tears down the
 * login NGUI hierarchy and unloads its textures when the scene is left. BattleScene keeps both
 * armies and a started flag in static fields so other battle code can query them, holds the armies
 * idle until a start delay expires, then runs them every frame.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主页
/// </summary>
public class CSGHome : CSceneBase
{
    //构造
    public CSGHome() { }

    /// <summary>
    /// OnSceneAwake
    /// </summary>
    public override void OnSceneAwake()
    {
        UnityEngine.Debug.Log("OnSceneAwake");
        base.OnSceneAwake();
    }

    /// <summary>
    /// OnScenePrefLoad
    /// </summary>
    public override void OnScenePrefLoad()
    {
        // Home is opened first because the lookups further down, such as the chapter control
        // lookup, go through the home UI.
        UnityEngine.Debug.Log("OnScenePrefLoad");
        //OpenUI
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);

        // isLeave marks a return from battle; without it preload goes straight to the help checks.
        // A loss is tested before battle type, so a lost battle of any type leads to the failure
        // screen.
        if (BattleTest.isLeave)
        {
            if (!BattleTest.isWin)      //失败
            {
                // Clearing the item source id here also makes the help block below skip its item
                // source branch after a loss.
                CMNGlobalUpdate.BattleValueEx.CurrItemSrcID = -1;
                CUIChapterControl chapterNew = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome).GetObj().GetComponent<CUIChapterControl>();
                if (chapterNew != null)
                {
                    // The chapter control is sent home only when it reports a selection.
                    if (chapterNew.BeSelect())
                        chapterNew.OnGoHome();
                }

                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_FailureUpgrade);
            }
            else if (BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE)         //胜利
            {
                // -1 means no item source id is stored. In that case the chapter view is reopened,
                // and UpdateLevelStaus refreshes its level states once it loads. Otherwise the
                // item source screen is reopened and initialised with the stored id.
                if (CMNGlobalUpdate.BattleValueEx.CurrItemSrcID == -1)
                {
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, new XTLoadTask.OnComplate(UpdateLevelStaus));
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.GetStar, null);
                }else
                {
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
                    if (ui != null)
                    {
                        ui.GetObj().GetComponent<CUIItemSrc>().Init(CMNGlobalUpdate.BattleValueEx.CurrItemSrcID);
                    }
                }
            }else if(BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVP);
            }else if(BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild);
            }else if(BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuTrials);
            }else if(BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_Activity)
            {
				CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivitiy);
			}
			else if (BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid)
			{
				// A guild raid reopens two screens, Alliance first and then GuildHG.
				CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
				CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG);
			}
        }
        //Help
        if (CHelpMgr.Instance.DoCheckLevelOrStars())
        {
            // The help triggers fire only when DoCheckLevelOrStars passes. EnterWorld, LevelUp and
            // ChapterStar fire in that order on every path except a PVE return. There they fire
            // only if the home UI exists and no chapter is selected; a selected chapter is sent
            // home instead.
            if (BattleTest.isLeave)
            {
                if (BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE)
                {
                    //理论上不可能为空
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
                    if (ui != null)
                    {
                        // After a PVE win with a stored id, the item source screen that was opened
                        // and initialised above is opened and initialised again here.
                        if (CMNGlobalUpdate.BattleValueEx.CurrItemSrcID != -1 )
                        {
                            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
                            CUIBase itemSrcUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
                            if (itemSrcUI != null)
                            {
                                itemSrcUI.GetObj().GetComponent<CUIItemSrc>().Init(CMNGlobalUpdate.BattleValueEx.CurrItemSrcID);
                            }
                        }

                        CUIChapterControl chapterNew = ui.GetObj().GetComponent<CUIChapterControl>();
                        if (chapterNew.BeSelect())
                        {
                            chapterNew.OnGoHome();
                        }
                        else
                        {
                            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null);
                            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
                            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null);
                        }
                    }
                }
                else if (BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVP)
                {
                    // The PVP screen reopened above is hidden before the help triggers fire; the
                    // guild PVP branch does the same for its own screen.
                    CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVP, false);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null);
                }
                else if (BattleTest.emBattleType == ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVPGuild)
                {
                    CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild, false);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null);
                }                 
                else
                {
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
                    CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null);
                }
            }else
            {
                CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null);
                CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null);
                CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null);
            }
           
        }

        // Reached on every path, since no branch above returns early.
        SetPrefLoadComplelte();
    }

    /// <summary>
    /// Load-complete callback handed to EnforceOpenUI for the chapter view. obj is expected to be a
    /// GameObject carrying CUIChapterNew, and data is not used.
    /// </summary>
    private void UpdateLevelStaus(UnityEngine.Object obj, object data)
    {
        UnityEngine.GameObject go = obj as UnityEngine.GameObject;
        CUIChapterNew chapter = go.GetComponent<CUIChapterNew>();
        chapter.CheckLevelStaus();
    }

    /// <summary>
    /// OnSceneStart
    /// </summary>
    public override void OnSceneStart()
    {
        // Music, the OnValueChg listener on CFightingForce and the platform toolbar are set up
        // here and undone in OnSceneLeave.
        CSGMediaPlayer.Instance.PlayBGM(CSGMediaPlayer.Layer.BGM, CSGMediaPlayer.AudioID.HomeBGM);
        CFightingForce.GetInstance().Init();
        CFightingForce.GetInstance().AddCare(CUIFightingForce.OnValueChg);            
        PlatformSdk.ShowToolBar(anysdk.AnySDKToolBarPlaceEnum.kToolBarTopLeft);
        base.OnSceneStart();
    }

    /// <summary>
    /// OnSceneUpdate
    /// </summary>
    public override void OnSceneUpdate()
    {
        base.OnSceneUpdate();
        // The help manager and the fighting force are pumped every frame, after the base update.
        CHelpMgr.Instance.Updata();
        CFightingForce.GetInstance().Update();
    }

    /// <summary>
    /// OnSceneLateUpdate
    /// </summary>
    public override void OnSceneLateUpdate()
    {
        base.OnSceneLateUpdate();
    }

    /// <summary>
    /// OnSceneLeave
    /// </summary>
    public override void OnSceneLeave()
    {
        // Leaving closes the whole Move layer and hides MenuWar and Home, passing true as the
        // third argument. Music is stopped and the listener removed after that.
        CUIManager.Instance.CloseLayer(CUIManager.UILayer.UILayer_Move);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuWar, false, true);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIHome, false, true);
        CSGMediaPlayer.Instance.Stop(CSGMediaPlayer.Layer.BGM);
        CFightingForce.GetInstance().LeaveCare(CUIFightingForce.OnValueChg);
        CFightingForce.GetInstance().Active(false);
        PlatformSdk.HideToolBar();
        base.OnSceneLeave();
        
    }
}

public class LoginTest : CSceneBase
{
    /// <summary>
    /// Root of the login NGUI hierarchy, found by name at start. OnSceneLeave tears it down only if
    /// it was found.
    /// </summary>
    GameObject loginUI;

    public override void OnSceneStart()
    {
        loginUI = GameObject.Find("UIistar");
        // UIADTip is optional and is activated only when found.
        GameObject uiADTip = GameObject.Find("UIADTip");
        if (uiADTip != null)
        {
            uiADTip.SetActive(true);
        }
    }

    /// <summary>
    /// Dismantles an NGUI hierarchy in a fixed order. It destroys colliders, gathers each distinct
    /// texture used by UITexture widgets and sprite atlases, and clears widget references to
    /// textures, fonts, shaders, materials and atlases. It then destroys panels, unloads the
    /// gathered textures, and finally destroys the root components and the root itself.
    /// </summary>
    private static void DestroyNGUI(GameObject root)
    {
        UnityEngine.Debug.LogWarning("DestroyNGUI");

        // Textures are keyed by native texture id, so a texture shared by several widgets is
        // gathered once; for example, ten sprites on one atlas add a single entry. pathList keeps
        // the ids for the unload loop.
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        List<int> pathList = new List<int>();
        //Destroy Collider
        Collider[] colliderAry = root.GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliderAry.Length; i++)
        {
            GameObject.Destroy(colliderAry[i]);
        }
        //UITexture
        UITexture[] uiTextureAry = root.GetComponentsInChildren<UITexture>(true);
        for (int i = 0; i < uiTextureAry.Length; i++)
        {
            if (uiTextureAry[i].mainTexture != null && !textures.ContainsKey(uiTextureAry[i].mainTexture.GetNativeTextureID()))
            {
                pathList.Add(uiTextureAry[i].mainTexture.GetNativeTextureID());
                textures.Add(uiTextureAry[i].mainTexture.GetNativeTextureID(), uiTextureAry[i].mainTexture);
            }
            // References are cleared even when the texture was already gathered, so no widget
            // keeps pointing at an asset that is about to be unloaded.
            uiTextureAry[i].mainTexture = null;
            uiTextureAry[i].shader = null;
            uiTextureAry[i].material = null;
        }
        //UILabel
        UILabel[] uiLabelAry = root.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < uiLabelAry.Length; i++)
        {
            uiLabelAry[i].bitmapFont = null;
            uiLabelAry[i].trueTypeFont = null;
        }
        //UISprite
        UISprite[] uiSpriteAry = root.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < uiSpriteAry.Length; i++)
        {
            if (uiSpriteAry[i].atlas.spriteMaterial.mainTexture != null && 
                !textures.ContainsKey(uiSpriteAry[i].atlas.spriteMaterial.mainTexture.GetNativeTextureID()))
            {
                pathList.Add(uiSpriteAry[i].atlas.spriteMaterial.mainTexture.GetNativeTextureID());
                textures.Add(uiSpriteAry[i].atlas.spriteMaterial.mainTexture.GetNativeTextureID(), uiSpriteAry[i].atlas.spriteMaterial.mainTexture);
            }
            uiSpriteAry[i].atlas = null;
        }
        //UIPanel
        UIPanel[] uiPanleAry = root.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in uiPanleAry)
        {
            // GameObject.Destroy is deferred to the end of the frame, so these panels and the root
            // still exist while the textures below are unloaded.
            GameObject.Destroy(panel.gameObject);
        }
        //UnloadTexture
        foreach (int texture in pathList)
        {
            // Each gathered texture is unloaded once; both collections are emptied afterwards.
            Resources.UnloadAsset(textures[texture]);
            textures[texture] = null;
        }
        pathList.Clear();
        textures.Clear();

        GameObject.Destroy(root.GetComponent<UIRoot>());
        GameObject.Destroy(root.GetComponent<UILayerContral>());
        GameObject.Destroy(root);
        
    }

    public override void OnSceneUpdate()
    {
    }

    public override void OnSceneLeave()
    {
        if (loginUI != null)
        {
            UnityEngine.Debug.LogWarning("OnSceneLeave");
            DestroyNGUI(loginUI);
            // After the explicit unloads, UnloadUnusedAssets sweeps whatever else is no longer
            // referenced.
            Resources.UnloadUnusedAssets();
        }
    }
}

/// <summary>
/// 战斗场景
/// </summary>
public class BattleScene : CSceneBase
{
    #region Logic Life
    public BattleScene() { }
    /// <summary>
    /// BattleSceneAwake
    /// </summary>
    public override void OnSceneAwake()
    {
        base.OnSceneAwake();
    }

    /// <summary>
    /// BattleScenePrefLoad
    /// </summary>
    public override void OnScenePrefLoad()
    {
        base.OnScenePrefLoad();
    }

    //Deprecated
    CRole m_BlueInfantry;
    CRole m_RedInfantry;
    /// <summary>
    /// Delay handed to m_startTimeout in OnSceneStart; the armies do not start until it expires.
    /// </summary>
    public int m_startDelayTime = 3000;
    public int m_formationCount = 10;
    CTimeOut m_startTimeout = new CTimeOut(0, false);

    /// <summary>
    /// BattleSceneStart
    /// </summary>
    public override void OnSceneStart()
    {
        base.OnSceneStart();
        //Set BGM
        CSGMediaPlayer.Instance.PlayBGM(CSGMediaPlayer.Layer.BGM, CSGMediaPlayer.AudioID.BattleBGM);
        // Roles are parented under the scene object named GameObject.
        m_objParent = GameObject.Find("GameObject");
        CRoleManager.Instance.SetRoleObjParent(m_objParent);
        m_startTimeout.Startup(m_startDelayTime);
        // The flag is reset before new armies are built, so IsBattleStart and IsExistsEnemy report
        // false during the start delay. true builds the red group and false the blue one, matching
        // GetArmyGroup.
        s_isBattleStarted = false;
        m_redArmy = new CArmyGroup(true);
        m_redArmy.Init();
        m_blueArmy = new CArmyGroup(false);
        m_blueArmy.Init();
    }
    #endregion

    /// <summary>
    /// Static so that formations and other battle code can reach the armies without a scene
    /// reference. The groups stay set after OnSceneLeave until the next OnSceneStart replaces them.
    /// </summary>
    static CArmyGroup m_blueArmy = null;
    static CArmyGroup m_redArmy = null;
    static bool s_isBattleStarted = false;

    public static bool IsBattleStart()
    {
        return s_isBattleStarted;
    }

    public static CArmyGroup GetArmyGroup(bool isRed)
    {
        if (isRed)
            return m_redArmy;
        else
            return m_blueArmy;
    }

    public static CArmyGroup GetOppositeArmy(bool isRed)
    {
       return GetArmyGroup(!isRed);
    }

    /// <summary>
    /// Returns true only once the battle has started and the side opposite fmt has a fighting
    /// formation; a missing opposite group counts as no enemy.
    /// </summary>
    public static bool IsExistsEnemy(CFormation fmt)
    {
        if (!s_isBattleStarted)
            return false;

        CArmyGroup oppositeCamp = GetOppositeArmy(fmt.IsRed());
        if (oppositeCamp != null)
            return oppositeCamp.IsExistsFightingFormation();
        else
            return false;
    }

    /// <summary>
    /// BattleSceneUpdate
    /// </summary>
    public override void OnSceneUpdate()
    {
        // Nothing runs until the start timeout fires. On the first tick after that, the timer is
        // cleared and both armies start exactly once. Every tick then runs red before blue, then
        // updates roles, then routes any delayed state-machine messages that are due.
        if (!m_startTimeout.IsTimeOut())
            return;

        if (!s_isBattleStarted)
        {
            m_startTimeout.Clear();
            s_isBattleStarted = true;
            m_redArmy.StartBattle();
            m_blueArmy.StartBattle();
        }

        m_redArmy.Run();
        m_blueArmy.Run();
        CRoleManager.Instance.Update();
        CSMMsgRoute.Inst().DeliverDelayedMessages();
    }

    //Deprecated
    void EasyLogic()
    {
        if (m_BlueInfantry.HP > 0)
        {
            float dis = (m_RedInfantry.ObjRole.transform.position - m_BlueInfantry.ObjRole.transform.position).magnitude;
            if (dis <= m_RedInfantry.AtkDistance)
                m_RedInfantry.RoleState = CRoleManager.EM_RoleState.EM_RoleState_Attack;
            else
                m_RedInfantry.MoveTo(m_BlueInfantry.ObjRole.transform.position, null);
        }
    }

    /// <summary>
    /// BattleSceneLateUpdate
    /// </summary>
    public override void OnSceneLateUpdate()
    {
        base.OnSceneLateUpdate();
    }

    public static ITMsgProc.ENUM_BattleType emBattleType;
    public static Int32 nPVPPlayerID;
    public static Int32 nPVPArmyID;

    /// <summary>
    /// BattleSceneLeave
    /// </summary>
    public override void OnSceneLeave()
    {
        CSGMediaPlayer.Instance.Stop(CSGMediaPlayer.Layer.BGM);
        base.OnSceneLeave();

    }
    #region Class Members
    public UILabel m_UILabel_Fps = null;
    public GameObject m_objParent;
    #endregion Class Members
}

/// <summary>
/// Plain event description with no behaviour of its own; the state engine is expected to fill in
/// the timing fields.
/// </summary>
public class SMEvent
{
    public enum EM_SMEvent
    {
        EM_SMEvent_NULL,
        EM_SMEvent_RefreshFormation,    //场景-格子-状态转到攻击或者待机线程,格子变换状态（进入场景、死人了、站位了、移动后）
        EM_SMEvent_DashToTarget,        //找目标线程，迭代
        
    }
    public enum EM_SMExcuteType         //执行方式
    {
        EM_SMExcuteType_Directly,      //直接执行,当前或者等待执行
        EM_SMExcuteType_Delay,           //延时执行
    }
    public EM_SMEvent emEventType;          //哪种状态下会触发，非状态代码
    public EM_SMExcuteType emExcuteType;    //执行类型
    public float fDelayExcuteTime;          //状态下的触发时电，注册到状态引擎时有效
    public float fCurTime;                  //当前时间，由状态引擎注册的
    public bool bLoop;                      //是否循环
}
