/*
 * Holds one GameObject reference, assigned in the inspector.
 */
using UnityEngine;

public class UIBarrackRoot : MonoBehaviour
{
    public GameObject target;
}
