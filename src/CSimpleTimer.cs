/*
 * Keeps per-key cooldowns. Freeze records a start time and a duration for an int key, and Lock
 * reports whether that duration has not yet passed. For example, Freeze(5, 2f) at Time.time 10
 * makes Lock(5) true at 11.9 and false from 12 on. A key that was never frozen is never locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSimpleTimer
{
    private CSimpleTimer()
    {
    }

    private static CSimpleTimer m_Instance = null;
    public static CSimpleTimer Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CSimpleTimer();
            }

            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    public void ClearUp()
    {
    }

    private Dictionary<int, Timer> timer = new Dictionary<int, Timer>();

    public bool Lock(int key)
    {
        if (!timer.ContainsKey(key))
            return false;

        float time;
        // Uses the clock that Freeze stored, so scaled Time.time (affected by Time.timeScale) and
        // realtimeSinceStartup are never mixed for one key.
        if (timer[key].realtime)
            time = Time.realtimeSinceStartup;
        else
            time = Time.time;

        return (time - timer[key].startTime) < timer[key].freezeTime;
    }

    public void Freeze(int key, float time = 1f, bool realtime = false)
    {
        float curtime;
        if (realtime)
            curtime = Time.realtimeSinceStartup;
        else
            curtime = Time.time;


        if (!timer.ContainsKey(key))
        {
            timer.Add(key, new Timer(curtime, time, realtime));
        }
        else
        {
            // Refreezing an existing key restarts it and replaces its duration and clock mode; it
            // does not add to the remaining time.
            timer[key].startTime = curtime;
            timer[key].freezeTime = time;
            timer[key].realtime = realtime;
        }
    }

    public class Timer
    {
        public Timer(float start, float freeze, bool mode)
        {
            startTime = start;
            freezeTime = freeze;
            realtime = mode;
        }

        public bool realtime;     //是否以realtime记时
        public float startTime;   //开始记时，时间为realtime时间还是time时间
        public float freezeTime;  //冻结时间
    }
}
