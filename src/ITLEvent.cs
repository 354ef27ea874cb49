/// <summary>
/// Base for one-shot timeline events that fire once progress reaches their milestone, a fraction of
/// the timeline's tick.
/// </summary>
public abstract class ITLEvent
{
    public enum EM_STATE
    {
        EM_Null,
        EM_Init,
        EM_Fired,
    };

    private EM_STATE m_emState;
    private float m_fMileStone;
	
	public ITLEvent(float fMileStone)
	{
        m_fMileStone = fMileStone;
	}

    public void Update(float fV)
    {
        if (GetState() == EM_STATE.EM_Fired)
        {
            return;
        }

        if (m_fMileStone <= fV)
        {
            Fire();
        }
    }
    
    /// <summary>
    /// Overrides must call the base so the state becomes EM_Fired; otherwise Update keeps firing
    /// every frame and CTimeLine never removes the event.
    /// </summary>
    public virtual void Fire()
    {
        SetState(EM_STATE.EM_Fired);
    }

    public EM_STATE GetState()
    {
        return m_emState;
    }

    public void SetState(EM_STATE emState)
    {
        m_emState = emState;
    }
}
