// Stands in for NGUI's UIButtonColor: the enabled state of a button, kept on its collider.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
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
        }
    }
}
