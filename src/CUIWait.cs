/*
 * Shows a spinning wait indicator after an optional delay and fires a callback if the wait runs
 * past its deadline. UIWaitMgr.WaitTime asks CUIManager to open the wait UI; once it loads, the
 * CUIWait component is cached and given the timing, and later calls reuse the cached component.
 * CUIWait.Update hides the spinner during the delay and disables the current UICamera while it
 * spins. At the deadline it cancels itself and logs a network-timeout message.
 */
using UnityEngine;

public static class UIWaitMgr
{
    /// <summary>
    /// Cached on the first load; until then Cancel does nothing.
    /// </summary>
    static CUIWait script = null;

    public class ReqWait
    {
        public CUIWait.TimeOut onTimeOut;
        public float fDelay = 0f;
        public float fTimeOut = 60f;
    }

    /// <summary>
    /// Load callback for the wait UI; data is the ReqWait built by WaitTime.
    /// </summary>
    static void OnComplate(Object obj, object data)
    {
        ReqWait Req = (ReqWait)data;
        if (null == script)
        {
            GameObject objWait = obj as GameObject;

            if (objWait != null)
            {
                script = objWait.GetComponent<CUIWait>();
                script.WaitTime(Req.onTimeOut, Req.fDelay, Req.fTimeOut);
            }
        }
        else
        {
            script.WaitTime(Req.onTimeOut, Req.fDelay, Req.fTimeOut);
        }
    }

    /// <summary>
    /// delay秒之后再转,转second秒之后若再没回应则超时
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="second"></param>
    public static void WaitTime(CUIWait.TimeOut timeOut, float delay = 0f, float second = 20f)
    {
        ReqWait Req = new ReqWait();
        Req.onTimeOut = timeOut;
        Req.fDelay = delay;
        Req.fTimeOut = second;
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIWait, OnComplate, Req);
    }

    public static void Cancel()
    {
        if (script != null)
        {
            script.Cancel();
        }
    }
}

public class CUIWait : MonoBehaviour {

    public GameObject go_Root;
    public Transform tranf_Obj;

    public float speed = -15f;

    Quaternion rotation = Quaternion.identity;

    public delegate void TimeOut();

    TimeOut onTimeOut;
    UICamera currUICamera = null;
    float deltaTime = 0f;
    float waitTime = 0f;
    float delayTime = 0f;
	// Use this for initialization
	void Start () 
    {
        rotation.eulerAngles = new Vector3(0f, 0f, speed);
	}

    /// <summary>
    /// waitTime is the deadline counted from this call, so delay 0.5 with second 20 hides the
    /// spinner for 0.5 s and times out at 20.5 s.
    /// </summary>
    public void WaitTime(TimeOut timeout = null, float delay = 0f, float second = 20)
    {
        deltaTime = 0;
        delayTime = delay;
        waitTime = delay + second;
        onTimeOut = timeout;

        if(delayTime != 0)
        {
            go_Root.SetActive(false);
        }
        else
        {
            go_Root.SetActive(true);
        }
    }

    public void Cancel()
    {
        // The callback runs once per wait and on every cancel, including one from
        // UIWaitMgr.Cancel, not only when the wait expires.
        if(onTimeOut != null)
        {
            onTimeOut();
            onTimeOut = null;
        }
        deltaTime = 0f;
        waitTime = 0f;
        delayTime = 0f;
        if (currUICamera != null)
        {
            currUICamera.enabled = true;
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIWait, false);
    }
	
	// Update is called once per frame
	void Update () 
    {
        deltaTime += Time.deltaTime;

        if (deltaTime < delayTime)
        {
            go_Root.SetActive(false);
        }
        else if (deltaTime < waitTime)
        {
            // Captures the camera once per wait and keeps it disabled until Cancel or the timeout
            // branch enables it again.
            if (currUICamera == null)
            {
                currUICamera = UICamera.current;
            }
            if (currUICamera != null)
            {
                currUICamera.enabled = false;
            }
            go_Root.SetActive(true);
            // Turns the spinner by speed degrees around z every frame, so the spin rate follows
            // the frame rate.
            tranf_Obj.localRotation = tranf_Obj.localRotation * rotation;
        }
        else
        {
            if (currUICamera != null)
            {
                currUICamera.enabled = true;
            }

            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Invalid);
            // 计时超时
            Cancel();

            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_NetworkTimeout));
        }
	}
}
