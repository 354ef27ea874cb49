using UnityEngine;

// CTimeOut on game time, so it follows Time.timeScale and stops while the game is paused.
public class CGameTimeout : CTimeOut
{
    public CGameTimeout(int nInterval = 0, bool bStart = true) : base(nInterval, bStart)
    {
    }

    protected override float GetTime()
    {
        return Time.time;
    }
}
