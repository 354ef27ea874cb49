/*
 * Shows one quest row with its description, up to three rewards, progress on its first condition,
 * a claim button and a VIP marker. Awake wires the claim button and the first three icon slots.
 * Init fills the row from CRoleQuest data and keeps each item reward's ID in m_arryTBID at the
 * same index as its icon, so the matching click handler can open the item info panel. Init also
 * subscribes to CRoleQuest's static progress, success and done events, which update the labels and
 * button; OnDestroy removes those handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIQuest_ItemTask : MonoBehaviour 
{
    public UIImageButton m_UIButtonGet = null;
    public UILabel m_UILabelInfo = null;
    public UILabel m_UILabelCondition = null;
    public UILabel m_UILabelGet = null;
    public List<UISprite> m_listIcon;
    public List<UILabel> m_listNum;
    public GameObject m_objVip = null;

    int m_nQuestID;
    /// <summary>
    /// Item IDs per icon slot, indexed like m_listIcon. A 0 entry marks an attribute reward and
    /// makes that icon's click do nothing.
    /// </summary>
    int[] m_arryTBID = new int[3];

    void Awake()
    {
        UIEventListener evt = null;

        evt = UIEventListener.Get(m_UIButtonGet.gameObject);
        evt.onClick += OnClickGet;

        // Awake needs m_listIcon to hold at least three slots; each slot gets its own handler,
        // which reads the matching m_arryTBID entry.
        evt = UIEventListener.Get(m_listIcon[0].gameObject);
        evt.onClick += OnClickItem01;

        evt = UIEventListener.Get(m_listIcon[1].gameObject);
        evt.onClick += OnClickItem02;

        evt = UIEventListener.Get(m_listIcon[2].gameObject);
        evt.onClick += OnClickItem03;
    }

    void OnClickGet(GameObject go)
    {
        CRoleQuest.DoneQuest(m_nQuestID);
    }
    void OnClickItem01(GameObject go)
    {
        if (m_arryTBID[0] != 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(this.OnDelegateRecruitItem), m_arryTBID[0], false);
        }
    }
    void OnClickItem02(GameObject go)
    {
        if (m_arryTBID[1] != 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(this.OnDelegateRecruitItem), m_arryTBID[1], false);
        }
    }
    void OnClickItem03(GameObject go)
    {
        if (m_arryTBID[2] != 0)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(this.OnDelegateRecruitItem), m_arryTBID[2], false);
        }
    }

    void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
    {
        // Expects data to be the int item ID passed to EnforceOpenUI, which is used to fill the
        // panel's CUIItemInfo.
        GameObject gameObj = obj as GameObject;

        CUIItemInfo itemnfo = gameObj.GetComponent<CUIItemInfo>();
        itemnfo.SetItemInfo((int)data);
    }

    public void Init(int nQuestID)
    {
        m_nQuestID = nQuestID;

        CQuest quest = CRoleQuest.QuestSet.GetQuest(nQuestID);
        m_UILabelInfo.text = quest.GetQuestConst().GetDesc();

        IQuestCdn cdn = quest.GetCdn(0);

        int nValue = (int)cdn.GetCurValue();
        int nRightValue = (int)cdn.GetConst().GetRightValue();

        int realCount = 0;
        // realCount advances only for rewards that GetReward returns, so filled slots stay packed
        // from 0 even when some indexes are skipped.
        for (int idx = 0; idx < quest.GetQuestConst().GetRewardSize(); idx++)
        {
            CQuestConst.ST_Reward reward = null;
            if(quest.GetQuestConst().GetReward(idx, out reward))
            {
                int nNum = 0;
                int nRes = 0;
                // Attribute rewards keep the amount in fData and choose a fixed icon by nSecType:
                // 1 gold, 0 money, 3 experience, 9 soul, 10 medal. Any other value leaves nRes at
                // 0.
                if (reward.emType == EM_QuestRewardType.EM_QuestRewardType_Attr)
                {
                    nNum = (int)reward.fData;
                    if (reward.nSecType == 1)
                    {
                        nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold);
                    }
                    else if (reward.nSecType == 0)
                    {
                        nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money);
                    }
                    else if (reward.nSecType == 3)
                    {
                        nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience);

                        // At VIP level 9 or above, the shown experience is multiplied by 1 +
                        // GetFloat(79) and truncated. With a factor of 0.25, 100 becomes 125; with
                        // 0.15, 101 becomes 116.
                        if (CPlayer.Instance.m_info.nVipLevel >= 9)
                        {
                            float nRight = GlobalParam.Instance.GetFloat(79);

                            float nLeft = nNum;

                            nLeft = nLeft * (1 + nRight);

                            nNum = (int)nLeft;
                        }
                        
                    }
                    else if (reward.nSecType == 9)
                    {
                        nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
                    }
                    else if (reward.nSecType == 10)
                    {
                        nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
                    }

                    m_arryTBID[realCount] = 0;
                }
                else if (reward.emType == EM_QuestRewardType.EM_QuestRewardType_Item)
                {
                    // Item rewards take the count from nNum and the item ID from fData; the item
                    // ID also selects the icon through the bag table.
                    nNum = reward.nNum;

                    CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo((int)reward.fData);
                    nRes = info.m_nIconID;

                    m_arryTBID[realCount] = (int)reward.fData;
                }
                
                CIconData data = new CIconData();
                data.nIndx = realCount;
                CTBLInfo.PictureInfo picInfo = CTBLInfo.Inst.GetPictureInfo(nRes);
                // Passing data lets SetIcon route the asynchronously loaded atlas to slot
                // realCount.
                FactoryManager.Instance.LoadPictrue(picInfo, FactoryManager.FactoryType.Type_FactoryLocalRes, this.SetIcon, data);
                m_listNum[realCount].text = nNum.ToString();
                NGUITools.SetActiveByEnable(m_listIcon[realCount].gameObject, true);
                realCount++;
            }            
        }

        // Slots beyond the reward count are hidden; with two rewards, slot 2 is hidden.
        for (int i = realCount; i < m_listIcon.Count; ++i)
        {
            NGUITools.SetActiveByEnable(m_listIcon[i].gameObject, false);
            m_arryTBID[realCount] = 0;
        }

        // Subscriptions to CRoleQuest's static events; OnDestroy removes the same three.
        CRoleQuest.m_dlgtCdnValueChg += this.OnCdnValueChg;
        CRoleQuest.m_dlgtQuestSuc += this.OnQuestSucc;
        CRoleQuest.m_dlgtQuestDone += this.OnQuestDone;

        // The button starts disabled and only Succ enables it. In Succ and Done the shown progress
        // is set to the target, so 3/5 shows as 5/5.
        m_UIButtonGet.isEnabled = false;
        if (quest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Succ)
        {
            m_UIButtonGet.isEnabled = true;
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestSucc);
            nValue = nRightValue;
        }
        else if (quest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
        {
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone);
            nValue = nRightValue;
        }
        else
        {
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestNomal);
        }

        m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "：" + nValue + "/" + nRightValue;
        // Any nonzero quest second type shows the VIP marker; 0 hides it.
        if (quest.GetQuestConst().GetQuestSecondType() != 0)
        {
            NGUITools.SetActive(m_objVip, true);
        }
        else
        {
            NGUITools.SetActive(m_objVip, false);
        }
        
    }

    public class CIconData : FactoryManager.PictrueBaseData
    {
        public int nIndx;
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        // Expects the CIconData passed to LoadPictrue back as data, with name set; its nIndx picks
        // the sprite slot.
        CIconData info = data as CIconData;

        GameObject gameObj = (GameObject)obj;
        m_listIcon[info.nIndx].atlas = gameObj.GetComponent<UIAtlas>();
        m_listIcon[info.nIndx].spriteName = info.name;
    }

    /// <summary>
    /// Rereads condition 0 from the quest instead of using nIdx or nValue, and writes the values
    /// without the int cast that Init applies.
    /// </summary>
    void OnCdnValueChg(int idQuest, int nIdx, double nValue)
    {
        if (idQuest == m_nQuestID)
        {
            CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
            IQuestCdn cdn = quest.GetCdn(0);
            
            m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "：" + cdn.GetCurValue() + "/" + cdn.GetConst().GetRightValue();
        }        
    }

    /// <summary>
    /// Success sets the condition label to target/target and enables claiming without reading the
    /// current value.
    /// </summary>
    void OnQuestSucc(int idQuest)
    {
        // 交付
        if (idQuest == m_nQuestID)
        {
            m_UIButtonGet.isEnabled = true;
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestSucc);
            
            CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
            IQuestCdn cdn = quest.GetCdn(0);
            int nRightValue = (int)cdn.GetConst().GetRightValue();
            m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "：" + nRightValue + "/" + nRightValue;
        }
    }

    /// <summary>
    /// Hand-in switches the status text and disables the button again; the condition label keeps
    /// its last text.
    /// </summary>
    void OnQuestDone(int idQuest)
    {
        // 交付
        if (idQuest == m_nQuestID)
        {
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone);
            m_UIButtonGet.isEnabled = false;
        }
    }

    void OnDestroy()
    {
        // The delegates are static, so removing the handlers keeps the destroyed row from being
        // referenced and called.
        CRoleQuest.m_dlgtCdnValueChg -= this.OnCdnValueChg;
        CRoleQuest.m_dlgtQuestSuc -= this.OnQuestSucc;
        CRoleQuest.m_dlgtQuestDone -= this.OnQuestDone;
    }
}
