using UnityEngine;

/// <summary>
/// Rule board with empty Start and Update; the rule text is set by CUIPVPGuildInfo.
/// </summary>
public class CUIPVPGuildRuleBoard : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
