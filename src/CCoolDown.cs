// One cooldown from the CoolDown table. The server says whether it runs and how many seconds are
// left; the rest counts down here on the real clock.
public class CCoolDown
{
    public enum EM_COOLDOWN_TYPE
    {
        DUEL_PVP = 3,
        DUEL_PVPGUILD = 4,
    }

    public int m_nTBLID;
    public int m_nInterval;        // 秒
    public bool m_bActive;
    private CTimeOut m_timer = new CTimeOut(0, false);

    public CCoolDown(int nTBLID, int nInterval)
    {
        m_nTBLID = nTBLID;
        m_nInterval = nInterval;
    }

    public void Load(bool bActive, int nCount, int nLeftTime)
    {
        m_bActive = bActive;
        m_timer.Startup(bActive ? nLeftTime * 1000 : 0);
    }

    // 剩余秒数，不足一秒按一秒算
    public int GetLeftTime()
    {
        return (m_timer.GetLeftTime() + 999) / 1000;
    }
}
