// Stands in for NGUI's UIFont (bitmap font); nothing is drawn, so it holds nothing.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
