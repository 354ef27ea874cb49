/*
 * Shows a timed progress bar while a sweep request is pending and blocks UI input meanwhile.
 * OnEnabled resets the bar and timer, remembers the UICamera that was current and disables it;
 * OnDisabled restores the camera and hides the bar. While enabled, Update advances the bar until
 * msgTime, then calls onFinished; past 60 seconds it shows a network error box and disables
 * itself.
 */
using UnityEngine;

public class CUISweepWait : MonoBehaviour
{
    public UISlider goSweepBar;
    public float msgTime = 1.1f;

    private float startTime;
    /// <summary>
    /// Captured once on the first OnEnabled and reused, so later calls disable and re-enable the
    /// same camera.
    /// </summary>
    private UICamera currUICamera;

    public delegate void OnFinished();
    public OnFinished onFinished;

    public void OnEnabled()
    {
        enabled = true;
        startTime = 0.0f;
        goSweepBar.value = 0.0f;
        if (goSweepBar != null)
        {
            goSweepBar.gameObject.SetActive(true);
        }
        if (currUICamera == null)
        {
            currUICamera = UICamera.current;
        }
        if (currUICamera != null)
        {
            currUICamera.enabled = false;
        }
    }

    public void OnDisabled()
    {
        enabled = false;
        startTime = 0.0f;
        goSweepBar.value = 1.0f;
        if (goSweepBar != null)
        {
            goSweepBar.gameObject.SetActive(false);
        }
        if (currUICamera != null)
        {
            currUICamera.enabled = true;
        }
    }

    void Update()
    {
        if (startTime > 60.0f)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NetworkError, string.Empty, string.Empty);
            OnDisabled();
        }
        else if (startTime > msgTime)
        {
            if (onFinished != null)
                onFinished();
        }
        else
        {
            // Stops at 0.98 rather than full; OnDisabled sets the bar to 1.
            goSweepBar.value = Mathf.Lerp(0.0f, 0.98f, startTime / msgTime);
        }
        startTime += Time.deltaTime;
    }
}
