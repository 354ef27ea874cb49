/*
 * Holds one inspector-assigned object reference, objTarget.
 */
using UnityEngine;

public class CUIPackRoot : MonoBehaviour 
{
    public GameObject objTarget = null;


}
