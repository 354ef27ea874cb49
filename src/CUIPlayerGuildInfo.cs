using UnityEngine;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class CUIPlayerGuildInfo : MonoBehaviour 
{

    // Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
