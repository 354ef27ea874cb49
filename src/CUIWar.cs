/*
 * Drives a chapter and level selection screen with Normal and Elite modes. Initalize runs once: it
 * registers two CLevelQuest callbacks, creates ten level buttons and nine chapter buttons, wires
 * the mode, close and receive buttons, and then calls Refresh. RefreshChapter fills every level
 * button and the chapter award slots from table data for lastChapter in currMode. OnCdnValueChg
 * and OnChaterStarChg then update single buttons or the star label as quest data changes.
 * OnDestroy removes the callbacks so CLevelQuest stops calling into a destroyed screen.
 */
using UnityEngine;


public class CUIWar :  MonoBehaviour
{
    public UIButton btn_Close;

    public UIImageButton btn_Normal;
    public UIImageButton btn_Elite;
    public UIImageButton btn_Receive;

    public UILabel txt_Chapter;
    public UILabel txt_ChaptetStar;

    public UIGrid grid_Chapter;

    public GameObject go_Level;
    public GameObject go_Chapter;
    public Transform transf_ParentLevel;
    public CUIBaseBag[] img_ChapterAward;

    public enum LevelMode
    {
        Normal,
        Elite
    }

    CUIChapter[] btn_Chapter;

    /// <summary>
    /// Holds ten slots, which matches the hard-coded loop bounds in Initalize, RefreshChapter and
    /// OnDestroy; RefreshChapter reads the first ten ids of a chapter's level array.
    /// </summary>
    WarLevelContral[] btn_Level = new WarLevelContral[10];

    bool bInitalize = false;

    /// <summary>
    /// 0-based index into btn_Level of the highlighted level, or -1 when no level is highlighted.
    /// </summary>
    int lastSelectIndex = -1;
    /// <summary>
    /// 0-based chapter index, the same value passed to GetChapterInfo and sent by OnReceive.
    /// </summary>
    int lastChapter = 0;

    CTBLInfo.ChapterInfo currChapterInfo;

    public LevelMode currMode = LevelMode.Normal;

    void Start()
    {
        if (!bInitalize)
        {
            Initalize();
        }
    }

    void Initalize()
    {
        CLevelQuest.Instance.RegUesrDlg(OnCdnValueChg);
        CLevelQuest.Instance.RegQuestChapterStarDlg(OnChaterStarChg);

        Vector3 origion = new Vector3(-98, 117, 0);
        for (int i = 0; i < 10; ++i)
        {
            GameObject item = (GameObject)Object.Instantiate(go_Level);
            NGUITools.SetActiveByEnable(item, true);
            item.transform.parent = transf_ParentLevel;
            item.transform.localScale = Vector3.one;
            // Lays the buttons out five per row, 145 apart horizontally and 188 lower per row: i =
            // 7 gives column 2, row 1, so (192, -71, 0).
            item.transform.localPosition = origion + new Vector3(i % 5 * 145, i / 5 * -188, 0f);

            btn_Level[i] = item.GetComponent<WarLevelContral>();
            btn_Level[i].Select = true;
            btn_Level[i].Boss = (i + 1) % 5 == 0;
            // Serial is 1-based, and OnSelectLevel subtracts one from the index it receives to get
            // back to the array slot.
            btn_Level[i].Serial = i + 1;
            btn_Level[i].OnSelect = OnSelectLevel;
        }

        btn_Chapter = new CUIChapter[9];

        for (int i = 0; i < 9; ++i)
        {
            GameObject item = (GameObject)Object.Instantiate(go_Chapter);
            NGUITools.SetActiveByEnable(item, true);

            item.transform.parent = grid_Chapter.transform;
            item.transform.localScale = Vector3.one;

            btn_Chapter[i] = item.GetComponent<CUIChapter>();
            btn_Chapter[i].Index = i;
            btn_Chapter[i].OnSelect = OnSelectChapter;
        }
        lastSelectIndex = -1;
        lastChapter = 0;
        grid_Chapter.Reposition();

        UIEventListener li = null;
        li = UIEventListener.Get(btn_Close.gameObject);
        li.onClick = OnClose;

        li = UIEventListener.Get(btn_Normal.gameObject);
        li.onClick = OnNormal;

        li = UIEventListener.Get(btn_Elite.gameObject);
        li.onClick = OnElite;

        li = UIEventListener.Get(btn_Receive.gameObject);
        li.onClick = OnReceive;
        bInitalize = true;

        Refresh();
    }

    private void OnElite(GameObject go)
    {
        if (currMode == LevelMode.Elite)
            return;

        // RefreshChapter may switch back to Normal if the chapter has no unlocked elite level.
        currMode = LevelMode.Elite;
        lastSelectIndex = -1;
        RefreshChapter(lastChapter);
    }

    private void OnNormal(GameObject go)
    {
        if (currMode == LevelMode.Normal)
            return;

        currMode = LevelMode.Normal;
        lastSelectIndex = -1;
        RefreshChapter(lastChapter);
    }

    private void OnReceive(GameObject go)
    {
        CTMsg Msg = new CTMsg("MsgChapterAward");
        Msg.SetInt("PlayerID", CPlayer.Instance.GetID());
        Msg.SetInt("Chapter", lastChapter);
        CTMsgProc.Instance.SendTMsg(Msg);
    }

    private void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuWar, false);
    }

    /// <summary>
    /// Runs after the ready-war UI loads; data is the boxed 0-based button index passed by
    /// OnSelectLevel. The label prefix is fixed and does not follow currMode.
    /// </summary>
    void ReadyLevel(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                CUIReadyWar cReadyWar = go.GetComponent<CUIReadyWar>();
                if (cReadyWar != null)
                {
                    cReadyWar.RefreshLevel("普通关卡 " + btn_Level[(int)data].Serial, btn_Level[(int)data].Serial);
                }
            }
        }
    }

    private void OnSelectLevel(int index)
    {
        // Index 3 selects slot 2 after clearing the old highlight. Picking the same level again
        // skips this step but still reopens the ready-war UI.
        if (lastSelectIndex != index - 1)
        {
            if (lastSelectIndex != -1)
            {
                btn_Level[lastSelectIndex].Select = false;
            }
            lastSelectIndex = index - 1;
            btn_Level[lastSelectIndex].Select = true;
        }

        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve, ReadyLevel, index - 1);
    }

    void OnSelectChapter(int index)
    {
        // Clicks on the current chapter or on a locked one are ignored; Lock is set by
        // RefreshChapterList.
        if (index != lastChapter && btn_Chapter[index].Lock == false)
        {
            lastSelectIndex = -1;
            lastChapter = index;
            RefreshChapter(index);
        }
    }

    void RefreshChapter(int chapter)
    {
        currChapterInfo = CTBLInfo.Inst.GetChapterInfo(chapter);
        // An unknown chapter leaves the buttons and awards showing what they showed before.
        if (currChapterInfo == null)
            return;


        // Elite is available when any elite level is unlocked; otherwise the mode is forced back
        // to Normal before the level array is chosen.
        btn_Elite.isEnabled = GetChapterStatus(currChapterInfo.LevelElite) != CLevelQuest.EM_QuestStatus.Lock;
        if (!btn_Elite.isEnabled)
            currMode = LevelMode.Normal;

        if (currChapterInfo != null)
        {
            txt_Chapter.text = currChapterInfo.ChapterDes;

            int[] tempArray = currMode == LevelMode.Elite ? currChapterInfo.LevelElite : currChapterInfo.LevelList;

            for (int i = 0; i < 10; ++i)
            {
                int id = tempArray[i];
                CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(tempArray[i]);
                btn_Level[i].Name = currMode == LevelMode.Elite ? "精英关卡" : "普通关卡";
                btn_Level[i].Select = false;
                btn_Level[i].Active = true;
                btn_Level[i].LevelID = id;
                btn_Level[i].QuestID = levelInfo.nQuestIdx;
                btn_Level[i].Lock = CLevelQuest.GetLevelStatus(levelInfo.nQuestIdx) == CLevelQuest.EM_QuestStatus.Lock;
                btn_Level[i].Score = CLevelQuest.GetLevelStar(levelInfo.nQuestIdx);

                // Shows remaining attempts over the limit: a limit of 5 with 2 used gives "3/5".
                btn_Level[i].txt_Count.text = (levelInfo.nJoinCount - CLevelQuest.GetLevelCount(levelInfo.nQuestIdx)) + "/" + levelInfo.nJoinCount;
            }
        }

        CTBLInfo.AwardPack awards = CTBLInfo.Inst.GetChapterAwards(currChapterInfo.ID, CLevelQuest.GetLeveChapterReward(currChapterInfo.ID), currMode == LevelMode.Normal);
        for (int i = 0; i < img_ChapterAward.Length; ++i)
        {
            // Slots beyond the pack's award count are hidden; filled slots are refreshed but not
            // reactivated here.
            if (i < awards.m_Awards.Count)
            {
                img_ChapterAward[i].Refresh(awards.m_Awards[i].BagID);
                img_ChapterAward[i].Number = awards.m_Awards[i].BagNum;
            }
            else
            {
                img_ChapterAward[i].Active = false;
            }
        }

        txt_ChaptetStar.text = "X" + CLevelQuest.GetLeveChapterStar(currChapterInfo.ID);
        // Receiving is enabled only while m_Line is below the chapter's star total: 12 against 15
        // enables it, 15 against 15 does not.
        btn_Receive.isEnabled = awards.m_Line < CLevelQuest.GetLeveChapterStar(currChapterInfo.ID);

        lastChapter = chapter;
    }

    void RefreshChapterList()
    {
        for (int i = 0; i < btn_Chapter.Length; ++i)
        {
            CTBLInfo.ChapterInfo info = CTBLInfo.Inst.GetChapterInfo(i);

            if (info != null)
            {
                btn_Chapter[i].Chapter = info.Chapter;
                btn_Chapter[i].ChapterName = info.ChapterName;
                btn_Chapter[i].ICON = info.Icon;
                btn_Chapter[i].Rank = CLevelQuest.GetLeveChapterStar(info.ID);
                // A chapter counts as locked only when every level in its normal list is locked;
                // chapters without table data keep their previous values.
                btn_Chapter[i].Lock = GetChapterStatus(info.LevelList) == CLevelQuest.EM_QuestStatus.Lock;
            }
        }
    }

    void Refresh()
    {
        // Updates the chapter Lock flags that OnSelectChapter checks, then redraws the current
        // chapter.
        RefreshChapterList();
        RefreshChapter(lastChapter);
    }

    void OnDestroy()
    {
        for (int i = 0; i < 10; ++i)
        {
            // Only the level buttons are destroyed here; unregistering keeps CLevelQuest from
            // calling into this destroyed component.
            Destroy(btn_Level[i].gameObject);
        }
        CLevelQuest.Instance.UnregUesrDlg(OnCdnValueChg);
        CLevelQuest.Instance.UnregQuestChapterStarDlg(OnChaterStarChg);
    }

    CLevelQuest.EM_QuestStatus GetChapterStatus(int[] levelList)
    {
        // A null or empty list, or one whose levels are all locked, counts as locked; one unlocked
        // level is enough to unlock the chapter.
        if (levelList == null)
            return CLevelQuest.EM_QuestStatus.Lock;

        foreach (int lvID in levelList)
        {
            if (CLevelQuest.GetLevelStatusByLvID(lvID) != CLevelQuest.EM_QuestStatus.Lock)
            {
                return CLevelQuest.EM_QuestStatus.UnLock;
            }
        }

        return CLevelQuest.EM_QuestStatus.Lock;
    }

    public void OnChaterStarChg(int nIdx, int nValue)
    {
        // Only the star label changes here; the receive button is rechecked on the next
        // OnCdnValueChg or RefreshChapter.
        if (currChapterInfo != null && nIdx == currChapterInfo.ID)
        {
            txt_ChaptetStar.text = "X" + nValue;
        }
    }

    public void OnCdnValueChg(int idQuest, int nIdx, int nValue)
    {
        for (int i = 0; i < btn_Level.Length; ++i)
        {
            // nIdx is matched against each button's QuestID, which RefreshChapter sets, so changes
            // for levels outside the shown chapter and mode are ignored.
            if (btn_Level[i].QuestID == nIdx)
            {
                switch ((QuestType)idQuest)
                {
                    case QuestType.QuestStatus:
                        // A zero status deactivates and locks the button; any other value
                        // activates and unlocks it.
                        btn_Level[i].Active = nValue != 0;
                        btn_Level[i].Lock = nValue == 0;
                        break;
                    case QuestType.QuestStar:
                        btn_Level[i].Score = nValue;
                        break;
                    case QuestType.QuestCount:
                        CTBLInfo.LevelInfo info = CTBLInfo.Inst.GetLevelInfo(btn_Level[i].LevelID);
                        // nValue is the used count, so with a limit of 5 and nValue 4 the label
                        // reads "1/5".
                        btn_Level[i].txt_Count.text = (info.nJoinCount - nValue) + "/" + info.nJoinCount;
                        break;
                }
            }
        }
        if (currChapterInfo == null)
            return;

        // Award slots and the receive button are recomputed on every change, using the same rules
        // as RefreshChapter.
        CTBLInfo.AwardPack awards = CTBLInfo.Inst.GetChapterAwards(currChapterInfo.ID, CLevelQuest.GetLeveChapterReward(currChapterInfo.ID), currMode == LevelMode.Normal);
        for (int i = 0; i < img_ChapterAward.Length; ++i)
        {
            if (i < awards.m_Awards.Count)
            {
                img_ChapterAward[i].Refresh(awards.m_Awards[i].BagID);
                img_ChapterAward[i].Number = awards.m_Awards[i].BagNum;
            }
            else
            {
                img_ChapterAward[i].Active = false;
            }
        }
        btn_Receive.isEnabled = awards.m_Line < CLevelQuest.GetLeveChapterStar(currChapterInfo.ID);
    }
}
