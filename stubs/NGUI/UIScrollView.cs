// Stands in for NGUI's UIScrollView with the project's additions: drags and resets move the panel and its clip over the content.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public delegate void OnDragNotification();
    public delegate void ChangeScrollBar(float horizontalVal, float verticalVal);

    public Movement movement = Movement.Horizontal;
    /// <summary>
    /// momentumAmount and scrollWheelFactor are never read in this stub; NGUI keeps content gliding
    /// after a release and scrolls it with the mouse wheel.
    /// </summary>
    public float momentumAmount = 35f;
    public float scrollWheelFactor = 0.25f;
    // Set: the next Update resets the position.
    public bool repositionNow;
    // A press stops a running SpringPanel only while this is set.
    public bool canForceDisableSpring = true;
    // changeScrollBar hears of moves only while this is set.
    public bool ScrollBarVal = true;
    public ChangeScrollBar changeScrollBar;
    public OnDragNotification onDragFinished;
    public Vector2 mMouseDownPoint;
    public Vector2 mMouseUpPoint;
    UIPanel m_panel;

    public UIPanel panel
    {
        get
        {
            if (m_panel == null)
            {
                m_panel = GetComponent<UIPanel>();
            }
            return m_panel;
        }
    }

    public void Press(bool pressed)
    {
        Vector2 pos = UICamera.currentTouch != null ? UICamera.currentTouch.pos : Vector2.zero;
        if (pressed)
        {
            mMouseDownPoint = pos;
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null && canForceDisableSpring)
            {
                sp.enabled = false;
            }
        }
        else
        {
            mMouseUpPoint = pos;
            if (onDragFinished != null)
            {
                onDragFinished();
            }
        }
    }

    // delta is in screen pixels.
    public void Drag(Vector2 delta)
    {
        // Here the content moves by the scaled delta with no bound, while NGUI's scroll view
        // springs content back within its bounds on release.
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        Vector2 move = delta * (root != null ? root.pixelSizeAdjustment : 1f);
        if (movement == Movement.Horizontal)
        {
            move.y = 0f;
        }
        else if (movement == Movement.Vertical)
        {
            move.x = 0f;
        }
        MoveRelative(move);
    }

    public void MoveRelative(Vector3 move)
    {
        transform.localPosition = transform.localPosition + move;
        if (panel != null)
        {
            panel.clipOffset = panel.clipOffset - new Vector2(move.x, move.y);
        }
        UpdateScrollbars();
    }

    public void ResetPosition()
    {
        ResetPosition(0f);
    }

    // Scrolls to f of the overflow on each axis: 0 shows the left/top end of the content, 1 the right/bottom end.
    public void ResetPosition(float f)
    {
        Vector4 view;
        Vector4 content;
        if (!GetRects(out view, out content))
        {
            return;
        }
        Vector2 move = Vector2.zero;
        float fOverX = (content.z - content.x) - (view.z - view.x);
        float fOverY = (content.w - content.y) - (view.w - view.y);
        if (fOverX > 0f && movement != Movement.Vertical)
        {
            move.x = view.x - (content.x + f * fOverX);
        }
        if (fOverY > 0f && movement != Movement.Horizontal)
        {
            move.y = view.w - (content.w - f * fOverY);
        }
        MoveRelative(move);
    }

    public void UpdateScrollbars()
    {
        Vector4 view;
        Vector4 content;
        if (!ScrollBarVal || changeScrollBar == null || !GetRects(out view, out content))
        {
            return;
        }
        float fOverX = (content.z - content.x) - (view.z - view.x);
        float fOverY = (content.w - content.y) - (view.w - view.y);
        float h = fOverX > 0f ? Mathf.Clamp01((view.x - content.x) / fOverX) : 0f;
        float v = fOverY > 0f ? Mathf.Clamp01((content.w - view.w) / fOverY) : 0f;
        changeScrollBar(h, v);
    }

    // The visible clip and the content's widgets as left, bottom, right, top in this object's space; false without a clipping panel or widgets.
    bool GetRects(out Vector4 view, out Vector4 content)
    {
        view = new Vector4(0f, 0f, 0f, 0f);
        content = new Vector4(0f, 0f, 0f, 0f);
        if (panel == null || panel.baseClipRegion.z <= 0f || panel.baseClipRegion.w <= 0f)
        {
            return false;
        }
        Vector4 clip = panel.baseClipRegion;
        Vector2 off = panel.clipOffset;
        view = new Vector4(clip.x + off.x - clip.z * 0.5f, clip.y + off.y - clip.w * 0.5f, clip.x + off.x + clip.z * 0.5f, clip.y + off.y + clip.w * 0.5f);
        bool bAny = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            Vector4 d = w.drawingDimensions;
            Vector3 a = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(d.x, d.y, 0f)));
            Vector3 b = transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(d.z, d.w, 0f)));
            Vector4 r = new Vector4(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            content = bAny ? new Vector4(Mathf.Min(content.x, r.x), Mathf.Min(content.y, r.y), Mathf.Max(content.z, r.z), Mathf.Max(content.w, r.w)) : r;
            bAny = true;
        }
        return bAny;
    }

    protected void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            ResetPosition();
        }
    }
}
