// Stands in for NGUI's UITweener: runs a 0..1 factor over duration seconds, frame by frame, then calls onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float m_fFactor;
    int m_nDir = 1;

    protected void Update()
    {
        // The raw factor goes straight to OnUpdate, unlike NGUI's UITweener, which first applies
        // its delay and its easing method or animation curve, and can ignore time scale.
        m_fFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * m_nDir;
        if (style == Style.Loop)
        {
            m_fFactor -= (float)System.Math.Floor(m_fFactor);
        }
        else if (style == Style.PingPong && (m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = m_fFactor > 1f ? 2f - m_fFactor : -m_fFactor;
            m_nDir = -m_nDir;
        }
        else if (style == Style.Once && (m_nDir > 0 ? m_fFactor >= 1f : m_fFactor <= 0f))
        {
            m_fFactor = Mathf.Clamp01(m_fFactor);
            OnUpdate(m_fFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        OnUpdate(m_fFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Sample(float factor, bool isFinished)
    {
        m_fFactor = Mathf.Clamp01(factor);
        OnUpdate(m_fFactor, isFinished);
    }

    public void PlayForward()
    {
        m_nDir = 1;
        enabled = true;
    }

    public void Toggle()
    {
        m_nDir = -m_nDir;
        enabled = true;
    }

    // Back to the start of the current direction.
    public void ResetToBeginning()
    {
        Sample(m_nDir > 0 ? 0f : 1f, false);
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.style = Style.Once;
        comp.duration = duration;
        comp.m_fFactor = 0f;
        comp.m_nDir = 1;
        comp.enabled = true;
        return comp;
    }

    // Replays the tween from the start with its own from and to values over the given duration.
    public static T Begin_OriginCurve<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.duration = duration;
        comp.m_nDir = 1;
        comp.ResetToBeginning();
        comp.enabled = true;
        return comp;
    }
}
