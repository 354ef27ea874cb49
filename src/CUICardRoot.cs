/*
 * Returns a new copy of the CardRoot prefab on each call.
 */
using UnityEngine;

public class CUICardRoot : MonoBehaviour {

    public GameObject CardRoot;
    public GameObject GetCardItem()
    {
        return  Instantiate(CardRoot) as GameObject;      
    }
}
