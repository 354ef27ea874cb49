using UnityEngine;

// Sits on a window's root. Setting Depth moves every panel of the window by the same amount, so
// the window keeps its spread of panel depths between MinDepth and MaxDepth.
public class UILayerContral : MonoBehaviour
{
    [SerializeField]
    private int m_nDepth;

    public int Depth
    {
        get
        {
            return m_nDepth;
        }
        set
        {
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
            {
                panel.depth += value - m_nDepth;
            }
            m_nDepth = value;
        }
    }

    public int MinDepth
    {
        get
        {
            int nMin = int.MaxValue;
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
            {
                nMin = Mathf.Min(nMin, panel.depth);
            }
            return nMin == int.MaxValue ? m_nDepth : nMin;
        }
    }

    public int MaxDepth
    {
        get
        {
            int nMax = int.MinValue;
            foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
            {
                nMax = Mathf.Max(nMax, panel.depth);
            }
            return nMax == int.MinValue ? m_nDepth : nMax;
        }
    }
}
