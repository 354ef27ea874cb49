// Stands in for NGUI's UIPanel: depth, alpha and the clip region that scroll views shift.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public Vector2 clipOffset = Vector2.zero;
    public Vector4 baseClipRegion;
    float m_fAlpha = 1f;

    public override float alpha
    {
        get
        {
            return m_fAlpha;
        }
        set
        {
            m_fAlpha = Mathf.Clamp01(value);
        }
    }
}
