/*
 * Shows the current army's collected characters in a paged NGUI grid and records which action a
 * click on a character should start. GetAllChar fills m_listChar sorted by level and then stars,
 * and pads it with -1 entries to a multiple of 8. Start (and OnVisibleChange on later shows) gives
 * UIPage the list count, creates a slot for each entry, and hooks the drag and refresh delegates.
 * RefreshPageSlotContent fills the page UIPage asks for, and OnDelegateDrogMove sets the arrows
 * from the page position. The delegates are removed on hide and destroy, and
 * GetFrontChar/GetNextChar let callers step through the same list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIBarrack : IMonoUIBase
{
    /// <summary>
    /// Mode read by CUIBarrackItem.OnClickOnObj to choose between the info screen, the step-up
    /// screen and the discharge screen.
    /// </summary>
    public enum EM_BarrackType
    {
        EM_BarrackType_Info,
        EM_BarrackType_StepUp,
        EM_BarrackType_DisCharge,
    }
    public UIButton m_UIButtonClose;
    public UIPage m_UIPage;
    public UIBarrackRoot m_objPageItem;
    public GameObject m_objNone;
    public GameObject m_objLeftArrow;
    public GameObject m_objRightArrow;
    /// <summary>
    /// Set at the end of Start; OnVisibleChange only rebuilds after this, so the first show is
    /// built by Start alone.
    /// </summary>
    protected bool m_bInited = false;

    private EM_BarrackType m_emType = EM_BarrackType.EM_BarrackType_Info;

    /// <summary>
    /// Character IDs in display order with trailing -1 padding entries; an index into this list is
    /// the item index handed to each CUIBarrackItem.
    /// </summary>
    private List<int> m_listChar = new List<int>();

    void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        listener.onClick += OnClickClose;
    }
    // Use this for initialization
    void Start()
    {
        GetAllChar();
        // GetAllChar must already have run so that UIPage reads the real count through this
        // delegate during InitPage and RefreshPage.
        m_UIPage.m_dlgGetPageItemCount = GetPageSlotNum;
        m_UIPage.InitPage(null);
        InitPage();
        m_UIPage.RefreshPage();
        m_UIPage.ResetSlotsPosition();
        m_UIPage.m_dlgDragMove += OnDelegateDrogMove;
        m_UIPage.m_dlgRefreshPageSlotContent += RefreshPageSlotContent;
        // Called once directly so the arrows match the starting page before any drag happens.
        OnDelegateDrogMove();
        m_bInited = true;
    }
    protected void OnClickClose(GameObject go)
    {
        // CSGMediaPlayer.Close runs only when a GameObject is passed, so calling this with null
        // closes the UI without it.
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, false, true);
    }

    public void InitPage()
    {
        UIEventListener listener = null;
        // One object is created per padded entry until AddSlot refuses one; the refused object is
        // destroyed and no further slots are built.
        for (int i = 0; i < GetPageSlotNum(null); i++)
        {
            GameObject objItem = null;
            objItem = Instantiate(m_objPageItem.target) as GameObject;
            NGUITools.SetActive(objItem, true);
            objItem.transform.localScale = Vector3.one;
            objItem.name = "HeroItem" + i;
            CUIBarrackItem itemCtr = objItem.GetComponent<CUIBarrackItem>();
            listener = UIEventListener.Get(objItem);
            listener.onClick += itemCtr.OnClickOnObj;
            // A -1 ID makes the item show its back cover instead of a character.
            itemCtr.Init(m_listChar[i], i);
            if (false == m_UIPage.AddSlot(i, objItem))
            {
                Destroy(objItem);
                break;
            }
        }
    }

    //当页面滚动到某一位置时，刷新这个页面时获取页面上元素的个数
    public int GetPageSlotNum(System.Object data)
    {
        return m_listChar.Count;
    }

    //页面上元素内容更新的函数，所有的元素更新都可以按照这个分页方式统一调用
    protected void RefreshPageSlotContent(int nPageSlotIdx, int nPageSlotPageNum)
    {
        // Page numbers start at 1, so 0 or a negative number leaves the slot untouched.
        if (nPageSlotPageNum <= 0)
        {
            return;
        }
        UIPageSlot slot = m_UIPage.GetPageSlotByIdx(nPageSlotIdx);
        // Example: MaxLine 2 and MaxRow 4 give 8 per page, so page 3 covers list indices 16 to 23.
        int nMaxNumPerPage = m_UIPage.MaxLine * m_UIPage.MaxRow;
        int nStart = nMaxNumPerPage * (nPageSlotPageNum - 1);
        int nEnd = nStart + nMaxNumPerPage - 1;
        int nSlotIndx = 0;
        // Existing slot objects are reused by position in the slot and re-Init'd; missing
        // positions get new objects. Because GetAllChar pads the list to a multiple of 8, every
        // index up to nEnd exists when a page holds 8 items.
        for (int i = nStart; i <= nEnd; i++)
        {
            if (nSlotIndx < slot.m_listSlots.Count)
            {
                UIPageSlot.ST_SlotInfo info = slot.m_listSlots[nSlotIndx];
                NGUITools.SetActive(info.objSlot, true);
                info.objSlot.name = "HeroItem" + i;
                CUIBarrackItem itemCtr = info.objSlot.GetComponent<CUIBarrackItem>();
                itemCtr.Init(m_listChar[i], i);
            }
            else
            {
                GameObject objItem = null;               
                UIEventListener listener = null;
                objItem = Instantiate(m_objPageItem.target) as GameObject;
                NGUITools.SetActive(objItem, true);
                objItem.transform.localScale = Vector3.one;
                objItem.name = "HeroItem" + i;
                CUIBarrackItem itemCtr = objItem.GetComponent<CUIBarrackItem>();
                listener = UIEventListener.Get(objItem); ;
                listener.onClick += itemCtr.OnClickOnObj;
                itemCtr.Init(m_listChar[i], i);
                if (false == m_UIPage.AddSlot(i, objItem))
                {
                    Destroy(objItem);
                    break;
                }
            }
            nSlotIndx++;
        }
        // Positions are recomputed after slots may have been added.
        m_UIPage.ResetSlotsPosition();
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            // Later shows rebuild from the current army data and re-add the delegates that the
            // hide branch removed.
            if (m_bInited)
            {
                GetAllChar();
                m_UIPage.InitPage(null);
            	InitPage();
            	m_UIPage.RefreshPage();
            	m_UIPage.ResetSlotsPosition();
            	m_UIPage.m_dlgDragMove += OnDelegateDrogMove;
            	m_UIPage.m_dlgRefreshPageSlotContent += RefreshPageSlotContent;
            	OnDelegateDrogMove();
            }
        }
        else
        {
            // Removing them on hide keeps the next show from adding a second copy of each handler.
            m_UIPage.m_dlgDragMove -= OnDelegateDrogMove;
            m_UIPage.m_dlgRefreshPageSlotContent -= RefreshPageSlotContent;
        }
    }

    //获取所有角色
    void GetAllChar()
    {
        m_listChar.Clear();
        CArmy pArm = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        for (int i = 0; i < pArm.GetCollectCharCount(); i++)
        {
            m_listChar.Add(pArm.GetCollectCharID(i));
        }
        m_listChar.Sort(CompareCharList);
        // Example: 13 characters gives 13 % 8 = 5, so 3 entries of -1 are added to make 16. An
        // empty army stays empty. Padding comes after the sort, so CompareCharList never sees -1.
        if (m_listChar.Count % 8 != 0)
        {
            int nCount = 8 - m_listChar.Count % 8;
            for (int i = 0; i < nCount; i++)
            {
                m_listChar.Add(-1);
            }
        }
    }

    /// <summary>
    /// Sorts by descending level and then by descending stars. Example: levels 30 and 25 return 25
    /// - 30 = -5, so the level 30 character comes first. Ties return 0, and List.Sort does not keep
    /// their order.
    /// </summary>
    int CompareCharList(int nCharID1, int nCharID2)
    {
        CCharactorBaseData pChar1 = CCharactorMgr.Instance.GetChar(nCharID1);
        CCharactorBaseData pChar2 = CCharactorMgr.Instance.GetChar(nCharID2);

        if (pChar1.nLev != pChar2.nLev)
        {
            return pChar2.nLev - pChar1.nLev;
        }

        CTBLInfo.ST_General pGeneralInfo1 = CTBLInfo.Inst.GetGeneralInfo(pChar1.nTBLID);
        CTBLInfo.ST_General pGeneralInfo2 = CTBLInfo.Inst.GetGeneralInfo(pChar2.nTBLID);

        if (pGeneralInfo1.nStars != pGeneralInfo2.nStars)
        {
            return pGeneralInfo2.nStars - pGeneralInfo1.nStars;
        }

        return 0;
    }

    void OnDelegateDrogMove()
    {
        // Head hides the left arrow and End hides the right one; Default shows both; Null and any
        // other value hide both.
        UIPage.EM_PagePos emPos = m_UIPage.GetCurPageNumPos();
        switch (emPos)
        {
            case UIPage.EM_PagePos.Head:
                {
                    NGUITools.SetActive(m_objLeftArrow,false);
                    NGUITools.SetActive(m_objRightArrow, true);
                }
                break;
            case UIPage.EM_PagePos.End:
                {
                    NGUITools.SetActive(m_objLeftArrow, true);
                    NGUITools.SetActive(m_objRightArrow, false);
                }
                break;
            case UIPage.EM_PagePos.Default:
                {
                    NGUITools.SetActive(m_objLeftArrow, true);
                    NGUITools.SetActive(m_objRightArrow, true);
                }
                break;
            case UIPage.EM_PagePos.Null:
            default:
                {
                    NGUITools.SetActive(m_objLeftArrow, false);
                    NGUITools.SetActive(m_objRightArrow, false);
                }
                break;
        }

    }

    protected void OnDestroy()
    {
        // Also unhooks here, since the object can be destroyed while still visible.
        m_UIPage.m_dlgDragMove -= OnDelegateDrogMove;
        m_UIPage.m_dlgRefreshPageSlotContent -= RefreshPageSlotContent;
    }

    //获取当前英雄前一个，若已为第一个返回-1
    public int GetFrontChar(int nIndx)
    {
        // Index 0 or an out-of-range index returns -1. A padding entry is returned as its stored
        // -1 as well.
        if (nIndx > 0 && nIndx < m_listChar.Count)
        {
            return m_listChar[nIndx - 1];
        }
        else
        {
            return -1;
        }
    }

    //获取当前英雄后一个，若已为最后一个返回-1
    public int GetNextChar(int nIndx)
    {
        // The last index or an out-of-range index returns -1.
        if (nIndx >= 0 && nIndx < m_listChar.Count - 1)
        {
            return m_listChar[nIndx + 1];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Only stores the mode and triggers no refresh; the next click reads it.
    /// </summary>
    public void InitType(EM_BarrackType emType)
    {
        m_emType = emType;
    }

    public EM_BarrackType GetCurType()
    {
        return m_emType;
    }

}
