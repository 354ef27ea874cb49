/*
 * Shows the detail panel for one activity: the attempts left, the cooldown time, and a row of
 * level entries that each start a fight. Init takes the activity from its table entry, picks the
 * VIP config that sets the attempt cap, and builds the level entries. Update then reads all six
 * cooldowns every frame and rewrites the labels for the chosen activity. ShowCoolDownAndLevel
 * switches between showing the cooldown label and showing the level-requirement labels. Clicking
 * an entry runs OnEnter, which checks cooldown, attempts, stamina and level in that order before
 * it sends the fight message.
 */
using UnityEngine;
public class CUIActivityDetail : MonoBehaviour {

    public UILabel activTimes;
    public UILabel activCoolDown;
    /// <summary>
    /// One entry per difficulty level. Entry i maps to fight table id 4 * activ + i - 3, and its
    /// first child UILabel shows the level requirement.
    /// </summary>
    public GameObject[] activLevel;
    /// <summary>
    /// Values match the activity table's nID, which Init stores in activ. Each type also reads
    /// cooldown slot value + 4 in Update, so Exp is slot 5 and Archar is slot 10.
    /// </summary>
    public enum ActivityType
    {
        ACTIVITY_Exp = 1,
        ACTIVITY_Money = 2,
        ACTIVITY_CountryFight_Saber = 3,
        ACTIVITY_CountryFight_Rider = 4,
        ACTIVITY_CountryFight_Lancer = 5,
        ACTIVITY_CountryFight_Archar = 6,
    }
    public UIButton close;
    /// <summary>
    /// Seconds left on each activity's cooldown, cached by Update so that Init and OnEnter read the
    /// last frame's value. Before the first Update they are all 0.
    /// </summary>
    private int nowTime_Exp;
    private int nowTime_Money;
    private int nowTime_Saber;
    private int nowTime_Rider;
    private int nowTime_Lancer;
    private int nowTime_Archar;
	// Use this for initialization
	void Start () {
        // OnClose only hides the panel through the UI manager, so this handler is added once here,
        // in Start.
        UIEventListener.Get(close.gameObject).onClick += OnClose;
	}
    /// <summary>
    /// Per-VIP-level config whose nParam is the attempt cap. It is shown as the denominator of the
    /// attempts label and compared with the used count in OnEnter.
    /// </summary>
    private CTBLInfo.ST_VipConfig vipConfig;
    private CTBLInfo.CActivFight activFight;
    /// <summary>
    /// Activity id set by Init. It stays 0 until then, which matches no case in the switches of
    /// Update or OnEnter.
    /// </summary>
    private int activ;
    // Update is called once per frame
    void Update()
    {
        // All six slots are read every frame even though only activ's is shown, so OnEnter always
        // compares against a value from the last frame.
        nowTime_Exp = CCoolDownMgr.Inst.Get(5).GetLeftTime();
        nowTime_Money = CCoolDownMgr.Inst.Get(6).GetLeftTime();
        nowTime_Saber = CCoolDownMgr.Inst.Get(7).GetLeftTime();
        nowTime_Rider = CCoolDownMgr.Inst.Get(8).GetLeftTime();
        nowTime_Lancer = CCoolDownMgr.Inst.Get(9).GetLeftTime();
        nowTime_Archar = CCoolDownMgr.Inst.Get(10).GetLeftTime();
        // The hidden attempts label is the "event closed" state set by Init, so nothing is
        // refreshed while closed, and ShowCoolDownAndLevel leaves the panel as Init set it.
        if (activTimes.gameObject.activeSelf)
        {
            switch (activ)
            {
                case (int)ActivityType.ACTIVITY_Exp:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Exp);
                        // Left count is cap minus used. For example, nParam 5 with 2 used gives
                        // the prefix text followed by 3/5. The other cases differ only in which
                        // count attribute and cooldown they read.
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_exp)) + "/" + vipConfig.nParam;
                    }
                    break;
                case (int)ActivityType.ACTIVITY_Money:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Money);
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_money)) + "/" + vipConfig.nParam;
                    }
                    break;
                case (int)ActivityType.ACTIVITY_CountryFight_Saber:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Saber);
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_saber)) + "/" + vipConfig.nParam;
                    }
                    break;
                case (int)ActivityType.ACTIVITY_CountryFight_Rider:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Rider);
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_rider)) + "/" + vipConfig.nParam;
                    }
                    break;
                case (int)ActivityType.ACTIVITY_CountryFight_Lancer:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Lancer);
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_lancer)) + "/" + vipConfig.nParam;
                    }
                    break;
                case (int)ActivityType.ACTIVITY_CountryFight_Archar:
                    {
                        activCoolDown.text = SecToLeftTime(nowTime_Archar);
                        activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_archar)) + "/" + vipConfig.nParam;
                    }
                    break;
            }
        }
        // Runs after the labels are rewritten, so it sees this frame's cooldown text.
        ShowCoolDownAndLevel();
    }
    public void Init(CTBLInfo.CActivity activityInfo)
    {
        int id = activityInfo.nID;
        activ = id;

        // Exp and Money share one VIP module, and the four country-fight types use the soldier
        // module, so the two groups can have different caps at the same VIP level.
        if (id == (int)ActivityType.ACTIVITY_Exp || id == (int)ActivityType.ACTIVITY_Money)
        {
            vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_EXPMONEYACTIV);
        }
        else
        {
            vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SOLDIERACTIV);
        }
        if (activityInfo.strComment != null)
        {
            // Replace takes the field by ref, so the processed text is written back into
            // activityInfo. A null comment is skipped.
            CStringContainer.Replace(ref activityInfo.strComment);
        }
        activFight = CTBLInfo.Inst.GetActivFightInfo(4 * id);
        switch (id)
        {
            case (int)ActivityType.ACTIVITY_Exp:
                {
                    // The nowTime values here come from the last Update. On an Init before any
                    // Update they are 0, so SecToLeftTime returns null and the cooldown label
                    // starts empty.
                    activCoolDown.text = SecToLeftTime(nowTime_Exp);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_exp)) + "/" + vipConfig.nParam;
                }
                break;
            case (int)ActivityType.ACTIVITY_Money:
                {
                    activCoolDown.text = SecToLeftTime(nowTime_Money);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_money)) + "/" + vipConfig.nParam;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Saber:
                {
                    activCoolDown.text = SecToLeftTime(nowTime_Saber);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_saber)) + "/" + vipConfig.nParam;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Rider:
                {
                    activCoolDown.text = SecToLeftTime(nowTime_Rider);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_rider)) + "/" + vipConfig.nParam;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Lancer:
                {
                    activCoolDown.text = SecToLeftTime(nowTime_Lancer);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_lancer)) + "/" + vipConfig.nParam;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Archar:
                {
                    activCoolDown.text = SecToLeftTime(nowTime_Archar);
                    activTimes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivLeftCount) + (vipConfig.nParam - CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_archar)) + "/" + vipConfig.nParam;
                }
                break;
            default:
                break;
        }
        // nIsOpen 0 hides the attempts label, the cooldown label and every level entry. Because
        // activTimes is then inactive, Update and ShowCoolDownAndLevel leave the panel as it is.
        if (activityInfo.nIsOpen == 0)
        {
            NGUITools.SetActiveSelf(activTimes.gameObject, false);
            NGUITools.SetActiveSelf(activCoolDown.gameObject, false);
            for(int i = 0; i < activLevel.Length; i++)
            {
                NGUITools.SetActiveSelf(activLevel[i], false);
            }
        }
        else
        {
            NGUITools.SetActiveSelf(activTimes.gameObject, true);
            NGUITools.SetActiveSelf(activCoolDown.gameObject, true);
            for (int i = 0; i < activLevel.Length; i++)
            {
                NGUITools.SetActiveSelf(activLevel[i], true);
                // Each activity owns four consecutive fight ids starting at 4 * id - 3. For id 2,
                // entries i = 0, 1, 2 read ids 5, 6, 7.
                CTBLInfo.CActivFight af = CTBLInfo.Inst.GetActivFightInfo(4*id+i-3);
                // Passing true includes inactive children, so lbs[0] is still found when the
                // requirement label was hidden earlier.
                UILabel[] lbs = activLevel[i].GetComponentsInChildren<UILabel>(true);
                if (CPlayer.Instance.m_info.nLev < af.nLimitLevel)
                {
                    NGUITools.SetActiveSelf(lbs[0].gameObject, true);
                    // Shown only while the player's level is below the entry's limit. For example,
                    // limit 30 at level 25 shows 30 followed by the level-needed text.
                    lbs[0].text = af.nLimitLevel + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivNeedLev);
                }
                else
                {
                    NGUITools.SetActiveSelf(lbs[0].gameObject, false);
                }
                // Stores the fight id on the entry, so OnEnter can look up cost, level and monster
                // team from the clicked object alone.
                activLevel[i].GetComponent<SelectItem>().Index = af.nID;
                // Assigned with = rather than +=, so calling Init again for another activity
                // replaces the handler instead of stacking a second one.
                UIEventListener.Get(activLevel[i].gameObject).onClick = OnEnter;
            }
        }
    }

    private void OnEnter(GameObject go)
    {
        // Used count and cooldown of the current activity. An activ outside the enum leaves both
        // at 0.
        int count = 0;
        int nowTime = 0;
        switch (activ)
        {
            case (int)ActivityType.ACTIVITY_Exp:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_exp);
                    nowTime = nowTime_Exp;
                }
                break;
            case (int)ActivityType.ACTIVITY_Money:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_money);
                    nowTime = nowTime_Money;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Saber:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_saber);
                    nowTime = nowTime_Saber;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Rider:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_rider);
                    nowTime = nowTime_Rider;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Lancer:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_lancer);
                    nowTime = nowTime_Lancer;
                }
                break;
            case (int)ActivityType.ACTIVITY_CountryFight_Archar:
                {
                    count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_archar);
                    nowTime = nowTime_Archar;
                }
                break;
            default:
                break;
        }
        // Checks run in a fixed order: cooldown, then the attempt cap, then stamina, then level.
        // Only the first failing reason is reported, with the invalid sound.
        if (nowTime > 0)
        {
            CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivCD));
        }
        else if (count < vipConfig.nParam)
        {
            // Stamina is compared with the clicked entry's nCostStamina. A shortfall opens the
            // no-stamina box, which offers stamina for rice.
            if (CPlayer.Instance.m_info.nStamina >= CTBLInfo.Inst.GetActivFightInfo(go.GetComponent<SelectItem>().Index).nCostStamina)
            {
                if (CPlayer.Instance.m_info.nLev >= CTBLInfo.Inst.GetActivFightInfo(go.GetComponent<SelectItem>().Index).nLimitLevel)
                {
                    CSGMediaPlayer.Click();
                    // The activity and fight ids are stored in BattleValueEx before sending. The
                    // message then carries the fight's monster team id as its Value.
                    CMNGlobalUpdate.BattleValueEx.CurrActivID = activ;
                    CMNGlobalUpdate.BattleValueEx.CurrActivFightID = go.GetComponent<SelectItem>().Index;
                    int monsterID = CTBLInfo.Inst.GetActivFightInfo(go.GetComponent<SelectItem>().Index).nMonsterTeam;
                    CTMsg msg = new CTMsg("MsgValue");
                    msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivFight);
                    msg.SetInt("Value", monsterID);

                    CTMsgProc.Instance.SendTMsg(msg);
                }
                else
                {
                    CSGMediaPlayer.Invalid();
                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivNoLev));
                }
            }
            else
            {
                CSGMediaPlayer.Invalid();
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoStamina, null, null, CUIMessage.EM_MessageIncomeType.Stamina, CUIMessage.EM_MessageCostType.Rice);
            }
        }
        else
        {
            CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivNoCount));
        }
    }
    /// <summary>
    /// Formats seconds as zero-padded hh:mm:ss without wrapping hours, so 36000 gives 10:00:00.
    /// Zero or negative input returns null, which ShowCoolDownAndLevel treats as no cooldown.
    /// </summary>
    public string SecToLeftTime(int sec)
    {
        string StrTime = null;
        if (sec <= 0)
        {
            sec = 0;
            return null;
        }
        int hour;
        int minute;
        int second;
        // Example with 3725 seconds: hour = 3725 / 3600 = 1, minute = 125 / 60 = 2, second = 125 %
        // 60 = 5, giving 01:02:05.
        hour = sec/3600;
        minute = ((sec%3600)/60);
        second = (sec%3600)%60;
        if (hour >= 10)
        {
            StrTime = hour.ToString() + ":";
        }
        else
        {
            StrTime = "0" + hour.ToString() + ":";
        }
        if (minute >= 10)
        {
            StrTime = StrTime + minute.ToString() + ":";
        }
        else
        {
            StrTime = StrTime + "0" + minute.ToString() + ":";
        }
        if (second >= 10)
        {
            StrTime = StrTime + second.ToString();
        }
        else
        {
            StrTime = StrTime + "0" + second.ToString();
        }
        
        return StrTime;
    }

    /// <summary>
    /// With no cooldown text, the cooldown label hides and each level entry's requirement label is
    /// recomputed. With cooldown text, the cooldown label shows and the entries stay visible with
    /// their labels unchanged.
    /// </summary>
    private void ShowCoolDownAndLevel()
    {
        if (!activTimes.gameObject.activeSelf)
        {
            return;
        }
        if (activCoolDown.text == null || activCoolDown.text == string.Empty)
        {
            NGUITools.SetActiveSelf(activCoolDown.gameObject, false);
            for (int i = 0; i < activLevel.Length; i++)
            {
                NGUITools.SetActiveSelf(activLevel[i], true);
                // Uses the same fight id mapping as Init, 4 * activ + i - 3, so the requirement
                // labels follow a level-up while the panel stays open.
                CTBLInfo.CActivFight af = CTBLInfo.Inst.GetActivFightInfo(4 * activ + i - 3);
                UILabel[] lbs = activLevel[i].GetComponentsInChildren<UILabel>(true);
                if (CPlayer.Instance.m_info.nLev < af.nLimitLevel)
                {
                    NGUITools.SetActiveSelf(lbs[0].gameObject, true);
                    lbs[0].text = af.nLimitLevel + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivNeedLev);
                }
                else
                {
                    NGUITools.SetActiveSelf(lbs[0].gameObject, false);
                }
            }
        }
        else
        {
            NGUITools.SetActiveSelf(activCoolDown.gameObject, true);
            for (int i = 0; i < activLevel.Length; i++)
            {
                NGUITools.SetActiveSelf(activLevel[i], true);
                UILabel[] lbs = activLevel[i].GetComponentsInChildren<UILabel>(true);
            }
        }
    }

    void OnClose(GameObject go)
    {
        // Hides the panel through the UI manager using its UI identity.
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_Detail, false);
    }
}
