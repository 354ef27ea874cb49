// Stands in for NGUI's UIToggle: holds its checked state, flips it on click and reports changes through onChange.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool m_bValue;

    public bool value
    {
        get
        {
            return m_bValue;
        }
        set
        {
            if (m_bValue != value)
            {
                m_bValue = value;
                EventDelegate.Execute(onChange);
            }
        }
    }

    protected void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
