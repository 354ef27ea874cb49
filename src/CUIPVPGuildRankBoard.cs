using UnityEngine;

/// <summary>
/// Holds the slot template and grid for a rank board; Start and Update are empty.
/// </summary>
public class CUIPVPGuildRankBoard : MonoBehaviour {

    public CUICommonRoot m_uiRankSlotRoot;
    public UIGrid m_uiGridRankSlots;

    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}


}
