/*
 * Shows the mail list. Start hides the row template, wires the close, clear-read and receive-all
 * buttons, and subscribes OnSorted to CMailBox. OnSorted rebuilds every row from the sorted mail
 * array. The static s_hasReqAction flag blocks a second bulk request until the next sorted list
 * arrives.
 */
using UnityEngine;

public class CUIMail : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; it is set by a bulk request and cleared only in OnSorted.
    /// </summary>
    private static bool s_hasReqAction = false;

    public UIButton m_btnClose;
    public UIImageButton m_btnClearRead;
    public UIImageButton m_btnReceive;
    public GameObject m_objItem;
    public UIGrid m_grid;

    void Start()
    {
        NGUITools.SetActive(m_objItem, false);

        UIEventListener ui = UIEventListener.Get(m_btnClose.gameObject);
        ui.onClick += OnClose;

        ui = UIEventListener.Get(m_btnClearRead.gameObject);
        ui.onClick += OnClearRead;

        ui = UIEventListener.Get(m_btnReceive.gameObject);
        ui.onClick += OnReceive;

        CMailBox.GetInstance().RegSorted(OnSorted, true);
    }

    void OnClose(GameObject go)
    {
        // A null sender skips the close sound, so code can close the window quietly by passing
        // null.
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMail, false, true);
    }

    void OnClearRead(GameObject go)
    {
        // While a request is pending, a click plays the invalid sound and sends nothing.
        if (s_hasReqAction)
        {
            CSGMediaPlayer.Invalid();
            return;
        }

        CSGMediaPlayer.Click();
        CMailBox.GetInstance().ReqClearOverReadMails();
        s_hasReqAction = true;
    }

    void OnReceive(GameObject go)
    {
        if (s_hasReqAction)
        {
            CSGMediaPlayer.Invalid();
            return;
        }

        CSGMediaPlayer.Click();
        CMailBox.GetInstance().ReqReceiveMailAllAttachments();
        s_hasReqAction = true;
    }

    void OnSorted(CMailBox.CMail[] szSorted)
    {
        // Rows are rebuilt from scratch rather than updated, and each is keyed in the grid by its
        // mail id.
        m_grid.ClearUp();
        foreach (CMailBox.CMail mail in szSorted)
        {
            this.MakeItem(mail);
        }
        m_grid.repositionNow = true;

        s_hasReqAction = false;
    }

    void MakeItem(CMailBox.CMail mail)
    {
        GameObject go = (GameObject)GameObject.Instantiate(m_objItem);
        NGUITools.SetActive(go, true);

        m_grid.AddEle(mail.Id, go);

        CUIMailItem uiItem = go.GetComponent<CUIMailItem>();
        uiItem.Fill(mail);
    }
}
