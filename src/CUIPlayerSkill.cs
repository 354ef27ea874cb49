/*
 * Shows the player-skill panel as three horizontally scrolling rows, one per skill quality group
 * (1, 2 and 3), with each row centred on the skill currently picked for that group. Start fills
 * and sorts one list per group from the skill table, and Refresh moves each row's cursor onto the
 * skill the skill manager reports for that group. RefreshRow then lays the row's slots out around
 * the cursor. Arrow buttons and horizontal swipes step a cursor, but only onto skills whose unlock
 * level the player has reached. When the centred skill differs from every equipped skill, a toggle
 * request is sent. Clicking the centre slot opens the skill tip box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIPlayerSkill : IMonoUIBase
{
    public UIButton m_pCloseBtn;

    public UIButton m_pLeft1Btn;

    public UIButton m_pLeft2Btn;

    public UIButton m_pLeft3Btn;

    public UIButton m_pRight1Btn;

    public UIButton m_pRight2Btn;

    public UIButton m_pRight3Btn;

    /// <summary>
    /// Slot widgets for row 1; the middle element (index Length / 2) is the selected slot and the
    /// only one wired for clicks and swipes.
    /// </summary>
    public CUIPlayerSkillItem[] m_pRow1Items;

    public CUIPlayerSkillItem[] m_pRow2Items;

    public CUIPlayerSkillItem[] m_pRow3Items;

    public GameObject m_pMaskRow1;

    public GameObject m_pMaskRow2;

    public GameObject m_pMaskRow3;

    public UISprite m_pRow1;

    public UISprite m_pRow2;

    public UISprite m_pRow3;

    public CUIEquipStrengthEffectRoot m_uiLevelUpEffect;

    public GameObject m_objEffect;

    /// <summary>
    /// Skills of quality group 1 in sorted order; indexed by nCurRow1Index, and RefreshRow reads
    /// the neighbours on either side to fill the other slots.
    /// </summary>
    private List<CTBLInfo.ST_PlayerSkill> m_listRow1 = new List<CTBLInfo.ST_PlayerSkill>();

    private List<CTBLInfo.ST_PlayerSkill> m_listRow2 = new List<CTBLInfo.ST_PlayerSkill>();

    private List<CTBLInfo.ST_PlayerSkill> m_listRow3 = new List<CTBLInfo.ST_PlayerSkill>();

    /// <summary>
    /// Cursor into m_listRow1 for the centred skill; LoadIdx sets it from the equipped skill, and
    /// the toggle handlers move it one step at a time.
    /// </summary>
    private int nCurRow1Index;

    private int nCurRow2Index;

    private int nCurRow3Index;

    /// <summary>
    /// Index of the middle slot in m_pRow1Items, e.g. 2 for a five-slot row.
    /// </summary>
    protected int nSelectSlotIdx1;

    protected int nSelectSlotIdx2;

    protected int nSelectSlotIdx3;

    /// <summary>
    /// Mouse x recorded when a row is pressed; 0 means no press is pending, so a press at exactly x
    /// = 0 is ignored on release.
    /// </summary>
    private float fPressX;

    /// <summary>
    /// Times how long the level-up effect object stays visible; Update polls it while m_bPlayEffect
    /// is set.
    /// </summary>
    private CGameTimeout m_timer = new CGameTimeout(0, false);

    private bool m_bPlayEffect;

    private void Awake()
    {
        // The middle slot index must be known here, because the click and press listeners below
        // are bound to the centre items only.
        this.nSelectSlotIdx1 = this.m_pRow1Items.Length / 2;
        this.nSelectSlotIdx2 = this.m_pRow2Items.Length / 2;
        this.nSelectSlotIdx3 = this.m_pRow3Items.Length / 2;
        UIEventListener.Get(this.m_pLeft1Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow1Handler);
        UIEventListener.Get(this.m_pLeft2Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow2Handler);
        UIEventListener.Get(this.m_pLeft3Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow3Handler);
        UIEventListener.Get(this.m_pRight1Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow1Handler);
        UIEventListener.Get(this.m_pRight2Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow2Handler);
        UIEventListener.Get(this.m_pRight3Btn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnToggleRow3Handler);
        UIEventListener.Get(this.m_pRow1Items[this.nSelectSlotIdx1].gameObject).onClick += new UIEventListener.VoidDelegate(this.OnSkillHandler);
        UIEventListener.Get(this.m_pRow2Items[this.nSelectSlotIdx2].gameObject).onClick += new UIEventListener.VoidDelegate(this.OnSkillHandler);
        UIEventListener.Get(this.m_pRow3Items[this.nSelectSlotIdx3].gameObject).onClick += new UIEventListener.VoidDelegate(this.OnSkillHandler);
        UIEventListener.Get(this.m_pCloseBtn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnCloseHandler);
        // Presses on the row background and on the centre item both go to DragRow, which compares
        // release and press positions to detect a swipe.
        UIEventListener.Get(this.m_pRow1.gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
        UIEventListener.Get(this.m_pRow2.gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
        UIEventListener.Get(this.m_pRow3.gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
        UIEventListener.Get(this.m_pRow1Items[this.nSelectSlotIdx1].gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
        UIEventListener.Get(this.m_pRow2Items[this.nSelectSlotIdx2].gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
        UIEventListener.Get(this.m_pRow3Items[this.nSelectSlotIdx3].gameObject).onPress += new UIEventListener.BoolDelegate(this.DragRow);
    }

    private void Start()
    {
        this.m_listRow1.Clear();
        this.m_listRow2.Clear();
        this.m_listRow3.Clear();
        // Left arrows start hidden; the first toggle or Refresh-driven RefreshRow does not re-show
        // them, only the toggle handlers set arrow visibility.
        this.nSelectSlotIdx1 = this.m_pRow1Items.Length / 2;
        this.nSelectSlotIdx2 = this.m_pRow2Items.Length / 2;
        this.nSelectSlotIdx3 = this.m_pRow3Items.Length / 2;
        this.m_pLeft1Btn.gameObject.SetActive(false);
        this.m_pLeft2Btn.gameObject.SetActive(false);
        this.m_pLeft3Btn.gameObject.SetActive(false);
        // Skills come grouped by quality key; a missing key leaves that row's list empty.
        Dictionary<int, List<CTBLInfo.ST_PlayerSkill>> dictionary = CTBLInfo.Inst.GetPlayerSkillWithQuality();
        if (dictionary.ContainsKey(1))
        {
            this.m_listRow1.AddRange(dictionary[1]);
        }
        if (dictionary.ContainsKey(2))
        {
            this.m_listRow2.AddRange(dictionary[2]);
        }
        if (dictionary.ContainsKey(3))
        {
            this.m_listRow3.AddRange(dictionary[3]);
        }
        // Sorting uses the default comparer of ST_PlayerSkill, so neighbouring slots follow that
        // ordering.
        this.m_listRow1.Sort();
        this.m_listRow2.Sort();
        this.m_listRow3.Sort();
        // Refresh must run after the lists are filled, since LoadIdx searches them for the
        // equipped skill IDs.
        this.Refresh(false);
        Debug.Log("CUIPlayerSkill.Start");
    }

    private void DragRow(GameObject obj, bool isPress)
    {
        if (isPress)
        {
            this.fPressX = Input.mousePosition.x;
        }
        else if (this.fPressX != 0f && Input.mousePosition.x != this.fPressX)
        {
            float x = Input.mousePosition.x;
            // Swiping left moves to the next skill, the same as pressing the right arrow, e.g.
            // press at 300 and release at 280 gives -20, so the right-arrow step is used.
            if (x - this.fPressX < -10f)
            {
                if (obj == this.m_pRow1.gameObject || obj == this.m_pRow1Items[this.nSelectSlotIdx1].gameObject)
                {
                    this.OnToggleRow1Handler(this.m_pRight1Btn.gameObject);
                }
                if (obj == this.m_pRow2.gameObject || obj == this.m_pRow2Items[this.nSelectSlotIdx2].gameObject)
                {
                    this.OnToggleRow2Handler(this.m_pRight2Btn.gameObject);
                }
                if (obj == this.m_pRow3.gameObject || obj == this.m_pRow3Items[this.nSelectSlotIdx3].gameObject)
                {
                    this.OnToggleRow3Handler(this.m_pRight3Btn.gameObject);
                }
            }
            else if (x - this.fPressX > 10f)
            {
                if (obj == this.m_pRow1.gameObject || obj == this.m_pRow1Items[this.nSelectSlotIdx1].gameObject)
                {
                    this.OnToggleRow1Handler(this.m_pLeft1Btn.gameObject);
                }
                if (obj == this.m_pRow2.gameObject || obj == this.m_pRow2Items[this.nSelectSlotIdx2].gameObject)
                {
                    this.OnToggleRow2Handler(this.m_pLeft2Btn.gameObject);
                }
                if (obj == this.m_pRow3.gameObject || obj == this.m_pRow3Items[this.nSelectSlotIdx3].gameObject)
                {
                    this.OnToggleRow3Handler(this.m_pLeft3Btn.gameObject);
                }
            }
            // Clearing the press position makes a later release without a fresh press do nothing.
            this.fPressX = 0f;
        }
    }

    private void LoadIdx()
    {
        if (CPlayerSkillManager.Instance.m_pPlayerSkill1 != null)
        {
            // FindIndex returns -1 when the equipped skill is not in this row's list; when no
            // skill is equipped for the group, the cursor keeps its previous value.
            this.nCurRow1Index = this.m_listRow1.FindIndex((CTBLInfo.ST_PlayerSkill pSkill) => pSkill.nSkillID == CPlayerSkillManager.Instance.m_pPlayerSkill1.m_pSkillInfo.nSkillID);
        }
        if (CPlayerSkillManager.Instance.m_pPlayerSkill2 != null)
        {
            this.nCurRow2Index = this.m_listRow2.FindIndex((CTBLInfo.ST_PlayerSkill pSkill) => pSkill.nSkillID == CPlayerSkillManager.Instance.m_pPlayerSkill2.m_pSkillInfo.nSkillID);
        }
        if (CPlayerSkillManager.Instance.m_pPlayerSkill3 != null)
        {
            this.nCurRow3Index = this.m_listRow3.FindIndex((CTBLInfo.ST_PlayerSkill pSkill) => pSkill.nSkillID == CPlayerSkillManager.Instance.m_pPlayerSkill3.m_pSkillInfo.nSkillID);
        }
    }

    /// <summary>
    /// Fills every slot of a row with the skills centred on idx and reports whether every slot
    /// holding a skill is locked (true also when no slot holds one); Refresh uses that result to
    /// show the row's mask.
    /// </summary>
    private bool RefreshRow(int idx, CUIPlayerSkillItem[] row, List<CTBLInfo.ST_PlayerSkill> targetList)
    {
        bool result = true;
        int half = row.Length / 2;
        for (int i = 0; i < row.Length; i++)
        {
            // Maps slot i to a list position around the cursor, e.g. five slots (half = 2) with
            // idx 3 gives positions 1 to 5; positions outside the list pass -1 so the slot gets no
            // skill.
            int listIdx = idx - half + i;
            int nItemID = (listIdx < 0 || listIdx >= targetList.Count) ? -1 : targetList[listIdx].nSkillID;
            row[i].InitItem(nItemID);
            if (row[i].m_bHasItem)
            {
                result = (result && row[i].m_bIsLock);
            }
        }
        // A toggle request goes out only when the centred skill is a real ID and matches none of
        // the three equipped skills, so re-showing an equipped skill sends nothing.
        if (!CPlayerSkillManager.Instance.IsSameWith1(row[half].m_nID) && !CPlayerSkillManager.Instance.IsSameWith2(row[half].m_nID) && !CPlayerSkillManager.Instance.IsSameWith3(row[half].m_nID) && row[half].m_nID > 0)
        {
            Debug.Log("RefreshRow Request: " + row[half].m_nID);
            CTMsg msg = new CTMsg("MsgPlayerSkillToggleReq");
            msg.SetInt("nNowSkillID", row[half].m_nID);
            CTMsgProc.Instance.SendTMsg(msg);
        }
        // The centre slot may carry an info board that shows details of the selected skill.
        CUIPlayerSkillInfoBoard component = row[half].GetComponent<CUIPlayerSkillInfoBoard>();
        if (component != null)
        {
            component.SetInfo(row[half].m_nID);
        }
        return result;
    }

    private void OnToggleRow1Handler(GameObject obj)
    {
        // The old cursor is kept so it can be restored if the target skill is still level-locked.
        int curRow1Index = this.nCurRow1Index;
        if (obj == this.m_pLeft1Btn.gameObject)
        {
            this.nCurRow1Index--;
        }
        else if (obj == this.m_pRight1Btn.gameObject)
        {
            this.nCurRow1Index++;
        }
        // Clamping keeps the cursor in [0, Count - 1], e.g. stepping right from the last of 4
        // entries stays at 3; a call from a button other than the two arrows only clamps.
        this.nCurRow1Index = Mathf.Min(this.nCurRow1Index, this.m_listRow1.Count - 1);
        this.nCurRow1Index = Mathf.Max(this.nCurRow1Index, 0);
        // Arrows are shown only where a further step exists.
        this.m_pLeft1Btn.gameObject.SetActive(this.nCurRow1Index > 0);
        this.m_pRight1Btn.gameObject.SetActive(this.nCurRow1Index < this.m_listRow1.Count - 1);
        // A skill above the player's level is not selected: a message shows the unlock level and
        // the cursor goes back, so no row refresh or toggle request happens.
        if (CPlayer.Instance.m_info.nLev < this.m_listRow1[this.nCurRow1Index].nUnlockLevel)
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillUnlockLevel), this.m_listRow1[this.nCurRow1Index].nUnlockLevel));
            this.nCurRow1Index = curRow1Index;
            return;
        }
        this.RefreshRow(this.nCurRow1Index, this.m_pRow1Items, this.m_listRow1);
    }

    private void OnToggleRow2Handler(GameObject obj)
    {
        int curRow2Index = this.nCurRow2Index;
        if (obj == this.m_pRight2Btn.gameObject)
        {
            this.nCurRow2Index++;
        }
        else if (obj == this.m_pLeft2Btn.gameObject)
        {
            this.nCurRow2Index--;
        }
        this.nCurRow2Index = Mathf.Min(this.nCurRow2Index, this.m_listRow2.Count - 1);
        this.nCurRow2Index = Mathf.Max(this.nCurRow2Index, 0);
        this.m_pLeft2Btn.gameObject.SetActive(this.nCurRow2Index > 0);
        this.m_pRight2Btn.gameObject.SetActive(this.nCurRow2Index < this.m_listRow2.Count - 1);
        if (CPlayer.Instance.m_info.nLev < this.m_listRow2[this.nCurRow2Index].nUnlockLevel)
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillUnlockLevel), this.m_listRow2[this.nCurRow2Index].nUnlockLevel));
            this.nCurRow2Index = curRow2Index;
            return;
        }
        this.RefreshRow(this.nCurRow2Index, this.m_pRow2Items, this.m_listRow2);
    }

    private void OnToggleRow3Handler(GameObject obj)
    {
        int curRow3Index = this.nCurRow3Index;
        if (obj == this.m_pLeft3Btn.gameObject)
        {
            this.nCurRow3Index--;
        }
        else if (obj == this.m_pRight3Btn.gameObject)
        {
            this.nCurRow3Index++;
        }
        this.nCurRow3Index = Mathf.Min(this.nCurRow3Index, this.m_listRow3.Count - 1);
        this.nCurRow3Index = Mathf.Max(this.nCurRow3Index, 0);
        this.m_pLeft3Btn.gameObject.SetActive(this.nCurRow3Index > 0);
        this.m_pRight3Btn.gameObject.SetActive(this.nCurRow3Index < this.m_listRow3.Count - 1);
        if (CPlayer.Instance.m_info.nLev < this.m_listRow3[this.nCurRow3Index].nUnlockLevel)
        {
            CUIScreenTextMgr.Instance.AddLog(string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillUnlockLevel), this.m_listRow3[this.nCurRow3Index].nUnlockLevel));
            this.nCurRow3Index = curRow3Index;
            return;
        }
        this.RefreshRow(this.nCurRow3Index, this.m_pRow3Items, this.m_listRow3);
    }

    /// <summary>
    /// Each check compares against the centre slot of one row and needs a non-negative cursor,
    /// since LoadIdx can leave -1 when the equipped skill is not listed.
    /// </summary>
    private void OnSkillHandler(GameObject obj)
    {
        CSGMediaPlayer.Click();
        if (obj == this.m_pRow1Items[this.nSelectSlotIdx1].gameObject && this.nCurRow1Index >= 0)
        {
            // The table entry for the centred skill is passed as load data and reaches the tip box
            // through OnPlayerSkillLoadComplete.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkillTip, new XTLoadTask.OnComplate(this.OnPlayerSkillLoadComplete), this.m_listRow1[this.nCurRow1Index], false);
        }
        if (obj == this.m_pRow2Items[this.nSelectSlotIdx2].gameObject && this.nCurRow2Index >= 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkillTip, new XTLoadTask.OnComplate(this.OnPlayerSkillLoadComplete), this.m_listRow2[this.nCurRow2Index], false);
        }
        if (obj == this.m_pRow3Items[this.nSelectSlotIdx3].gameObject && this.nCurRow3Index >= 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkillTip, new XTLoadTask.OnComplate(this.OnPlayerSkillLoadComplete), this.m_listRow3[this.nCurRow3Index], false);
        }
    }

    private void OnPlayerSkillLoadComplete(UnityEngine.Object obj, object data)
    {
        // The loaded tip object is expected to carry a CUIPlayerSkillBox, which takes the skill
        // entry and fills its own widgets.
        CUIPlayerSkillBox skillBox = (obj as GameObject).GetComponent<CUIPlayerSkillBox>();
        skillBox.OnLoadComplete(data);
    }

    /// <summary>
    /// Syncs all three cursors with the equipped skills, redraws the rows and shows each row's mask
    /// when all its filled slots are locked; passing true also starts the timed level-up effect.
    /// </summary>
    public void Refresh(bool bPlayEffect = false)
    {
        this.LoadIdx();
        bool active = this.RefreshRow(this.nCurRow1Index, this.m_pRow1Items, this.m_listRow1);
        bool active2 = this.RefreshRow(this.nCurRow2Index, this.m_pRow2Items, this.m_listRow2);
        bool active3 = this.RefreshRow(this.nCurRow3Index, this.m_pRow3Items, this.m_listRow3);
        this.m_pMaskRow1.gameObject.SetActive(active);
        this.m_pMaskRow2.gameObject.SetActive(active2);
        this.m_pMaskRow3.gameObject.SetActive(active3);
        if (bPlayEffect && bPlayEffect)
        {
            this.OnCreateLevUpEffect();
        }
    }

    private void OnCloseHandler(GameObject obj)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkill, false, true);
    }

    /// <summary>
    /// Spawns a copy of the one-shot level-up effect under the target, placed at its local origin
    /// with unit scale.
    /// </summary>
    public void ShowEffect(GameObject objTarget)
    {
        GameObject effect = UnityEngine.Object.Instantiate(this.m_uiLevelUpEffect.m_objOneStrengthEffect) as GameObject;
        effect.transform.parent = objTarget.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Subscribes to item-bag and material-bag changes while the panel is visible and unsubscribes
    /// when hidden; a new delegate for the same method and instance compares equal to the one
    /// registered.
    /// </summary>
    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            CPlayer.Instance.m_objItemBag.RegistChgDlg(new CBag.OnBagChg(this.OnItemBagChg), true);
            CPlayer.Instance.m_objMatBag.RegistChgDlg(new CBag.OnBagChg(this.OnItemBagChg), true);
        }
        else
        {
            CPlayer.Instance.m_objItemBag.UnRegistChgDlg(new CBag.OnBagChg(this.OnItemBagChg));
            CPlayer.Instance.m_objMatBag.UnRegistChgDlg(new CBag.OnBagChg(this.OnItemBagChg));
        }
    }

    private void OnItemBagChg(int nBagType, int nOwnerID, int nSubID, int nPos, int nItemID)
    {
    }

    /// <summary>
    /// Shows the effect object and starts the timer; Update hides it again once the timer runs out.
    /// </summary>
    private void OnCreateLevUpEffect()
    {
        NGUITools.SetActiveSelf(this.m_objEffect, true);
        this.m_bPlayEffect = true;
        this.m_timer.Startup(1000);
    }

    private void Update()
    {
        if (this.m_bPlayEffect && this.m_timer.IsTimeOut())
        {
            NGUITools.SetActiveSelf(this.m_objEffect, false);
            this.m_bPlayEffect = false;
        }
    }
}
