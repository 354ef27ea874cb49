// Stands in for NGUI's UIStretch: keeps its stretch style and relative size.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    public enum Style
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }

    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;
}
