using UnityEngine;

// Millisecond timer on the real clock. A timer that is not running counts as timed out;
// TimeOver asks for a running timer whose time has passed.
public class CTimeOut
{
    protected int m_nInterval;
    protected float m_fStart;
    protected bool m_bActive;

    public CTimeOut(int nInterval = 0, bool bStart = true)
    {
        m_nInterval = nInterval;
        if (bStart)
        {
            Update();
        }
    }

    protected virtual float GetTime()
    {
        return Time.realtimeSinceStartup;
    }

    protected int GetPassTime()
    {
        return (int)((GetTime() - m_fStart) * 1000);
    }

    // 以新的间隔重新开始计时
    public void Startup(int nInterval)
    {
        m_nInterval = nInterval;
        Update();
    }

    // 以原来的间隔重新开始计时
    public void Update()
    {
        m_fStart = GetTime();
        m_bActive = true;
    }

    public void Inactive()
    {
        m_bActive = false;
    }

    public void Clear()
    {
        m_nInterval = 0;
        m_bActive = false;
    }

    public bool IsActive()
    {
        return m_bActive;
    }

    public bool IsTimeOut()
    {
        return !m_bActive || GetPassTime() >= m_nInterval;
    }

    public bool TimeOver()
    {
        return m_bActive && GetPassTime() >= m_nInterval;
    }

    // True once per interval: a running timer whose time has passed starts its next interval.
    public bool ToNextTime()
    {
        if (!TimeOver())
        {
            return false;
        }
        Update();
        return true;
    }

    public int GetLeftTime()
    {
        return m_bActive ? Mathf.Max(m_nInterval - GetPassTime(), 0) : 0;
    }
}
