/*
 * Shows the item rewards of a multi-draw as up to ten icon slots. Each time the panel becomes
 * visible, Init reads the item ids that CUIRecruitMain collected in listItem, loads each icon
 * asynchronously and tints its quality frame, and fills the remaining slots with a placeholder
 * icon and an id of 0. Clicking a slot reaches Item through a method named after the clicked
 * sprite, and Item opens the item-info panel for that slot's id; the OK button hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIRecruitItem : IMonoUIBase
{
    public UIImageButton m_UIButtonOk;

    public List<UISprite> m_vUISprite;

    /// <summary>
    /// Table id per slot, kept parallel to m_vUISprite and m_listSpriteQual by index; 0 marks an
    /// empty slot, which Item ignores.
    /// </summary>
    int[] m_arryTBID = new int[10];

    public List<UISprite> m_listSpriteQual;

	void Awake()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(m_UIButtonOk.gameObject);
		listener.onClick += new UIEventListener.VoidDelegate(OnClickOk);

		for (int i = 0; i < m_vUISprite.Count; i++)
		{
			listener = UIEventListener.Get(m_vUISprite[i].gameObject);
			listener.onClick += new UIEventListener.VoidDelegate(OnClickItem);
		}
	}

	void OnClickOk(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitItem, false);
	}

	void OnClickItem(GameObject go)
	{
        // Calls the method whose name equals the clicked object's name, so each sprite object must
        // be named Item01 to Item10 for its click to reach the matching slot.
        Invoke(go.name, 0);
	}
    
    /// <summary>
    /// Load-request payload that carries the slot index to SetIcon, so each loaded icon lands on
    /// the slot that asked for it, whatever order the loads finish in.
    /// </summary>
    public class CDelegateItemInfo : FactoryManager.PictrueBaseData
    {
        public int nIndx = -1;
    };

    void Item01()
    {
        Item(m_arryTBID[0]);
    }
    void Item02()
    {
        Item(m_arryTBID[1]);
    }

    void Item03()
    {
        Item(m_arryTBID[2]);
    }

    void Item04()
    {
        Item(m_arryTBID[3]);
    }

    void Item05()
    {
        Item(m_arryTBID[4]);
    }

    void Item06()
    {
        Item(m_arryTBID[5]);
    }

    void Item07()
    {
        Item(m_arryTBID[6]);
    }

    void Item08()
    {
        Item(m_arryTBID[7]);
    }

    void Item09()
    {
        Item(m_arryTBID[8]);
    }

    void Item10()
    {
        Item(m_arryTBID[9]);
    }

    void Item(int nTBID)
    {
        if (nTBID == 0)
        {
            return;
        }

        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(OnDelegateRecruitItem), nTBID);
    }

    void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
    {
        GameObject uiObj = (GameObject)obj;
        CUIItemInfo itemInfo = uiObj.GetComponent<CUIItemInfo>();
        itemInfo.SetItemInfo((int)data);
    }

    void Init()
    {
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        if (ui != null)
        {
            int nNum = 0;
            CUIRecruitMain recruitMain = ui.GetObj().GetComponent<CUIRecruitMain>();
            // Example: with three items, slots 0 to 2 get icons, ids and quality tint, and the
            // second loop starts at nNum = 3.
            for (int i = 0; i < recruitMain.listItem.Count; i++)
            {
                CTBLInfo.ST_BagObjInfo itemInfo = CTBLInfo.Inst.GetBagObjInfo(recruitMain.listItem[i]);
                CDelegateItemInfo delItem = new CDelegateItemInfo();
                delItem.nIndx = i;
                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(itemInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), delItem);
                nNum++;
                m_arryTBID[i] = recruitMain.listItem[i];
                NGUITools.SetActive(m_listSpriteQual[i].gameObject, true);
                // The quality value indexes the shared colour table; only its x, y and z are used,
                // and alpha is forced to 1.
                m_listSpriteQual[i].color = new Color(UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].x, UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].y, UIHelpVars.spriteQualitiColors[itemInfo.m_nQuality].z, 1);
            }

            for (int i = nNum; i < m_vUISprite.Count; i++)
            {
                CDelegateItemInfo delItem = new CDelegateItemInfo();
                delItem.nIndx = i;
                // The placeholder is the picture whose id is stored under GlobalParam key 302.
                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt(302)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), delItem);
                m_arryTBID[i] = 0;
                NGUITools.SetActive(m_listSpriteQual[i].gameObject, false);
            }
        }
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        CDelegateItemInfo delItem = (CDelegateItemInfo)data;
        m_vUISprite[delItem.nIndx].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_vUISprite[delItem.nIndx].spriteName = delItem.name;
    }

    public override void OnVisibleChange(bool bVisible)
    {
        if (bVisible)
        {
            // Init runs on every show, so the slots reflect whatever listItem holds at that
            // moment.
            Init();
        }
    }
};
