/*
 * Lists the player's bag items that fit one equipment position of one character, one row per item,
 * and closes itself when nothing is left to show. SetListInfo stores the position and character,
 * hooks OnEquipBagChg on that character's equipment container and builds the rows. OnVisibleChange
 * removes the hook when the panel is hidden. After a bag change the rows are rebuilt, and the
 * panel hides once the grid has finished repositioning.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGeneralEquipList : IMonoUIBase
{
    public UIGrid                                   m_uiEquipGrid;
    public UIScrollView                             m_uiScrollPanel;
    public CUIGeneralEquipListRoot                  m_uiTargetRoot;

    public UIButton                                 m_uiButtonClose;
    // Data
    protected int                                   m_nCharID;
    /// <summary>
    /// Holds the EM_EquipPos value as an int for comparing with table rows.
    /// </summary>
    protected int                                   m_nPos;     // 角色北嶽阨袨
 	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
	}

    // 扢离弇离
    public void SetListInfo(CTBLInfo.ST_BagEquipInfo.EM_EquipPos emPos, int nCharID)
    {
        m_nPos = (int)emPos;
        m_nCharID = nCharID;

        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(nCharID);
        // Removing before adding keeps a single registration when SetListInfo is called again for
        // the same character.
        charData.m_objEquip.UnRegistChgDlg(OnEquipBagChg);
        charData.m_objEquip.RegistChgDlg(OnEquipBagChg, false);
        RefreshSlots(true);
    }

    /// <summary>
    /// bShowLog controls only the empty-list message; bag-change refreshes pass false, so no
    /// message appears then.
    /// </summary>
    public void RefreshSlots(bool bShowLog = true)
    {
        m_uiScrollPanel.ResetPosition();
        m_uiEquipGrid.ClearUp();
        // Clearing the callback drops any earlier hide-after-reposition request; OnEquipBagChg
        // sets it again after this returns.
        m_uiEquipGrid.onReposition = null;
        CCharactorBaseData curChar = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_General curGeneralTB = CTBLInfo.Inst.GetGeneralInfo(curChar.nTBLID);
        for (int i = 0; i < CPlayer.Instance.m_objEquipBag.nCapacity; i++)
        {
            int nItemIdx = CPlayer.Instance.m_objEquipBag.FindItem(i);
            // A lookup result of zero or less is treated as an empty bag slot.
            if (nItemIdx > 0)
            {
                IBagObj curObj = CBagObjMgr.Instance.GetBagObj(nItemIdx);
                
                CEquip curEquip = curObj as CEquip;
                CTBLInfo.ST_BagObjInfo objTB = CTBLInfo.Inst.GetBagObjInfo(curObj.nTBID);
                CTBLInfo.ST_BagEquipInfo curTB = objTB as CTBLInfo.ST_BagEquipInfo;
                // An item is listed only when its table position matches, its bag type is 2, and
                // the character's general table allows that position and equip type.
                if (curTB.m_nEquipPos == m_nPos && curEquip.nBagType == 2 && curGeneralTB.CanEquip(m_nPos, curTB.m_nEqupType))
                {
                    GameObject uiEquipSlot = Instantiate(m_uiTargetRoot.m_objTarget) as GameObject;
                    // Elements are keyed by bag index, and the row also receives that index as its
                    // own bag index.
                    m_uiEquipGrid.AddEle(i, uiEquipSlot);
                    CUIGeneralEquipListSlot equipListSlot = uiEquipSlot.GetComponent<CUIGeneralEquipListSlot>();
                    // m_nPos becomes the row's target index, which is later sent as nTargetIdx in
                    // the equip message.
                    equipListSlot.SetEquipInfo(nItemIdx, i, m_nPos, m_nCharID);
                }
            }
        }
        // With no matching items, the panel hides itself and the info panel gets
        // HideAnimation(true).
        if (m_uiEquipGrid.m_listElement.Count <= 0)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, false, true);
            if (bShowLog == true)
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GeneralListNoEquip));
            }

            CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
            if (uiGeneralInfo != null)
            {
                CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
                curUI.HideAnimation(true);
            }
        }
        else
        {
            // Rows are ordered with the shared comparer before the grid lays them out.
            m_uiEquipGrid.m_listElement.Sort(UIHelpVars.CompareGeneralList);
            m_uiEquipGrid.repositionNow = true;
        }
    }

    public void OnEquipBagChg(int nBagType, int nOwnerID, int nSubID, int nPos, int nItemID)
    {
        RefreshSlots(false);
        // Set after RefreshSlots because that call clears the callback; the next reposition then
        // hides the panel.
        m_uiEquipGrid.onReposition = OnGridRepostionOver;
    }

    private void OnGridRepostionOver()
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, false, true);
        // Cleared so that later repositions do not hide the panel again.
        m_uiEquipGrid.onReposition = null;
    }

    // 梓祥訧妏鍪偡
    void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        Debug.Log("Close List");
        // 囀伉轎眳
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, false, true);

        CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (uiGeneralInfo != null)
        {
            CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
            curUI.HideAnimation(true);
        }
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible == false)
        {
            CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(m_nCharID);
            charData.m_objEquip.UnRegistChgDlg(OnEquipBagChg);
        }
    }
}
