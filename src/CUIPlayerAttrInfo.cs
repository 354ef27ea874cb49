/*
 * Fills the player attribute panel from CPlayer each time the panel becomes visible, and wires its
 * buttons. Close hides the panel and the VIP entry opens the VIP panel. Pressing one of the four
 * currency entries opens the attribute tip with a type number and the pressed object as its
 * anchor, and releasing hides the tip. The tip is set up in a callback, so the type and anchor
 * travel as CAttrData through the open call to OnDelegateAttrTip.
 */
using UnityEngine;
using System;

public class CUIPlayerAttrInfo : IMonoUIBase 
{
    public UIButton    m_UIButtonClose;

    public UILabel m_UILabelName;
    public UILabel m_UILabelLev;
    public UILabel m_UILabelExp;
    public UILabel m_UILabelHeroMaxNum;
    public UILabel m_UILabelHeroMaxLev;
    public UILabel m_UILabelRanking;
    public UILabel m_UILabelMoney;
    public UILabel m_UILabelRice;
    public UILabel m_UILabelSoul;
    public UILabel m_UILabelExploit;
    public UILabel m_UILabeVipLev;

    public UISlider m_UISlider;

    public GameObject m_objVip;
    public GameObject m_objMoney;
    public GameObject m_objRice;
    public GameObject m_objSoul;
    public GameObject m_objExploit;

    /// <summary>
    /// Carries the tip type and the pressed object through EnforceOpenUI's data argument to
    /// OnDelegateAttrTip.
    /// </summary>
    private class CAttrData
    {
        public GameObject obj;
        public int nType;
    }

    void Awake ()
    {
        UIEventListener lis = null;
        lis = UIEventListener.Get(m_UIButtonClose.gameObject);
        lis.onClick += OnClickClose;

        lis = UIEventListener.Get(m_objVip);
        lis.onClick += OnClickVip;

        lis = UIEventListener.Get(m_objMoney);
        // These are press handlers rather than click handlers, so OnClickAttr gets both the press
        // and the release.
        lis.onPress += OnClickMoney;

        lis = UIEventListener.Get(m_objRice);
        lis.onPress += OnClickRice;

        lis = UIEventListener.Get(m_objSoul);
        lis.onPress += OnClickSoul;

        lis = UIEventListener.Get(m_objExploit);
        lis.onPress += OnClickExploit;
	}

    private void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerAttrInfo, false, true);
    }

    private void OnClickVip(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, null, null, false);
    }

    private void OnClickMoney(GameObject go, bool isPressed)
    {
        // Each currency entry passes its own type number, 6 to 9, to the tip.
        OnClickAttr(6, isPressed, go);
    }

    private void OnClickRice(GameObject go, bool isPressed)
    {
        OnClickAttr(7, isPressed, go);
    }

    private void OnClickSoul(GameObject go, bool isPressed)
    {
        OnClickAttr(8, isPressed, go);
    }

    private void OnClickExploit(GameObject go, bool isPressed)
    {
        OnClickAttr(9, isPressed, go);
    }

    private void OnClickAttr(int nType, bool isPressed, GameObject obj)
    {
        if (isPressed)
        {
            CAttrData dt = new CAttrData();
            dt.nType = nType;
            dt.obj = obj;

            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, OnDelegateAttrTip, dt, false);
        }
        else
        {
            // Releasing hides the tip, then passes the same type and anchor to the tip component
            // if the tip exists.
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, false, true);
            CUIBase pUIBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip);
            if (pUIBase != null)
            {
                CUIAttrTipInfo tip = pUIBase.GetObj().GetComponent<CUIAttrTipInfo>();
                tip.Init(nType, obj, true);
            }
        }
    }

    private void OnDelegateAttrTip(UnityEngine.Object obj, object data)
    {
        GameObject TipObj = obj as GameObject;
        CAttrData dt = data as CAttrData;
        CUIAttrTipInfo tip = TipObj.GetComponent<CUIAttrTipInfo>();
        // Applies the type and anchor that were stored when the press opened the tip.
        tip.Init(dt.nType, dt.obj, true);
    }

    void Init()
    {
        m_UILabelName.text = CPlayer.Instance.m_info.szName;
        m_UILabelLev.text = "Lv " + CPlayer.Instance.m_info.nLev;

        CTBLInfo.ST_TmpLevExp lvInfo = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp1);
        int exp = CPlayer.Instance.m_info.dwExp;
        // The experience needed is looked up by current level in the level table. For example, exp
        // 30 with 120 needed shows "30/120" and a slider at 0.25.
        int maxExp = lvInfo.nLevExp[CPlayer.Instance.m_info.nLev];
        m_UILabelExp.text = exp + "/" + maxExp;

        m_UISlider.value = (float)exp / (float)maxExp;

        m_UILabelHeroMaxNum.text = CPlayer.Instance.BattleMaxHeros.ToString();

        // Highest level among the characters collected by the player's army. It stays 0 when none
        // are collected.
        int maxLev = 0;
        CArmy pCollectArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        for (int i = 0; i < pCollectArmy.GetCollectCharCount(); ++i)
        {
            CCharactorBaseData pCharInfo = CCharactorMgr.Instance.GetChar(pCollectArmy.GetCollectCharID(i));
            if (pCharInfo.nLev > maxLev)
            {
                maxLev = pCharInfo.nLev;
            }
        }
        m_UILabelHeroMaxLev.text = maxLev.ToString();
        m_UILabelRanking.text = CPlayer.Instance.m_info.nRank.ToString();
        m_UILabelMoney.text = CPlayer.Instance.m_info.dwMoney.ToString();
        m_UILabelRice.text = CPlayer.Instance.m_info.nGold.ToString();
        m_UILabelSoul.text = CPlayer.Instance.m_info.nSouls.ToString();
        m_UILabeVipLev.text = "VIP " + CPlayer.Instance.m_info.nVipLevel.ToString();
        m_UILabelExploit.text = CPlayer.Instance.m_info.nMedal.ToString();
    }

    public override void OnVisibleChange(bool bVisible)
    {
        // Values are filled only on show, and nothing in this class refreshes them while the panel
        // stays open.
        if (bVisible)
        {
            Init();
        }
    }
}
