// Stands in for NGUI's UIDragScrollView: passes presses and drags on its object to the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView Find()
    {
        if (scrollView == null)
        {
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        return scrollView;
    }

    protected void OnPress(bool pressed)
    {
        if (enabled && Find() != null)
        {
            scrollView.Press(pressed);
        }
    }

    protected void OnDrag(Vector2 delta)
    {
        if (enabled && Find() != null)
        {
            scrollView.Drag(delta);
        }
    }

    public static UIDragScrollView Get(GameObject go)
    {
        UIDragScrollView comp = go.GetComponent<UIDragScrollView>();
        if (comp == null)
        {
            comp = go.AddComponent<UIDragScrollView>();
        }
        return comp;
    }
}
