/*
 * Drives an ad popup. SetADdes sets the text and a mode, and the mode picks the button caption.
 * When the close button is clicked, the mode also decides whether the popup loads the home scene
 * and hides, only hides, or quits through the platform SDK.
 */
using UnityEngine;

public class CUIADTip : MonoBehaviour
{


    public enum ADmode
    {
        SignInAD,
        Normal,
        Exit
    }

    public UILabel m_lbContent = null;
    public UILabel m_strButtonDes = null;
    public UIImageButton m_btnClose = null;
    /// <summary>
    /// This stays Normal unless SetADdes is called, so closing then only hides the popup.
    /// </summary>
    ADmode currMode = ADmode.Normal;
	void Start () 
    {
        // m_btnClose must be assigned in the inspector; the handler is added once here with +=.
        UIEventListener l = UIEventListener.Get(m_btnClose.gameObject);
        l.onClick += OnClose;
	}

    public void SetADdes(string text,ADmode mode = ADmode.Normal)
    {
        m_lbContent.text = text;
        currMode = mode;
        switch (mode)
        {
            case ADmode.SignInAD:
                m_strButtonDes.text = "确 认";
                break;
            case ADmode.Normal:
                m_strButtonDes.text = "确 认";
                break;
            case ADmode.Exit:
                m_strButtonDes.text = "退 出";
                break;
        }
    }


    void OnClose(GameObject go)
    {
        // This call runs in every mode before the mode-specific step.
        CSGMediaPlayer.Close();
        switch (currMode)
        {
            case ADmode.SignInAD:
                CSceneMgr.Instance.LoadScene("SG_Home");
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAd, false, true);
                break;
            case ADmode.Normal:
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAd, false, true);
                break;
            case ADmode.Exit:
                PlatformSdk.Quit(false);
                break;
        }
        
    }
}
