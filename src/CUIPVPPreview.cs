/*
 * Previews an army in CorpsItem slots filled by RefreshArmy, and hides itself through CUIManager
 * when the close button is clicked.
 */
using UnityEngine;

public class CUIPVPPreview : MonoBehaviour {

    public UIButton m_uiButtonClose;
    public CorpsItem[] item_Corps;

    public class ST_HeroInfo
    {
        public ST_HeroInfo()
        {
            nTBID = 0;
            nLev = 0;
            nCurSoldierID = 0;
        }
        public int nTBID;
        public int nLev;
        public int nCurSoldierID;
        public int nGeneralID;
    }
    // Use this for initialization
    void Start () {
        UIEventListener.Get(m_uiButtonClose.gameObject).onClick = OnClickClose;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Entry i of info drives item_Corps[i], so info must not be longer than item_Corps. Every slot
    /// is first set inactive on the Monster camp. Then only entries with nTBID above 0 are
    /// activated and given their ID, level and soldier ID. All of this runs inside a loop over
    /// info, so an empty array resets no slot.
    /// </summary>
    public void RefreshArmy(ST_HeroInfo[] info)
    {
        foreach (ST_HeroInfo heroInfo in info)
        {
            for (int i = 0; i < item_Corps.Length; ++i)
            {
                item_Corps[i].Active = false;
                item_Corps[i].currCamp = CorpsItem.Camp.Monster;
            }
            for (int i = 0; i < info.Length; ++i)
            {
                if (info[i].nTBID > 0)
                {
                    item_Corps[i].Active = true;
                    item_Corps[i].CorpsBaseData(info[i].nTBID, info[i].nLev, info[i].nCurSoldierID);
                }
            }
        }
    }

    private void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPPreview, false, true);
    }

}
