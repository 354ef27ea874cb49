/*
 * Mail content popup: CUIMailItem opens it and calls SetText, and the close button hides it
 * through CUIManager with the close sound.
 */
using UnityEngine;

public class CUIMailTip : MonoBehaviour
{
    public UILabel m_lbContent;
    public UIImageButton m_btnClose;

    void Start()
    {
        UIEventListener ui = UIEventListener.Get(m_btnClose.gameObject);
        ui.onClick += OnClose;
    }

    public void SetText(string text)
    {
        m_lbContent.text = text;
    }

    void OnClose(GameObject go)
    {
        CSGMediaPlayer.Close();

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip, false, true);
    }
}
