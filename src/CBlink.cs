/*
 * Makes the object's renderer blink for a set time. Blink splits the duration into hide/show
 * cycles and starts hidden, Update flips visibility each time a phase deadline passes, and Cancel
 * shows the renderer and stops updates.
 */
using UnityEngine;

public class CBlink : MonoBehaviour {

    Renderer renderer = null;
    float endTime;
    float hideTime;
    float showTime;
    float phaseTime;
    bool isHide = true;

    public void Cancel()
    {
        if (renderer != null)
        {
            renderer.enabled = true;
        }

        this.enabled = false;
    }

    public void Blink(float time, int count, float weight = 0.5f)
    {
        // These clamps keep the time at least 0.032 s, the hidden share between 10% and 90% of a
        // cycle, and count at least 1 so the division below is never by zero.
        time = Mathf.Max(0.032f, time);
        weight = Mathf.Clamp(weight, 0.1f, 0.9f);
        count = Mathf.Max(1, count);

        endTime = Time.time + time;
        // Example: time 2, count 4 and weight 0.5 give 0.5 s cycles, hidden 0.25 s then shown 0.25
        // s.
        float tempTime = time / count;
        hideTime = tempTime * weight;
        showTime = tempTime - hideTime;
        phaseTime = Time.time + hideTime;

        if (renderer != null)
        {
            renderer.enabled = false;
        }

        isHide = true;

        this.enabled = true;
    }

	// Use this for initialization
	void Start () 
    {
        renderer = this.GetComponent<Renderer>();
        // If Blink ran before Start, endTime is still ahead and the pending hidden state is
        // applied now that the renderer is known; otherwise the component switches itself off.
        if (Time.time >= endTime)
        {
            this.enabled = false;
        }
        else if (renderer != null)
        {
            renderer.enabled = !isHide;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Time.time > endTime)
        {
            Cancel();
            return;
        }

        if (renderer == null)
        {
            renderer = this.GetComponent<Renderer>();
        }

        if (Time.time > phaseTime)
        {
            if (isHide)
            {
                if (renderer != null)
                {
                    renderer.enabled = true;
                }
                // The deadline moves on from its previous value rather than from Time.time, so
                // late frames do not shift later phases; at most one flip happens per frame.
                phaseTime += showTime;
                isHide = false;
            }
            else
            {
                if (renderer != null)
                {
                    renderer.enabled = false;
                }
                phaseTime += hideTime;
                isHide = true;
            }
        }
    }
}
