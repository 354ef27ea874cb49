/*
 * Refreshes three stamina recovery labels every frame: time left on the current point, time until
 * all points recover, and the fixed interval taken from cooldown entry 2 in Start.
 */
using UnityEngine;

public class CUIStaminaInfoBoard : MonoBehaviour {

    public UILabel m_uiLabelCur;
    public UILabel m_uiLabelAll;
    public UILabel m_uiLabelTime;

    protected int nStaminaTime;

	// Use this for initialization
	void Start () 
    {
        nStaminaTime = CCoolDownMgr.Inst.Get(2).m_nInterval; 
	}
	
	// Update is called once per frame
	void Update () 
    {
        m_uiLabelCur.text = "本点体力恢复： " + CTTime.Instance.GetHHMMSSTime(CCoolDownMgr.Inst.Get(2).GetLeftTime());

        int nTemp = 100 - CPlayer.Instance.m_info.nStamina;
        int nAllTime = 0;
        if (nTemp>0)
        {
            // With stamina 97: 3 points short, so (3 - 1) full intervals plus the running timer;
            // at 100 or above the total stays 0.
            nAllTime = (nTemp - 1) * nStaminaTime + CCoolDownMgr.Inst.Get(2).GetLeftTime();
        }

        m_uiLabelAll.text = "所有体力恢复： " + CTTime.Instance.GetHHMMSSTime(nAllTime);
        m_uiLabelTime.text = "体力恢复间隔： " + CTTime.Instance.GetChsTime(nStaminaTime);
	}
}
