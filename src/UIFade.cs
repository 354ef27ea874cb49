/*
 * Fades and scales a UI hierarchy in or out over Interval seconds. FadeIn or FadeOut finds the
 * anchor and panels among the children, records start and end values and enables the component.
 * Update then blends alpha on every panel and scale on the anchor. When it finishes, it re-enables
 * the UI camera it turned off; on fade-out it also notifies the object and deactivates it. A fade
 * call is ignored while another is running, and Get adds the component when it is missing.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Other/UIFasde")]
public class UIFade : MonoBehaviour
{
    public enum RunMode : int
    {
        Nothing,
        FadeIn,
        FadeOut,
    }

    public Transform anchor;
    public UIPanel[] panels;

    public Vector3 minScale = new Vector3(0.4f, 0.4f, 0.4f);
    public Vector3 maxScale = new Vector3(1.0f, 1.0f, 1.0f);

    public float minAlpha;
    public float maxAlpha = 1.0f;
    public float Interval = 0.3f;

    private UICamera currUICamera;
    private UIFade.RunMode mode;

    private Vector3 mScaleFrom = Vector3.one;
    private Vector3 mScaleTo = Vector3.one;

    private float mAlphaFrom;
    private float mAlphaTo = 1.0f;

    private float mFactor;


    /// <summary>
    /// Searches the children only for values that are still unset, so inspector assignments are
    /// kept; GetComponentsInChildren(true) also collects inactive panels.
    /// </summary>
    private void CheckComponent()
    {
        if (anchor == null)
        {
            UIAnchor anc = gameObject.GetComponentInChildren<UIAnchor>();
            if (anc != null)             
                anchor = anc.transform;
        }

        if (panels == null ||
            panels.Length <= 0)
        {
            panels = gameObject.GetComponentsInChildren<UIPanel>(true);
        }
    }

    public void FadeIn()
    {
        CheckComponent();

        // A fade already running makes this call do nothing, although CheckComponent has already
        // run.
        if (mode != RunMode.Nothing)
            return;

        // The object is activated and set to minScale and minAlpha before the first frame, so it
        // does not show its previous state.
        this.gameObject.SetActive(true);

        mScaleFrom = minScale;
        Scale = minScale;
        mScaleTo = maxScale;

        mAlphaFrom = minAlpha;
        Alpha = minAlpha;
        mAlphaTo = maxAlpha;

        mFactor = 0;
        mode = RunMode.FadeIn;
        this.enabled = true;

        // The camera captured on the first fade is kept across later fades and re-enabled when
        // each fade ends.
        if (currUICamera == null)
            currUICamera = UICamera.current;

        // Always diable the current UI
        if (currUICamera != null)
            currUICamera.enabled = false;

        UICamera.Notify(gameObject, "UIManagerOpenRefresh", null);
    }

    public void FadeOut()
    {
        CheckComponent();

        // An inactive object gets no Update, so there is nothing to fade out.
        if (!gameObject.activeInHierarchy)
            return;

        if (mode != RunMode.Nothing)
            return;

        // Unlike FadeIn, the current alpha and scale are not set here, so the first Update moves
        // them straight to values near the maximum.
        mScaleFrom = maxScale;
        mScaleTo = minScale;

        mAlphaFrom = maxAlpha;
        mAlphaTo = minAlpha;

        mFactor = 0;
        mode = RunMode.FadeOut;
        this.enabled = true;

        if (currUICamera == null)
            currUICamera = UICamera.current;

        // Always diable the current UI
        if (currUICamera != null)
            currUICamera.enabled = false;
    }

    void Awake()
    {
        mode = RunMode.Nothing;
        // Starting disabled means Update runs only between a fade call and the end of that fade.
        this.enabled = false;
    }

    private Vector3 Scale
    {
        set
        {
            if (anchor != null)
            {
                anchor.localScale = value;
            }
        }
    }

    private float Alpha
    {
        set
        {
            if (panels != null && panels.Length > 0)
            {
                foreach (UIPanel panel in panels)
                {
                    panel.alpha = value;
                }
            }
        }
    }

    private void ResetScrollView()
    {
        if (panels != null && panels.Length > 0)
        {
            foreach (UIPanel panel in panels)
            {
                UIScrollView scrollView = panel.GetComponent<UIScrollView>();
                if (scrollView != null)
                    scrollView.repositionNow = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        mFactor += Time.deltaTime;
        // Example: Interval 0.3 and 0.1 s elapsed give time 0.33. Time is not clamped, so a long
        // frame can push it past 1; the finish block below then writes the exact targets in that
        // same frame.
        float time = mFactor / Interval;

            Alpha = Mathf.Lerp(mAlphaFrom, mAlphaTo, time);

            Scale = mScaleFrom * (1.0f - time) + mScaleTo * time;

        // The 0.007 margin ends the fade once time passes 0.993, without waiting another frame for
        // a tiny remainder.
        if (time + 0.007f > 1)
        {
            Alpha = mAlphaTo;
            Scale = mScaleTo;

            switch (mode)
            {
                case RunMode.FadeOut:
                    // The notification is sent while the object is still active, before it is
                    // deactivated.
                    UICamera.Notify(gameObject, "UIMangerClose", null);
                    gameObject.SetActive(false);
                    break;
                case RunMode.FadeIn:
                default:
                    break;
            }

            mode = RunMode.Nothing;
            this.enabled = false;

            if (currUICamera != null)
                currUICamera.enabled = true;
        }
    }

    static public UIFade Get(GameObject go)
    {
        // Returns the existing component, or adds one; the new component's Awake leaves it
        // disabled until a fade is requested.
        UIFade f = go.GetComponent<UIFade>();
        if (f == null)
        {
            f = go.AddComponent<UIFade>();
        }
        return f;
    }
}
