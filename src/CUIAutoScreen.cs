/*
 * Once, in Start, sizes NGUI panels to the ImageWidth×ImageHeight design size: it sets the UIRoot
 * manual height and gives each panel a UIStretch of style Both, adding one where missing, and then
 * disables itself. With ManualControl off, the root and the active panels under it are found
 * automatically instead of coming from the Inspector fields.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Other/AutoScreen")]
[ExecuteInEditMode]
public class CUIAutoScreen : MonoBehaviour
{
    public UIRoot Root;
    public UIPanel[] Panels;

    float Width;
    float Height;

    public int ImageWidth = 1280;
    public int ImageHeight = 720;

    public bool ManualControl = true;

    void Start()
    {
        Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);

        // The relative size is orthographicSize divided by the design size: size 1 at 1280×720
        // gives about 0.00078 by 0.00139. If this check fails, the component stays enabled and
        // changes nothing.
        if (cam != null && UICamera.mainCamera.orthographic)
        {
            float OrthSize = UICamera.mainCamera.orthographicSize;

            Width = OrthSize / ImageWidth;
            Height = OrthSize / ImageHeight;
        }
        else
        {
            Debug.Log("No UICamera");
            return;
        }

        if (!ManualControl)
        {
            Root = NGUITools.FindInParents<UIRoot>(gameObject);
            Panels = Root.gameObject.GetComponentsInChildren<UIPanel>();
        }

        Root.manualHeight = ImageHeight;

        if (Panels != null && Panels.Length > 0)
        {
            foreach (UIPanel panel in Panels)
            {
                UIStretch stretch = panel.gameObject.GetComponent<UIStretch>();

                if (stretch == null)
                {
                    stretch = panel.gameObject.AddComponent<UIStretch>();
                }

                stretch.style = UIStretch.Style.Both;
                stretch.relativeSize = new Vector2(Width, Height);
            }
        }
        this.enabled = false;
    }
}
