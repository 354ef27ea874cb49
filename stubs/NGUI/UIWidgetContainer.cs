// Stands in for NGUI's UIWidgetContainer: the base of buttons, toggles, sliders and the project's pages.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
