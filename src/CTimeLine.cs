/*
 * Runs one-shot events at fractions of a fixed duration: Update turns elapsed time into progress
 * and lets each event fire once its milestone is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTimeLine
{
	public float m_fTick;
    public float m_fStartTime;

    public enum EM_STATE
    {
        EM_Null,
        EM_Active,
        EM_Over,
        EM_Idel,
    };

    private EM_STATE m_emState;

    private List<ITLEvent> m_vEvent = new List<ITLEvent>();

    public CTimeLine(float fTick, bool bActive)
    {
        m_fTick = fTick;
        if (bActive)
        {
            Active();
        }
    }
    
    public void Active()
    {
        // Starts only from the initial EM_Null state; after EM_Over, ActiveOneMoreTime restarts
        // it.
        if (GetState() != CTimeLine.EM_STATE.EM_Null)
        {
            return;
        }
        m_fStartTime = Time.time;
        SetState(EM_STATE.EM_Active);
    }

    public void AddEvent(ITLEvent tlEvent)
    {
        m_vEvent.Add(tlEvent);
    }

	public void Update()
    {
        if (GetState() != CTimeLine.EM_STATE.EM_Active)
        {
            return;
        }

        float fNow = Time.time;
        // Progress is elapsed time over m_fTick: with tick 2 started at time 10, time 13 gives
        // 1.5, which ends the run.
        float fV = (fNow - m_fStartTime) / m_fTick;

        for (int i = 0; i < m_vEvent.Count; )
        {
            ITLEvent pEvent = m_vEvent[i];
            if (pEvent.GetState() == ITLEvent.EM_STATE.EM_Fired)
            {
                // An event fired in an earlier Update is dropped; the index is not advanced
                // because the list shifted.
                m_vEvent.Remove(pEvent);
                continue;
            }

            pEvent.Update(fV);
            i++;
        }

        if (fV > 1.0f)
        {
            SetState(CTimeLine.EM_STATE.EM_Over);
        }
    }

    public CTimeLine.EM_STATE GetState()
    {
        return m_emState;
    }

    public void SetState(CTimeLine.EM_STATE emState)
    {
        m_emState = emState;
    }

    public void ActiveOneMoreTime()
    {
        // Shifting the start by one tick continues timing without a gap: with tick 2 and start 10,
        // the new start 12 gives progress 0.5 at time 13.
        m_fStartTime += m_fTick;
        SetState(CTimeLine.EM_STATE.EM_Active);
    }
}
