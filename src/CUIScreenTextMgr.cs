using System;
using UnityEngine;

/// <summary>
/// Singleton that forwards log lines to the on-screen text window and opens it on first use.
/// </summary>
public class CUIScreenTextMgr
{
    private static CUIScreenTextMgr m_Instance;

    protected bool m_bCreate = false;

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
            // The first line is carried by the load request and added in its callback. m_bCreate
            // is set at once, so later lines go through the else branch.
            CLoadReq_UIScreenText objCLoadReq_UIScreenText = new CLoadReq_UIScreenText();
            objCLoadReq_UIScreenText.strText = strText;
            objCLoadReq_UIScreenText.bVisiable = true;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, objCLoadReq_UIScreenText.OnLoadComplete, objCLoadReq_UIScreenText);
            m_bCreate = true;
        }
        else
        {
            CUIScreenText obj = CUIManager.Instance.GetUIScript<CUIScreenText>(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText);
            // Null when the window has been deleted, for example on a level change; the line is
            // then dropped and m_bCreate stays true.
            if (obj != null)
            {
                obj.AddLog(strText);
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, true, true);
            }
        }
    }

	public class CLoadReq_UIScreenText : ILoadReq
	{
        public bool bVisiable;
        public string strText;

		public void OnLoadComplete( UnityEngine.Object obj, object data )
		{
			GameObject objGameObject       = obj as GameObject;
            CLoadReq_UIScreenText cLoadReq = data as CLoadReq_UIScreenText;
            CUIScreenText objUIMemberHeadInfo = objGameObject.GetComponent<CUIScreenText>();
            objUIMemberHeadInfo.AddLog(cLoadReq.strText);

            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIScreenText, this.bVisiable, true);
		}
	}
}
