using UnityEngine;

/// <summary>
/// Holds the slot template and grid for a record board; Start and Update are empty.
/// </summary>
public class CUIPVPGuildRecordBoard : MonoBehaviour {

    public CUICommonRoot m_uiRecordSlotRoot;
    public UIGrid m_uiGridRecordSlots;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

}
