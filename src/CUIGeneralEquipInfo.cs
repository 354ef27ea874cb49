/*
 * Shows one equipped item of a character and routes its buttons to unequip, swap or strengthen it.
 * SetEquipInfo looks the item up in CBagObjMgr and the item tables, then fills the name, quality
 * tint and attribute rows. It also starts icon loads whose callbacks finish later through
 * FactoryManager. It stores the character, item id, bag index, sub id and bag type, which the
 * button handlers and the strength-UI callback read, so SetEquipInfo has to run before a button is
 * clicked. Each exit path hides this panel through CUIManager before it opens the next one.
 */
using UnityEngine;

public class CUIGeneralEquipInfo : MonoBehaviour
{
    public UILabel                                      m_uiLabelName;

    public UISprite                                     m_uiSpriteIcon;
    public UISprite                                     m_uiSpriteQuality;

    public UILabel[]                                    m_uiLabelPro;
    public UISprite[]                                   m_uiSpritePro;
    // Button
    public UIImageButton                                m_uiButtonUnEquip;
    public UIImageButton                                m_uiButtonChange;
    public UIImageButton                                m_uiButtonStrength;
    public UIButton                                     m_uiButtonClose;
    // Data
    protected int                                       m_nCharID;
    protected int                                       m_nEquipID;
    protected int                                       m_nEquipIdx;
    protected int                                       m_nEquipSubID;
    protected int                                       m_nEquipBagType;
 	// Use this for initialization
	void Start () 
    {
        UIEventListener.Get(m_uiButtonUnEquip.gameObject).onClick = OnClickUnEquip;
        UIEventListener.Get(m_uiButtonChange.gameObject).onClick = OnClickChange;
        UIEventListener.Get(m_uiButtonStrength.gameObject).onClick += OnClickStrength;
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
	}

    void Update()
    {
    }

    /// <summary>
    /// nIdx is sent back as the bag index on unequip and as the list position on swap;
    /// CUIGeneralEquipSlot passes its equipment position here.
    /// </summary>
    public void SetEquipInfo(int nID, int nIdx, int nSubID, int nBagType, int nCharID)
    {
        m_nCharID = nCharID;
        m_nEquipID = nID;
        m_nEquipIdx = nIdx;
        m_nEquipSubID = nSubID;
        m_nEquipBagType = nBagType;
        // The id must resolve to a CEquip whose table row is an ST_BagEquipInfo, since both casts
        // are used directly below.
        IBagObj curObj = CBagObjMgr.Instance.GetBagObj(nID);
        CEquip curEquip = curObj as CEquip;
        CTBLInfo.ST_BagObjInfo objTB = CTBLInfo.Inst.GetBagObjInfo(curObj.nTBID);
        CTBLInfo.ST_BagEquipInfo equipTB = objTB as CTBLInfo.ST_BagEquipInfo;

        // The colour prefix comes from the item's quality, and the level suffix appears only above
        // zero. Level 3 gives the name followed by " +3", and level 0 gives the bare name.
        m_uiLabelName.text = UIHelpVars.strItemQualityColors[equipTB.m_nQuality] + equipTB.m_strName
                             + ((curEquip.nEquipLev > 0) ? (" +" + curEquip.nEquipLev) : string.Empty);

        // LoadIcon
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(equipTB.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, this.OnLoadIconComplete);

        // Tints the quality frame from the quality index, with alpha fixed at 1.
        m_uiSpriteQuality.color = new Color(UIHelpVars.spriteQualitiColors[objTB.m_nQuality].x,
                                            UIHelpVars.spriteQualitiColors[objTB.m_nQuality].y,
                                            UIHelpVars.spriteQualitiColors[objTB.m_nQuality].z,
                                            1.0f);

        // All attribute rows are hidden first, so rows from a previously shown item do not stay
        // visible when this item has fewer attributes.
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
        // Rows are packed: only non-zero table entries take a row, so nCount counts shown rows
        // while i keeps the attribute index. With nPro {5, 0, 7}, attribute 0 fills row 0,
        // attribute 1 is skipped and attribute 2 fills row 1.
        for (int i = 0; i < attriTB.nPro.Length; i++)
        {
            if (attriTB.nPro[i] > 0)
            {
                NGUITools.SetActive(m_uiLabelPro[nCount].gameObject, true);
                NGUITools.SetActive(m_uiSpritePro[nCount].gameObject, true);
                // The value shown is the item's own property for index i; the table entry only
                // decides whether the row appears.
                m_uiLabelPro[nCount].text = string.Empty + curEquip.GetProperty(i);
                FactoryManager.PictrueBaseData proIconData = new FactoryManager.PictrueBaseData();
                // The row number travels with the load request so OnLoadProIconComplete can fill
                // the right sprite whatever order the loads finish in.
                proIconData.nAddi = nCount;
                // The icon id is read from GlobalParam at the attack-icon key offset by i, so
                // attribute 2 uses the key two past the attack icon.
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

    // 孜瞽璓鍪偡
    private void OnClickUnEquip(GameObject go)
    {
        CSGMediaPlayer.Click();
        CTMsg proUnEquip = new CTMsg("MsgUnEquip");
        proUnEquip.SetInt("nCharacterID", m_nCharID);
        proUnEquip.SetInt("nBagIdx", m_nEquipIdx);
        proUnEquip.SetInt("nItemID", m_nEquipID);
        // Unequip sends target index -1, while the equip message from CUIGeneralEquipListSlot
        // sends a real position.
        proUnEquip.SetInt("nTargetIdx", -1);
        CTMsgProc.Instance.SendTMsg(proUnEquip);

        // 囀伉弇离
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipInfo, false, true);

        // After this panel closes, the general info panel, if loaded, gets HideAnimation(true);
        // CUIGeneralEquipSlot called HideAnimation(false) when it opened this panel.
        CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (uiGeneralInfo != null)
        {
            CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
            curUI.HideAnimation(true);
        }
    }

    // 啗燴鍪偡
    private void OnClickChange(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipInfo, false, true);
        // The stored index goes through as callback data, and OnLoadEquipListComplete casts it to
        // an equipment position.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipList, OnLoadEquipListComplete, m_nEquipIdx, false);
    }

    // 橦舶鍪偡
    void OnClickStrength(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipInfo, false, true);
        // The item id is passed as data, but the callback reads the stored fields instead.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength, OnLoadEquipStrengthUIComplete, m_nEquipID, false);
    }

    // 梓祥訧妏鍪偡
    void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        Debug.Log("Close Info");
        // 囀伉轎眳
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralEquipInfo, false, true);

        CUIBase uiGeneralInfo = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (uiGeneralInfo != null)
        {
            CUIGeneralInfo curUI = uiGeneralInfo.GetObj().GetComponent<CUIGeneralInfo>();
            curUI.HideAnimation(true);
        }
    }

    private void OnLoadIconComplete(Object obj, object data)
    {
        // The loaded object is treated as an atlas GameObject, and the data as a picture
        // descriptor whose name selects the sprite.
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;

        m_uiSpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = pictrueData.name;
    }

    private void OnLoadProIconComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;

        // nAddi is the row number set in SetEquipInfo, which pairs each loaded icon with its row.
        m_uiSpritePro[pictrueData.nAddi].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_uiSpritePro[pictrueData.nAddi].spriteName = pictrueData.name;
    }

    private void OnLoadEquipListComplete(Object obj, object data)
    {
        GameObject objMain = obj as GameObject;
        CUIGeneralEquipList equipListUI = objMain.GetComponent<CUIGeneralEquipList>();
        // Hands the list the position and the character stored by SetEquipInfo so it can filter
        // the bag.
        equipListUI.SetListInfo((CTBLInfo.ST_BagEquipInfo.EM_EquipPos)data, m_nCharID);
    }

    public void OnLoadEquipStrengthUIComplete(Object obj, object data)
    {
        GameObject objMain = obj as GameObject;
        // The strength panel is filled with the four stored fields only when the loaded object is
        // a GameObject; otherwise nothing happens.
        if (objMain != null)
        {
            CUIEquipStrength equipStrengthUI = objMain.GetComponent<CUIEquipStrength>();
            equipStrengthUI.SetEquipInfo(m_nEquipID, m_nEquipIdx, m_nEquipSubID, m_nEquipBagType);
        }
    }
}
