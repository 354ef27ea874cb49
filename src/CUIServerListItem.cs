/*
 * Holds one server row: SetServerInfo stores and shows the name, and a click passes that name to
 * CUILogin and hides the server list panel.
 */
using UnityEngine;

public class CUIServerListItem : MonoBehaviour 
{
    public UIImageButton m_btnFunction = null;
    public UILabel       m_lbName = null;

    string m_serverName = string.Empty;

    void Start()
    {
        UIEventListener listener = UIEventListener.Get(m_btnFunction.gameObject);
        listener.onClick += OnFunction;
    }

    void Update()
    {
    }

    public void SetServerInfo(string serverName)
    {
        m_lbName.text = m_serverName = serverName;
    }

    void OnFunction(GameObject go)
    {
        CUILogin.SetServerName(m_serverName);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIServerList, false, true);
    }
}
