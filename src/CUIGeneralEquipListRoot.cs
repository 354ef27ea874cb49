/*
 * Holds the object CUIGeneralEquipList clones once per listed item.
 */
using UnityEngine;

public class CUIGeneralEquipListRoot : MonoBehaviour
{
    public GameObject       m_objTarget;
}
