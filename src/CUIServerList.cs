/*
 * Fills a grid with one activated copy of a hidden template item per server in CServerList,
 * labelled with the server name, and hides this panel when close is pressed.
 */
using UnityEngine;

public class CUIServerList : MonoBehaviour {

    public GameObject m_objItem = null;

    public UIGrid      m_grid = null;

    public UIButton    m_btnClose = null;

	void Start () 
    {
        NGUITools.SetActive(m_objItem, false);

        UIEventListener listener = UIEventListener.Get(m_btnClose.gameObject);
        listener.onClick += OnClose;

        int nServerCount = CServerList.Instance.GetServerCount();
        for (int i=0; i<nServerCount; ++i)
        {
            CServerList.ServerAddr cServerAddr = CServerList.Instance.GetServerInfoByIdx(i);

            MakeItem(cServerAddr.ServerName);
        }
	}
	
	void Update () 
    {
	}

    void MakeItem(string serverName)
    {
        GameObject objItem = (GameObject)Instantiate(m_objItem);
        NGUITools.SetActive(objItem, true);
        // Each copy is keyed in the grid by the server name's hash code.
        m_grid.AddEle(serverName.GetHashCode(), objItem);

        CUIServerListItem item = objItem.GetComponent<CUIServerListItem>();
        item.SetServerInfo(serverName);
    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIServerList, false, true);
    }
}
