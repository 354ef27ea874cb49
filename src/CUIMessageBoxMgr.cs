/*
 * Shows one shared message-box window through CUIManager and feeds it the latest message. Each
 * ShowMsgBox call stores its arguments in fields before opening, because the load callback reads
 * them from there. Once the CUIMessage component is known, later calls just show the window and
 * call Init again.
 */
using System;
using UnityEngine;

public class CUIMessageBoxMgr
{

	private static CUIMessageBoxMgr m_Instance ;
	private CUIMessage m_uiMsgBox;
	private CUIMessage.EM_MessageType m_emCurType;
	private string m_szMsgContent;
    private string m_szBtnDes;  
	private int[] m_nAddi;
    private CUIMessage.EM_MessageIncomeType m_incomeType;
    private CUIMessage.EM_MessageCostType m_costType;
	
	public CUIMessageBoxMgr()
	{
		
	}
	
	public static CUIMessageBoxMgr Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CUIMessageBoxMgr();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy()
	{
		m_Instance = null;
	}
	
    public void ShowMsgBox(CUIMessage.EM_MessageType msgType, string szMsgContent = "", string szBtnDes = "", CUIMessage.EM_MessageIncomeType incomeType = CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType costType = CUIMessage.EM_MessageCostType.Default, params int[] nAddi)
	{
		m_emCurType = msgType;
        m_szMsgContent = szMsgContent;
        m_szBtnDes = szBtnDes;
        m_nAddi = nAddi;

        m_incomeType = incomeType;
        m_costType = costType;
		
		// m_uiMsgBox stays null until the load callback has run, so the first call opens the
		// window by identity.
		if (m_uiMsgBox == null)
		{
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, OnLoadMsgBoxComplete);
		}
		else
		{
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, true, true);
			m_uiMsgBox.Init( m_emCurType, m_szMsgContent, m_szBtnDes, m_incomeType, m_costType, m_nAddi);			
		}
	}


	/// <summary>
	/// Common boxes reuse the income and cost types left by the previous ShowMsgBox call, not the
	/// defaults.
	/// </summary>
	public void ShowCommonMsgBox( CStringContainer.EMCONTENT emContent, string szBtnDes = "", params int[] nAddi)
	{
		ShowMsgBox(CUIMessage.EM_MessageType.Common, CStringContainer.Instance.GetStringContent(emContent), szBtnDes, this.m_incomeType, this.m_costType, nAddi);
	}

	public void ShowCommonMsgBox( string strContent, string szBtnDes = "", params int[] nAddi)
	{
        ShowMsgBox(CUIMessage.EM_MessageType.Common, strContent, szBtnDes, this.m_incomeType, this.m_costType, nAddi);
	}	
	
    /// <summary>
    /// Calls UIWaitMgr.Cancel, then caches the CUIMessage on the loaded root; a root without that
    /// component makes the Init call throw.
    /// </summary>
    public void OnLoadMsgBoxComplete(UnityEngine.Object obj, object data)
	{
        UIWaitMgr.Cancel();
        GameObject rootObj = obj as GameObject;
        if (rootObj != null)
        {
            m_uiMsgBox = rootObj.GetComponent<CUIMessage>();
            m_uiMsgBox.Init(m_emCurType, m_szMsgContent, m_szBtnDes, this.m_incomeType, this.m_costType, m_nAddi);
        }
	}
	
}
