// Stands in for NGUI's UIDragDropItem: turns drag messages into drag-drop start, move and release, honouring a direction restriction.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
    }

    public Restriction restriction = Restriction.None;
    protected Transform mTrans;
    protected Collider mCollider;
    protected UIRoot mRoot;
    protected UIDragScrollView mDragScrollView;
    protected int mTouchID = int.MinValue;
    bool m_bPending;
    bool m_bDragging;

    protected void Start()
    {
        mTrans = transform;
        mCollider = collider;
        mDragScrollView = GetComponent<UIDragScrollView>();
    }

    protected void OnDragStart()
    {
        if (enabled && !m_bDragging)
        {
            m_bPending = true;
        }
    }

    // The first drag step decides: a step across the restriction leaves the drag to the scroll view.
    protected void OnDrag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }
        if (m_bPending)
        {
            m_bPending = false;
            bool bAcross = (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
                || (restriction == Restriction.Vertical && Mathf.Abs(delta.y) < Mathf.Abs(delta.x));
            if (bAcross)
            {
                return;
            }
            m_bDragging = true;
            OnDragDropStart();
        }
        if (m_bDragging)
        {
            OnDragDropMove((Vector3)delta * (mRoot != null ? mRoot.pixelSizeAdjustment : 1f));
        }
    }

    protected void OnDragEnd()
    {
        m_bPending = false;
        if (m_bDragging)
        {
            m_bDragging = false;
            OnDragDropRelease(UICamera.currentTouch != null ? UICamera.currentTouch.current : null);
        }
    }

    /// <summary>
    /// Unlike NGUI, which also looks up mRoot, turns off the collider and reparents the item at
    /// drag start, this stub only records the touch. So mRoot stays null here, and moves use a
    /// scale of 1.
    /// </summary>
    protected virtual void OnDragDropStart()
    {
        mTouchID = UICamera.currentTouchID;
    }

    protected virtual void OnDragDropMove(Vector3 delta)
    {
        mTrans.localPosition += delta;
    }

    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mTouchID = int.MinValue;
    }

    public static UIDragDropItem Get(GameObject go)
    {
        UIDragDropItem comp = go.GetComponent<UIDragDropItem>();
        if (comp == null)
        {
            comp = go.AddComponent<UIDragDropItem>();
        }
        return comp;
    }
}
