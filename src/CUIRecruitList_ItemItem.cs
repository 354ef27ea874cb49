/*
 * One item cell of the recruit preview grid. Init loads the icon and tints the quality frame for
 * an item table id, or shows a placeholder with no frame when given -1. A click opens the
 * item-info panel for the stored id.
 */
using System;
using UnityEngine;

public class CUIRecruitList_ItemItem : MonoBehaviour
{
    public UISprite m_UISpriteIcon;

    public UISprite m_UISpriteQual;

    /// <summary>
    /// Set only when Init receives a real id; -1 leaves it unchanged.
    /// </summary>
    int m_nTBID = 0;

	void Awake()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(gameObject);
		listener.onClick += new UIEventListener.VoidDelegate(OnClickItem);
	}

	void OnClickItem(GameObject go)
	{
        // The id is passed as request data and handed back to OnDelegateRecruitItem, which
        // forwards it to CUIItemInfo.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(OnDelegateRecruitItem), m_nTBID);
	}

    void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
    {
        GameObject uiObj = (GameObject)obj;
        CUIItemInfo itemInfo = uiObj.GetComponent<CUIItemInfo>();
        itemInfo.SetItemInfo((int)data);
    }
    
    public void Init(int nID)
    {
        if (nID != -1)
        {
            m_nTBID = nID;
            CTBLInfo.ST_BagObjInfo itemInfo = CTBLInfo.Inst.GetBagObjInfo(nID);
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(itemInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), null);
            NGUITools.SetActive(m_UISpriteQual.gameObject, true);
            // The quality value indexes the shared colour table, and alpha is forced to 1.
            m_UISpriteQual.color = new Color(UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].x, UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].y, UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].z, 1);
        }
        else
        {
            // The placeholder is the picture whose id is stored under GlobalParam key 302, the
            // same one CUIRecruitItem uses for empty slots.
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt(302)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), null);
            NGUITools.SetActive(m_UISpriteQual.gameObject, false);
        }
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData delData = (FactoryManager.PictrueBaseData)data;
        m_UISpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_UISpriteIcon.spriteName = delData.name;
    }
};
