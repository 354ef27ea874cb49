/*
 * Pages a list of item objects through an NGUI scroll view using three page slots. The slots sit
 * one page width apart as previous, current and next, and each slot's role is kept in its nIdx.
 * When a drag ends, the panel springs one slot spacing toward the neighbour page. On arrival, the
 * slot roles rotate, the slots shift back by that distance and the panel snaps home, so only page
 * numbers change. InitPage must run after the item-count delegate is set: it destroys old slots
 * and dots, builds three new slots, computes the page count and builds the page-dot board. Items
 * then go in through AddSlot, and RefreshPageSlotContent hands each slot's page to the refresh
 * delegate.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Page")]
public class UIPage : UIWidgetContainer
{
    /// <summary>
    /// Returns the total item count for the object passed to InitPage; that count becomes
    /// nMaxSlotNum and decides the number of pages.
    /// </summary>
    public delegate int DlgGetPageItemCountDelegate(object data);
    /// <summary>
    /// Receives a slot role (0 previous, 1 current, 2 next) and the page number that slot now
    /// shows, so the caller can fill that slot's items.
    /// </summary>
    public delegate void DlgRefreshPageSlotContent(int nPageSlotIdx, int nPageSlotPageNum);

    /// <summary>
    /// MaxRow is the number of columns (items are laid out with j % MaxRow) and MaxLine the number
    /// of rows; their product is the item capacity of one page.
    /// </summary>
    public int MaxRow;
    public int MaxLine;
    /// <summary>
    /// A page is MaxRow * SlotWidth wide, and InitPageSlot uses that width to space the three
    /// slots.
    /// </summary>
    public float SlotWidth;
    public float SlotHeight;

    /// <summary>
    /// Parent for the page dots; if this or m_objPageNumPointRoot is null, no dots are built and
    /// the board flag stays false.
    /// </summary>
    public Transform m_tranPageCountBoard;
    public UIPageNumPoint m_objPageNumPointRoot;

    /// <summary>
    /// Set only when InitPageNumBoard has filled m_objPageNumPoint; ShowPageNumBoard reads the
    /// array only when this is true.
    /// </summary>
    protected bool m_bHasPageNumBoard;
    protected GameObject[] m_objPageNumPoint;

    /// <summary>
    /// Elements never change position in this array, but their nIdx roles rotate after each page
    /// turn, so slots must be looked up with GetPageSlotByIdx rather than by array index.
    /// </summary>
    protected UIPageSlot[] m_objPageSlots = new UIPageSlot[3];

    protected UIPanel m_uiPanel;
    protected UIScrollView m_uiScrollView;

    /// <summary>
    /// The spring target used when a drag does not turn the page; after every completed turn it is
    /// reset to the start position.
    /// </summary>
    protected Vector3 m_vPanelCurPosition;
    protected Vector3 m_vPanelStartPosition;
    protected Vector4 m_vPanelStartClip;

    /// <summary>
    /// Direction of the pending page turn, set in OnDragFinished and consumed by OnPanelMoveFinish;
    /// Right means the user dragged right, toward the previous page.
    /// </summary>
    protected enum EM_MOVETYPE
    {
        EM_MOVETYPE_Null,
        EM_MOVETYPE_Right,
        EM_MOVETYPE_Left,
    }

    protected EM_MOVETYPE emMoveType = EM_MOVETYPE.EM_MOVETYPE_Null;

    public DlgGetPageItemCountDelegate m_dlgGetPageItemCount;
    public DlgRefreshPageSlotContent m_dlgRefreshPageSlotContent;

    /// <summary>
    /// nMaxSlotNum is the item count from the delegate, and nMaxPageNum is that count divided into
    /// pages, rounded up.
    /// </summary>
    protected int nMaxPageNum;
    protected int nMaxSlotNum;
    protected int m_nCurPageNum;
    /// <summary>
    /// Every assignment also refreshes the dot board, so the increments and decrements in
    /// OnPanelMoveFinish move the highlighted dot.
    /// </summary>
    protected int nCurPageNum
    {
        get
        {
            return m_nCurPageNum;
        }
        set
        {
            m_nCurPageNum = value;
            ShowPageNumBoard(m_nCurPageNum);
        }
    }

    //页码位置
    public enum EM_PagePos
    {
        Null,
        Head,
        End,
        Default
    }

    /// <summary>
    /// Minimum drag length, measured from mouse-down to mouse-up, that counts as a page turn; a
    /// drag of this length or shorter springs the panel back.
    /// </summary>
    public float fDragLerp = 1.0f;

    public delegate void OnPageDragMove();
    /// <summary>
    /// Invoked after each completed page turn, once the slot page numbers have been updated.
    /// </summary>
    public OnPageDragMove m_dlgDragMove;

    /// <summary>
    /// Disables the scroll wheel and momentum, so the panel moves only through drag and the
    /// page-snapping springs. It also caches the panel's start position, which the page logic
    /// returns to after every turn.
    /// </summary>
    void Start()
    {
        m_uiPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
        m_uiScrollView = NGUITools.FindInParents<UIScrollView>(this.gameObject);
        m_uiScrollView.onDragFinished = OnDragFinished;
        m_uiScrollView.canForceDisableSpring = false;
        m_uiScrollView.scrollWheelFactor = 0;
        m_uiScrollView.momentumAmount = 0;

        m_vPanelCurPosition = m_uiPanel.transform.localPosition;
        m_vPanelStartPosition = m_uiPanel.transform.localPosition;
        m_vPanelStartClip = m_uiPanel.baseClipRegion;
    }

    public void InitPage(object data)
    {
        Debug.Log("TtT");
        ClearAndReset();
        InitPageSlot();
        if (m_dlgGetPageItemCount == null)
        {
            Debug.LogError("Page No GetPageNum Delegate ");
            return;
        }
        Debug.LogWarning(m_objPageSlots[0]);
        nMaxSlotNum = m_dlgGetPageItemCount(data);
        // Ceiling division. For example, with 3 columns and 2 rows a page holds 6 items: 13 items
        // give 2 + 1 = 3 pages, and 12 give exactly 2. Zero items give zero pages, and then none
        // of the branches below runs.
        nMaxPageNum = nMaxSlotNum / (MaxLine * MaxRow) + ((nMaxSlotNum % (MaxLine * MaxRow)) > 0 ? 1 : 0);
        InitPageNumBoard(nMaxPageNum);

        // Page 1 always goes in slot 1 and the previous slot is hidden; with a single page the
        // next slot is hidden as well.
        if (nMaxPageNum == 1)
        {
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, false);
            NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, false);
            GetPageSlotByIdx(1).nPageNum = 1;
        }
        else if (nMaxPageNum == 2)
        {
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, false);
            GetPageSlotByIdx(1).nPageNum = 1;
            GetPageSlotByIdx(2).nPageNum = 2;
        }
        else if (nMaxPageNum >= 3)
        {
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, false);
            GetPageSlotByIdx(1).nPageNum = 1;
            GetPageSlotByIdx(2).nPageNum = 2;
        }

        nCurPageNum = 1;
        ShowPageNumBoard(nCurPageNum);
    }

    /// <summary>
    /// Lays out each slot's items in a grid centred on the slot origin: column j % MaxRow, row j /
    /// MaxRow. Even counts get a half-cell offset. With MaxRow 4 and SlotWidth 100, x is -150, -50,
    /// 50, 150; with MaxRow 3, x is -100, 0, 100. With MaxLine 2 and SlotHeight 80, y is 40 and
    /// -40.
    /// </summary>
    public void ResetSlotsPosition()
    {
        for (int i = 0; i < m_objPageSlots.Length; i++)
        {
            if (m_objPageSlots[i] != null)
            {
                for (int j = 0; j < m_objPageSlots[i].m_listSlots.Count; j++)
                {
                    int nRow  = (int)(j % MaxRow);
                    int nLine = (int)(j / MaxRow);

                    m_objPageSlots[i].m_listSlots[j].objSlot.transform.localPosition = new Vector3((nRow - (MaxRow / 2)) * SlotWidth + ((MaxRow + 1) % 2) * (SlotWidth / 2), 
                                                                                                    (MaxLine / 2 - nLine) * SlotHeight - ((MaxLine + 1) % 2) * (SlotHeight / 2), 
                                                                                                    m_objPageSlots[i].m_listSlots[j].objSlot.transform.localPosition.z);
                }
            }
        }
    }

    void OnDragFinished()
    {
        if (enabled){
            Vector2 vDisPos = m_uiScrollView.mMouseUpPoint - m_uiScrollView.mMouseDownPoint;
            if (vDisPos.magnitude <= fDragLerp)
            {
                // A short drag does not turn the page, so the panel springs back to its current
                // resting position.
                SpringPanel spring = SpringPanel.Begin(m_uiScrollView.gameObject, m_vPanelCurPosition, 28.0f);
                return;
            }
            // A drag to the right moves the panel by slot 2's offset from slot 1, which is one
            // page width to the right. This brings the previous slot into view.
            if (vDisPos.x > 0)
            {
                // On the first page there is nothing to the left, so the panel springs back.
                if (nCurPageNum <= 1)
                {
                    SpringPanel spring = SpringPanel.Begin(m_uiScrollView.gameObject, m_vPanelCurPosition, 28.0f);
                }
                else
                {
                    Vector3 vMoveDis = GetPageSlotByIdx(2).transform.localPosition - GetPageSlotByIdx(1).transform.localPosition;
                    SpringPanel spring = SpringPanel.Begin(m_uiScrollView.gameObject, m_vPanelCurPosition + vMoveDis, 28.0f);
                    // OnPanelMoveFinish runs when the spring arrives and reads emMoveType to know
                    // which way to rotate the slots.
                    spring.onFinished = OnPanelMoveFinish;
                    emMoveType = EM_MOVETYPE.EM_MOVETYPE_Right;
                }
            }
            else
            {
                // On the last page there is nothing to the right, so the panel springs back.
                if (nCurPageNum >= nMaxPageNum)
                {
                    SpringPanel spring = SpringPanel.Begin(m_uiScrollView.gameObject, m_vPanelCurPosition, 28.0f);
                }
                else
                {
                    // A drag to the left moves the panel by slot 0's offset, which is one page
                    // width to the left. This brings the next slot into view.
                    Vector3 vMoveDis = GetPageSlotByIdx(0).transform.localPosition - GetPageSlotByIdx(1).transform.localPosition;
                    SpringPanel spring = SpringPanel.Begin(m_uiScrollView.gameObject, m_vPanelCurPosition + vMoveDis, 28.0f);
                    spring.onFinished = OnPanelMoveFinish;
                    emMoveType = EM_MOVETYPE.EM_MOVETYPE_Left;
                }
            }
        }
    }

    /// <summary>
    /// Rotates the slot roles so that the slot now on screen becomes role 1. It then shifts all
    /// slots back by the distance the panel travelled and snaps the panel to its start, so nothing
    /// visibly jumps.
    /// </summary>
    void OnPanelMoveFinish()
    {
        m_vPanelCurPosition = m_vPanelStartPosition;

        switch (emMoveType)
        {
            case EM_MOVETYPE.EM_MOVETYPE_Right:
                {
                    UIPageSlot uiPage0 = GetPageSlotByIdx(0);
                    UIPageSlot uiPage1 = GetPageSlotByIdx(1);
                    UIPageSlot uiPage2 = GetPageSlotByIdx(2);
                    // For the Right case with slots at -W, 0 and W: old 0 becomes role 1 at 0, old
                    // 1 becomes role 2 at W, and old 2 is recycled to -2W + W = -W as the new
                    // previous slot.
                    Vector3 vMoveDis = uiPage1.transform.localPosition - uiPage0.transform.localPosition;
                    uiPage0.nIdx = 1;
                    uiPage0.name = "PageSlot" + uiPage0.nIdx;
                    uiPage1.nIdx = 2;
                    uiPage1.name = "PageSlot" + uiPage1.nIdx;
                    uiPage2.nIdx = 0;
                    uiPage2.name = "PageSlot" + uiPage2.nIdx;
                    uiPage2.transform.localPosition = uiPage0.transform.localPosition - vMoveDis;
                    uiPage0.transform.localPosition = uiPage0.transform.localPosition + vMoveDis;
                    uiPage1.transform.localPosition = uiPage1.transform.localPosition + vMoveDis;
                    uiPage2.transform.localPosition = uiPage2.transform.localPosition + vMoveDis;
                    
                    // Resetting both the panel position and the clip offset, together with the
                    // slot shift above, keeps the on-screen page where it was.
                    m_uiPanel.transform.localPosition = m_vPanelStartPosition;
                    m_uiPanel.clipOffset = Vector2.zero;

                    nCurPageNum--;
                    // When no page precedes the current one, the recycled slot is hidden and given
                    // page 0. Otherwise it is shown and refreshed with the previous page, while
                    // the other two slots keep their content.
                    if (nCurPageNum <= 1)
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, false);
                        GetPageSlotByIdx(0).nPageNum = 0;
                        GetPageSlotByIdx(1).nPageNum = nCurPageNum;
                        GetPageSlotByIdx(2).nPageNum = nCurPageNum + 1;
                    }
                    else
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, true);
                        GetPageSlotByIdx(0).nPageNum = nCurPageNum - 1;
                        GetPageSlotByIdx(1).nPageNum = nCurPageNum;
                        GetPageSlotByIdx(2).nPageNum = nCurPageNum + 1;
                        RefreshPageSlotContent(0, (nCurPageNum - 1));
                    }

                    if (m_dlgDragMove != null)
                    {
                        m_dlgDragMove();
                    }
                    
                }
                break;

            case EM_MOVETYPE.EM_MOVETYPE_Left:
                {
                    UIPageSlot uiPage0 = GetPageSlotByIdx(0);
                    UIPageSlot uiPage1 = GetPageSlotByIdx(1);
                    UIPageSlot uiPage2 = GetPageSlotByIdx(2);
                    // Mirror of the Right case. Old 1 becomes role 0, old 2 becomes role 1 at the
                    // origin, and old 0 is recycled to old 2's position as the new next slot.
                    Vector3 vMoveDis = uiPage2.transform.localPosition - uiPage1.transform.localPosition;
                    uiPage0.nIdx = 2;
                    uiPage0.name = "PageSlot" + uiPage0.nIdx;
                    uiPage1.nIdx = 0;
                    uiPage1.name = "PageSlot" + uiPage1.nIdx;
                    uiPage2.nIdx = 1;
                    uiPage2.name = "PageSlot" + uiPage2.nIdx;
                    uiPage0.transform.localPosition = uiPage2.transform.localPosition + vMoveDis;
                    uiPage0.transform.localPosition = uiPage0.transform.localPosition - vMoveDis;
                    uiPage1.transform.localPosition = uiPage1.transform.localPosition - vMoveDis;
                    uiPage2.transform.localPosition = uiPage2.transform.localPosition - vMoveDis;
                    
                    m_uiPanel.transform.localPosition = m_vPanelStartPosition;
                    m_uiPanel.clipOffset = Vector2.zero;

                    nCurPageNum++;
                    // On the last page the recycled next slot is hidden and given page 0.
                    // Otherwise it is shown and refreshed with the following page.
                    if (nCurPageNum >= nMaxPageNum)
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, false);
                        GetPageSlotByIdx(0).nPageNum = nCurPageNum - 1;
                        GetPageSlotByIdx(1).nPageNum = nCurPageNum;
                        GetPageSlotByIdx(2).nPageNum = 0;
                    }
                    else
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, true);
                        GetPageSlotByIdx(0).nPageNum = nCurPageNum - 1;
                        GetPageSlotByIdx(1).nPageNum = nCurPageNum;
                        GetPageSlotByIdx(2).nPageNum = nCurPageNum + 1;
                        RefreshPageSlotContent(2, (nCurPageNum + 1));
                    }

                    if (m_dlgDragMove != null)
                    {
                        m_dlgDragMove();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Destroys the page dots and all three slots together with their item objects, zeroes the
    /// counters and returns the panel to its start. InitPageSlot relies on this, because it builds
    /// slots only when an entry is missing.
    /// </summary>
    protected void ClearAndReset()
    {
        if (m_objPageNumPoint != null)
        {
            for (int i = 0; i < m_objPageNumPoint.Length; i++)
            {
                Destroy(m_objPageNumPoint[i]);
                m_objPageNumPoint[i] = null as GameObject;
            }
            m_objPageNumPoint = null;
            m_bHasPageNumBoard = false;
        }

        // The dot flag has already been cleared at this point, so the setter's board update does
        // nothing for page 0.
        nCurPageNum = 0;
        nMaxPageNum = 0;

        for (int i = 0; i < 3; i++)
        {
            if (m_objPageSlots[i] != null)
            {
                m_objPageSlots[i].ClearSlot();
                Destroy(m_objPageSlots[i].gameObject);
                m_objPageSlots[i] = null as UIPageSlot;
            }
        }
        // Both references are null until Start has run, so InitPage can be called before Start.
        if (m_uiScrollView != null && m_uiScrollView.panel != null)
        {
            m_uiScrollView.panel.transform.localPosition = m_vPanelStartPosition;
        }
        if (m_uiPanel != null)
        {
            m_uiPanel.clipOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Builds the three slot roots on the UI layer under this object at z 5, with x = MaxRow *
    /// SlotWidth * (i - 1). For example, 4 columns of width 100 give -400, 0 and 400. If any entry
    /// is missing, all three are created anew.
    /// </summary>
    protected void InitPageSlot()
    {
        int nSlotNum = 0;
        for (int i = 0; i < m_objPageSlots.Length; i++)
        {
            if (m_objPageSlots[i] != null)
            {
                nSlotNum++;
            }
        }
        if (nSlotNum < 3)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject objPageSlotRoot = new GameObject("PageSlot" + i);
                objPageSlotRoot.layer = LayerMask.NameToLayer("UI");
                objPageSlotRoot.transform.parent = this.transform;
                objPageSlotRoot.transform.localPosition = new Vector3(0, 0, 5);
                objPageSlotRoot.transform.localScale = new Vector3(1, 1, 1);
                UIPageSlot uiPageSlot = objPageSlotRoot.AddComponent<UIPageSlot>();
                uiPageSlot.nIdx = i;
                uiPageSlot.nMaxSlots = MaxLine * MaxRow;


                float vMoveDis = MaxRow * SlotWidth * (i - 1);
                objPageSlotRoot.transform.localPosition = new Vector3(vMoveDis, objPageSlotRoot.transform.localPosition.y, objPageSlotRoot.transform.localPosition.z);
                m_objPageSlots[i] = uiPageSlot;
            }
        }
    }

    /// <summary>
    /// Finds a slot by its current role rather than its array position and returns null if no slot
    /// has that role. Every array entry must exist, because each one is dereferenced.
    /// </summary>
    public UIPageSlot GetPageSlotByIdx(int nIdx)
    {
        for (int i = 0; i < m_objPageSlots.Length; i++)
        {
            if (m_objPageSlots[i].nIdx == nIdx)
            {
                return m_objPageSlots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Puts an item into the first slot with room among those the page count uses, in the order
    /// current, next, previous. Returns false when those slots are full. With zero pages no branch
    /// runs, and it returns true without adding anything.
    /// </summary>
    public bool AddSlot(object ID, GameObject objSlot)
    {
        if (nMaxPageNum == 1)
        {
            if (GetPageSlotByIdx(1).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(1).AddSlot(ID, objSlot);
            }
            else
            {
                return false;
            }
        }
        else if (nMaxPageNum == 2)
        {
            if (GetPageSlotByIdx(1).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(1).AddSlot(ID, objSlot);
            }
            else if (GetPageSlotByIdx(2).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(2).AddSlot(ID, objSlot);
            }
            else
            {
                return false;
            }
        }
        else if (nMaxPageNum >= 3)
        {
            if (GetPageSlotByIdx(1).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(1).AddSlot(ID, objSlot);
            }
            else if (GetPageSlotByIdx(2).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(2).AddSlot(ID, objSlot);
            }
            else if (GetPageSlotByIdx(0).m_listSlots.Count < (MaxLine * MaxRow))
            {
                GetPageSlotByIdx(0).AddSlot(ID, objSlot);
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Refreshes all three slots with the previous, current and next pages; RefreshPageSlotContent
    /// skips any number outside the page range.
    /// </summary>
    public void RefreshPage()
    {
        RefreshPageSlotContent(0, (nCurPageNum - 1));
        RefreshPageSlotContent(1, nCurPageNum);
        RefreshPageSlotContent(2, (nCurPageNum + 1));
    }

    /// <summary>
    /// Pages outside 1..nMaxPageNum return early, without calling the delegate. On the last page
    /// only the leftover items stay active: with 6 per page and 13 items, head = 12 and end = 1, so
    /// only the first item object is shown. Any other page shows every item object.
    /// </summary>
    public void RefreshPageSlotContent(int nPageSlotIdx, int nPageSlotPageNum)
    {
        if (nPageSlotPageNum <= 0 || nPageSlotPageNum > nMaxPageNum)
        {
            return;
        }

        if (nPageSlotPageNum == nMaxPageNum)
        {
            int nHeadSlotNum = (nMaxPageNum - 1) * (MaxRow * MaxLine);
            int nEndSlotNum = nMaxSlotNum - nHeadSlotNum;
            // Visibility is adjusted only when the slot holds at least as many objects as the last
            // page needs.
            if (nEndSlotNum <= GetPageSlotByIdx(nPageSlotIdx).m_listSlots.Count)
            {
                int nSlotCnt = nEndSlotNum;
                for (int i = 0; i < GetPageSlotByIdx(nPageSlotIdx).m_listSlots.Count; i++)
                {
                    if (i >= nSlotCnt)
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(nPageSlotIdx).m_listSlots[i].objSlot, false);
                    }
                    else
                    {
                        NGUITools.SetActive(GetPageSlotByIdx(nPageSlotIdx).m_listSlots[i].objSlot, true);
                    }
                }
            }

        }
        else
        {
            for (int i = 0; i < GetPageSlotByIdx(nPageSlotIdx).m_listSlots.Count; i++)
            {
                NGUITools.SetActive(GetPageSlotByIdx(nPageSlotIdx).m_listSlots[i].objSlot, true);
            }
        }
        if (m_dlgRefreshPageSlotContent != null)
        {
            m_dlgRefreshPageSlotContent(nPageSlotIdx, nPageSlotPageNum);
        }
    }

    /// <summary>
    /// Clamps the page, then sets each slot's visibility and page number for the new page. It
    /// neither moves the slots nor refreshes their content; RefreshPage does the refresh, based on
    /// nCurPageNum.
    /// </summary>
    public void GotoPageNum(int nPageNum)
    {
        nCurPageNum = Mathf.Clamp(nPageNum, 1, nMaxPageNum);
        if (nPageNum <= 1)
        {
            nPageNum = 1;
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, false);
            NGUITools.SetActive(GetPageSlotByIdx(1).gameObject, true);
            NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, true);
            GetPageSlotByIdx(0).nPageNum = 0;
            GetPageSlotByIdx(1).nPageNum = nCurPageNum;
            GetPageSlotByIdx(2).nPageNum = nCurPageNum + 1;

            
        }
        else if (nPageNum >= nMaxPageNum)
        {
            nPageNum = nMaxPageNum;
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, true);
            NGUITools.SetActive(GetPageSlotByIdx(1).gameObject, true);
            NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, false);
            GetPageSlotByIdx(0).nPageNum = nCurPageNum - 1;
            GetPageSlotByIdx(1).nPageNum = nCurPageNum;
            GetPageSlotByIdx(2).nPageNum = 0;

            
        }
        else
        {
            NGUITools.SetActive(GetPageSlotByIdx(0).gameObject, true);
            NGUITools.SetActive(GetPageSlotByIdx(1).gameObject, true);
            NGUITools.SetActive(GetPageSlotByIdx(2).gameObject, true);
            GetPageSlotByIdx(0).nPageNum = nCurPageNum - 1;
            GetPageSlotByIdx(1).nPageNum = nCurPageNum;
            GetPageSlotByIdx(2).nPageNum = nCurPageNum + 1;
        }
    }

    /// <summary>
    /// Clones one dot per page from the template, spaced by the width of the first dot's target and
    /// centred on the board. With width 20 and 5 pages x runs -40, -20, 0, 20, 40. With no pages no
    /// dots are made, since the first dot supplies the spacing.
    /// </summary>
    public void InitPageNumBoard(int MaxPageNum)
    {
        Debug.Log(MaxPageNum);
        if (m_tranPageCountBoard != null && m_objPageNumPointRoot != null && MaxPageNum > 0)
        {
            m_objPageNumPoint = new GameObject[MaxPageNum];
            for (int i = 0; i < MaxPageNum; i++)
            {
                m_objPageNumPoint[i] = Instantiate(m_objPageNumPointRoot.objPageNumPoint) as GameObject;
                m_objPageNumPoint[i].transform.parent = m_tranPageCountBoard;
                m_objPageNumPoint[i].transform.localScale = Vector3.one;
            }
            UIImageButton uiImgBtnPageNumPoint = m_objPageNumPoint[0].GetComponent<UIImageButton>();
            float fPageNumDis = (uiImgBtnPageNumPoint.target.drawingDimensions.z - uiImgBtnPageNumPoint.target.drawingDimensions.x);
            float vPosX = -(fPageNumDis * MaxPageNum / 2f) + fPageNumDis / 2f;

            for (int i = 0; i < MaxPageNum; i++)
            {
                m_objPageNumPoint[i].transform.localPosition = new Vector3(vPosX + (i) * fPageNumDis, 0, m_objPageNumPoint[i].transform.localPosition.z);
            }
            m_bHasPageNumBoard = true;
        }
        else
        {
            m_bHasPageNumBoard = false;
        }
    }

    /// <summary>
    /// Dots are numbered from 0 and pages from 1. The current page's dot is disabled and the others
    /// are enabled, so page 0 enables them all.
    /// </summary>
    public void ShowPageNumBoard(int CurPageNum)
    {
        if (m_bHasPageNumBoard)
        {
            for (int i = 0; i < m_objPageNumPoint.Length; i++)
            {
                UIImageButton uiButton = m_objPageNumPoint[i].GetComponent<UIImageButton>();
                if (i + 1 == CurPageNum)
                {
                    //当前页码
                    uiButton.isEnabled = false;
                }
                else
                {
                    uiButton.isEnabled = true;
                }
            }
        }
    }

    //获取当前页码位置
    public EM_PagePos GetCurPageNumPos()
    {
        // With one page or none this returns Null, even though that page is also the first;
        // otherwise it returns Head, End or Default for pages between.
        if (nMaxPageNum <= 1)
        {
            return EM_PagePos.Null;
        }
        else
        {
            if (nCurPageNum == 1)
            {
                return EM_PagePos.Head;
            }
            else if (nCurPageNum == nMaxPageNum)
            {
                return EM_PagePos.End;
            }
            else
            {
                return EM_PagePos.Default;
            }
        }
    }
}

/// <summary>
/// Holds the template dot that InitPageNumBoard clones once per page; the template must carry a
/// UIImageButton whose target supplies the dot spacing.
/// </summary>
public class UIPageNumPoint : MonoBehaviour
{
    public GameObject objPageNumPoint;
}
