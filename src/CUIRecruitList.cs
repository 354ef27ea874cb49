/*
 * Previews the rewards of one recruit type. Item rewards go into a grid padded to ten cells, and
 * hero rewards are shown four per page in the hero slots. Initalize builds both from the recruit
 * table and resets to page one. A horizontal swipe on m_objSwipe moves m_nCurPage within
 * 1..m_nPageCount, and SetHero redraws the heroes and the arrow indicators for that page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIRecruitList : MonoBehaviour
{
	public UIGrid m_UIGridItem;

    public GameObject m_objItemItem;

    public UIButton m_UIButtonClose;

    public List<CUIRecruitList_HeroItem> m_listHeroItem;

    public GameObject m_objSwipe;

    public GameObject m_objLeftArrow;

    public GameObject m_objRightArrow;

    /// <summary>
    /// Pointer x at press time; 0 also means no press was recorded, and it is reset to 0 after a
    /// release at a different x.
    /// </summary>
    float fPressX = 0f;

    List<int> m_listHero = new List<int>();

    /// <summary>
    /// Pages are numbered from 1, and m_nPageCount is the last page.
    /// </summary>
    int m_nCurPage = 0;

    int m_nPageCount = 0;
    
	void Awake()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(m_UIButtonClose.gameObject);
		listener.onClick += new UIEventListener.VoidDelegate(OnClickClose);

        listener = UIEventListener.Get(m_objSwipe);
        listener.onPress = new UIEventListener.BoolDelegate(OnSwipePress);
	}

	void OnClickClose(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitList, false);
	}

    void OnSwipePress(GameObject go, bool isPress)
    {
        if (isPress)
        {
            fPressX = Input.mousePosition.x;
        }
        else
        {
            if (fPressX != 0f)
            {
                if (Input.mousePosition.x != fPressX)
                {
                    float fRelease = Input.mousePosition.x;

                    // A drag of more than 10 px to the left advances the page; a drag of 10 px
                    // or less either way changes nothing.
                    if ((fRelease - fPressX) < -10f)
                    {
                        m_nCurPage++;
                        // Moving past the last page snaps back and skips the redraw, so the view
                        // stays as it was.
                        if (m_nCurPage > m_nPageCount)
                        {
                            m_nCurPage = m_nPageCount;
                        }
                        else
                        {
                            SetHero(m_nCurPage);
                        }
                    }
                    else if ((fRelease - fPressX) > 10f)
                    {
                        m_nCurPage--;
                        if (m_nCurPage < 1)
                        {
                            m_nCurPage = 1;
                        }
                        else
                        {
                            SetHero(m_nCurPage);
                        }
                    }
                    fPressX = 0;
                }
            }
        }
    }

    public void Initalize(int nType)
    {
        // The grid is cleared first because cells are appended again on every call.
        m_UIGridItem.ClearUp();

        List<CTBLInfo.ST_Recruit> listRecruitTable = CTBLInfo.Inst.GetRecruitTypeList((CTBLInfo.EM_RecruitType)nType);
        int nIndex = 0;

        if (listRecruitTable == null)
        {
            Debug.LogError("None Recruit List");
            return;
        }

        m_listHero.Clear();

        for (int i = 0; i < listRecruitTable.Count; i++)
        {
            CTBLInfo.ST_Recruit itemRecruitInfo = listRecruitTable[i];

            if (itemRecruitInfo.emRewardType == CTBLInfo.EM_RewardType.Item)
            {
                GameObject childObj = (GameObject)UnityEngine.Object.Instantiate(m_objItemItem);
                NGUITools.SetActive(childObj, true); ;
                CUIRecruitList_ItemItem itemItem = childObj.GetComponent<CUIRecruitList_ItemItem>();
                itemItem.Init(itemRecruitInfo.nRewardID);
                m_UIGridItem.AddEle(nIndex++, childObj);
            }
            else if (itemRecruitInfo.emRewardType == CTBLInfo.EM_RewardType.Hero)
            {
                m_listHero.Add(itemRecruitInfo.nRewardID);
            }
        }

        // Pads the grid to ten cells with Init(-1) placeholders; with ten or more item rewards
        // this loop does nothing.
        for (int i = nIndex; i < 10; i++)
        {
            GameObject childObj = (GameObject)UnityEngine.Object.Instantiate(m_objItemItem);
            CUIRecruitList_ItemItem itemItem = childObj.GetComponent<CUIRecruitList_ItemItem>();
            itemItem.Init(-1);
            NGUITools.SetActive(childObj, true);
            m_UIGridItem.AddEle(nIndex++, childObj);
        }
        
        // The paging below assumes at least four heroes, because the last page starts at Count -
        // 4.
        CTCheck.CHECK(m_listHero.Count >= 4);

        m_UIGridItem.repositionNow = true;
        m_UIGridItem.Reposition();

        m_nCurPage = 1;
        // Ceiling division: 10 heroes give 10 / 4 = 2, plus 1 for the remainder, so 3 pages.
        m_nPageCount = m_listHero.Count / 4;
        if ((m_listHero.Count % 4) != 0)
            m_nPageCount += 1;

        SetHero(m_nCurPage);
        
        // SetHero always shows the right arrow on page 1, so with a single page both arrows are
        // hidden here afterwards.
        if (m_nCurPage == m_nPageCount)
        {
            NGUITools.SetActive(m_objLeftArrow, false);
            NGUITools.SetActive(m_objRightArrow, false);
        }
        else
        {
            NGUITools.SetActive(m_objLeftArrow, false);
            NGUITools.SetActive(m_objRightArrow, true);
        }
    }

    /// <summary>
    /// The page drawn is read from m_nCurPage, not from the argument.
    /// </summary>
    void SetHero(int nIndx)
    {
        int nHeroInx = 0;

        // The last page is aligned to the end of the list so every slot is filled: with 10 heroes,
        // page 3 starts at 6 and repeats heroes 6 and 7 from page 2.
        if (m_nCurPage == m_nPageCount)
        {
            nHeroInx = m_listHero.Count - 4;
        }
        else
        {
            nHeroInx = (m_nCurPage - 1) * 4;
        }

        for (int i = 0; i < m_listHeroItem.Count; i++)
		{
			m_listHeroItem[i].Init(m_listHero[nHeroInx+i]);
		}

        if (m_nCurPage == 1)
        {
            NGUITools.SetActive(m_objLeftArrow, false);
            NGUITools.SetActive(m_objRightArrow, true);
        }
        else if (m_nCurPage == m_nPageCount)
        {
            NGUITools.SetActive(m_objLeftArrow, true);
            NGUITools.SetActive(m_objRightArrow, false);
        }
        else
        {
            NGUITools.SetActive(m_objLeftArrow, true);
            NGUITools.SetActive(m_objRightArrow, true);
        }
    }
};
