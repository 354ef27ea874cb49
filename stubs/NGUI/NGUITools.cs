// Stands in for NGUI's NGUITools: activation and parent-search helpers.
using UnityEngine;

public static class NGUITools
{
    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetActive(state);
        }
    }

    public static void SetActiveByEnable(GameObject go, bool state)
    {
        SetActiveByEnable(go, state, true);
    }

    // Shows or hides through the widgets and colliders' enabled flags instead of the object's active state; bChildren takes in the children too.
    public static void SetActiveByEnable(GameObject go, bool state, bool bChildren)
    {
        if (go == null)
        {
            return;
        }
        if (state)
        {
            go.SetActive(true);
        }
        Behaviour[] arrWidget = bChildren ? (Behaviour[])go.GetComponentsInChildren<UIWidget>(true) : new Behaviour[] { go.GetComponent<UIWidget>() };
        foreach (Behaviour w in arrWidget)
        {
            if (w != null)
            {
                w.enabled = state;
            }
        }
        Collider[] arrCollider = bChildren ? go.GetComponentsInChildren<Collider>(true) : new Collider[] { go.GetComponent<Collider>() };
        foreach (Collider c in arrCollider)
        {
            if (c != null)
            {
                c.enabled = state;
            }
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// This stub picks a UICamera by the layer of its own object and gives null when none matches;
    /// NGUI instead checks each UICamera's culling mask for the layer and then falls back to other
    /// cameras in the scene.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (UICamera cam in UICamera.list)
        {
            if (cam.gameObject.layer == layer && cam.camera != null)
            {
                return cam.camera;
            }
        }
        return null;
    }
}
