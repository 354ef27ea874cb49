/*
 * Row prefabs for duel records; CUIPVPRecord uses objTargetW only when nWin is 1.
 */
using UnityEngine;

public class CUIPVPRecordRoot : MonoBehaviour {

    public GameObject objTargetW;
    public GameObject objTargetL;
}
