/*
 * Plays an effect's child animations and particle systems for a fixed duration and fires
 * FrameEvent callbacks at normalized points of that duration. Each TimePoint pairs a progress
 * fraction with an event. Update walks the list with a marker, calls CBEvent for each point
 * passed, and calls Complete and stops once elapsed time reaches time. The component is enabled
 * only while playing, so Update runs only then. Play, Pause and Stop move between the Status
 * values and either reset or keep the elapsed time and marker. Progress expects ascending order,
 * which SortOut provides after edits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TimePoint
{
    /// <summary>
    /// Fraction of the timeline's duration at which mEvent fires; 0.5 on a 2-second timeline means
    /// 1 second.
    /// </summary>
    [SerializeField]
    public float mProgress;
    [SerializeField]
    public FrameEvent mEvent;
}

[AddComponentMenu("Effects/Time Line")]
public class EffectTimeLine : MonoBehaviour
{
    [SerializeField]
    public List<TimePoint> timeLine = new List<TimePoint>();
    

    /// <summary>
    /// Duration in seconds. Progress is elapsed time divided by it, and reaching it ends playback.
    /// </summary>
    public float time = 1.0f;
    private float deltaTime;

    public delegate void CallBack(FrameEvent eventType);
    public CallBack CBEvent = null;

    public delegate void VoidCallBack();
    public VoidCallBack Complete = null;

    /// <summary>
    /// Index of the next time point to check; every point before it has already been passed.
    /// </summary>
    private int marker = 0;

    Animation[] animation = null;

    ParticleSystem[] pss = null;

    public enum Status
    {
        Nothing,
        Play,
        Pause,
        Stop
    }

    public Status currStatus = Status.Nothing;

    private void Awake()
    {
        // Passing true includes inactive children, so effect parts that start hidden are still
        // controlled.
        this.animation = this.gameObject.GetComponentsInChildren<Animation>(true);
        this.pss = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);

        // Disabling stops Update until Play. The initial Stop rewinds everything because the
        // status starts at Nothing.
        this.enabled = false;

        this.Stop();
    }

    private void Update()
    {
        deltaTime += Time.deltaTime;

        Progress(deltaTime / this.time);

        // Complete runs after this frame's Progress call. With time 2, a point at 0.5 fires on the
        // first frame past 1 second. A point at exactly 1.0 fires only if the last frame
        // overshoots 2 seconds, since Progress needs progress strictly greater.
        if (deltaTime >= time)
        {
            if (Complete != null)
            {
                Complete();
            }

            this.Stop();
        }
    }

    public void Play()
    {
        if (currStatus == Status.Play)
            return;

        // Play from Pause resumes timing and events where they stopped.
        if (currStatus != Status.Pause)
        {
            deltaTime = 0.0f;

            marker = 0;
        }

        this.gameObject.SetActive(true);

        if (this.animation != null)
        {
            foreach (Animation anim in this.animation)
            {
                if (currStatus == Status.Pause)
                {
                    // The pause branch makes the same null-clip check as the other branch.
                    if (anim.clip == null) continue;
                    // Resuming restores speed without calling Play, so each animation continues
                    // from where Pause froze it.
                    anim[anim.clip.name].speed = 1;
                }
                else
                {
                    if (anim.clip == null) continue;
                    anim[anim.clip.name].speed = 1;
                    anim.Play();
                }
            }
        }

        if (this.pss != null)
        {
            foreach (ParticleSystem ps in pss)
            {
                // Systems that are already playing are left as they are.
                if (ps.isPaused || ps.isStopped)
                {
                    ps.Play();
                }
            }
        }

        this.enabled = true;

        currStatus = Status.Play;
    }

    public void Pause()
    {
        if (currStatus != Status.Play)
            return;

        // Disabling the component freezes elapsed time along with the effects.
        this.enabled = false;

        if (this.animation != null)
        {
            foreach (Animation anim in this.animation)
            {
                // Animations with no clip are skipped, as in Stop.
                if (anim.clip == null) continue;
                anim[anim.clip.name].speed = 0;
            }
        }

        if (this.pss != null)
        {
            foreach (ParticleSystem ps in pss)
            {
                if (ps.isPlaying)
                {
                    ps.Pause();
                }
            }
        }

        currStatus = Status.Pause;
    }

    public void Stop()
    {
        if (currStatus == Status.Stop)
            return;

        if (this.animation != null)
        {
            foreach (Animation anim in this.animation)
            {
                if (anim.clip != null)
                {
                    // Each clip is rewound to its start and frozen at speed 0 rather than stopped.
                    anim[anim.clip.name].time = 0;
                    anim[anim.clip.name].speed = 0;
                }

            }
        }

        if (this.pss != null)
        {
            foreach (ParticleSystem ps in pss)
            {
                // Clear removes particles already emitted, so a replay starts empty.
                ps.time = 0;
                ps.Stop();
                ps.Clear();
            }
        }

        deltaTime = 0.0f;
        marker = 0;

        this.enabled = false;

        currStatus = Status.Stop;
    }

    private void OnDestroy()
    {
        timeLine.Clear();
        timeLine = null;

        CBEvent = null;
        Complete = null;
    }

    int Comparison(TimePoint a, TimePoint b)
    {
        if (a.mProgress < b.mProgress) return -1;
        else if (a.mProgress > b.mProgress) return 1;
        else return 0;
    }

    public void AddTimePoint()
    {
        TimePoint point = new TimePoint();
        if (timeLine.Count != 0)
        {
            // Each new point lands 0.1 after the last one, for example 0.35 gives 0.45. Points
            // above 1.0 can fire only through end-of-play overshoot.
            point.mProgress = timeLine[timeLine.Count - 1].mProgress + 0.1f;
        }
        else
        {
            point.mProgress = 0.1f;
        }
        point.mEvent = FrameEvent.Nothing;

        timeLine.Add(point);
    }

    public void DelTimePoint(int idx)
    {
        // Out-of-range indexes are ignored.
        if(idx>=0 && idx<timeLine.Count)
        {
            timeLine.RemoveAt(idx);
        }
    }

    public void SortOut()
    {
        timeLine.Sort(Comparison);
    }

    private void Progress(float progress)
    {
        if (timeLine == null || timeLine.Count == 0) return;

        // All points passed since the last frame fire in one call, in list order. On an unsorted
        // list, the first unpassed point holds back every later one.
        while (marker < timeLine.Count)
        {
            if (progress > timeLine[marker].mProgress)
            {
                if (timeLine[marker].mEvent != FrameEvent.Nothing && CBEvent != null)
                {
                    CBEvent(timeLine[marker].mEvent);
                }
                marker++;
            }
            else
            {
                break;
            }
        }

    }
}
