using UnityEngine;

/// <summary>
/// Holds only a grid reference and has no behaviour.
/// </summary>
public class CUICrusade  : MonoBehaviour {
	public UIGrid grid;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
