/*
 * Holds a reference to the object that displays content, for other code to read.
 */
using UnityEngine;

public class CUICommonRoot : MonoBehaviour {

    public GameObject objTarget;//内容显示的obj
}
