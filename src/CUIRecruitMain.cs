/*
 * Main recruit screen with four draws: single and ten in money, and single and ten in rice, where
 * held tokens pay for the rice single draw. A click records the draw type, sends an MsgRecruit
 * request and logs analytics from the state at that moment. Results arrive through RecruitReward
 * or RecruitHeroReward, which sort rewards into the public hero queue and the listItem list that
 * the item result panel reads. Update redraws free-draw counters and cooldown timers every frame,
 * and RefreshItem switches the rice single draw between token display and cooldown display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIRecruitMain : MonoBehaviour
{
    public UIImageButton m_UIButton_MoneyOnce;

    public UIImageButton m_UIButton_MoneyTen;

    public UIImageButton m_UIButton_RiceOnce;

    public UIImageButton m_UIButton_RiceTen;

    public UIButton m_UIButton_Return;

    public UILabel m_UILabel_MoneyOnce;

	public UILabel m_UILabel_MoneyTen;

    public UILabel m_UILabel_RiceOnce;

    public UILabel m_UILabel_RiceTen;

    public GameObject m_objClickMoneyTen;

    public GameObject m_objClickRiceTen;

    int m_nMoneyOnceTime = 0;

    int m_nRiceOnceTime = 0;

    public UILabel m_UILabelMoneyOnceTime;

    public UILabel m_UILabelRiceOnceTime;

    /// <summary>
    /// Set by RefreshItem: false while tokens are held and true otherwise.
    /// </summary>
    bool m_bShowTime = false;

    public UISprite m_UISpriteItemIcon;

    /// <summary>
    /// Read from the bag in Init, then lowered locally after each rice single draw result rather
    /// than re-read.
    /// </summary>
    int m_nTokenNum = 0;

    /// <summary>
    /// Set before the request is sent and checked when the result arrives.
    /// </summary>
    EM_RecruitType m_emLastDoType;

    /// <summary>
    /// Hero rewards still to present; opening the hero panel dequeues the first one, and the rest
    /// stay queued.
    /// </summary>
    public Queue<int> hero = new Queue<int>();

    /// <summary>
    /// Item rewards of the last multi-draw; CUIRecruitItem.Init reads this list.
    /// </summary>
    public List<int> listItem = new List<int>();

    /// <summary>
    /// Table ids of every character collected by the player's army, captured just before each
    /// recruit request.
    /// </summary>
    public List<int> m_LastAllTBID = new List<int>();

	void Awake()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(m_UIButton_MoneyOnce.gameObject);
		// Assignment rather than += replaces any handler already on these objects.
		listener.onClick = new UIEventListener.VoidDelegate(ClickMoneyOnce);

        listener = UIEventListener.Get(m_UIButton_MoneyTen.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(ClickMoneyTen);

        listener = UIEventListener.Get(m_UIButton_RiceOnce.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(ClickRiceOnce);

        listener = UIEventListener.Get(m_UIButton_RiceTen.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(ClickRiceTen);

        listener = UIEventListener.Get(m_UIButton_Return.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(ClickReturn);

        listener = UIEventListener.Get(m_objClickMoneyTen.gameObject);
        listener.onClick = new UIEventListener.VoidDelegate(OnClickMoneyTenList);

        listener = UIEventListener.Get(m_objClickRiceTen.gameObject);
        listener.onClick = new UIEventListener.VoidDelegate(OnClickRiceTenList);
    }

    public void Init()
    {
        // Only the ten-draw costs are set here; the single-draw labels depend on cooldowns and are
        // written in Update and RefreshItem.
        m_UILabel_MoneyTen.text = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitMoneyTen).ToString();
        m_UILabel_RiceTen.text = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitRiceTen).ToString();

        m_nMoneyOnceTime = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD).m_nInterval;
        m_nRiceOnceTime = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD).m_nInterval;

        int nTBID = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitCostItem);

        CTBLInfo.ST_BagObjInfo itemData = CTBLInfo.Inst.GetBagObjInfo(nTBID);
        // The token's bag object type selects which bag is counted.
        CBag curBag = CPlayer.Instance.GetBagByType(itemData.m_nBagObjType);
        m_nTokenNum = curBag.GetItemCountByTBID(nTBID);
        RefreshItem();
    }

    void RefreshItem()
    {
        // With tokens, the rice single draw shows the token icon and "x" plus the count, and
        // m_bShowTime is cleared so Update leaves these labels alone. Without tokens the rice icon
        // returns and Update takes over those labels.
        if (m_nTokenNum > 0)
        {
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_HelpHero)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), null);
            m_bShowTime = false;
            m_UILabel_RiceOnce.text = "x" + m_nTokenNum;
            m_UILabelRiceOnceTime.text = "援军令必得武将";
        }
        else
        {
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_RiceIcon)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon), null);
            m_bShowTime = true;
        }
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData delData = (FactoryManager.PictrueBaseData)data;
        m_UISpriteItemIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_UISpriteItemIcon.spriteName = delData.name;
    }

    void ClickMoneyOnce(GameObject go)
    {
        OnClickRecruit(EM_RecruitType.EM_RecruitType_MoneyOnce);
    }

    void ClickMoneyTen(GameObject go)
    {
        OnClickRecruit(EM_RecruitType.EM_RecruitType_MoneyTen);
    }

    void ClickRiceOnce(GameObject go)
    {
        OnClickRecruit(EM_RecruitType.EM_RecruitType_RiceOnce);
    }

    void ClickRiceTen(GameObject go)
    {
        OnClickRecruit(EM_RecruitType.EM_RecruitType_RiceTen);
    }

    void OnClickRecruit(EM_RecruitType emType)
    {
        UIWaitMgr.WaitTime(null, 0f, 20f);
        m_LastAllTBID.Clear();
        m_emLastDoType = emType;
        // The snapshot is taken before the request goes out, so it holds the roster as it was
        // before this draw.
        CArmy curArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        for (int i = 0; i < curArmy.GetCollectCharCount(); i++)
        {
            CCharactorBaseData curChar = CCharactorMgr.Instance.GetChar(curArmy.GetCollectCharID(i));
            m_LastAllTBID.Add(curChar.nTBLID);
        }

        CTMsg msg = new CTMsg("MsgRecruit");
		msg.SetInt("Type",(int)emType);
		CTMsgProc.Instance.SendTMsg(msg);

        // Analytics use the state right after sending, before any reply updates cooldowns or
        // counts.
        switch (emType)
        {
            case EM_RecruitType.EM_RecruitType_MoneyOnce:
                {
                    bool bFreeTime = false;
                    if (!(CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD).m_bActive))
                    {
                        int nRecruitCount = ((int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.recruitcount));
                        // A single money draw is free when its cooldown is idle and fewer than
                        // five draws are used: recruitcount 3 leaves 2, so the draw is logged with
                        // cost 0.
                        int nCanRecruitCount = 5 - nRecruitCount;
                        if (nCanRecruitCount > 0)
                        {
                            bFreeTime = true;
                        }
                    }
                    if (bFreeTime)
                    {
                        ProjectAnalytics.Barrack(0, CurrencyType.Money);
                    }
                    else
                    {
                        ProjectAnalytics.Barrack(GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitMoneyOnce), CurrencyType.Money);
                    }
                }
                break;
            case EM_RecruitType.EM_RecruitType_MoneyTen:
                {
                    ProjectAnalytics.Barrack(GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitMoneyTen), CurrencyType.Money, true);
                }
                break;
            case EM_RecruitType.EM_RecruitType_RiceOnce:
                {
                    // A held token is used first and logged as one item; only without tokens does
                    // the cooldown choose between paid gold and free.
                    if (m_nTokenNum > 0)
                    {
                        ProjectAnalytics.Barrack(1, CurrencyType.Item);
                    }
                    else
                    {
                        if (CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD).m_bActive)
                        {
                            ProjectAnalytics.Barrack(GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitRiceOnce), CurrencyType.Gold);
                        }
                        else
                        {
                            ProjectAnalytics.Barrack(0, CurrencyType.Gold);
                        }
                    }
                }
                break;
            case EM_RecruitType.EM_RecruitType_RiceTen:
                {
                    ProjectAnalytics.Barrack(GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitRiceTen), CurrencyType.Gold, true);
                }
                break;
        }
    }

    void OnWaitOut()
    {
        ClickReturn(null);
    }

    void ClickReturn(GameObject go)
    {
        // A null sender means the call came from OnWaitOut, which closes the screen without
        // closing the media player.
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain, false);
    }
    
    void OnClickMoneyTenList(GameObject go)
    {
        OnClickRecruitList(CTBLInfo.EM_RecruitType.MoneyTenShow);
    }

    void OnClickRiceTenList(GameObject go)
    {
        OnClickRecruitList(CTBLInfo.EM_RecruitType.RiceTenShow);
    }

    void OnClickRecruitList(CTBLInfo.EM_RecruitType emType)
    {
        // The CTBLInfo recruit type travels as an int and comes back to OnDelegateRecruitList,
        // which passes it to CUIRecruitList.Initalize.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitList, new XTLoadTask.OnComplate(OnDelegateRecruitList), (int)emType);
    }

    void OnDelegateRecruitList(UnityEngine.Object obj, object data)
    {
        GameObject uiObj = (GameObject)obj;
        CUIRecruitList recruitList = uiObj.GetComponent<CUIRecruitList>();
        recruitList.Initalize((int)data);
    }

    /// <summary>
    /// Handles a single-draw result. A hero opens the hero reveal panel; an item plays a sound and
    /// opens the item-info panel for the reward id.
    /// </summary>
    void RecruitReward(int nID)
    {
        CTBLInfo.ST_Recruit itemRecruit = CTBLInfo.Inst.GetRecruit(nID);

        Debug.Log("RecruitReward id = " + nID);

        switch (itemRecruit.emRewardType)
        {
            case CTBLInfo.EM_RewardType.Hero:
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitHero, new XTLoadTask.OnComplate(OnDelegateRecruitHero), itemRecruit.nRewardID);
                break;
            case CTBLInfo.EM_RewardType.Item:
                CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.GetNotHero);
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(OnDelegateRecruitItem), itemRecruit.nRewardID);
                break; 
        }
    }

    void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
    {
        GameObject uiObj = (GameObject)obj;
        CUIItemInfo itemInfo = uiObj.GetComponent<CUIItemInfo>();
        itemInfo.SetItemInfo((int)data);
    }

    void OnDelegateRecruitHero(UnityEngine.Object obj, object data)
    {
        GameObject uiObj = (GameObject)obj;
        CUIRecruitHero recruitHero = uiObj.GetComponent<CUIRecruitHero>();
        recruitHero.Init((int)data);
    }
    
    /// <summary>
    /// Entry point for draw results, where arry holds recruit table ids rather than reward ids.
    /// Both lists are cleared first, so each result replaces the previous one.
    /// </summary>
    public void RecruitReward(int[] arry, int nNum = 10)
    {
        hero.Clear();

        listItem.Clear();

        // The count goes below zero if no token was held; RefreshItem treats that the same as
        // zero.
        if (m_emLastDoType == EM_RecruitType.EM_RecruitType_RiceOnce)
        {
            m_nTokenNum--;
        }

        RefreshItem();

        // With nNum == 1 only arry[0] is used; otherwise every element of arry is read, whatever
        // nNum is.
        if (nNum == 1)
        {
            RecruitReward(arry[0]);
        }
        else
        {
            for (int i = 0; i < arry.Length; i++)
            {
                CTBLInfo.ST_Recruit itemRecruit = CTBLInfo.Inst.GetRecruit(arry[i]);
                if (itemRecruit.emRewardType == CTBLInfo.EM_RewardType.Hero)
                {
                    hero.Enqueue(itemRecruit.nRewardID);
                }
                else
                {
                    listItem.Add(itemRecruit.nRewardID);
                }
            }

            // Only the first hero opens now, and the rest stay in hero. With no heroes the item
            // summary opens directly and reads listItem when it becomes visible.
            if (hero.Count > 0)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitHero, new XTLoadTask.OnComplate(OnDelegateRecruitHero), hero.Dequeue());
            }
            else
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitItem, null);
            }
        }
    }
    
    /// <summary>
    /// Here arry holds general ids, which are queued directly, and only the first nCount entries
    /// are read. listItem is emptied, and nothing opens when nCount is 0.
    /// </summary>
    public void RecruitHeroReward(int nCount, int[] arry)
    {
        hero.Clear();
        listItem.Clear();
        for (int i = 0; i < nCount; i++)
        {
            hero.Enqueue(arry[i]);
        }

        if (hero.Count > 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitHero, new XTLoadTask.OnComplate(OnDelegateRecruitHero), hero.Dequeue());
        }
    }    

	void Update()
    {
        // While the money cooldown runs, the label shows the countdown and the cost; otherwise the
        // remaining free draws out of five decide what it shows.
        if (CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD).m_bActive)
        {
            m_UILabelMoneyOnceTime.text = CTTime.Instance.GetHHMMSSTime(CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD).GetLeftTime());
            m_UILabel_MoneyOnce.text = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitMoneyOnce).ToString();
        }
        else
        {
            int nRecruitCount = ((int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.recruitcount));
            int nCanRecruitCount = 5 - nRecruitCount;
            if (nCanRecruitCount <= 0)
            {
                m_UILabelMoneyOnceTime.text = string.Empty;
                m_UILabel_MoneyOnce.text = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitMoneyOnce).ToString();
            }
            else
            {
                // Example: recruitcount 2 leaves 3, shown as the free-times text followed by
                // "3/5".
                m_UILabelMoneyOnceTime.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RecruitFreeTimes) + nCanRecruitCount + "/5";
                m_UILabel_MoneyOnce.text = "免费";
            }
        }

        // Skipped while tokens are held, so RefreshItem's token labels survive.
        if (m_bShowTime)
        {
            if (CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD).m_bActive)
            {
                m_UILabelRiceOnceTime.text = CTTime.Instance.GetHHMMSSTime(CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD).GetLeftTime());
                m_UILabel_RiceOnce.text = GlobalParam.Instance.GetInt((int)GlobalParam.emParamDef_RecruitCost.emParamDef_RecruitRiceOnce).ToString();
            }
            else
            {
                m_UILabelRiceOnceTime.text = string.Empty;
                m_UILabel_RiceOnce.text = "免费";
            }
        }
	}

    /// <summary>
    /// Draw types sent as MsgRecruit's Type; separate from CTBLInfo.EM_RecruitType, which selects
    /// the preview lists.
    /// </summary>
    public enum EM_RecruitType
    {
        EM_RecruitType_MoneyOnce,//招一发,银币
        EM_RecruitType_MoneyTen,//连招十发,银币
        EM_RecruitType_RiceOnce,//招一发,大米
        EM_RecruitType_RiceTen,//连招十发,大米
    };
};
