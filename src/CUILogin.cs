/*
 * Builds the login screen. Start picks a flow by platform: GF gets the account, password, guest
 * and register controls, and UC gets a single SDK login button. It then resolves the saved server
 * name against CServerList and falls back to entry 0. Shared LoginUtility state carries everything
 * between steps: two saved user records, their cookie markers, the chosen server name, and a
 * static handle to this screen that SetServerName uses. OnLogin and OnQuickLogin write cookie
 * markers after a successful login, and the next StartGF reads them to prefill the fields. When
 * the net flag is off, OnLogin builds a fixed local player, army and skills and loads the home
 * scene instead.
 */
using UnityEngine;

public class CUILogin : MonoBehaviour
{
    public UIInput m_user;
    public UIInput m_psw;
    public UIImageButton m_uiRegister;
    public UIImageButton m_uiLogin;
    public UIImageButton m_uiQuickLogin;
    public GameObject m_uiSelectServer;
    public UILabel m_lbShowServerList;
    public TweenPosition animation;
    public UIImageButton m_uiPlatformLogin; //平台专用的按钮

    public static bool s_isBinding = true;

    void Start()
    {
        // Stays null on platforms other than GF and UC, which sends them straight to the index-0
        // fallback below.
        CServerList.ServerAddr ip = null;

        GameDef.emPlatformType emPlatform = PlatformSdk.GetPlatform();

        if (emPlatform == GameDef.emPlatformType.emPlatformType_GF)
        {
            // StartGF can rewrite both server names to entry 0 when nothing is saved, so the
            // lookup has to come after it.
            StartGF();

            ip = CServerList.Instance.GetServerInfoByName(LoginUtility.s_userAutoInfo.serverName);
            //全初始化
            if (ip == null)
            {
                // A saved server name that is not in the list also clears the credentials StartGF
                // just filled in; the fallback below then picks entry 0.
                m_user.value = string.Empty;
                m_psw.value = string.Empty;
            }
        }
        else if (emPlatform == GameDef.emPlatformType.emPlatformType_UC)
        {
            StartAnySDK();

            ip = CServerList.Instance.GetServerInfoByName(LoginUtility.s_userAutoInfo.serverName);
        }

        // Example: the cached name is no longer in the list, so both records take the name of
        // entry 0 and the lookup is repeated with that name.
        if (ip == null)
        {
            Debug.LogWarning("找不到本地缓存的服务器列表索引[" + LoginUtility.s_userAutoInfo.serverName + "]将使用默认索引0");
            //赋予默认索引值
            LoginUtility.s_userAutoInfo.serverName = CServerList.Instance.GetServerInfoByIdx(0).ServerName;
            LoginUtility.s_userManualInfo.serverName = CServerList.Instance.GetServerInfoByIdx(0).ServerName;
            ip = CServerList.Instance.GetServerInfoByName(LoginUtility.s_userAutoInfo.serverName);
            CTCheck.CHECK(ip != null);
        }

        m_lbShowServerList.text = ip.ServerName;

        // Set last, after the fields and label are ready. The static SetServerName reaches this
        // screen only through this reference, so it works only once a CUILogin has started.
        LoginUtility.s_uiLogin = this;
    }

    /// <summary>
    /// Wires the account/password flow and prefills the fields from the two saved records. When
    /// both exist and the auto cookie is below 3, a manual cookie of -2 wins over an auto cookie of
    /// 2. At 3 or more, the manual record is shown and quick login is hidden.
    /// </summary>
    void StartGF()
    {
        //隐藏平台专用按钮
        NGUITools.SetActiveByEnable(m_uiPlatformLogin.gameObject, false);
        
        //登录
        UIEventListener ui = UIEventListener.Get(m_uiLogin.gameObject);
        ui.onClick += OnLogin;

        //注册
        ui = UIEventListener.Get(m_uiRegister.gameObject);
        ui.onClick += OnRegister;

        // In the GM edition, quick login gets no click handler and its button component is
        // disabled.
        if (!GameDef.setup_gm_edition)
        {
            //快速登录
            ui = UIEventListener.Get(m_uiQuickLogin.gameObject);
            ui.onClick += OnQuickLogin;
        }
        else
        {
            m_uiQuickLogin.enabled = false;
        }

        //光标获得
        ui = UIEventListener.Get(m_user.gameObject);
        ui.onSelect += OnSelectAccount;

        ui = UIEventListener.Get(m_psw.gameObject);
        ui.onSelect += OnSelectPassword;

        ui = UIEventListener.Get(m_uiSelectServer.gameObject);
        ui.onClick += OnShowserverList;

        // With an intro tween present, the input colliders stay off until its onFinished calls
        // AnimationComplate, so the fields cannot be selected while it plays. The method is bound
        // by its name string, so renaming it breaks the binding.
        if (animation != null)
        {
            EventDelegate function = new EventDelegate();
            function.Set(this, "AnimationComplate");
            animation.onFinished.Add(function);
            m_user.collider.enabled = false;
            m_psw.collider.enabled = false;
        }

        //播放背景音乐
        CSGMediaPlayer.Instance.PlayBGM(CSGMediaPlayer.Layer.BGM, CSGMediaPlayer.AudioID.Login, true);

        //账户信息初始化
        bool bAutoSaved = PlatformSdk.GetSavingInfo(LoginUtility.s_userAutoInfo);
        // The two return values say which saved records exist and choose one of the prefill
        // branches below.
        bool bManualSaved = PlatformSdk.GetSavingInfo(LoginUtility.s_userManualInfo);

        if (bAutoSaved && bManualSaved)
        {
            if (LoginUtility.s_userAutoInfo.cookie < 3)
            {
                if (LoginUtility.s_userManualInfo.cookie == -2)
                {
                    m_user.value = LoginUtility.s_userManualInfo.account;
                    m_psw.value = LoginUtility.s_userManualInfo.userPsw;
                }
                else if (LoginUtility.s_userAutoInfo.cookie == 2)
                {
                    // Guest accounts show as "guest" plus the account id padded to seven digits;
                    // for example, accId 42 gives guest0000042. OnLogin recognises this prefix and
                    // logs in with the stored auto record instead of the typed text.
                    m_user.value = "guest" + LoginUtility.s_userAutoInfo.accId.ToString("0000000");
                    m_psw.value = LoginUtility.s_userAutoInfo.userPsw;
                }
                else
                {
                    // Reached when both records exist and the auto cookie is below 3, but neither
                    // the -2 manual marker nor the 2 auto marker is set.
                    CTCheck.CHECK(false);
                }
            }
            else
            {
                m_user.value = LoginUtility.s_userManualInfo.account;
                m_psw.value = LoginUtility.s_userManualInfo.userPsw;
                // With an auto cookie of 3 or more, quick login is hidden; OnQuickLogin only acts
                // below 3.
                NGUITools.SetActiveByEnable(m_uiQuickLogin.gameObject, false);
            }

            CStringContainer.Instance.ResetUILabelName(m_user.label);
            CStringContainer.Instance.ResetUILabelName(m_psw.label);
        }
        else if (bAutoSaved)
        {
            if (LoginUtility.s_userAutoInfo.cookie < 3)
            {
                m_user.value = "guest" + LoginUtility.s_userAutoInfo.accId.ToString("0000000");
                m_psw.value = LoginUtility.s_userAutoInfo.userPsw;
            }
            else
            {
                // Only the auto record exists, but its cookie is 3 or more, so no credentials are
                // put in the fields.
                CTCheck.CHECK(false);
            }
            
            CStringContainer.Instance.ResetUILabelName(m_user.label);
            CStringContainer.Instance.ResetUILabelName(m_psw.label);
        }
        else
        {
            // Without an auto record, a fresh auto account and password are generated after this
            // branch, whether or not a manual record was found.
            if (bManualSaved)
            {
                m_user.value = LoginUtility.s_userManualInfo.account;
                m_psw.value = LoginUtility.s_userManualInfo.userPsw;
                CStringContainer.Instance.ResetUILabelName(m_user.label);
                CStringContainer.Instance.ResetUILabelName(m_psw.label);
            }
            else
            {
                // Nothing saved at all: both records start on server entry 0.
                LoginUtility.s_userAutoInfo.serverName = CServerList.Instance.GetServerInfoByIdx(0).ServerName;
                LoginUtility.s_userManualInfo.serverName = CServerList.Instance.GetServerInfoByIdx(0).ServerName;
            }

            //生成新的账户信息
            PlatformSdk.MakeUserInfo(out LoginUtility.s_userAutoInfo.account, out LoginUtility.s_userAutoInfo.userPsw);
        }

        //restore
        if (LoginUtility.s_userAutoInfo.cookie == 2)
        {
            // The 2 written by OnLogin or OnQuickLogin and the -2 written by OnLogin are read only
            // by the prefill above, and they are turned back to 1 and -1 here. An auto cookie of 1
            // still passes every < 3 test in this class.
            LoginUtility.s_userAutoInfo.cookie = 1;
        }
        if (LoginUtility.s_userManualInfo.cookie == -2)
        {
            LoginUtility.s_userManualInfo.cookie = -1;
        }
    }

    /// <summary>
    /// Platform-SDK flow: hides the account, password, login, quick-login and register controls,
    /// leaving only the platform button and the server picker. The GetSavingInfo result is ignored
    /// here, and Start then looks up the auto record's server name.
    /// </summary>
    void StartAnySDK()
    {
        NGUITools.SetActiveByEnable(m_uiLogin.gameObject, false); 
        NGUITools.SetActiveByEnable(m_uiQuickLogin.gameObject, false); 
        NGUITools.SetActiveByEnable(m_uiRegister.gameObject, false); 
        NGUITools.SetActiveByEnable(m_user.gameObject, false);
        NGUITools.SetActiveByEnable(m_psw.gameObject, false);

        UIEventListener ui = UIEventListener.Get(m_uiPlatformLogin.gameObject);
        ui.onClick += OnAnySDKLogin;

        ui = UIEventListener.Get(m_uiSelectServer.gameObject);
        ui.onClick += OnShowserverList;
        //播放背景音乐
        CSGMediaPlayer.Instance.PlayBGM(CSGMediaPlayer.Layer.BGM, CSGMediaPlayer.AudioID.Login, true);
        //账户信息初始化
        PlatformSdk.GetSavingInfo(LoginUtility.s_userAutoInfo);
    }

    /// <summary>
    /// Picking a name other than the current auto server clears both input fields, while picking
    /// the same server keeps them. Both records and the label always take the new name. Needs
    /// LoginUtility.s_uiLogin to have been set by Start.
    /// </summary>
    public static void SetServerName(string serverName)
    {
        if (serverName != LoginUtility.s_userAutoInfo.serverName)
        {
            LoginUtility.s_uiLogin.m_user.value = string.Empty;
            LoginUtility.s_uiLogin.m_psw.value = string.Empty;
        }
        LoginUtility.s_userAutoInfo.serverName = serverName;
        LoginUtility.s_userManualInfo.serverName = serverName;
        LoginUtility.s_uiLogin.m_lbShowServerList.text = serverName;
    }

    /// <summary>
    /// Gaining focus while the label shows the localized account placeholder turns on alphanumeric
    /// validation. Losing focus with empty text restores the placeholder and turns validation off
    /// again, so placeholder and validation change together.
    /// </summary>
    void OnSelectAccount(GameObject go, bool isSelect)
    {
        UIInput uiIpt = go.GetComponent<UIInput>();

        if (isSelect)
        {
            if (uiIpt.label.text == CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_InputAccount))
            {
                uiIpt.validation = UIInput.Validation.Alphanumeric;
            }
        }
        else
        {
            if (uiIpt.label.text.Length == 0)
            {
                uiIpt.validation = UIInput.Validation.None;
                uiIpt.label.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_InputAccount);
            }
        }
    }

    /// <summary>
    /// The password field only restores its placeholder when it loses focus with empty text; it
    /// never changes validation.
    /// </summary>
    void OnSelectPassword(GameObject go, bool isSelect)
    {
        UIInput uiIpt = go.GetComponent<UIInput>();
        if (isSelect == false)
        {
            if (uiIpt.label.text.Length == 0)
            {
                uiIpt.label.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_InputPassword);
            }
        }
    }

    void OnShowserverList(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIServerList, null, null, false);
    }

    /// <summary>
    /// Checks the isNet flag on the Main object's CMNGlobalUpdate. A value of 1 takes the
    /// PlatformSdk login path; any other value builds local data and loads SG_Home without a
    /// server.
    /// </summary>
    void OnLogin(GameObject go)
    {
        CSGMediaPlayer.Click();

        if (GameObject.Find("Main").GetComponent<CMNGlobalUpdate>().isNet == 1)
        {
            //登陆
            if (string.IsNullOrEmpty(m_user.value))
            {
                //提示： 账户不能为空
                CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(
                CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorAccountInput));
                return;
            }
            // Both empty checks return before any login call is made.
            if (string.IsNullOrEmpty(m_psw.value))
            {
                //提示： 密码不能为空
                CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(
                    CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorPasswordInput));
                return;
            }

            // Below 3, the auto cookie allows a guest login. A name starting with "guest", as
            // StartGF builds it, sends the stored auto account and password instead of the typed
            // ones, and success sets the auto cookie to 2. Any other name logs in with the typed
            // values. From 3 up, only the typed values are used.
            if (LoginUtility.s_userAutoInfo.cookie < 3)
            {
                if (m_user.value.StartsWith("guest"))
                {
                    if (PlatformSdk.Login(LoginUtility.s_userAutoInfo.account, LoginUtility.s_userAutoInfo.userPsw, LoginUtility.s_userAutoInfo.serverName, string.Empty, false))
                    {
                        LoginUtility.s_userAutoInfo.cookie = 2;
                    }
                }
                else
                {
                    if (PlatformSdk.Login(m_user.value, m_psw.value, LoginUtility.s_userAutoInfo.serverName, string.Empty, true))
                    {
                        // A successful manual login saves the typed pair into the manual record
                        // and marks it -2; the next StartGF uses this to prefill those
                        // credentials.
                        LoginUtility.s_userManualInfo.account = m_user.value;
                        LoginUtility.s_userManualInfo.userPsw = m_psw.value;
                        LoginUtility.s_userManualInfo.cookie = -2;
                    }
                }
            }
            else
            {
                if (PlatformSdk.Login(m_user.value, m_psw.value, LoginUtility.s_userAutoInfo.serverName, string.Empty, true))
                {
                    LoginUtility.s_userManualInfo.account = m_user.value;
                    LoginUtility.s_userManualInfo.userPsw = m_psw.value;
                    LoginUtility.s_userManualInfo.cookie = -2;
                }
            }
        }
        else
        {
            // Offline path: switch the message layer to its mock remote state before LocalInit
            // fills the player and army data, then load the home scene.
            CTMsgProc.Instance.m_emConnState = ITMsgProc.EM_CONNSTATE.EM_MockRemote;            
            LocalInit();
            CSceneMgr.Instance.LoadScene("SG_Home");
        }
    }

    void OnAnySDKLogin(GameObject go)
    {
        // The SDK login receives an empty account and password; only the chosen server name is
        // passed.
        PlatformSdk.Login(string.Empty, string.Empty, LoginUtility.s_userAutoInfo.serverName, string.Empty, false);
    }

    void OnRegister(GameObject go)
    {
        // Set before the page opens so CUIRegister reads true when it starts.
        CUIRegister.s_isForRegistration = true;
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRegister, null, null, false);
    }

    void OnQuickLogin(GameObject go)
    {
        CSGMediaPlayer.Click();

        // Quick login runs only below 3. Success marks the auto cookie 2, just like a guest login
        // in OnLogin.
        if (LoginUtility.s_userAutoInfo.cookie < 3)
        {
            if (PlatformSdk.QuicklyLogin())
            {
                LoginUtility.s_userAutoInfo.cookie = 2;
            }
        }
        else
        {
            CTCheck.CHECK(false);
        }
    }

    /// <summary>
    /// 本地初始化
    /// </summary>
    void LocalInit()
    {
        // InitPlayer must run first, because InitArmy reads CPlayer.Instance.m_info.nArmyID, which
        // InitPlayer sets to 1.
        InitPlayer();
        InitArmy();
    }

    void AnimationComplate()
    {
        // Called by name from the intro tween's onFinished, which StartGF binds; re-enables the
        // input colliders switched off there.
        m_user.collider.enabled = true;
        m_psw.collider.enabled = true;
    }

    /// <summary>
    /// Offline preset army: six characters, each in its own slot (0–5) of army 1, plus an empty
    /// enemy army under CTMsgProc.ArmyID. CPlayer must already exist, because the army id comes
    /// from InitPlayer.
    /// </summary>
    void InitArmy()
    {
        // The player's army id is 1 after InitPlayer, so this becomes army 1.
        CArmy myArmy = new CArmy(CPlayer.Instance.m_info.nArmyID);

        //战士
        CCharactorBaseData warriorData = new CCharactorBaseData(2, 1);
        warriorData.nID = 1;
        warriorData.nCharactorType = 2;

        CTBLInfo.ST_General warriorG = CTBLInfo.Inst.GetGeneralInfo(warriorData.nTBLID);
        warriorData.nCurSoldier = warriorG.listSoldierIDs[0];
        warriorData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(warriorData);
        myArmy.SetCharID(warriorData.nID, 0, 0);
        // InitSkill looks the character up through CCharactorMgr by id, so it has to run after
        // AddChar.
        InitSkill(warriorData.nID);

        //弓箭手
        CCharactorBaseData archerData = new CCharactorBaseData(3, 1);
        archerData.nID = 2;
        archerData.nCharactorType = 2;

        CTBLInfo.ST_General archerG = CTBLInfo.Inst.GetGeneralInfo(archerData.nTBLID);
        archerData.nCurSoldier = archerG.listSoldierIDs[0];
        archerData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(archerData);
        myArmy.SetCharID(archerData.nID, 1, 0);
        InitSkill(archerData.nID);

        //领主
        CCharactorBaseData leaderData = new CCharactorBaseData(6, 1);
        leaderData.nID = 3;
        leaderData.nCharactorType = 2;

        CTBLInfo.ST_General leaderG = CTBLInfo.Inst.GetGeneralInfo(leaderData.nTBLID);
        // The leader takes the third soldier in its list while the others take the first, so this
        // General row needs at least three soldier ids.
        leaderData.nCurSoldier = leaderG.listSoldierIDs[2];
        leaderData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(leaderData);
        myArmy.SetCharID(leaderData.nID, 2, 0);
        InitSkill(leaderData.nID);

        //兔子
        CCharactorBaseData rabbitData = new CCharactorBaseData(15, 1);
        rabbitData.nID = 4;
        rabbitData.nCharactorType = 2;

        CTBLInfo.ST_General rabbitG = CTBLInfo.Inst.GetGeneralInfo(rabbitData.nTBLID);
        rabbitData.nCurSoldier = rabbitG.listSoldierIDs[0];
        rabbitData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(rabbitData);
        myArmy.SetCharID(rabbitData.nID, 3, 0);
        InitSkill(rabbitData.nID);

        //骑士
        CCharactorBaseData riderData = new CCharactorBaseData(5, 1);
        riderData.nID = 5;
        riderData.nCharactorType = 2;

        CTBLInfo.ST_General riderG = CTBLInfo.Inst.GetGeneralInfo(riderData.nTBLID);
        riderData.nCurSoldier = riderG.listSoldierIDs[0];
        riderData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(riderData);
        myArmy.SetCharID(riderData.nID, 4, 0);
        InitSkill(riderData.nID);

        //法师
        CCharactorBaseData magicianData = new CCharactorBaseData(4, 1);
        magicianData.nID = 6;
        magicianData.nCharactorType = 2;

        CTBLInfo.ST_General magicianG = CTBLInfo.Inst.GetGeneralInfo(magicianData.nTBLID);
        magicianData.nCurSoldier = magicianG.listSoldierIDs[0];
        magicianData.RefreshFinalPro();
        CCharactorMgr.Instance.AddChar(magicianData);
        myArmy.SetCharID(magicianData.nID, 5, 0);
        InitSkill(magicianData.nID);

        CArmyMgr.Instance.AddArmy(myArmy);

        //enemy: the battle takes the enemy from the army of CTMsgProc.ArmyID
        CArmy enemyArmy = new CArmy(CTMsgProc.ArmyID);
        CArmyMgr.Instance.AddArmy(enemyArmy);
    }

    void InitPlayer()
    {
        new CPlayer(1);
        CPlayer.Instance.m_info = new CPlayer.ST_BaseInfo();
        CPlayer.Instance.m_info.nLev = 1;
        CPlayer.Instance.m_info.nStamina = 100;
        CPlayer.Instance.m_info.dwExp = 0;
        CPlayer.Instance.m_info.szName = "Root";
        CPlayer.Instance.m_info.dwMoney = 9999;
        CPlayer.Instance.m_info.nGold = 123;

        // Every value here is a fixed offline preset; nArmyID 1 ties the player to the army
        // InitArmy creates.
        CPlayer.Instance.m_info.nArmyID = 1;
    }

    /// <summary>
    /// The general's skills from its General table row, as the server would give them; the last
    /// is the slot of its base attack.
    /// </summary>
    void InitSkill(int nCharID)
    {
        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
        int[] arrSkillIDs = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID).listSkillIDs;
        for (int i = 0; i < arrSkillIDs.Length; i++)
        {
            // Local skill ids are the character id times 10 plus the index; for example, character
            // 3 with index 1 gives 31. They stay distinct across characters only while a general
            // has at most 10 skills.
            int nSkillID = nCharID * 10 + i;
            // CSkill gets both the local id and the table skill id, while m_listSkill keeps only
            // the local ids.
            CSkillMgr.Instance.AddSkill(new CSkill(nSkillID, arrSkillIDs[i], 1));
            pChar.m_listSkill.Add(nSkillID);
        }
    }
}
