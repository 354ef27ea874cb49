/*
 * Holds the template GameObject that CUITestPage clones per page slot.
 */
using UnityEngine;

public class CUITestPageRoot : MonoBehaviour {

    public GameObject objTarget;
}
