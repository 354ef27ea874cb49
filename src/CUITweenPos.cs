/*
 * Moves an object's local position in a straight line from where it starts to a target over
 * fDuration, then calls an optional callback. Begin reuses or adds the component, records the
 * current local position as the start and calls StartTween.
 */
using UnityEngine;

public class CUITweenPos : MonoBehaviour {

    public delegate void onFinished();

    public Vector3 from;
	public Vector3 to;

    public float fDuration;
    protected float fCurTime;
    protected bool bStart;

    public onFinished m_dlgFinished;

    public static void Begin(GameObject go, Vector3 to, float duration, onFinished dlg = null)
    {
        CUITweenPos pos = go.GetComponent<CUITweenPos>();

        if (pos == null)
        {
            pos = go.AddComponent<CUITweenPos>();
        }

        pos.m_dlgFinished = dlg;
        pos.from = go.transform.localPosition;
        pos.to = to;
        pos.fDuration = duration;
        pos.StartTween();
    }
	// Use this for initialization
	void Start () {
	
	}
	
    void Update()
    {
        if (bStart)
        {
            fCurTime += Time.deltaTime;
            // Clamping to fDuration makes the last frame land exactly on to; the callback runs
            // before that final position is written.
            if (fCurTime > fDuration)
            {
                fCurTime = fDuration;
                bStart = false;

                if (m_dlgFinished != null)
                {
                    m_dlgFinished();
                }
            }

            // Linear blend: with duration 2 and 0.5 elapsed, percent is 0.25, so the position is
            // 75% from and 25% to.
            float percent = fCurTime / fDuration;
            transform.localPosition = from * (1 - percent) + to * (percent);
        }

      
    }

    public void StartTween()
    {
        // A zero or negative duration never starts, so the object does not move and the callback
        // never fires.
        if (fDuration > 0)
        {
            bStart = true;
            fCurTime = 0;
        }
    }


}
