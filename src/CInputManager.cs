/*
 * Polls the keyboard each time it is called. On Enter or keypad Enter, it runs the GM box's tween
 * if that UI already exists, or forces the GM box open otherwise.
 */
using UnityEngine;

public class CInputManager {
    private static CInputManager m_Instance;
    public static CInputManager Instance {
        get {
            if (m_Instance == null)
                m_Instance = new CInputManager();
            return m_Instance;
        }
    }
    /** 
    * 析构函数 
    */
    public static void Destroy() {
        m_Instance = null;
    }

    public CInputManager() {

    }

    public void UpdateInput() {
        // GetKeyDown is true only on the frame the key goes down, so UpdateInput must run every
        // frame to catch each press.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
            CUIBase GMUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox);
            if (GMUI != null) {
                CUIGMBox gmbox = GMUI.GetObj().GetComponent<CUIGMBox>();
                gmbox.ActiveTween();
            }
            else
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGMBox);
        }
    }
}
