/*
 * Shows an attribute tip while one of six attribute entries is held down. Pressing opens the tip
 * window with the entry's type and object, and releasing hides it again. The type passed is the
 * entry's index in m_objAttr, so the list order decides which attribute each entry stands for.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGeneralAttr : MonoBehaviour
{
    public List<GameObject> m_objAttr;

    private void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_objAttr[2]);
        listener.onPress += OnClickAttrHp;

        listener = UIEventListener.Get(m_objAttr[0]);
        listener.onPress += OnClickAttrAtk;
        listener = UIEventListener.Get(m_objAttr[1]);
        listener.onPress += OnClickAttrDef;

        listener = UIEventListener.Get(m_objAttr[3]);
        listener.onPress += OnClickAttrStr;
        listener = UIEventListener.Get(m_objAttr[4]);
        listener.onPress += OnClickAttrInt;
        listener = UIEventListener.Get(m_objAttr[5]);
        listener.onPress += OnClickAttrOrd;
    }

    void OnClickAttrHp(GameObject go, bool isPressed)
    {
        OnClickAttr(2, isPressed, go);
    }

    void OnClickAttrAtk(GameObject go, bool isPressed)
    {
        OnClickAttr(0, isPressed, go);
    }

    void OnClickAttrDef(GameObject go, bool isPressed)
    {
        OnClickAttr(1, isPressed, go);
    }

    void OnClickAttrStr(GameObject go, bool isPressed)
    {
        OnClickAttr(3, isPressed, go);
    }

    void OnClickAttrInt(GameObject go, bool isPressed)
    {
        OnClickAttr(4, isPressed, go);
    }

    void OnClickAttrOrd(GameObject go, bool isPressed)
    {
        OnClickAttr(5, isPressed, go);
    }

    void OnClickAttr(int nType, bool isPressed, GameObject obj)
    {
        if (isPressed)
        {
            CAttrData attrData = new CAttrData();
            attrData.obj = obj;
            attrData.nType = nType;
            // The window may still be loading, so the type and object travel in CAttrData, and
            // OnDelegateAttrTip initializes the tip once the window is ready.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, OnDelegateAttrTip, attrData);
        }
        else
        {
            // After hiding, the tip is initialized again with the same type and object if the
            // window exists.
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, false);
            CUIBase attrUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip);
            if (attrUI != null)
            {
                CUIAttrTipInfo cAttrUI = attrUI.GetObj().GetComponent<CUIAttrTipInfo>();
                cAttrUI.Init(nType, obj, false);
            }
        }
    }

    /// <summary>
    /// Holds the pressed object and the type through the open callback's untyped data argument.
    /// </summary>
    private class CAttrData
    {
        public GameObject obj;
        public int nType;
    }

    private void OnDelegateAttrTip(UnityEngine.Object obj, System.Object data)
    {
        GameObject gObj = obj as GameObject;
        CAttrData attrData = data as CAttrData;
        CUIAttrTipInfo cAttrUI = gObj.GetComponent<CUIAttrTipInfo>();
        cAttrUI.Init(attrData.nType, attrData.obj, false);
    }
}
