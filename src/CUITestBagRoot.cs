/*
 * Holds a single editor-assigned GameObject reference for other scripts.
 */
using UnityEngine;

public class CUITestBagRoot : MonoBehaviour {
    public GameObject objTarget;
}
