// Stands in for NGUI's UIBasicSprite: the fill amount of sprites and textures.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
    float m_fFillAmount = 1f;

    public float fillAmount
    {
        get
        {
            return m_fFillAmount;
        }
        set
        {
            m_fFillAmount = Mathf.Clamp01(value);
        }
    }
}
