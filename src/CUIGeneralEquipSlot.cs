/*
 * One equipment position slot on the general info panel, showing either the equipped item or a
 * position background. SetEquip stores the item id and character, loads the background for
 * m_emEquipPos from the character's general table and fills the shared item display. A click on an
 * empty slot counts matching bag items, then opens CUIGeneralEquipList if any exist or shows a
 * message if none do. A click on an occupied slot opens CUIGeneralEquipInfo for that item. Both
 * open paths then call HideAnimation(false) on the info panel. SetEquip reads m_emEquipPos, so the
 * field needs its value before then.
 */
using System;
using UnityEngine;

public class CUIGeneralEquipSlot : CUIBaseItemSlot
{
    public UISprite                                                 m_uiBackBoard;
    // Data
    protected int                                                   m_nEquipID;
    protected int                                                   m_nCharID;
    /// <summary>
    /// Defaults to the Max value, which matches no case in SetBackBoard, so no background loads
    /// until a real position is set.
    /// </summary>
    public CTBLInfo.ST_BagEquipInfo.EM_EquipPos         m_emEquipPos = CTBLInfo.ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Max;

    // Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiBackBoard.gameObject).onClick = OnClickSlot;
	}

    public void SetEquip(int nID, int nCharID)
    {
        m_nEquipID = nID;
        m_nCharID = nCharID;
        
        // The background loads separately from the item display, so an empty slot still gets one.
        SetBackBoard(m_nCharID);

        SetBaseItemInfo(nID);
    }

    private void OnClickSlot(GameObject go)
    {
        CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo, go);

        // An id of zero means no item occupies the slot.
        if (m_nEquipID == 0)
        {
            // 疾砉岆瘁欴睿砐瘍ㄩ賸邭更璃硊戾祜
            int nHaveEquipCount = 0;
            for (int i = 0; i < CPlayer.Instance.m_objEquipBag.nCapacity; i++)
            {
                int nItemIdx = CPlayer.Instance.m_objEquipBag.FindItem(i);
                if (nItemIdx > 0)
                {
                    IBagObj curObj = CBagObjMgr.Instance.GetBagObj(nItemIdx);
                    CEquip curEquip = curObj as CEquip;
                    CTBLInfo.ST_BagObjInfo objTB = CTBLInfo.Inst.GetBagObjInfo(curObj.nTBID);
                    CTBLInfo.ST_BagEquipInfo curTB = objTB as CTBLInfo.ST_BagEquipInfo;

                    CCharactorBaseData curChar = CCharactorMgr.Instance.GetChar(m_nCharID);
                    CTBLInfo.ST_General curGeneralTB = CTBLInfo.Inst.GetGeneralInfo(curChar.nTBLID);
                    // Same filter as CUIGeneralEquipList.RefreshSlots, so the list opens only when
                    // it would show at least one row.
                    if (curTB.m_nEquipPos == (int)m_emEquipPos && curEquip.nBagType == 2 && curGeneralTB.CanEquip((int)m_emEquipPos, curTB.m_nEqupType))
                    {
                        nHaveEquipCount++;
                    }
                }
            }

            // ⑽獄麼湮燭坔尨遙
            if (nHaveEquipCount > 0)
            {
                // The position is passed as data and comes back to OnLoadEquipListComplete for the
                // list.
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, OnLoadEquipListComplete, m_emEquipPos, false);
                CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
                if (uiGeneralInfo != null)
                {
                    CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
                    curUI.HideAnimation(false);
                }
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GeneralListNoEquip));
            }
        }
        else
        {
            IBagObj curObj = CBagObjMgr.Instance.GetBagObj(m_nEquipID);
            CEquip curEquip = curObj as CEquip;
            // The CEquip itself is the callback data, so its sub id and bag type reach the info
            // panel.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipInfo, OnLoadEquipInfoComplete, curEquip, false);

            CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
            if (uiGeneralInfo != null)
            {
                CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
                curUI.HideAnimation(false);
            }
        }
    }

    /// <summary>
    /// 樓祥扢离弇离
    /// </summary>
    private void OnLoadEquipListComplete(UnityEngine.Object obj, object data)
    {
        GameObject objMain = obj as GameObject;
        CUIGeneralEquipList equipListUI = objMain.GetComponent<CUIGeneralEquipList>();
        equipListUI.SetListInfo((CTBLInfo.ST_BagEquipInfo.EM_EquipPos)data, m_nCharID);
    }

    /// <summary>
    /// 樓祥扢离汜傖弇离
    /// </summary>
    private void OnLoadEquipInfoComplete(UnityEngine.Object obj, object data)
    {
        GameObject objMain = obj as GameObject;
        CEquip equip = data as CEquip;
        CUIGeneralEquipInfo equipInfoUI = objMain.GetComponent<CUIGeneralEquipInfo>();
        // The slot's position goes in as the index argument, which the info panel later sends as
        // the bag index on unequip and as the list position on swap.
        equipInfoUI.SetEquipInfo(m_nEquipID, (int)m_emEquipPos, equip.nSubID, equip.nBagType, m_nCharID);
    }

    private void SetBackBoard(int nCharID)
    {
        CCharactorBaseData curChar = CCharactorMgr.Instance.GetChar(nCharID);
        CTBLInfo.ST_General curGeneralTB = CTBLInfo.Inst.GetGeneralInfo(curChar.nTBLID);
        // Stays zero for positions with no case, which skips the load below.
        int nSpriteID = 0;
        switch (m_emEquipPos)
        {
            case CTBLInfo.ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Weapon:
                {
                    // Only the first allowed weapon type is used: type 1 gives 11000 and type 3
                    // gives 11002.
                    int nWeaponType = curGeneralTB.listEquipWeapon[0];
                    nSpriteID = 11000 + (nWeaponType - 1);
                }
                break;
            case CTBLInfo.ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Helmet:
                {
                    int nHelmetType = curGeneralTB.listEquipHelmet[0];
                    // Helmet type 1 gives 11006 and type 2 gives 11007.
                    nSpriteID = 11006 + (nHelmetType - 1);
                }
                break;
            case CTBLInfo.ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Armor:
                {
                    int nArmorType = curGeneralTB.listEquipArmor[0];
                    // Armor type 1 gives 11008.
                    nSpriteID = 11008 + (nArmorType - 1);
                }
                break;
        }
        if (nSpriteID != 0)
        {
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(nSpriteID), FactoryManager.FactoryType.Type_FactoryLocalRes, this.OnLoadBackIconComplete);
        }
    }

    private void OnLoadBackIconComplete(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;

        // The backboard becomes active only once its picture arrives.
        m_uiBackBoard.gameObject.SetActive(true);
        m_uiBackBoard.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiBackBoard.spriteName = pictrueData.name;
    }
}
