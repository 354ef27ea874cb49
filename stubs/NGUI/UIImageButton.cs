// Stands in for NGUI's UIImageButton: a button that shows its normal or disabled sprite on its target.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string disabledSprite;
    bool m_bEnabled = true;

    public virtual bool isEnabled
    {
        get
        {
            return enabled && (collider != null ? collider.enabled : m_bEnabled);
        }
        set
        {
            m_bEnabled = value;
            if (collider != null)
            {
                collider.enabled = value;
            }
            UpdateImage();
        }
    }

    protected void UpdateImage()
    {
        if (target != null)
        {
            target.spriteName = isEnabled ? normalSprite : disabledSprite;
        }
    }
}
