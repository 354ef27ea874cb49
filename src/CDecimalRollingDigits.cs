// Rolls a number from one value to another over nRollTime ms, reporting the current value every
// nInterval ms; the last report gives the end value and says it is complete.
class CDecimalRollingDigits : IRollingDigits
{
    public delegate void OnRolling(float fDigit, bool bCompleted);

    private OnRolling m_dlgRolling;
    private int m_nRollTime;
    private float m_fFrom;
    private float m_fTo;
    private CTimeOut m_tick;
    private CTimeOut m_roll = new CTimeOut(0, false);

    public CDecimalRollingDigits(int nInterval, int nRollTime, OnRolling dlg)
    {
        m_tick = new CTimeOut(nInterval, false);
        m_nRollTime = nRollTime;
        m_dlgRolling = dlg;
    }

    public bool SetString(string from, string to)
    {
        float fFrom;
        float fTo;
        return float.TryParse(from, out fFrom) && float.TryParse(to, out fTo) && SetFloat(fFrom, fTo);
    }

    public bool SetInt(int from, int to)
    {
        return SetFloat(from, to);
    }

    public bool SetFloat(float from, float to)
    {
        m_fFrom = from;
        m_fTo = to;
        return true;
    }

    public void Start()
    {
        m_roll.Startup(m_nRollTime);
        m_tick.Update();
    }

    public void Update()
    {
        if (!m_roll.IsActive() || !m_tick.ToNextTime())
        {
            return;
        }
        bool bCompleted = m_roll.IsTimeOut();
        float fDigit = bCompleted ? m_fTo : m_fTo - (m_fTo - m_fFrom) * m_roll.GetLeftTime() / m_nRollTime;
        if (bCompleted)
        {
            m_roll.Clear();
        }
        m_dlgRolling(fDigit, bCompleted);
    }
}
