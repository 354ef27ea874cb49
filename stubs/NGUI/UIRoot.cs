// Stands in for NGUI's UIRoot: the UI is laid out for manualHeight screen rows.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    // UI units per screen pixel.
    public float pixelSizeAdjustment
    {
        get
        {
            return Screen.height > 0 ? (float)manualHeight / Screen.height : 1f;
        }
    }
}
