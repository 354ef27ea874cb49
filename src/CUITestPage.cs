/*
 * Fills a UIPage with clones of the template from m_objSlot in Start. The page's slot-count
 * delegate is set before InitPage(null), then InitPage clones the template once per reported slot
 * until AddSlot refuses one, and the page is refreshed and repositioned.
 */
using UnityEngine;

public class CUITestPage : MonoBehaviour {
    public UIPage m_uiPage;
    public CUITestPageRoot m_objSlot;
    protected GameObject m_objTarget;
	// Use this for initialization
	void Start () 
    {
        m_objTarget = m_objSlot.objTarget;

        m_uiPage.m_dlgGetPageItemCount = GetPageSlotNum;
        m_uiPage.InitPage(null);
        InitPage();
        m_uiPage.RefreshPage();
        m_uiPage.ResetSlotsPosition();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void InitPage()
    {
        for (int i = 0; i < GetPageSlotNum(null); i++)
        {
            GameObject objTarget = Instantiate(m_objTarget) as GameObject;

            // A refused slot's clone is destroyed and no more are created.
            if (m_uiPage.AddSlot(i, objTarget) == false)
            {
                Destroy(objTarget);
                break;
            }
        }
    }

    public int GetPageSlotNum(object data)
    {
        return 61;
    }
}
