using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no state or behaviour of its own.
/// </summary>
public class CCharactor : MonoBehaviour {

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }
}
