/*
 * Sends text lines to an on-screen text window and opens it on first use. AddLog asks CUIManager
 * to open the window with a request object as both callback owner and data. Until that request has
 * loaded, further lines wait in its pending list; once the window's CUIScreenText exists, lines go
 * straight to it and the window is shown again. If the window is gone and the request has already
 * loaded, AddLog resets m_bCreate and calls itself to reopen it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIScreenTextMgr
{
    private static CUIScreenTextMgr m_Instance;

    protected bool m_bCreate = false;

    protected CLoadReq_UIScreenText m_LoadReq = null;

    public CUIScreenTextMgr()
    {

    }

    public static CUIScreenTextMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CUIScreenTextMgr();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    public void AddLog(string strText)
    {
        if (!m_bCreate)
        {
            CLoadReq_UIScreenText objCLoadReq_UIScreenText = new CLoadReq_UIScreenText();
            objCLoadReq_UIScreenText.strText = strText;
            objCLoadReq_UIScreenText.bVisiable = true;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, objCLoadReq_UIScreenText.OnLoadComplete, objCLoadReq_UIScreenText);
            m_LoadReq = objCLoadReq_UIScreenText;
            m_bCreate = true;
        }
        else
        {
            CUIScreenText obj = CUIManager.Instance.GetUIScript<CUIScreenText>(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText);
            // Null while the window is loading, or when it has been deleted, for example on a
            // level change; the line is then queued or the window is opened again.
            if (obj != null)
            {
                obj.AddLog(strText);
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, true, true);
            }
            else if (m_LoadReq != null && !m_LoadReq.bLoaded)
            {
                m_LoadReq.lstPending.Add(strText);
            }
            else
            {
                // With m_bCreate cleared, the recursive call takes the first branch and returns,
                // so the recursion goes only one level deep.
                m_bCreate = false;
                AddLog(strText);
            }
        }
    }

	/// <summary>
	/// Load request carrying the first line; OnLoadComplete marks it loaded, writes the first line
	/// and then every pending line in order, clears the queue and applies bVisiable.
	/// </summary>
	public class CLoadReq_UIScreenText : ILoadReq
	{
        public bool bVisiable;
        public string strText;
        public bool bLoaded = false;
        public List<string> lstPending = new List<string>();

		public void OnLoadComplete( UnityEngine.Object obj, object data )
		{
            this.bLoaded = true;
			GameObject objGameObject       = obj as GameObject;
            // data is this same request, because AddLog passes it as both the callback owner and
            // the data.
            CLoadReq_UIScreenText cLoadReq = data as CLoadReq_UIScreenText;
            CUIScreenText objUIMemberHeadInfo = objGameObject.GetComponent<CUIScreenText>();
            objUIMemberHeadInfo.AddLog(cLoadReq.strText);
            foreach (string strPending in this.lstPending)
            {
                objUIMemberHeadInfo.AddLog(strPending);
            }
            this.lstPending.Clear();

            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, this.bVisiable, true);
		}
	}
}
