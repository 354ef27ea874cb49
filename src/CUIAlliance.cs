/*
 * Drives an alliance window made of four panel groups: a join list of alliances, a home page, a
 * member list and a news log. Start maps each view to its panel array and wires the create, close
 * and search buttons. It then calls Init, which either asks the server for guild info (when the
 * player's guild ID is 0) or shows the home page for the player's guild. Each Init_ panel method
 * records the view it drew in nowPanel, and RefreshUI reads that field to redraw the current view.
 * The close button's handler is swapped between closing the window and returning to the home page,
 * depending on the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class CUIAlliance : MonoBehaviour {
    /// <summary>
    /// RefreshUI switches on nowPanel, not on its argument, so ALLIANCE_Default means "redraw
    /// whatever is shown". ALLIANCE_Create only matters as a RefreshUI argument while the join view
    /// is up. Neither value has an entry in panelDic, so SwitchPanel must never be given them.
    /// </summary>
    public enum AlliancePanel {
        ALLIANCE_Default,
        ALLIANCE_HomePage,
        ALLIANCE_News,
        ALLIACNE_Member,
        ALLIANCE_Join,
        ALLIANCE_Create
    }
    
    private class AllianceInfo {
        public int ID;
        public string name;
        public int number;
        public int level;
        public string notice;
        public string ad;
        public int exp;
        public string newsDate;
        public string newsContent;
        public Dictionary<int, AlliancePlayerInfo> playerDic;
    }

    private class AlliancePlayerInfo {
        public int playerID;
        public int allianceID;
        public int allianceLevel;
        public int level;
        public string name;
    }

    /// <summary>
    /// Sprite names indexed by a guild's icon number; the home, member and news views map any icon
    /// number outside 0..6 to index 0 before looking it up.
    /// </summary>
    public static string[] IconList = {
        "SGPIC-shapan07", "SGPIC-shapan08", "SGPIC-shapan09", "SGPIC-shapan10", "SGPIC-shapan11", "SGPIC-shapan12", "SGPIC-shapan13"
    };
    /// <summary>
    /// Each of these four arrays lists the panels shown together for one view; SwitchPanel turns
    /// one array on and every other array off.
    /// </summary>
    public UIPanel[] alliance_HomePage;
    public UIPanel[] alliance_News;
    public UIPanel[] alliance_Member;
    public UIPanel[] alliance_Join;
    /// <summary>
    /// Its onClick is rebound as views change: OnClose on the home and join views, OnBack on the
    /// member and news views.
    /// </summary>
    public UIButton close;

    //join
    public GameObject joinItem;
    public UIGrid joinGrid;
    public UIImageButton joinCreate;
    public UIInput joinInput;
    public UIButton joinSearch;
    public UIPanel joinPanel;
    //homepage
    public UILabel homeName;
    public UILabel homeExp;
    public UIProgressBar homeExpProgress;
    public UILabel homeLevel;
    public UILabel homeNumber;
    public UIInput homeNotice;
    public UILabel homeID;
    public UIImageButton homeNoticeEdit;
    public UIButton homeLib;
    public UIButton homeNoticeBar;
    public UIButton homeGrand;
    public UIButton homePVE;
    public UIButton homePVP;
    public UIButton homeReward;
    public UISprite homeIcon;
    //member
    public UILabel grandName;
    public UILabel grandExp;
    public UIProgressBar grandExpProgress;
    public UILabel grandLevel;
    public UILabel grandNumber;
    public UIInput grandNotice;
    public UILabel grandID;
    public UIImageButton grandNoticeEdit;
    public UIImageButton grandMember;
    public UIImageButton grandNews;
    public UIImageButton grandQuit;
    public UIImageButton grandManager;
    public GameObject newApply;
    public GameObject newSupport;
    public UISprite grandIcon;

    public UISprite memberAllianceLevel;
    public UILabel memberPlayerName;
    public UILabel memberPlayerLevel;
    public UIImageButton memberGetSupport;

    /// <summary>
    /// Template cloned per member row; Init_Member writes child UILabels 1 to 3 and tags its
    /// UIImageButton with the member's player ID.
    /// </summary>
    public GameObject memberItem;
    public UIGrid memberGrid;
    //news
    public GameObject newsItem;
    public UIGrid newsGrid;
    //alliance
    private Dictionary<AlliancePanel, UIPanel[]> panelDic;
    private int icon;
    /// <summary>
    /// Alliances shown in the join view, keyed by guild ID. Init replaces it with an empty
    /// dictionary, RefreshJoin and OnSearch fill it from CGuildMgr, and OnSearch may narrow it to
    /// one entry or none.
    /// </summary>
    private Dictionary<int, CGuildMgr.ST_GuildInfo> allianceList;
    private CGuildMgr.ST_GuildInfo pAllianceInfo; 
    /// <summary>
    /// The player's own guild, set by Init or RefreshUI. The home, member and news views and most
    /// button handlers dereference it, so they can run only after a guild has been looked up.
    /// </summary>
    private CGuild guild;
    /// <summary>
    /// Row for the guild's current level, reloaded by each Init_ view method. Init_PVE and Init_PVP
    /// read nPve and nPvp from whichever view was drawn last.
    /// </summary>
    private CTBLInfo.CGuildUpInfo guildUpInfo;
    /// <summary>
    /// Starts as ALLIANCE_Default, for which RefreshUI's switch does nothing until some Init_
    /// method sets a real view.
    /// </summary>
    private AlliancePanel nowPanel;
    /// <summary>
    /// Stays false until the first OnDisable, so the first OnEnable leaves the initial build to
    /// Start; after that, every re-enable redraws the current view.
    /// </summary>
    private bool isClosed = false;
    /// <summary>
    /// panelDic must be filled before Init runs, because Init may call SwitchPanel on the home page
    /// view.
    /// </summary>
    private void Start()
    {
        panelDic = new Dictionary<AlliancePanel, UIPanel[]>();
        panelDic.Add(AlliancePanel.ALLIANCE_HomePage, alliance_HomePage);
        panelDic.Add(AlliancePanel.ALLIANCE_News, alliance_News);
        panelDic.Add(AlliancePanel.ALLIANCE_Join, alliance_Join);
        panelDic.Add(AlliancePanel.ALLIACNE_Member, alliance_Member);
        UIEventListener.Get(joinCreate.gameObject).onClick = OnCreate;
        UIEventListener.Get(close.gameObject).onClick = OnClose;
        UIEventListener.Get(joinSearch.gameObject).onClick = OnSearch;
        Init(gameObject);
    }

    /// <summary>
    /// All other groups are hidden before the requested group is shown, so a panel object listed in
    /// both the target array and another array ends up active.
    /// </summary>
    private void SwitchPanel(AlliancePanel panel) {
        foreach(AlliancePanel ap in panelDic.Keys) {
            if (ap != panel) {
                for(int i = 0; i < panelDic[ap].Length; i++) {
                    NGUITools.SetActiveSelf(panelDic[ap][i].gameObject, false);
                }
            }
        }
        for(int i = 0; i < panelDic[panel].Length; i++) {
            NGUITools.SetActiveSelf(panelDic[panel][i].gameObject, true);
        }
    }

    private void OnDisable() {
        isClosed = true;
    }

    private void OnEnable() {
        if (isClosed)
        {
            RefreshUI(AlliancePanel.ALLIANCE_Default);
        }
    }

    /// <summary>
    /// The go parameter is not read. With no guild, only MsgSynGuildInfoReq is sent; no view is
    /// switched and nowPanel is left as it was. allianceList is recreated on every call, so the
    /// join list stays empty until RefreshJoin or OnSearch fills it.
    /// </summary>
    public void Init(GameObject go) {
        allianceList = new Dictionary<int, CGuildMgr.ST_GuildInfo>();
        if (CPlayer.Instance.m_info.nGuildID == 0)
        {
            CTMsg tmsg = new CTMsg("MsgSynGuildInfoReq");
            Debug.Log("233");
            CTMsgProc.Instance.SendTMsg(tmsg);
        }
        else
        {
            SwitchPanel(AlliancePanel.ALLIANCE_HomePage);
            guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            Init_HomePage();
        }
     
    }

    /// <summary>
    /// Each side window is hidden only if GetUI returns an instance for it. A null return means
    /// there is nothing to hide.
    /// </summary>
    public void CloseAll()
    {
        CUIBase ui_m = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
        if (ui_m != null)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, false);
        }

        CUIBase ui_c = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create);
        if (ui_c != null)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, false);
        }
        CUIBase ui_s = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support);
        if (ui_s != null)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support, false);
        }
    }

    /// <summary>
    /// Hides the manager window only when the viewer's rank is Normal, so a president or vice
    /// chairman keeps it open across redraws. Reads guild, so it needs a guild to be set.
    /// </summary>
    public void CloseManager()
    {
        CGuild.ST_MemberInfo mInfo = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID);
        CUIBase ui_m = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
        if (ui_m != null && mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_Normal)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, false);
        }
    }

    /// <summary>
    /// Special case for a guild just created from the join view. The guild is looked up by the
    /// player's current guild ID, and a member entry for the player (nType 0, nStep 1, name, level
    /// and army from CPlayer) is added locally. That way Init_HomePage's GetMemberInfo lookup for
    /// the player finds an entry.
    /// </summary>
    public void RefreshUI(AlliancePanel panel = AlliancePanel.ALLIANCE_Default) {
        if (panel == AlliancePanel.ALLIANCE_Create && nowPanel == AlliancePanel.ALLIANCE_Join) {
            SwitchPanel(AlliancePanel.ALLIANCE_HomePage);
            guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            CGuild.ST_MemberInfo mInfo = new CGuild.ST_MemberInfo();
            mInfo.strName = CPlayer.Instance.m_info.szName;
            mInfo.nType = 0;
            mInfo.nStep = 1;
            mInfo.nPlayerID = CPlayer.Instance.m_PlayerID;
            mInfo.nLev = CPlayer.Instance.m_info.nLev;
            mInfo.nArmyID = CPlayer.Instance.m_info.nArmyID;
            guild.AddMemberInfo(mInfo);
            Init_HomePage();
        }
        else {
            // In every other case the argument is ignored and nowPanel decides. Join closes the
            // side windows and reruns Init, which shows the home page if the player now has a
            // guild ID. Member and News first close the manager window for Normal members.
            // ALLIANCE_Default does nothing.
            switch(nowPanel) {
            case AlliancePanel.ALLIANCE_Join:
                CloseAll();
                Init(gameObject);
                break;
            case AlliancePanel.ALLIANCE_HomePage:
                Init_HomePage();
                break;
            case AlliancePanel.ALLIACNE_Member:
                CloseManager();
                Init_Member();
                break;
            case AlliancePanel.ALLIANCE_News:
                CloseManager();
                Init_News();
                break;
            }
        }
    }

    /// <summary>
    /// Copies every guild CGuildMgr holds into allianceList by guild ID. Dictionary.Add throws on a
    /// key already present, so this expects allianceList to have been emptied by Init beforehand;
    /// OnSearch checks ContainsKey instead.
    /// </summary>
    public void RefreshJoin() {
        SwitchPanel(AlliancePanel.ALLIANCE_Join);
        int nCount = CGuildMgr.Instance.GetGuildInfoCount();
        for (int nIdx = 0; nIdx < nCount; nIdx++)
        {
            CGuildMgr.ST_GuildInfo stGuildInfo = CGuildMgr.Instance.GetGuildInfoByIndx(nIdx);
            allianceList.Add(stGuildInfo.nGuildID, stGuildInfo);
        }

        Init_Join();
    }
    
    

    /// <summary>
    /// Rows are built in the dictionary's enumeration order, with grid index i counting from 0.
    /// Each row's button stores the guild ID in SelectItem.Index, which OnJoin reads back. Close is
    /// rebound to OnClose because the member and news views leave it on OnBack.
    /// </summary>
    private void Init_Join() {
        nowPanel = AlliancePanel.ALLIANCE_Join;
        int i = 0;
        joinGrid.ClearUp();
        foreach(int key in allianceList.Keys) {            
            GameObject newItem = (GameObject)Instantiate(joinItem);
            NGUITools.SetActiveSelf(newItem, true);
            UILabel[] labels = newItem.GetComponentsInChildren<UILabel>();
            labels[1].text = allianceList[key].strName;
            labels[2].text = "ID: " + allianceList[key].nGuildID.ToString();
            labels[3].text = allianceList[key].strApplyInfo;
            labels[4].text = "LV " + allianceList[key].nLev.ToString();
            int index = allianceList[key].nIconID;
            UISprite[] img = newItem.GetComponentsInChildren<UISprite>();
            img[2].spriteName = IconList[index];
            joinGrid.AddEle(i, newItem);
            UIImageButton button = newItem.GetComponentInChildren<UIImageButton>();
            button.GetComponent<SelectItem>().Index = allianceList[key].nGuildID;
            UIEventListener.Get(button.gameObject).onClick = OnJoin;
            i++;
        }
        joinGrid.Reposition();
        UIEventListener.Get(close.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// The progress bar is the exp ratio; for example Exp 150 with nExp 600 gives 0.25. The member
    /// count label shows GetRealMemberCount against the level's nNum capacity.
    /// </summary>
    private void Init_HomePage() {
        nowPanel = AlliancePanel.ALLIANCE_HomePage;
        guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);
        homeID.text = "ID:" + guild.ID;
        homeLevel.text = "LV " +  guild.Lev;
        homeExp.text = guild.Exp + "/" + guildUpInfo.nExp;
        homeExpProgress.value = (float)guild.Exp / (float)guildUpInfo.nExp;

        homeNotice.value = string.Empty;
        homeNotice.value = guild.Notice;
        homeName.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceName), guild.Name);
        homeNumber.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNumber), guild.GetRealMemberCount(), guildUpInfo.nNum);
        // For example, nIcon 7 or -1 both fall back to index 0, because IconList has seven entries
        // (0 to 6).
        if (guild.nIcon < 0 || guild.nIcon >= IconList.Length)
            icon = 0;
        else
            icon = guild.nIcon;
        homeIcon.spriteName = IconList[icon];
        CGuild.ST_MemberInfo mInfo = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID);
        // Only a president or vice chairman gets the edit button and an editable notice. For
        // everyone else the input is disabled and its placeholder text is cleared, so an empty
        // notice shows nothing.
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President || mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_Vicechairman)
        {
            NGUITools.SetActiveSelf(homeNoticeEdit.gameObject, true);
            homeNotice.enabled = true;
        }
        else
        {
            NGUITools.SetActiveSelf(homeNoticeEdit.gameObject, false);
            homeNotice.enabled = false;
            homeNotice.defaultText = string.Empty;
        }

        // Assigning onClick with = replaces the previous handler, so redrawing the view repeatedly
        // does not stack handlers.
        UIEventListener.Get(homeGrand.gameObject).onClick = Init_Grand;
        UIEventListener.Get(homeNoticeBar.gameObject).onClick = Init_NoticeBar;
        UIEventListener.Get(homePVE.gameObject).onClick = Init_PVE;
        UIEventListener.Get(homeLib.gameObject).onClick = Init_Lib;
        UIEventListener.Get(homePVP.gameObject).onClick = Init_PVP;
        UIEventListener.Get(homeReward.gameObject).onClick = Init_Reward;
        UIEventListener.Get(homeNoticeEdit.gameObject).onClick = OnEditHome;

    }

    /// <summary>
    /// Draws the same guild header as the home page into the grand widgets. It then adds the
    /// viewer's own rank card and a member list sorted by CompareMemberList.
    /// </summary>
    private void Init_Member() {
        nowPanel = AlliancePanel.ALLIACNE_Member;
        guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);
        grandID.text = "ID:" + guild.ID;
        grandLevel.text = "LV " + guild.Lev;
        grandExp.text = guild.Exp + "/" + guildUpInfo.nExp;
        grandExpProgress.value = (float)guild.Exp / (float)guildUpInfo.nExp;

        grandNotice.value = guild.Notice;
        grandName.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceName), guild.Name);
        grandNumber.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNumber), guild.GetRealMemberCount(), guildUpInfo.nNum);
        if (guild.nIcon < 0 || guild.nIcon >= IconList.Length)
            icon = 0;
        else
            icon = guild.nIcon;
        grandIcon.spriteName = IconList[icon];

        CGuild.ST_MemberInfo mInfo = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID);
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President || mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_Vicechairman)
        {
            NGUITools.SetActiveSelf(grandNoticeEdit.gameObject, true);
            grandNotice.enabled = true;
        }
        else
        {
            NGUITools.SetActiveSelf(grandNoticeEdit.gameObject, false);
            grandNotice.enabled = false;
            grandNotice.defaultText = string.Empty;
        }
        
        // An nStep outside the three listed ranks leaves the card's sprite and label as they were
        // from the previous draw.
        switch ((CGuild.EM_GuildStep)mInfo.nStep)
        {
           case CGuild.EM_GuildStep.EM_GuildStep_President:
                memberAllianceLevel.spriteName = "SGPIC-tongmeng001";
                memberAllianceLevel.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceLeader);
                break;
           case CGuild.EM_GuildStep.EM_GuildStep_Vicechairman:
                memberAllianceLevel.spriteName = "SGPIC-tongmeng002";
                memberAllianceLevel.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceAssistant);
                break;
           case CGuild.EM_GuildStep.EM_GuildStep_Normal:
                memberAllianceLevel.spriteName = "SGPIC-tongmeng003";
                memberAllianceLevel.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceMember);
               break;
        }
        memberPlayerLevel.text = "LV" + mInfo.nLev;
        memberPlayerName.text = mInfo.strName;
        UIEventListener.Get(memberGetSupport.gameObject).onClick = GetSupport;

        // Only the first GetRealMemberCount entries are copied, which is the same count the header
        // label shows.
        List<CGuild.ST_MemberInfo> stMemberInfos = new List<CGuild.ST_MemberInfo>();
        memberGrid.ClearUp();
        for (int i = 0; i < guild.GetRealMemberCount(); i++ )
        {
            CGuild.ST_MemberInfo info = guild.GetMemberInfoByIndx(i);
            stMemberInfos.Add(info);
        }
        stMemberInfos.Sort(CompareMemberList);
        for (int i = 0; i < stMemberInfos.Count; i++)
        {
            CGuild.ST_MemberInfo info = stMemberInfos[i];
            // The viewer is left out because they already have their own card. Entries whose nType
            // is not Member are left out as well.
            if (info.nPlayerID != CPlayer.Instance.m_PlayerID && info.nType == (int)CGuild.EM_MemberType.Member)
            {
                GameObject newItem = (GameObject)Instantiate(memberItem);
                NGUITools.SetActiveSelf(newItem, true);
                UILabel[] labels = newItem.GetComponentsInChildren<UILabel>();
                labels[1].text = info.strName;
                labels[2].text = "LV " + info.nLev;
                switch ((CGuild.EM_GuildStep)info.nStep)
                {
                    case CGuild.EM_GuildStep.EM_GuildStep_President:
                        labels[3].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceLeader);
                        break;
                    case CGuild.EM_GuildStep.EM_GuildStep_Vicechairman:
                        labels[3].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceAssistant);
                        break;
                    case CGuild.EM_GuildStep.EM_GuildStep_Normal:
                        labels[3].text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceMember);
                        break;
                }
                UIImageButton button = newItem.GetComponentInChildren<UIImageButton>();
                button.gameObject.GetComponent<SelectItem>().Index = info.nPlayerID;
                UIEventListener.Get(button.gameObject).onClick = Init_Support;
                // The index passed is the member's position in the sorted list, counting skipped
                // entries. For example, if the viewer sorts first, the first card added gets index
                // 1.
                memberGrid.AddEle(i, newItem);
            }
        }
        memberGrid.Reposition();
        
        UIEventListener.Get(grandMember.gameObject).onClick = Init_Grand;
        UIEventListener.Get(grandNews.gameObject).onClick = Init_NewsPanel;
        // A president's button is labelled and wired to dissolve; every other rank gets quit.
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President)
        {
            grandQuit.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceDissolveBtn);
            UIEventListener.Get(grandQuit.gameObject).onClick = OnDissolve;
        }
        else
        {
            grandQuit.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceQuitBtn);
            UIEventListener.Get(grandQuit.gameObject).onClick = OnQuit;
        }
         
        UIEventListener.Get(grandManager.gameObject).onClick = Init_Manager;
        UIEventListener.Get(grandNoticeEdit.gameObject).onClick = OnEditGrand;

        UIEventListener.Get(close.gameObject).onClick = OnBack;

        // The support badge tracks the player's pending nSupport, the same value GetSupport
        // checks.
        if (CPlayer.Instance.m_info.nSupport > 0)
        {
            NGUITools.SetActiveSelf(newSupport.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newSupport.gameObject, false);
        }
        // For example, GetMemberCount 12 and GetRealMemberCount 10 show the badge to a president
        // or vice chairman, but never to a Normal member.
        if (guild.GetRealMemberCount() < guild.GetMemberCount() && mInfo.nStep != (int)CGuild.EM_GuildStep.EM_GuildStep_Normal)
        {
            NGUITools.SetActiveSelf(newApply.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newApply.gameObject, false);
        }
    }

    /// <summary>
    /// Same header as the member view, followed by the guild log joined into one label instead of
    /// one row per entry.
    /// </summary>
    private void Init_News() {
        nowPanel = AlliancePanel.ALLIANCE_News;
        guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(guild.Lev);
        grandID.text = "ID:" + guild.ID;
        grandLevel.text = "LV " + guild.Lev;
        grandExp.text =  guild.Exp + "/" + guildUpInfo.nExp;
        grandExpProgress.value = (float)guild.Exp / (float)guildUpInfo.nExp;

        grandNotice.value = guild.Notice;
        grandName.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceName), guild.Name);
        grandNumber.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNumber), guild.GetRealMemberCount(), guildUpInfo.nNum);
        if (guild.nIcon < 0 || guild.nIcon >= IconList.Length)
            icon = 0;
        else
            icon = guild.nIcon;
        grandIcon.spriteName = IconList[icon];

        CGuild.ST_MemberInfo mInfo = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID);
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President || mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_Vicechairman)
        {
            NGUITools.SetActiveSelf(grandNoticeEdit.gameObject, true);
            grandNotice.enabled = true;
        }
        else
        {
            NGUITools.SetActiveSelf(grandNoticeEdit.gameObject, false);
            grandNotice.enabled = false;
            grandNotice.defaultText = string.Empty;
        }
        newsGrid.ClearUp();
        
        // Each line gets a trailing newline; ["a", "b"] becomes "a\nb\n". With an empty log,
        // content stays null, Replace is skipped, and the label receives null.
        string[] stringArray = guild.GetLogArry();
        string content = null;
        for(int i = 0; i < stringArray.Length; i++) {
            content += stringArray[i] + "\n";
        }
        if (content != null)
        {
            CStringContainer.Replace(ref content);
        }
        GameObject newItem = (GameObject)Instantiate(newsItem);
        NGUITools.SetActiveSelf(newItem, true);
        newItem.GetComponent<UILabel>().text = content;
        newsGrid.AddEle(0, newItem);

        newsGrid.Reposition();

        
        UIEventListener.Get(grandMember.gameObject).onClick = Init_Grand;
        UIEventListener.Get(grandNews.gameObject).onClick = Init_NewsPanel;
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President)
        {
            grandQuit.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceDissolveBtn);
            UIEventListener.Get(grandQuit.gameObject).onClick = OnDissolve;
        }
        else
        {
            grandQuit.GetComponentInChildren<UILabel>().text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceQuitBtn);
            UIEventListener.Get(grandQuit.gameObject).onClick = OnQuit;
        }
        UIEventListener.Get(grandManager.gameObject).onClick = Init_Manager;
        UIEventListener.Get(grandNoticeEdit.gameObject).onClick = OnEditGrand;
        UIEventListener.Get(close.gameObject).onClick = OnBack;

        if (guild.GetRealMemberCount() < guild.GetMemberCount() && mInfo.nStep != (int)CGuild.EM_GuildStep.EM_GuildStep_Normal)
        {
            NGUITools.SetActiveSelf(newApply.gameObject, true);
        }
        else
        {
            NGUITools.SetActiveSelf(newApply.gameObject, false);
        }
    }

    /// <summary>
    /// Used by the home page's member button and the member and news views' member tab; switches
    /// panels before filling them.
    /// </summary>
    private void Init_Grand(GameObject go) {
        SwitchPanel(AlliancePanel.ALLIACNE_Member);
        Init_Member();
    }

    private void Init_NewsPanel(GameObject go) {
        SwitchPanel(AlliancePanel.ALLIANCE_News);
        Init_News();
    }

    /// <summary>
    /// Opens the quest window; once it is loaded, OnDelegateQuest puts it into guild quest mode.
    /// </summary>
    private void Init_NoticeBar(GameObject go) {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest, OnDelegateQuest);
    }

    /// <summary>
    /// obj is the loaded window's GameObject, which must carry a CUIQuest component.
    /// </summary>
    private void OnDelegateQuest(UnityEngine.Object obj, System.Object data)
    {
        GameObject prefab = obj as GameObject;
        CUIQuest ui = prefab.GetComponent<CUIQuest>();
        ui.InitGuildQuest();
    }

    /// <summary>
    /// Allowed only when the current level's table row has nPve above 0. Opening is refused
    /// strictly between 03:00 and 05:00 device local time; at exactly 03:00:00 or 05:00:00 the
    /// window still opens.
    /// </summary>
    private void Init_PVE(GameObject go) {
        if (guildUpInfo.nPve > 0)
        {
            DateTime raidSleepStart, raidSleepEnd;

            DateTime now = DateTime.Now;
            raidSleepStart = new DateTime(now.Year, now.Month, now.Day, 3, 0, 0);
            raidSleepEnd = new DateTime(now.Year, now.Month, now.Day, 5, 0, 0);
            if (raidSleepStart < now && now < raidSleepEnd)
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RaidSleep));
            }
            else
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG, null);
            }
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoPve));
        }
    }

    /// <summary>
    /// getguildreward equal to 0 is treated as "not yet claimed". Update uses the same test to
    /// decide whether homeReward is visible.
    /// </summary>
    private void Init_Lib(GameObject go) {
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.getguildreward) == 0)
        {
            CTMsg tmsg = new CTMsg("MsgGetGuildReward");
            CTMsgProc.Instance.SendTMsg(tmsg);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoReward));
        }
    }

    /// <summary>
    /// Needs nPvp above 0 in the current level row. It sends a guild duel request of the Enemy
    /// type, then starts a wait indicator through UIWaitMgr.
    /// </summary>
    private void Init_PVP(GameObject go) {
        if (guildUpInfo.nPvp > 0)
        {
            CTMsg tmsg = new CTMsg("MsgDuelEventGuild");
            tmsg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_Enemy);
            CTMsgProc.Instance.SendTMsg(tmsg);
            UIWaitMgr.WaitTime(null, 0, 20);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoPvp));
        }
    }

    private void Init_Reward(GameObject go) {
    }
    /// <summary>
    /// Only a president or vice chairman may open the manager window; other ranks get a no-rights
    /// message.
    /// </summary>
    private void Init_Manager(GameObject go) {
        CGuild.ST_MemberInfo mInfo = guild.GetMemberInfo(CPlayer.Instance.m_PlayerID);
        if (mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_President || mInfo.nStep == (int)CGuild.EM_GuildStep.EM_GuildStep_Vicechairman)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager, null);
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoRight));
        }
    }
    /// <summary>
    /// go's SelectItem.Index holds the member's player ID set in Init_Member. The window opens only
    /// when usesupportcount is 0 and the viewer's level is strictly higher than the target's; at
    /// equal levels, such as 30 and 30, the low-level message is shown instead. The ID travels to
    /// OnDelegateSup as the data argument.
    /// </summary>
    private void Init_Support(GameObject go) {
        int id = go.GetComponent<SelectItem>().Index;
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.usesupportcount) == 0)
        {
            if (CPlayer.Instance.m_info.nLev > guild.GetMemberInfo(id).nLev)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support, OnDelegateSup, id);
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceHelpLow));
            }
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoSupCount));
        }
        
    }

    /// <summary>
    /// data is the boxed player ID from Init_Support; it must be set before Init so the window
    /// builds for that player.
    /// </summary>
    private void OnDelegateSup(UnityEngine.Object obj, System.Object data)
    {
        GameObject prefab = obj as GameObject;
        CUIAlliance_Support ui = prefab.GetComponent<CUIAlliance_Support>();
        ui.playerID = (int)data;
        ui.Init();
    }

    /// <summary>
    /// Shows a message box carrying the nSupport amount as Money income; with nothing pending, a
    /// screen message is shown instead.
    /// </summary>
    private void GetSupport(GameObject go) {
        if (CPlayer.Instance.m_info.nSupport > 0)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.AllianceGetSupport, null, null,
                                                 CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Default, CPlayer.Instance.m_info.nSupport);     
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoSup));
        }
        
    }
    
    /// <summary>
    /// Runs every frame while the home page is shown, so the reward button disappears as soon as
    /// getguildreward becomes non-zero.
    /// </summary>
    private void Update() {
        if (nowPanel == AlliancePanel.ALLIANCE_HomePage) {
            NGUITools.SetActiveSelf(homeReward.gameObject, CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.getguildreward) == 0 ? true : false);
        }
    }

    private void OnCreate(GameObject go) {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, null);
    }

    /// <summary>
    /// A join is refused only when CCoolDownMgr has an entry for 13 with time left. With no entry,
    /// or an expired one, MsgApplyInfo is sent with the guild ID stored on the clicked row's
    /// button.
    /// </summary>
    private void OnJoin(GameObject go) {
        if (CCoolDownMgr.Inst.Get(13) != null)
        {
            if (CCoolDownMgr.Inst.Get(13).GetLeftTime() > 0)
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceJoinBan));
            }
            else
            {
                int id = go.GetComponent<SelectItem>().Index;
                CTMsg tMsg = new CTMsg("MsgApplyInfo");
                tMsg.SetInt("GuildID", id);
                CTMsgProc.Instance.SendTMsg(tMsg);
            }
        }
        else
        {
            int id = go.GetComponent<SelectItem>().Index;
            CTMsg tMsg = new CTMsg("MsgApplyInfo");
            tMsg.SetInt("GuildID", id);
            CTMsgProc.Instance.SendTMsg(tMsg);
        }
    }

    private void OnClose(GameObject go) {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance, false);
    }

    /// <summary>
    /// Rebinds close to OnClose, because the member and news views had pointed it at OnBack.
    /// </summary>
    private void OnBack(GameObject go) {
        SwitchPanel(AlliancePanel.ALLIANCE_HomePage);
        Init_HomePage();
        UIEventListener.Get(close.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// MsgAmendGuild carries all four guild settings, so Verify, recruit info and icon are copied
    /// unchanged from guild alongside the new notice. Null strings are sent as empty strings.
    /// </summary>
    private void OnEditHome(GameObject go) {
        CTMsg tMsg = new CTMsg("MsgAmendGuild");
        tMsg.SetInt("Verify", guild.Verify ? 1 : 0);
        string info = null;
        if (guild.RecruitInfo == null)
        {
            info = string.Empty;
        }
        else
        {
            info = guild.RecruitInfo;
        }
        tMsg.SetString("ApplyInfo", info);

        string notice = null;
        if (homeNotice.value == null)
        {
            notice = string.Empty;
        }
        else
        {
            notice = homeNotice.value;
        }
        Debug.Log("Input:" + homeNotice.value);
        tMsg.SetString("Notice", notice);
        tMsg.SetInt("Icon", guild.nIcon);
        CTMsgProc.Instance.SendTMsg(tMsg);
    }

    /// <summary>
    /// Same message as OnEditHome, but the notice comes from the member and news views' input.
    /// </summary>
    private void OnEditGrand(GameObject go) {
        CTMsg tMsg = new CTMsg("MsgAmendGuild");
        tMsg.SetInt("Verify", guild.Verify ? 1 : 0);
        string info = null;
        if (guild.RecruitInfo == null) {
            info = string.Empty;
        }
        else {
            info = guild.RecruitInfo;
        }
        tMsg.SetString("ApplyInfo", info);

        string notice = null;
        if (grandNotice.value == null) {
            notice = string.Empty;
        }
        else {
            notice = grandNotice.value;
        }
        tMsg.SetString("Notice", notice);
        tMsg.SetInt("Icon", guild.nIcon);
        CTMsgProc.Instance.SendTMsg(tMsg);
    }

    /// <summary>
    /// Only shows a confirmation box of type AllianceQuit with the guild name in its text; nothing
    /// is sent to the server here.
    /// </summary>
    private void OnQuit(GameObject go) {
        string str = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceQuit), guild.Name);
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.AllianceQuit, str, string.Empty,
                                                 CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    /// <summary>
    /// Same text as OnQuit, but the box type is AllianceDissolve; nothing is sent here.
    /// </summary>
    private void OnDissolve(GameObject go) {
        string str = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceQuit), guild.Name);
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.AllianceDissolve, str, string.Empty,
                                                 CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
    }

    /// <summary>
    /// First merges every guild from CGuildMgr into allianceList, skipping IDs already present. The
    /// pattern also matches an empty string, hence the separate empty check. For input "105", the
    /// list becomes just guild 105 if it exists and empty otherwise, and the join view is redrawn.
    /// Empty or non-digit input reruns Init, which empties the list again.
    /// </summary>
    private void OnSearch(GameObject go) {
        string pattern = @"^[0-9]*$";
        Regex regex = new Regex(pattern);
        int nCount = CGuildMgr.Instance.GetGuildInfoCount();
        for(int nIdx = 0; nIdx < nCount; nIdx++) {
            CGuildMgr.ST_GuildInfo stGuildInfo = CGuildMgr.Instance.GetGuildInfoByIndx(nIdx);
            if (!allianceList.ContainsKey(stGuildInfo.nGuildID))
                allianceList.Add(stGuildInfo.nGuildID, stGuildInfo);
        }

        if (regex.IsMatch(joinInput.value) && joinInput.value != string.Empty) {
            int index = int.Parse(joinInput.value);
            CGuildMgr.ST_GuildInfo resultInfo = new CGuildMgr.ST_GuildInfo() ;
            if (allianceList.TryGetValue(index, out resultInfo))
            {
                allianceList.Clear();
                allianceList.Add(resultInfo.nGuildID, resultInfo);
                Init_Join();
            }
            else
            {
                allianceList.Clear();
                Init_Join();
            }
        }
        else
        {
            Init(gameObject);
        }
    }

    /// <summary>
    /// Sorts by ascending nStep, and within the same nStep by descending level. For example, two
    /// members of equal nStep at levels 20 and 35 order as 35 then 20.
    /// </summary>
    private int CompareMemberList(CGuild.ST_MemberInfo memberInfo1, CGuild.ST_MemberInfo memberInfo2)
    {
        if (memberInfo1.nStep < memberInfo2.nStep)
        {
            return -1;
        }
        else if (memberInfo1.nStep == memberInfo2.nStep)
        {
            return memberInfo2.nLev.CompareTo(memberInfo1.nLev);
        }
        else
        {
            return 1;
        }
    }
}
