using UnityEngine;

/// <summary>
/// Preview slot holding an icon and a grid position; Start and Update are empty.
/// </summary>
public class CUIPVPPreviewSlot : MonoBehaviour {

    public UISprite m_uiIcon;

    public int nXPos;
    public int nYPos;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
