/*
 * One row of the equipment list, showing an item with its non-zero attributes and an equip button.
 * SetEquipInfo stores the item id, bag index, target position and character. It fills the shared
 * item display through SetBaseItemInfo and lays out attribute rows the same way as
 * CUIGeneralEquipInfo. The equip button sends those stored values in a MsgEquip message.
 */
using UnityEngine;

public class CUIGeneralEquipListSlot : CUIBaseItemSlot
{
    public UIImageButton                m_uiButtonEquip;

    public UILabel[]                    m_uiLabelPro;
    public UISprite[]                   m_uiSpritePro;
    // Data
    protected int                       m_nCharID;
    protected int                       m_nCurEquipID;
    /// <summary>
    /// -1 until SetEquipInfo assigns a bag index.
    /// </summary>
    protected int                       m_nCurEquipIdx = -1;
    /// <summary>
    /// -1 until SetEquipInfo sets it from the list's position.
    /// </summary>
    protected int                       m_nTargetIdx = -1;
	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiButtonEquip.gameObject).onClick = OnClickEquip;
	}

    public void SetEquipInfo(int nId, int nIdx, int nTargetIdx, int nCharID)
    {
        m_nCharID = nCharID;
        m_nCurEquipID = nId;
        m_nCurEquipIdx = nIdx;
        m_nTargetIdx = nTargetIdx;

        IBagObj curObj = CBagObjMgr.Instance.GetBagObj(nId);
        CEquip curEquip = curObj as CEquip;
        // SetBaseItemInfo, inherited from CUIBaseItemSlot, returns the table row used here for the
        // attribute layout.
        CTBLInfo.ST_BagObjInfo objTB = SetBaseItemInfo(nId);
        CTBLInfo.ST_BagEquipInfo equipTB = objTB as CTBLInfo.ST_BagEquipInfo;


        // Hidden first so a reused row does not keep attribute rows from another item.
        foreach (UILabel label in m_uiLabelPro)
        {
            NGUITools.SetActive(label.gameObject, false);
        }
        foreach (UISprite sprite in m_uiSpritePro)
        {
            NGUITools.SetActive(sprite.gameObject, false);
        }
        CTBLInfo.ST_EquipAttribute attriTB = CTBLInfo.Inst.GetEquipAttribute(equipTB.m_nBasePropID);
        int nCount = 0;
        // Same packing as the info panel: only non-zero entries take a row. Icon ids follow the
        // attribute index i, while rows follow nCount.
        for (int i = 0; i < attriTB.nPro.Length; i++)
        {
            if (attriTB.nPro[i] > 0)
            {
                NGUITools.SetActive(m_uiLabelPro[nCount].gameObject, true);
                NGUITools.SetActive(m_uiSpritePro[nCount].gameObject, true);
                m_uiLabelPro[nCount].text = string.Empty + curEquip.GetProperty(i);
                FactoryManager.PictrueBaseData proIconData = new FactoryManager.PictrueBaseData();
                proIconData.nAddi = nCount;
                FactoryManager.Instance.LoadPictrue(
                    CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipAttribute_Icon_Atk + i)),
                    FactoryManager.FactoryType.Type_FactoryLocalRes,
                    OnLoadProIconComplete,
                    proIconData
                );
                nCount++;
            }
        }
    }

    // 哽굳旗횅 
    private void OnClickEquip(GameObject go)
    {
        CSGMediaPlayer.Click();
        // The help manager is told of the click before the message is sent.
        CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, go);

        CTMsg proEquip = new CTMsg("MsgEquip");
        proEquip.SetInt("nCharacterID", m_nCharID);
        proEquip.SetInt("nBagIdx", m_nCurEquipIdx);
        proEquip.SetInt("nItemID", m_nCurEquipID);
        // The target index is the equipment position from the list, unlike the unequip message,
        // which sends -1.
        proEquip.SetInt("nTargetIdx", m_nTargetIdx);
        CTMsgProc.Instance.SendTMsg(proEquip);

        // The list is not hidden here; CUIGeneralEquipList hides itself from OnEquipBagChg after
        // its grid repositions.
        CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (uiGeneralInfo != null)
        {
            CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
            curUI.HideAnimation(true);
        }
    }

    public int GetEquipID()
    {
        return m_nCurEquipID;
    }

    private void OnLoadIconComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;


        m_uiSpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = pictrueData.name;
    }

    private void OnLoadProIconComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;

        // nAddi is the row number chosen in SetEquipInfo.
        m_uiSpritePro[pictrueData.nAddi].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpritePro[pictrueData.nAddi].spriteName = pictrueData.name;
    }
}
