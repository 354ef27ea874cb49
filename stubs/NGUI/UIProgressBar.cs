// Stands in for NGUI's UIProgressBar: holds a value in 0..1, snapped to numberOfSteps, and reports changes through onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float m_fValue = 1f;

    public float value
    {
        get
        {
            return m_fValue;
        }
        set
        {
            float f = Mathf.Clamp01(value);
            if (numberOfSteps > 1)
            {
                f = Mathf.RoundToInt(f * (numberOfSteps - 1)) / (float)(numberOfSteps - 1);
            }
            if (f != m_fValue)
            {
                m_fValue = f;
                EventDelegate.Execute(onChange);
            }
        }
    }
}
