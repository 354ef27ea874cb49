/*
 * Runs the main menu screen. Start sets the quest, mail and recruit prompts, attaches OnClick to
 * every menu button, and subscribes to mail events and player base-info changes. OnClick
 * dispatches by name: it schedules the method called "Invoke_" plus the clicked GameObject's name,
 * so each button's name must match one of the Invoke_ methods. Level-gated entries compare the
 * player level with a global open-level parameter. They either open their UI or log the unlock
 * message. FDAttrChg applies the same thresholds to show a locked overlay while the player is
 * below them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主菜单界面
/// </summary>
public class CUIMainMenu : MonoBehaviour {
    /// <summary>
    /// Each non-null entry gets OnClick in Start, and its GameObject name picks the Invoke_ method
    /// that runs.
    /// </summary>
    public UIButton[] btn_MainMenu;
    public UIButton m_uiBindAccount;
    public GameObject m_objQuestPrompt;
    public GameObject m_spMailNew;
    public GameObject m_objLodgePrompt;
    /// <summary>
    /// This and the following four overlays are toggled by FDAttrChg: active while the player level
    /// is below the matching open level.
    /// </summary>
    public GameObject go_TrialsD;
    public GameObject go_PKD;
    public GameObject go_MissionD;
    public GameObject go_EventD;
    public GameObject go_AllianceD;


    void Start() 
    {
        // Becomes true at the first NewFish or HighEnd quest found in the Succ state, and the scan
        // stops there.
        bool bFindUnReceiveReward = false;
        System.Collections.Generic.Dictionary<int, CQuest>.Enumerator etorQuest = CRoleQuest.QuestSet.m_mQuestVar.GetEnumerator();
        while(etorQuest.MoveNext())
        {
            System.Collections.Generic.KeyValuePair<int, CQuest> pairQuest = etorQuest.Current;
            CQuest tempQuest = pairQuest.Value;
            if (tempQuest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_NewFish || tempQuest.GetQuestConst().GetQuestType() == EM_QUESTTYPE.EM_QUESTTYPE_HighEnd)
            {
                if (tempQuest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
                {
                    bFindUnReceiveReward = true;
                    break;
                }
            }
        }
        // The quest prompt is only hidden here. When a qualifying quest exists, it keeps whatever
        // active state it has in the scene.
        if(!bFindUnReceiveReward)
        {
            NGUITools.SetActiveByEnable(m_objQuestPrompt, false, false);
        }

        //信箱初始邮件
        NGUITools.SetActiveByEnable(m_spMailNew, false, false);

        foreach (UIButton btnTemp in btn_MainMenu)
        {
            // Empty slots in the inspector array are skipped rather than dereferenced.
            if (null == btnTemp) continue;
            UIEventListener listenerTempBtn2 = UIEventListener.Get(btnTemp.gameObject);
            listenerTempBtn2.onClick += OnClick;
        }
        UIEventListener listenerBind = UIEventListener.Get(m_uiBindAccount.gameObject);
        listenerBind.onClick += OnBindAccount;

        // After this, mail events reach OnMailevent, which can turn the mail dot back on after the
        // reset above.
        CMailBox.GetInstance().RegEventHandler(OnMailevent, true);

        // FDAttrChg is called once right after registering, so the overlays match the current
        // level before any base-info change arrives.
        CPlayer.Instance.RegisterBaseInfoChgDel(FDAttrChg);
        FDAttrChg();

        ProjectAnalytics.SignIn(ProjectAnalytics.LoginType.EnterGame);

        //招募提示
        CCoolDown finiteCd = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD);
        CCoolDown infiniteCd = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD);
        // Remaining recruits are 5 minus the recruit count attribute. For example, a count of 3
        // gives 2, and a count above 5 gives a negative value.
        int iTimesRemain = 5 - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.recruitcount);
        // && binds tighter than ||, so this reads (remaining > 0 && finite cooldown inactive) ||
        // infinite cooldown inactive. With 0 remaining and the infinite cooldown inactive, the
        // prompt is still shown.
        if (iTimesRemain > 0 && !finiteCd.m_bActive || !infiniteCd.m_bActive)
        {
            NGUITools.SetActive(m_objLodgePrompt, true);
        }
        else
        {
            NGUITools.SetActive(m_objLodgePrompt, false);
        }
    }

	/// <summary>
	/// Mirrors the &gt;= checks in the Invoke_ gates. With an open level of 10, level 9 shows the
	/// overlay and level 10 hides it.
	/// </summary>
	private void FDAttrChg()
	{
        int playerlev = CPlayer.Instance.m_info.nLev;
		go_TrialsD.SetActive(playerlev < GlobalParam.Instance.GetInt((int)enPublicParam.TrialsOpenLevel));
		go_PKD.SetActive(playerlev < GlobalParam.Instance.GetInt((int)enPublicParam.PVPOpenLevel));
		go_MissionD.SetActive(playerlev < GlobalParam.Instance.GetInt((int)enPublicParam.QuestOpenLever));
		go_EventD.SetActive(playerlev < GlobalParam.Instance.GetInt((int)enPublicParam.ActionOpenLevel));
        go_AllianceD.SetActive(playerlev < GlobalParam.Instance.GetInt((int)enPublicParam.AllianceOpenLevel));
	}

    private void OnBindAccount(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIOption, null,null, false);
    }
    /// <summary>
    /// Plays the click sound, then uses MonoBehaviour.Invoke to call a method by name with zero
    /// delay. For example, a button named "Shop" runs Invoke_Shop.
    /// </summary>
    private void OnClick(GameObject go)
    {
        CSGMediaPlayer.Click();
        Invoke("Invoke_" + go.name, 0);
    }

    private void Invoke_Shop()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop,null,null, false);
    }
    private void Invoke_Event()
    {
        // Below the open level, no UI opens. The system-unlock text is formatted with openLevel as
        // its argument and shown as a screen log.
        int openLevel = GlobalParam.Instance.GetInt((int)enPublicParam.ActionOpenLevel);
        if (CPlayer.Instance.m_info.nLev >= openLevel)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivitiy, null, null, false);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SystemUnlockDes), openLevel));
        }
        
    }
    private void Invoke_Mail()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMail, null, null, false);
        // Opening the mailbox clears the new-mail dot that OnMailevent sets.
        NGUITools.SetActiveByEnable(m_spMailNew, false, false);
    }
    private void Invoke_Mission()
    {
        int openLevel = GlobalParam.Instance.GetInt((int)enPublicParam.QuestOpenLever);        
        if (CPlayer.Instance.m_info.nLev >= openLevel)
        {
            // OnDelegateQuest is passed as the open callback, so the quest window is initialized
            // once it exists.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest, OnDelegateQuest, null, false);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SystemUnlockDes), openLevel));
        }
    }

    private void OnDelegateQuest(UnityEngine.Object obj, object data)
    {
        // Receives the opened UI object from EnforceOpenUI and calls Init on its CUIQuest
        // component.
        GameObject openedUI = obj as GameObject;
        CUIQuest uiQuest = openedUI.GetComponent<CUIQuest>();
        uiQuest.Init();
    }

    private void Invoke_Signin()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISignIn, null, null, false);
    }

    private void Invoke_Barrack()
    {
        // The callback puts the barrack window into its Info type after it opens.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, OnDelegateBarrack, null, false);
    }

    private void OnDelegateBarrack(UnityEngine.Object obj, object data)
    {
        // Unlike the quest and recruit callbacks, this uses a direct cast, not an as-cast.
        GameObject openedUI = (GameObject)obj;
        CUIBarrack uiBarrack = openedUI.GetComponent<CUIBarrack>();
        uiBarrack.InitType(CUIBarrack.EM_BarrackType.EM_BarrackType_Info);
    }

    private void Invoke_Bag()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag, null, null, false);
    }

    private void Invoke_Tavern()
    {
        // The recruit window gets Init through OnDelegateRecruit after opening.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain, OnDelegateRecruit, null, false);
    }

    private void OnDelegateRecruit(UnityEngine.Object obj, object data)
    {
        GameObject openedUI = obj as GameObject;
        CUIRecruitMain uiRecruit = openedUI.GetComponent<CUIRecruitMain>();
        uiRecruit.Init();
    }

    private void Invoke_PK()
    {
        // Same gate as Invoke_Event, using the PVP open level.
        int openLevel = GlobalParam.Instance.GetInt((int)enPublicParam.PVPOpenLevel);
        if (CPlayer.Instance.m_info.nLev >= openLevel)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVP, null, null, false);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SystemUnlockDes), openLevel));
        }
    }

    private void Invoke_Skill()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkill, null, null, false);
    }

    private void Invoke_Adventure_One()
    {
        // Uses the trials open level, the same one that drives go_TrialsD in FDAttrChg.
        int openLevel = GlobalParam.Instance.GetInt((int)enPublicParam.TrialsOpenLevel);
        if (CPlayer.Instance.m_info.nLev >= openLevel)
        {           
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuTrials, null, null, false);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SystemUnlockDes), openLevel));
        }
    }
    
    private void Invoke_Adventure_Two()
    {
        
    }
    private void Invoke_Layout()
    {
        
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuLayout, null, null,false);
    }
    /// <summary>
    /// The name stands as given and must equal the button's GameObject name after the "Invoke_"
    /// prefix. It opens the VIP window.
    /// </summary>
    private void Invoke_Button_Glod()
    {

        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, null, null, false);
    }
    private void Invoke_Button_PayterInfo()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerAttrInfo, null, null, false);
        
    }
    private void Invoke_Button_Money()
    {
        // Shows a buy-money box with Money as income and Rice as cost, passing an empty int array
        // as extra arguments.
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuyMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice, new int[0]);
        
    }

    private void Invoke_BuyStamina()
    {
        // Same message box form as Invoke_Button_Money, but for stamina.
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuyStamina, null, null, CUIMessage.EM_MessageIncomeType.Stamina, CUIMessage.EM_MessageCostType.Rice, new int[0]);

    }

    private void Invoke_Alliance()
    {
        // Same gate pattern, using the alliance open level.
        int openLevel = GlobalParam.Instance.GetInt((int)enPublicParam.AllianceOpenLevel);
        if (CPlayer.Instance.m_info.nLev >= openLevel)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance, null, null, false);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SystemUnlockDes), openLevel));
        }
    }
	 /// <summary>
	 /// Opens the RoleModer window with no callback.
	 /// </summary>
	 private void Invoke_ArmsUpgrade()
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_RoleModer, null, null, false);
	} 
    /// <summary>
    /// Only Invalid and New events are examined. MailData is cast to CMail, and the dot is turned
    /// on only when that mail's state is New. No event here turns the dot off; only Start and
    /// Invoke_Mail do.
    /// </summary>
    void OnMailevent(CMailBox.CMailEvent me)
    {
       if (me.MailEvent == CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Invalid || me.MailEvent == CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_New)
        {
            //未读状态
            if (((CMailBox.CMail)(me.MailData)).State == CMailBox.CMail.EM_State.EM_State_New)
            {
                //触发红点
                NGUITools.SetActiveByEnable(m_spMailNew, true, false);
            }
        }
    }

}//end class 
