/*
 * Drives the alliance management window, which has three tabs: recruitment info (advert text,
 * verify toggle and icon picker), pending applicants, and member ranks. Each tab handler calls
 * SwitchPanel to show only that tab's panels. It then runs an Init_ method that rebuilds the tab
 * from the cached CGuild and records the tab in nowPanel, so RefreshUI and OnEnable can redraw the
 * same tab later. Row buttons carry a player ID in a SelectItem component, which the click
 * handlers read to build their messages. The icon index is shared by the swipe picker, ShowIcon
 * and OnEdit.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIAlliance_Manager : MonoBehaviour
{
    /// <summary>
    /// Sprite names for the selectable icons. The icon field indexes this array, and the array
    /// order is the order in which swipes step through the icons.
    /// </summary>
    public string[] IconList = new string[]
    {
        "SGPIC-shapan07",
        "SGPIC-shapan08",
        "SGPIC-shapan09",
        "SGPIC-shapan10",
        "SGPIC-shapan11",
        "SGPIC-shapan12",
        "SGPIC-shapan13"
    };

    /// <summary>
    /// Key type of panelDic. The current tab is kept in nowPanel so that RefreshUI knows which
    /// Init_ method to rerun.
    /// </summary>
    public enum AllianceManagePanel
    {
        ALLIANCE_MANAGE_RecruitInfo,
        ALLIANCE_MANAGE_RecruitManage,
        ALLIANCE_MANAGE_MemberManage,
    };

    public UIPanel[] allianceManager_RecruitInfo;
    public UIPanel[] allianceManager_RecruitManage;
    public UIPanel[] allianceManager_MemberManage;

    public UIButton close;

    public UIImageButton recruitInfo;
    public UIImageButton recruitManage;
    public UIImageButton memberManage;

    public GameObject newApply;

    public UIInput allianceAdInput;
    public UILabel allianceAd;
    public UIImageButton allianceAdEdit;

    public UIToggle allianceVerify;

    public UISprite Icon0;
    public UISprite Icon1;
    public UISprite Icon2;
    public UISprite IconChoose;

    public GameObject recruitItem;
    public UIGrid recruitGrid;

    public GameObject memberItem;
    public UIGrid memberGrid;

    /// <summary>
    /// Built in Start from the three inspector arrays. SwitchPanel walks this dictionary, so a tab
    /// not added here would never be hidden.
    /// </summary>
    Dictionary<AllianceManagePanel, UIPanel[]> panelDic;

    /// <summary>
    /// Fetched by the player's nGuildID in Start, and again in OnEnable after the window was
    /// disabled. Every Init_ method and the step and kick handlers read from this cached object.
    /// </summary>
    CGuild guild;

    /// <summary>
    /// Index into IconList of the chosen icon. Start and OnPress keep it within 0..Length-1.
    /// </summary>
    int icon;
    AllianceManagePanel nowPanel;

    /// <summary>
    /// Set by OnDisable so that the first OnEnable skips the refresh, because Unity calls OnEnable
    /// before Start has fetched the guild. Later reopenings refetch and redraw.
    /// </summary>
    bool isClosed = false;

    /// <summary>
    /// Pointer y recorded at press time. A value of 0 means no press is pending, and OnPress resets
    /// it once a moved release is handled.
    /// </summary>
    float fPressY = 0;

    void Start()
    {
        panelDic = new Dictionary<AllianceManagePanel, UIPanel[]>();
        panelDic.Add(AllianceManagePanel.ALLIANCE_MANAGE_RecruitInfo, allianceManager_RecruitInfo);
        panelDic.Add(AllianceManagePanel.ALLIANCE_MANAGE_RecruitManage, allianceManager_RecruitManage);
        panelDic.Add(AllianceManagePanel.ALLIANCE_MANAGE_MemberManage, allianceManager_MemberManage);

        // These use = and so replace any earlier handler, unlike the += used for the edit button.
        UIEventListener.Get(recruitInfo.gameObject).onClick = OnRecruitInfo;
        UIEventListener.Get(recruitManage.gameObject).onClick = OnRecruitManage;
        UIEventListener.Get(memberManage.gameObject).onClick = OnMemberManage;
        UIEventListener.Get(close.gameObject).onClick = OnClose;

        // Only Icon0 reacts to presses; a vertical swipe on it rotates the three-sprite strip.
        UIEventListener.Get(Icon0.gameObject).onPress = OnPress;

        UIEventListener.Get(allianceAdEdit.gameObject).onClick += OnEdit;

        guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);

        // A stored icon outside the array (for example -1, or 7 with seven names) falls back to 0,
        // so ShowIcon never indexes outside IconList.
        if (guild.nIcon < 0 || guild.nIcon >= IconList.Length)
        {
            icon = 0;
        }
        else
        {
            icon = guild.nIcon;
        }


        // The window opens on the recruitment info tab.
        OnRecruitInfo(gameObject);
    }

    void OnDisable()
    {
        isClosed = true;
    }

    void OnEnable()
    {
        if (isClosed)
        {
            guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);

            RefreshUI();
        }
    }

    void Init_RecruitInfo()
    {
        nowPanel = AllianceManagePanel.ALLIANCE_MANAGE_RecruitInfo;
        allianceAdInput.value = guild.RecruitInfo;
        allianceVerify.value = guild.Verify;
        allianceAdEdit.isEnabled = true;

        // The new-application marker shows whenever GetMemberCount exceeds GetRealMemberCount. The
        // other two Init_ methods end with the same check.
        if(guild.GetRealMemberCount() < guild.GetMemberCount())
        {
            NGUITools.SetActiveSelf(newApply.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newApply.gameObject, false);
        }

        ShowIcon(icon);
    }

    void Init_RecruitManage()
    {
        nowPanel = AllianceManagePanel.ALLIANCE_MANAGE_RecruitManage;
        // Guild table row for the current level. Its nNum is compared with the real member count
        // to decide what the accept button does.
        CTBLInfo.CGuildUpInfo guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);

        recruitGrid.ClearUp();
        for (int i = 0; i < guild.GetMemberCount(); ++i)
        {
            int j = 0;
            CGuild.ST_MemberInfo info = guild.GetMemberInfoByIndx(i);
            // Entries with nType 1 are listed here. Button 0 refuses and button 1 accepts; both
            // are tagged with the entry's player ID.
            if (info.nType == 1)
            {
                GameObject item = (GameObject)GameObject.Instantiate(recruitItem);
                NGUITools.SetActiveSelf(item, true);
                UILabel[] labels = item.GetComponentsInChildren<UILabel>();
                
                labels[0].text = info.strName;
                labels[1].text = "LV" + info.nLev;
                UIButton[] btns = item.GetComponentsInChildren<UIButton>();
                btns[0].GetComponent<SelectItem>().Index = info.nPlayerID;
                UIEventListener.Get(btns[0].gameObject).onClick += OnRefuse;
                btns[1].GetComponent<SelectItem>().Index = info.nPlayerID;
                // Accept is wired to OnPermit only while nNum exceeds the real count. For example,
                // nNum 20 with 19 members allows it, while 20 members wires the limit message
                // instead. The choice is fixed when the row is built.
                if(guildUpInfo.nNum > guild.GetRealMemberCount())
                {
                    UIEventListener.Get(btns[1].gameObject).onClick += OnPermit;
                }
                else
                {
                    UIEventListener.Get(btns[1].gameObject).onClick += OnNumLimit;
                }
                
                recruitGrid.AddEle(j, item);
                j++;
            }
        }
        recruitGrid.Reposition();

        if (guild.GetRealMemberCount() < guild.GetMemberCount())
        {
            NGUITools.SetActiveSelf(newApply.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newApply.gameObject, false);
        }
    }

    void Init_MemberManage()
    {
        nowPanel = AllianceManagePanel.ALLIANCE_MANAGE_MemberManage;
        CTBLInfo.CGuildUpInfo guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);

        memberGrid.ClearUp();

        // The viewer's own rank. A smaller nStep ranks higher, since controls are offered only on
        // members whose nStep is larger.
        int myStep = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID).nStep;

        for (int i = 0; i < guild.GetMemberCount(); i++)
        {
            CGuild.ST_MemberInfo info = guild.GetMemberInfoByIndx(i);
            int j = 0;
            // Entries with nType 0 are listed in this tab.
            if (info.nType == 0)
            {
                GameObject item = (GameObject)GameObject.Instantiate(memberItem);
                NGUITools.SetActiveSelf(item, true);
                UILabel[] labels = item.GetComponentsInChildren<UILabel>();
                labels[2].text = info.strName;
                labels[3].text = "LV" + info.nLev;
                // A step outside the three named ranks leaves the prefab's rank label unchanged.
                switch ((CGuild.EM_GuildStep)info.nStep)
                {
                    case CGuild.EM_GuildStep.EM_GuildStep_President:
                        labels[4].text = CStringContainer.Instance.GetStringContent
                                            (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceLeader);
                        break;
                    case CGuild.EM_GuildStep.EM_GuildStep_Vicechairman:
                        labels[4].text = CStringContainer.Instance.GetStringContent
                                            (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceAssistant);
                        break;
                    case CGuild.EM_GuildStep.EM_GuildStep_Normal:
                        labels[4].text = CStringContainer.Instance.GetStringContent
                                            (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceMember);
                        break;
                }

                UIButton[] btns = item.GetComponentsInChildren<UIButton>();
                // Controls appear only for members ranked below the viewer. For equals and
                // superiors, all three buttons are hidden.
                if (myStep < info.nStep)
                {
                    // Promotion needs a gap of at least two steps, so the target never reaches the
                    // viewer's own rank. For example, a viewer at 1 can promote a member at 3 to
                    // 2, but not a member at 2.
                    if (myStep < (info.nStep - 1))
                    {
                        btns[2].GetComponent<SelectItem>().Index = info.nPlayerID;
                        // The headcount at the target rank is checked against the level's
                        // nLeaderNum. When that rank is full, the button only logs the
                        // leader-limit text.
                        if (guild.getMemberCountByStep((CGuild.EM_GuildStep)(info.nStep - 1)) < guildUpInfo.nLeaderNum)
                        {
                            UIEventListener.Get(btns[2].gameObject).onClick += OnUpStep;
                        }
                        else
                        {
                            UIEventListener.Get(btns[2].gameObject).onClick += OnUpNumLimit;
                        }
                    }
                    else
                    {
                        NGUITools.SetActiveSelf(btns[2].gameObject, false);
                    }

                    // Demotion is hidden when it would push the step past 3, so a member at step 3
                    // cannot be lowered.
                    if ((info.nStep + 1) > 3)
                    {
                        NGUITools.SetActiveSelf(btns[0].gameObject, false);
                    }
                    else
                    {
                        btns[0].GetComponent<SelectItem>().Index = info.nPlayerID;
                        UIEventListener.Get(btns[0].gameObject).onClick += OnDownStep;
                    }
                    
                    // Kick is offered on every member ranked below the viewer.
                    btns[1].GetComponent<SelectItem>().Index = info.nPlayerID;
                    UIEventListener.Get(btns[1].gameObject).onClick += OnKick;    
                }
                else
                {
                    NGUITools.SetActiveSelf(btns[0].gameObject, false);
                    NGUITools.SetActiveSelf(btns[1].gameObject, false);
                    NGUITools.SetActiveSelf(btns[2].gameObject, false);
                }
                memberGrid.AddEle(j, item);
                j++;
            }
        }

        memberGrid.Reposition();

        if (guild.GetRealMemberCount() < guild.GetMemberCount())
        {
            NGUITools.SetActiveSelf(newApply.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newApply.gameObject, false);
        }

    }

    void Update()
    {
    }

    /// <summary>
    /// Public entry that resets the window to the recruitment info tab.
    /// </summary>
    public void Init()
    {
        OnRecruitInfo(gameObject);
    }

    void OnRecruitInfo(GameObject go)
    {
        SwitchPanel(AllianceManagePanel.ALLIANCE_MANAGE_RecruitInfo);

        Init_RecruitInfo();
    }

    void OnRecruitManage(GameObject go)
    {
        SwitchPanel(AllianceManagePanel.ALLIANCE_MANAGE_RecruitManage);

        Init_RecruitManage();
    }

    void OnMemberManage(GameObject go)
    {
        SwitchPanel(AllianceManagePanel.ALLIANCE_MANAGE_MemberManage);

        Init_MemberManage();
    }

    /// <summary>
    /// Deactivates the panels of every other tab first, then activates the chosen tab's panels. A
    /// panel listed under two tabs therefore ends up visible.
    /// </summary>
    void SwitchPanel(AllianceManagePanel panel)
    {
        foreach (AllianceManagePanel key in panelDic.Keys)
        {
            if (key != panel)
            {
                for (int i = 0; i < panelDic[key].Length; i++)
                {
                    NGUITools.SetActiveSelf(panelDic[key][i].gameObject, false);
                }
            }
        }
        for (int i = 0; i < panelDic[panel].Length; i++)
        {
            NGUITools.SetActiveSelf(panelDic[panel][i].gameObject, true);
        }
    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, false, true);
    }

    /// <summary>
    /// A vertical drag on Icon0 rotates the selection. Releasing more than 10 pixels below the
    /// press steps back, and more than 10 above steps forward, each wrapping around IconList. For
    /// example, a press at y=200 and release at 180 gives -20, so icon 0 becomes 6 with seven
    /// names. Movement of 10 pixels or less leaves the icon unchanged.
    /// </summary>
    void OnPress(GameObject go, bool isPress)
    {
        if(isPress)
        {
            fPressY = Input.mousePosition.y;
        }
        else
        {
            if (fPressY != 0)
            {
                if (Input.mousePosition.y != fPressY)
                {
                    float fReleaseY = Input.mousePosition.y;
                    if (fReleaseY - fPressY < -10)
                    {
                        icon--;

                        if (icon < 0)
                        {
                            icon = IconList.Length - 1;
                        }
                    }
                    else if (fReleaseY - fPressY > 10)
                    {
                        icon++;

                        if (icon >= IconList.Length)
                        {
                            icon = 0;
                        }
                    }
                    fPressY = 0;
                }
            }
        }

        // Redraws on both press and release, so the strip always matches icon.
        ShowIcon(icon);
    }

    /// <summary>
    /// Shows the chosen icon in Icon0 and the next two names in Icon1 and Icon2, wrapping past the
    /// end. With seven names, i=6 shows indexes 6, 0 and 1. Length is subtracted only once, so
    /// IconList needs at least three names.
    /// </summary>
    void ShowIcon(int i)
    {
        Icon0.spriteName = IconList[i];

        if (i + 1 >= IconList.Length)
        {
            Icon1.spriteName = IconList[i + 1 - IconList.Length];
        }
        else
        {
            Icon1.spriteName = IconList[i + 1];
        }

        if (i + 2 >= IconList.Length)
        {
            Icon2.spriteName = IconList[i + 2 - IconList.Length];
        }
        else
        {
            Icon2.spriteName = IconList[i + 2];
        }
    }

    /// <summary>
    /// Accepts the entry whose ID is on the clicked button's SelectItem. OnRefuse sends the same
    /// message with Agree 0.
    /// </summary>
    void OnPermit(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        CTMsg msg = new CTMsg("MsgProcApplyInfo");
        msg.SetInt("PlayerID", i);
        msg.SetInt("Agree", 1);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnNumLimit(GameObject go)
    {
        CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                         (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNumLimit));
    }

    void OnRefuse(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        CTMsg msg = new CTMsg("MsgProcApplyInfo");
        msg.SetInt("PlayerID", i);
        msg.SetInt("Agree", 0);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    /// <summary>
    /// Sends the member's cached step minus one, which is one rank up. The list is not redrawn
    /// here.
    /// </summary>
    void OnUpStep(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        int step = guild.GetMemberInfo(i).nStep - 1;
        CTMsg msg = new CTMsg("MsgChgMemberStep");
        msg.SetInt("PlayerID", i);
        msg.SetInt("Step", step);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnUpNumLimit(GameObject go)
    {
        CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                         (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceLeaderNumLimit));
    }

    /// <summary>
    /// Sends the cached step plus one, which is one rank down.
    /// </summary>
    void OnDownStep(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        int step = guild.GetMemberInfo(i).nStep + 1;
        CTMsg msg = new CTMsg("MsgChgMemberStep");
        msg.SetInt("PlayerID", i);
        msg.SetInt("Step", step);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    /// <summary>
    /// Sends no message itself. It opens an AllianceKick confirmation box with the member's name
    /// formatted in and passes the player ID as the last argument.
    /// </summary>
    void OnKick(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        string name = guild.GetMemberInfo(i).strName;
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.AllianceKick, 
            string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceKick),name), 
            null,
            CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default,i);
    }

    /// <summary>
    /// Sends the advert text, verify flag and chosen icon in one MsgAmendGuild. The notice cannot
    /// be edited here, so the guild's current notice is sent back unchanged, with null turned into
    /// an empty string as for the advert.
    /// </summary>
    void OnEdit(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgAmendGuild");
        if(allianceVerify.value)
        {
            msg.SetInt("Verify", 1);
        }
        else
        {
            msg.SetInt("Verify", 0);
        }

        string temp = null;
        if (allianceAdInput.value == null)
        {
            temp = string.Empty;
        }
        else
        {
            temp = allianceAdInput.value;
        }
        msg.SetString("ApplyInfo", temp);

        temp = null;
        if (guild.Notice == null)
        {
            temp = string.Empty;
        }
        else
        {
            temp = guild.Notice;
        }
        msg.SetString("Notice", temp);
        msg.SetInt("Icon", icon);

        CTMsgProc.Instance.SendTMsg(msg);
    }

    /// <summary>
    /// Reruns the Init_ method of the tab stored in nowPanel, using the guild field as it is. Only
    /// OnEnable refetches the guild before calling this.
    /// </summary>
    public void RefreshUI()
    {
        switch (nowPanel)
        {
            case AllianceManagePanel.ALLIANCE_MANAGE_RecruitInfo:
                {
                    Init_RecruitInfo();
                    break;
                }
            case AllianceManagePanel.ALLIANCE_MANAGE_RecruitManage:
                {
                    Init_RecruitManage();
                    break;
                }
            case AllianceManagePanel.ALLIANCE_MANAGE_MemberManage:
                {
                    Init_MemberManage();
                    break;
                }
        }
    }
}
