using UnityEngine;

/// <summary>
/// Test slot that only logs when clicked.
/// </summary>
public class CUITestPageSlot : MonoBehaviour {
	// Use this for initialization
	void Start () {
        UIEventListener listener = null;
        listener = UIEventListener.Get(this.gameObject);
        listener.onClick = OnClickObj;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClickObj(GameObject go)
    {
        Debug.Log("Hero!");
    }
}
