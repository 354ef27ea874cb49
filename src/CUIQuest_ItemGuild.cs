/*
 * Shows one guild quest row chosen by type: its description, as many reward icons as the table
 * lists, progress toward the stage target, and a claim button. Init reads the player's guild and
 * the guild quest table and loads each reward icon asynchronously into its slot through SetIcon.
 * It then registers OnQuestDone with the guild. Clicking the button sends a MsgGetReward message
 * carrying the type.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIQuest_ItemGuild : MonoBehaviour 
{
    public UIImageButton m_UIButtonGet = null;
    public UILabel m_UILabelInfo = null;
    public UILabel m_UILabelCondition = null;
    public UILabel m_UILabelGet = null;
    public List<UISprite> m_listIcon;
    public List<UILabel> m_listNum;

    /// <summary>
    /// Guild quest type shown; it is sent with the claim message and matched by OnQuestDone.
    /// </summary>
    int m_nCurType;
    void Awake()
    {
        UIEventListener evt = null;

        evt = UIEventListener.Get(m_UIButtonGet.gameObject);
        evt.onClick += OnClickGet;
    }

    void OnClickGet(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgGetReward");
        msg.SetInt("Type", m_nCurType);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    public void Init(int nType)
    {
        // Removing the handler here and registering it again at the end keeps a single
        // registration when Init runs more than once.
        CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID).UnRegistQuestDone(OnQuestDone);

        m_nCurType = nType;
        CGuild guild = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
        CTCheck.CHECK(guild != null);
        CTBLInfo.ST_GuildQuest guildconst = CTBLInfo.Inst.GetGuildQuest(nType);
        CTCheck.CHECK(guildconst != null);

        m_UILabelInfo.text = guildconst.strDesc;

        int nCur = guild.GetQuestVar(nType);
        int nStageRight = guildconst.nRightVar;


        int realCount = 0;
        // Each table row i holds a type code in column 0 and a count in column 1. The codes are 1
        // money, 2 gold, 3 soul, 4 experience, 5 medal, which differ from the nSecType codes of
        // quest rewards; any other code leaves nRes at 0.
        for (int i = 0; i < guildconst.nRewardCount; i++)
        {

            int nNum = guildconst.arryReward[i, 1];
            int nRes = 0;
            if (guildconst.arryReward[i, 0] == 1)
            {
                nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Money);
            }
            else if (guildconst.arryReward[i, 0] == 2)
            {
                nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Gold);
            }
            else if (guildconst.arryReward[i, 0] == 3)
            {
                nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Soul);
            }
            else if (guildconst.arryReward[i, 0] == 4)
            {
                nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Experience);
            }
            else if (guildconst.arryReward[i, 0] == 5)
            {
                nRes = GlobalParam.Instance.GetInt(GlobalParam.IconIndex.IconIndex_Medal);
            }

            CIconData data = new CIconData();
            // The slot index travels in the load data, so SetIcon can place the atlas in the right
            // sprite when the load completes.
            data.nIndx = realCount;
            CTBLInfo.PictureInfo picInfo = CTBLInfo.Inst.GetPictureInfo(nRes);
            
            FactoryManager.Instance.LoadPictrue(picInfo, FactoryManager.FactoryType.Type_FactoryLocalRes, this.SetIcon, data);
            m_listNum[realCount].text = nNum.ToString();
            NGUITools.SetActiveByEnable(m_listIcon[realCount].gameObject, true);
            realCount++;
        }

        // Slots past the reward count are hidden; for example, two rewards with three slots hides
        // slot 2.
        for (int i = realCount; i < m_listIcon.Count; ++i )
        {
            NGUITools.SetActiveByEnable(m_listIcon[i].gameObject, false);
        }
        

        // 按钮状态
        m_UIButtonGet.isEnabled = false;
        // The attribute checked is 100 + nType - 1, so type 1 reads attribute 100 and type 3 reads
        // 102. A nonzero value shows the done state with the button disabled, and this check runs
        // before the progress check.
        if (CPlayer.Instance.GetAttr((EM_ATTR_DEFINE)(100 + nType - 1)) != 0)
        {
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone);
            nCur = nStageRight;
        }
        else if (nCur >= nStageRight)
        {
            m_UIButtonGet.isEnabled = true;
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestSucc);
            nCur = nStageRight;
        }
        else
        {
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestNomal);
        }

        // 条件
        m_UILabelCondition.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone) + "：" + nCur + "/" + nStageRight;

        CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID).RegistQuestDone(OnQuestDone);
    }
    /// <summary>
    /// Expects data to be the CIconData given to LoadPictrue, with name filled in; its nIndx picks
    /// the sprite slot.
    /// </summary>
    public void SetIcon(UnityEngine.Object obj, object data)
    {
        
        CIconData info = data as CIconData;

        GameObject gameObj = (GameObject)obj;
        m_listIcon[info.nIndx].atlas = gameObj.GetComponent<UIAtlas>();
        m_listIcon[info.nIndx].spriteName = info.name;
    }
    public class CIconData : FactoryManager.PictrueBaseData
    {
        public int nIndx;
    }

    void OnQuestDone(int nType)
    {
        // 交付
        if (nType == m_nCurType && m_UIButtonGet != null)
        {
            m_UIButtonGet.isEnabled = false;
            m_UILabelGet.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestDone);
        }
    }
}
