/*
 * Shows one achievement-style quest row: the quest title, the icon and count of its first reward,
 * the progress of its first condition, and a claim button. Awake wires the claim button and the
 * reward icon once. Init then fills the row from CRoleQuest's quest data and subscribes to
 * CRoleQuest's static quest events, so later progress, success, done and broken notifications
 * update the same row. Clicking the icon opens the item info panel only when the reward is an
 * item, and OnDestroy removes the event handlers that Init added.
 */
using UnityEngine;

public class CUIQuest_ItemAch : MonoBehaviour 
{
    public UIImageButton m_UIButtonGet = null;
    public UILabel m_UILabelName = null;
    public UILabel m_UILabelCondition = null;
    public UISprite m_UISpriteIcon = null;
    public UILabel m_UILabelNum = null;
    public UILabel m_UILabelGet = null;

    /// <summary>
    /// Quest shown by this row; every event handler except OnQuestBroken compares the incoming ID
    /// with it.
    /// </summary>
    int m_nQuestID;
    /// <summary>
    /// Item table ID of the reward. It is 0 for attribute rewards, and 0 turns icon clicks into
    /// no-ops.
    /// </summary>
    int m_nTBID = 0;

    void Awake()
    {
        UIEventListener evt = null;

        // Awake runs once per object, so handlers added here are not duplicated when Init runs
        // again.
        evt = UIEventListener.Get(m_UIButtonGet.gameObject);
        evt.onClick += OnClickGet;

        evt = UIEventListener.Get(m_UISpriteIcon.gameObject);
        evt.onClick += OnClickItem;
    }

    void OnClickGet(GameObject go)
    {
        CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest, go);

        CRoleQuest.DoneQuest(m_nQuestID);
    }
    void OnClickItem(GameObject go)
    {
        if (m_nTBID != 0)
        {
            // The item ID goes with the request so that OnDelegateRecruitItem can fill the panel
            // once it has loaded.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, new XTLoadTask.OnComplate(this.OnDelegateRecruitItem), m_nTBID, false);
        }
    }

    void OnDelegateRecruitItem(UnityEngine.Object obj, object data)
    {
        // Expects the loaded panel as a GameObject and data as the int item ID; any other type
        // fails at GetComponent or at the cast.
        GameObject gameObj = obj as GameObject;

        CUIItemInfo itemnfo = gameObj.GetComponent<CUIItemInfo>();
        itemnfo.SetItemInfo((int)data);
    }

    /// <summary>
    /// Can run more than once (OnQuestBroken calls it again); every call removes the four
    /// CRoleQuest handlers before adding them, so each stays subscribed once.
    /// </summary>
    public void Init(int nQuestID)
    {
        m_nQuestID = nQuestID;

        CQuest quest = CRoleQuest.QuestSet.GetQuest(nQuestID);
        // Only condition 0 and reward 0 are read, so a quest with more conditions or rewards shows
        // just the first of each.
        IQuestCdn cdn = quest.GetCdn(0);

        m_UILabelName.text = quest.GetQuestConst().GetTitle();

        int nValue = (int)cdn.GetCurValue();
        int nRightValue = (int)cdn.GetConst().GetRightValue();

        CQuestConst.ST_Reward reward = null;
        if (quest.GetQuestConst().GetReward(0, out reward))
        {
            int nNum = 0;
            int nRes = 0;
            // Attribute rewards store the amount in fData and pick a fixed icon by nSecType: 1
            // gold, 0 money, 3 experience, 9 soul, 10 medal. Any other nSecType leaves nRes at 0,
            // and that 0 is still looked up below.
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
                }
                else if (reward.nSecType == 9)
                {
                    nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
                }
                else if (reward.nSecType == 10)
                {
                    nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
                }

                m_nTBID = 0;
            }
            else if (reward.emType == EM_QuestRewardType.EM_QuestRewardType_Item)
            {
                // Item rewards keep the count in nNum and the item ID in fData. For example, an
                // fData of 2005.0 gives item 2005, whose icon comes from the bag table.
                nNum = reward.nNum;

                CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo((int)reward.fData);
                nRes = info.m_nIconID;

                m_nTBID = (int)reward.fData;
            }

            CTBLInfo.PictureInfo picInfo = CTBLInfo.Inst.GetPictureInfo(nRes);
            // The icon loads through a callback, so the sprite may change after Init returns; the
            // count label is set at once.
            FactoryManager.Instance.LoadPictrue(picInfo, FactoryManager.FactoryType.Type_FactoryLocalRes, this.SetIcon);
            m_UILabelNum.text = nNum.ToString();
        }

        CRoleQuest.m_dlgtCdnValueChg -= this.OnCdnValueChg;
        CRoleQuest.m_dlgtQuestSuc -= this.OnQuestSucc;
        CRoleQuest.m_dlgtQuestDone -= this.OnQuestDone;
        CRoleQuest.m_dlgQuestBroken -= this.OnQuestBroken;
        CRoleQuest.m_dlgtCdnValueChg += this.OnCdnValueChg;
        CRoleQuest.m_dlgtQuestSuc += this.OnQuestSucc;
        CRoleQuest.m_dlgtQuestDone += this.OnQuestDone;
        CRoleQuest.m_dlgQuestBroken += this.OnQuestBroken;

        // The button starts disabled and only the Succ state enables it. For Succ and Done the
        // shown progress is set to the target, so 7/10 displays as 10/10.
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

        // The condition label is prefixed with the done-state string, followed by current/target.
        m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "："+ nValue + "/" + nRightValue;
    }

    void SetIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData info = (FactoryManager.PictrueBaseData)data;

        GameObject gameObj = (GameObject)obj;
        // The loaded object must carry a UIAtlas; the sprite name comes from the data the loader
        // hands back.
        m_UISpriteIcon.atlas = gameObj.GetComponent<UIAtlas>();
        m_UISpriteIcon.spriteName = info.name;
    }

    /// <summary>
    /// Unlike Init, this writes progress into the name label as title(current/target). It rebuilds
    /// the title first, so the suffix is not appended twice. The condition label is left unchanged.
    /// </summary>
    void OnCdnValueChg(int idQuest, int nIdx, double nValue)
    {
        if (idQuest == m_nQuestID)
        {
            CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
            IQuestCdn cdn = quest.GetCdn(0);
            m_UILabelName.text = quest.GetQuestConst().GetTitle();
            m_UILabelName.text += "(" + cdn.GetCurValue() + "/" + cdn.GetConst().GetRightValue() + ")";
        }
    }

    /// <summary>
    /// Reaching success enables claiming and sets the condition label to target/target without
    /// reading the current value.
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
            int nCurValue = nRightValue;
            m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "：" + nCurValue + "/" + nRightValue;
        }
    }

    /// <summary>
    /// After hand-in the button is disabled again; the condition label keeps its last text.
    /// </summary>
    void OnQuestDone(int idQuest)
    {
        // 交付
        if (idQuest == m_nQuestID)
        {
            m_UIButtonGet.isEnabled = false;
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone);
        }
    }

    void OnQuestBroken(CQuest quest)
    {
        // Runs for every broken quest. If this row's own quest is Done, the row is rebuilt with
        // the broken quest's ID, so it may switch to showing that quest.
        CQuest myquest = CRoleQuest.QuestSet.GetQuest(m_nQuestID);
        if (myquest.GetState() == CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Done)
        {
            Init(quest.GetID());
        }


    }

    void OnDestroy()
    {
        // The CRoleQuest delegates are static, so without this the destroyed row would stay
        // referenced and keep receiving events.
        CRoleQuest.m_dlgtCdnValueChg -= this.OnCdnValueChg;
        CRoleQuest.m_dlgtQuestSuc -= this.OnQuestSucc;
        CRoleQuest.m_dlgtQuestDone -= this.OnQuestDone;
        CRoleQuest.m_dlgQuestBroken -= this.OnQuestBroken;
    }
}
