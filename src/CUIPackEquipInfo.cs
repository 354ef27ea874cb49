/*
 * Shows the details of one selected equipment piece: its name tinted by quality with a +level
 * suffix, its icon, a quality-colored frame, each nonzero attribute with its own icon, and a
 * button that opens the strengthening UI. SetEquipInfo stores the slot's identity (ID, index, sub
 * ID, bag type) so OnBagObjChg can tell whether a bag change concerns the shown piece, and so the
 * strengthening UI gets the same piece. Icons load asynchronously; their callbacks set the atlas
 * and sprite name when loading finishes. ShowEquipInfo returns the panel to its empty state.
 */
using System;
using UnityEngine;


public class CUIPackEquipInfo : MonoBehaviour
{
    public UIImageButton m_uiButtonDoStrength;
    public UISprite m_uiSpriteIcon;
    public UISprite m_uiSpriteQuality;
    public UILabel m_uiLabelName;
    public UILabel[] m_uiLabelPro;
    public UISprite[] m_uiSpritePro;

    /// <summary>
    /// These four values identify the shown piece. Index -1 matches no real bag position, so while
    /// nothing is shown, slot changes fall through to the m_nCurEquipID check.
    /// </summary>
    protected int m_nCurEquipID;
    protected int m_nCurEquipSubID;
    protected int m_nCurEquipBagType;
    protected int m_nCurEquipIdx = -1;

    // Use this for initialization
    void Start()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_uiButtonDoStrength.gameObject);
        listener.onClick = OnClickStrength;
    }

    public void ShowEquipInfo()
    {
        // Clearing the identity means later bag changes no longer match a shown slot and no longer
        // redraw one.
        m_nCurEquipID = 0;
        m_nCurEquipIdx = -1;
        m_nCurEquipSubID = 0;
        m_nCurEquipBagType = 0;
        m_uiLabelName.text = string.Empty;
        m_uiSpriteIcon.atlas = null;
        if (m_nCurEquipID <= 0)
        {
            // Hides every attribute row, the quality frame and the strengthen button, so the panel
            // shows no stale data.
            foreach (var item in m_uiLabelPro)
            {
                NGUITools.SetActive(item.gameObject, false);
            }
            foreach (var item in m_uiSpritePro)
            {
                NGUITools.SetActive(item.gameObject, false);
            }
            NGUITools.SetActive(m_uiSpriteQuality.gameObject, false);
            NGUITools.SetActive(m_uiButtonDoStrength.gameObject, false);

            return;
        }

        NGUITools.SetActive(m_uiButtonDoStrength.gameObject, false);
    }

    public void SetEquipInfo(int nID, int nIdx, int nSubID, int nBagType)
    {
        m_nCurEquipID = nID;
        m_nCurEquipIdx = nIdx;
        m_nCurEquipSubID = nSubID;
        m_nCurEquipBagType = nBagType;

        IBagObj bagObj = CBagObjMgr.Instance.GetBagObj(nID);
        CEquip equip = bagObj as CEquip;
        CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(bagObj.nTBID);
        CTBLInfo.ST_BagEquipInfo eqInfo = bagInfo as CTBLInfo.ST_BagEquipInfo;

        // The quality value selects a color prefix for the name. A level of 3 gives the name
        // followed by " +3"; level 0 adds nothing.
        m_uiLabelName.text = UIHelpVars.strItemQualityColors[eqInfo.m_nQuality] + eqInfo.m_strName + (equip.nEquipLev > 0 ? " +" + equip.nEquipLev : string.Empty);
        FactoryManager.Instance.LoadPictrue(
            CTBLInfo.Inst.GetPictureInfo(eqInfo.m_nIconID),
            FactoryManager.FactoryType.Type_FactoryLocalRes,
            OnLoadIconComplete);

        foreach (var item in m_uiLabelPro)
        {
            NGUITools.SetActive(item.gameObject, false);
        }
        foreach (var item in m_uiSpritePro)
        {
            NGUITools.SetActive(item.gameObject, false);
        }
        CTBLInfo.ST_EquipAttribute attr = CTBLInfo.Inst.GetEquipAttribute(eqInfo.m_nBasePropID);
        int nShowNum = 0;
        // Only attributes whose base value is above zero get a row, packed into consecutive rows.
        // For example, base values 5, 0, 7 fill row 0 with property 0 and row 1 with property 2.
        // The row arrays must have at least as many entries as there are positive values.
        for (int i = 0; i < attr.nPro.Length; i++)
        {
            if (attr.nPro[i] > 0)
            {
                NGUITools.SetActive(m_uiLabelPro[nShowNum].gameObject, true);
                NGUITools.SetActive(m_uiSpritePro[nShowNum].gameObject, true);
                m_uiLabelPro[nShowNum].text = "" + equip.GetProperty(i);
                FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
                // The row number travels with the load request, so the asynchronous callback fills
                // the right sprite even if loads finish out of order.
                data.nAddi = nShowNum;
                // Attribute icons are global parameters stored one after another from the attack
                // entry, so attribute i uses that entry plus i.
                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipAttribute_Icon_Atk + i)), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadProIconComplete, data);
                nShowNum++;
            }
        }

        NGUITools.SetActive(m_uiSpriteQuality.gameObject, true);
        m_uiSpriteQuality.color = new Color(
                                             UIHelpVars.spriteQualitiColors[bagInfo.m_nQuality].x,
                                             UIHelpVars.spriteQualitiColors[bagInfo.m_nQuality].y,
                                             UIHelpVars.spriteQualitiColors[bagInfo.m_nQuality].z,
                                             1);

        NGUITools.SetActive(m_uiButtonDoStrength.gameObject, true);

        CUIBase strengthUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength);
        // If the strengthening UI is already open, it is pointed at the new selection so the two
        // panels show the same piece.
        if (strengthUI != null && strengthUI.GetVisiable())
        {
            CUIEquipStrength strengthPanel = strengthUI.GetObj().GetComponent<CUIEquipStrength>();
            strengthPanel.SetEquipInfo(m_nCurEquipID, m_nCurEquipIdx, m_nCurEquipSubID, m_nCurEquipBagType);
        }
    }

    public void OnClickStrength(GameObject go)
    {
        CSGMediaPlayer.Click();
        // Opens the strengthening UI; once it is loaded, the callback passes it the stored slot
        // identity.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength, OnLoadEquipStrengthUIComplete, m_nCurEquipID);
    }

    public void OnLoadEquipStrengthUIComplete(UnityEngine.Object obj, object data)
    {
        GameObject go = obj as GameObject;
        if (go != null)
        {
            CBag bag = null;
            if (m_nCurEquipBagType == (int)CBag.EM_BAGOBJ.Equip)
            {
                bag = CPlayer.Instance.m_objEquipBag;
            }
            else if (m_nCurEquipBagType == (int)CBag.EUM_BAGTYPE.HeroCharactorBag)
            {
                bag = CCharactorMgr.Instance.GetChar(m_nCurEquipSubID).m_objEquip;
            }
            // Gives the loaded strengthening UI the stored identity so it works on the piece shown
            // here.
            CUIEquipStrength strengthPanel = go.GetComponent<CUIEquipStrength>();
            strengthPanel.SetEquipInfo(m_nCurEquipID, m_nCurEquipIdx, m_nCurEquipSubID, m_nCurEquipBagType);
        }
    }

    private void OnLoadIconComplete(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData picData = (FactoryManager.PictrueBaseData)data;
        // The loaded object is expected to carry a UIAtlas, and the sprite name comes from the
        // load data.
        m_uiSpriteIcon.atlas = (obj as GameObject).GetComponent<UIAtlas>();
        m_uiSpriteIcon.spriteName = picData.name;
    }

    private void OnLoadProIconComplete(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData picData = (FactoryManager.PictrueBaseData)data;
        UISprite spr = m_uiSpritePro[picData.nAddi];
        spr.atlas = (obj as GameObject).GetComponent<UIAtlas>();
        spr.spriteName = picData.name;
    }

    public void OnBagObjChg(int nId, int nIdx, int nSubID, int BagType)
    {
        // A change at the shown slot either clears the panel, if the slot was emptied, or shows
        // the object now there.
        if (nIdx == m_nCurEquipIdx
            && nSubID == m_nCurEquipSubID
            && BagType == m_nCurEquipBagType)
        {
            if (nId <= 0)
            {
                ShowEquipInfo();
            }
            else
            {
                SetEquipInfo(nId, nIdx, nSubID, BagType);
            }
        }
        else if (m_nCurEquipID > 0)
        {
            // A change elsewhere redraws the shown piece from its stored identity, so its
            // displayed values are read again.
            SetEquipInfo(m_nCurEquipID, m_nCurEquipIdx, m_nCurEquipSubID, m_nCurEquipBagType);
        }
    }
}
