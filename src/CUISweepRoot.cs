/*
 * Hands out two inspector-assigned objects, one for hero entries and one for item entries.
 */
using UnityEngine;

public class CUISweepRoot : MonoBehaviour {

    public GameObject HeroNode;
    public GameObject ItemNode;

    public GameObject GetHeroNode()
    {
        return HeroNode;
    }

    public GameObject GetItemNode()
    {
        return ItemNode;
    }
}
