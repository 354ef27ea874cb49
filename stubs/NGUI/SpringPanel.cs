// Stands in for NGUI's SpringPanel: eases a panel to a target position over frames, keeping its clip in place, then calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
        bool bDone = (after - target).magnitude < 0.5f;
        if (bDone)
        {
            after = target;
        }
        UIScrollView sv = GetComponent<UIScrollView>();
        UIPanel panel = GetComponent<UIPanel>();
        transform.localPosition = after;
        if (panel != null)
        {
            panel.clipOffset = panel.clipOffset - new Vector2(after.x - before.x, after.y - before.y);
        }
        if (sv != null)
        {
            sv.UpdateScrollbars();
        }
        if (bDone)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    // A new spring drops the onFinished of the one it replaces.
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
