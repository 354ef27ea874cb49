/*
 * Shows the results of a sweep run: totals through setter-only properties, a scrollable row of
 * award items and a scrollable row of heroes. ShowItem and ShowHero reuse grid elements, cloning
 * templates from mgr_ItemRoot only when the grid has too few, and hide extras. Each grid's
 * reposition callback resets its scroll view and clamps the x position. Update shows the left and
 * right arrows by comparing each scroll view's x with that clamp and the content width. Both
 * buttons close the panel.
 */
using UnityEngine;

public class CUISweep : MonoBehaviour
{
    public CUISweepRoot mgr_ItemRoot;
    public UILabel txt_Money;
    public UILabel txt_Exp;
    public UILabel txt_Soul;
    public UILabel txt_Count;
    public UILabel txt_Sp;
    public UILabel txt_Lv;
    public UILabel txt_Carry;
    public UIButton btn_Close;
    public UIImageButton btn_Enter;
    public UIGrid grid_Hero;
    public UIGrid grid_Item;
    public UIScrollView sv_HeroPanel;
    public UIScrollView sv_ItemPanel;
    public GameObject img_ItemLeft;
    public GameObject img_ItemRight;
    public GameObject img_HeroLeft;
    public GameObject img_HeroRight;

    private int m_nHeroCount;
    private int m_nItemCount;

    /// <summary>
    /// Scratch list for ShowHero only; cleared at the end of that call.
    /// </summary>
    private HeroInfo[] tempShow;

    // Use this for initialization
    void Start()
    {
        UIEventListener Listener = null;
        if (btn_Close != null)
        {
            Listener = UIEventListener.Get(btn_Close.gameObject);
            // Plain assignment replaces any earlier click handler on the button instead of adding
            // one.
            Listener.onClick = OnClose;
        }
        if (btn_Enter != null)
        {
            Listener = UIEventListener.Get(btn_Enter.gameObject);
            Listener.onClick = OnClose;
        }

        grid_Item.onReposition = ItemRepositionOver;
        grid_Hero.onReposition = HeroRepositionOver;
    }

    /// <summary>
    /// Runs after grid_Item.Reposition; after ResetPosition the x is raised to at least 159, the
    /// same value Update compares against for the left arrow.
    /// </summary>
    private void ItemRepositionOver()
    {
        sv_ItemPanel.ResetPosition();
        Vector3 vPos = sv_ItemPanel.transform.localPosition;
        vPos.x = Mathf.Max(159.0f, vPos.x);
        sv_ItemPanel.transform.localPosition = vPos;
    }

    private void HeroRepositionOver()
    {
        sv_HeroPanel.ResetPosition();
        Vector3 vPos = sv_HeroPanel.transform.localPosition;
        // Same clamp as the item panel, at -33, matching the hero arrow checks in Update.
        vPos.x = Mathf.Max(-33.0f, vPos.x);
        sv_HeroPanel.transform.localPosition = vPos;
    }

    private void OnClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISweep, false, true);
    }

    public int Money { set { txt_Money.text = value.ToString(); } }
    public int Exp { set { txt_Exp.text = value.ToString(); } }
    public int Soul { set { txt_Soul.text = value.ToString(); } }
    /// <summary>
    /// The value fills the format string from the string table, so that string must contain a {0}
    /// placeholder.
    /// </summary>
    public int SweepCount { set { txt_Count.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_CostSweepCount), value); } }
    public int SweepSp { set { txt_Sp.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_CostStamina), value); } }

    public void LevelChange(int frome, int to)
    {
        // Integer division groups levels by fives: 9 to 10 gives 1 and 2, so the label shows 4 and
        // 5 (3 + 1, 3 + 2); 6 to 9 stays in group 1 and hides the label.
        bool isChange = (frome / 5) != (to / 5);
        if (isChange)
        {
            txt_Carry.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AddHeroCount), 3 + frome / 5, 3 + to / 5);
        }
        NGUITools.SetActiveSelf(txt_Carry.gameObject, isChange);
    }

    public void ShowItem(CTBLInfo.Award[] awards)
    {
        // The grid grows to fit the awards but never shrinks; surplus elements are only hidden.
        int listCount = Mathf.Max(grid_Item.m_listElement.Count, awards.Length);
        for (int i = 0; i < listCount; ++i)
        {
            if (i >= grid_Item.m_listElement.Count)
            {
                GameObject obj = Instantiate(mgr_ItemRoot.ItemNode) as GameObject;
                NGUITools.SetActiveSelf(obj, true);
                grid_Item.AddEle(i, obj);
            }

            if (i >= awards.Length)
            {
                NGUITools.SetActiveSelf(grid_Item.GetEle(i).objEle, false);
            }
            else
            {
                GameObject obj = grid_Item.GetEle(i).objEle;
                CUIBaseItemSlot slot = obj.GetComponent<CUIBaseItemSlot>();
                NGUITools.SetActiveSelf(obj, true);
                slot.SetBaseTBInfo(awards[i].BagID, awards[i].BagNum);
            }
        }
        // Used by Update to place the right arrow's threshold.
        m_nItemCount = awards.Length;
        // Update sets the arrow states again every frame from the scroll position.
        if (awards.Length <= 3)
        {
            NGUITools.SetActiveSelf(img_ItemLeft.gameObject, false);
            NGUITools.SetActiveSelf(img_ItemRight.gameObject, false);
        }
        grid_Item.Reposition();
    }


    public void ShowHero(int exp, int[] stage)
    {
        // One display entry per stage value, in the order occupied army positions are found.
        tempShow = new HeroInfo[stage.Length];

        int tempIndx = 0;
        CArmy army = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        // Scans positions 0 to 19 of the player's army, using only slot 0 of each; stage must have
        // an entry for every occupied position.
        for (int pos = 0; pos < 20; pos++)
        {
            if (army.GetCharID(pos, 0) != 0)
            {
                CTBLInfo.ST_General baseData = CTBLInfo.Inst.GetGeneralInfo(CCharactorMgr.Instance.GetChar(army.GetCharID(pos, 0)).nTBLID);
                tempShow[tempIndx] = new HeroInfo();
                tempShow[tempIndx].stage = stage[tempIndx];
                tempShow[tempIndx].iconID = baseData.nIconMID;
                tempShow[tempIndx].name = baseData.strName;
                tempIndx++;
            }
        }

        int listCount = Mathf.Max(grid_Hero.m_listElement.Count, tempIndx);
        for (int i = 0; i < listCount; ++i)
        {
            if (i >= grid_Hero.m_listElement.Count)
            {
                GameObject obj = Instantiate(mgr_ItemRoot.HeroNode) as GameObject;
                NGUITools.SetActiveSelf(obj, true);
                grid_Hero.AddEle(i, obj);
            }

            if (i >= tempIndx)
            {
                NGUITools.SetActiveSelf(grid_Hero.GetEle(i).objEle, false);
            }
            else
            {
                GameObject obj = grid_Hero.GetEle(i).objEle;
                ResultHeroItem item = obj.GetComponent<ResultHeroItem>();
                NGUITools.SetActiveSelf(obj, true);

                // A non-zero stage picks a string offset from the first stage string: stage 2 uses
                // the entry right after HeroStage1. Stage 0 shows the shared exp amount instead.
                if (tempShow[i].stage != 0)
                {
                    item.Exp = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)(
                        (int)CStringContainer.EMCONTENT.EMCONTENT_UI_HeroStage1 + tempShow[i].stage - 1));
                }
                else
                {
                    item.Exp = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GetExp), exp);
                }
                item.Name = tempShow[i].name;
                item.SetIcon(tempShow[i].iconID);
            }
        }
        // The arrow threshold uses stage.Length, not the number of occupied positions found.
        m_nHeroCount = stage.Length;
        grid_Hero.Reposition();
        if (stage.Length <= 4)
        {
            NGUITools.SetActiveSelf(img_HeroLeft.gameObject, false);
            NGUITools.SetActiveSelf(img_HeroRight.gameObject, false);
        }

        tempShow = null;
    }

    void Update()
    {
        img_ItemLeft.gameObject.SetActive(sv_ItemPanel.transform.localPosition.x < 159.0f);
        // Right arrow shows while more content lies to the right: with 5 items and cellWidth 100,
        // it stays visible while x > 159 - 200 = -41.
        img_ItemRight.gameObject.SetActive(sv_ItemPanel.transform.localPosition.x > 159.0f - (m_nItemCount - 3) * grid_Item.cellWidth);
        img_HeroLeft.gameObject.SetActive(sv_HeroPanel.transform.localPosition.x < -33.0f);
        // The hero threshold counts from the fifth hero and adds 25: with 6 heroes and cellWidth
        // 100, x > -33 - 200 + 25 = -208.
        img_HeroRight.gameObject.SetActive(sv_HeroPanel.transform.localPosition.x > -33.0f - (m_nHeroCount - 4) * grid_Hero.cellWidth + 25.0f);
    }

    public class HeroInfo
    {
        public int stage;
        public int iconID;
        public string name;
    }

}
