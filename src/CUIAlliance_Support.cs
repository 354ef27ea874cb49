/*
 * Shows alliance support options and sends the chosen one for the player in playerID. Init builds
 * one grid item per table entry, ids 1 to count. Rows below the guild level's nHelp are enabled,
 * and the rest show their unlock level. OnSubmit reads the entry id from the clicked button,
 * checks usesupportcount and the matching currency, then sends MsgSupportPlayer and lowers the
 * displayed count locally. playerID is public and has to be set by the caller before anything is
 * sent.
 */
using UnityEngine;

public class CUIAlliance_Support : MonoBehaviour
{
    public UIButton close;

    public GameObject supportItem;
    public UIGrid supportGrid;

    public UIPanel supportPanel;

    /// <summary>
    /// Target ID sent in MsgSupportPlayer; nothing in this class assigns it.
    /// </summary>
    public int playerID;
    /// <summary>
    /// Set to 1 by Init only when usesupportcount is 0; otherwise it keeps its previous value.
    /// OnSubmit lowers it after each send.
    /// </summary>
    int leftCount;
    /// <summary>
    /// Number of rows built. Table ids run from 1 to this value.
    /// </summary>
    int count = 3;
    public UILabel supportLeftCount;

    void Start()
    {
        UIEventListener.Get(close.gameObject).onClick = OnClose;
    }

    void Update()
    {
    }

    public void Init()
    {
        if(CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.usesupportcount) == 0)
        {
            leftCount = 1;
        }

        supportLeftCount.text = string.Format
                                (CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupLeftCount), 
                                leftCount);

        CTBLInfo.CGuildUpInfo guildUpInfo = CTBLInfo.Inst.getGuildUpInfo
                                        (CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID).Lev);

        // The scroll view is reset only when the grid already holds items, before those items are
        // cleared.
        if (supportGrid.GetComponent<UIGrid>().GetEleCount() > 0)
        {           
            supportPanel.GetComponent<UIScrollView>().ResetPosition();
        }

        supportGrid.ClearUp();
        
        for (int i = 0; i < count; i++)
        {
            // Table ids are 1-based, so row i uses entry i+1, and the button carries the same id
            // for OnSubmit.
            CTBLInfo.CAllianceSupport supInfo = CTBLInfo.Inst.getAllianceSupInfo(i + 1);

            GameObject item = (GameObject)GameObject.Instantiate(supportItem);
            NGUITools.SetActiveSelf(item, true);
            UIImageButton btn = item.GetComponentInChildren<UIImageButton>();
            UIEventListener.Get(btn.gameObject).onClick = OnSubmit;
            btn.GetComponent<SelectItem>().Index = i + 1;
            UILabel[] labels = item.GetComponentsInChildren<UILabel>();
            UISprite[] Sprites = item.GetComponentsInChildren<UISprite>();

            // nSupType 1 and 2 choose the label text and cost sprite; any other type keeps the
            // prefab's. Labels and sprites are picked by their position in the hierarchy, so the
            // prefab's child order must match these indexes.
            if (supInfo.nSupType == 1)
            {
                labels[1].text = CStringContainer.Instance.GetStringContent
                                                        (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupMoney);
                Sprites[3].spriteName = "SGPIC-069";
            }
            else if (supInfo.nSupType == 2)
            {
                labels[1].text = CStringContainer.Instance.GetStringContent
                                                        (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupRice);
                Sprites[3].spriteName = "SGPIC-070";
            }
            labels[2].text = supInfo.nSupCost.ToString();
            labels[4].text = supInfo.nReward.ToString();

            // Rows unlock by count. For example, with nHelp 2, rows 0 and 1 are clickable, while
            // row 2 is disabled and shows its unlock level.
            if (guildUpInfo.nHelp > i)
            {
                NGUITools.SetActiveSelf(labels[5].gameObject, false);
                btn.isEnabled = true;
            }
            else
            {
                NGUITools.SetActiveSelf(labels[5].gameObject, true);
                labels[5].text = string.Format(CStringContainer.Instance.GetStringContent
                                                        (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupUnlock), 
                                                        supInfo.nUnlockLev);
                btn.isEnabled = false;
            }

            supportGrid.AddEle(i, item);
        }

        supportGrid.Reposition();
    }

    void OnSubmit(GameObject go)
    {
        int i = go.GetComponent<SelectItem>().Index;
        CTBLInfo.CAllianceSupport supInfo = CTBLInfo.Inst.getAllianceSupInfo(i);
        // A nonzero usesupportcount blocks every option with the no-count log message.
        if (CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.usesupportcount) == 0)
        {
            if (supInfo.nSupType == 1)
            {
                // Type 1 is paid from dwMoney and type 2 from nGold. A shortfall opens the
                // matching message box and sends nothing.
                if (CPlayer.Instance.m_info.dwMoney < supInfo.nSupCost)
                {
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money,
                        CUIMessage.EM_MessageCostType.Rice);
                } 
                else
                {
                    CTMsg msg = new CTMsg("MsgSupportPlayer");
                    msg.SetInt("PlayerID", playerID);
                    msg.SetInt("Type", i);
                    CTMsgProc.Instance.SendTMsg(msg);

                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                                         (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupSuc));

                    // The shown count is lowered as soon as the message is sent, without waiting
                    // for a reply.
                    leftCount--;
                    supportLeftCount.text = string.Format
                                (CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupLeftCount),
                                leftCount);
                }
            }
            else if (supInfo.nSupType == 2)
            {
                if (CPlayer.Instance.m_info.nGold < supInfo.nSupCost)
                {
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, string.Empty, string.Empty, CUIMessage.EM_MessageIncomeType.Default,
                                                        CUIMessage.EM_MessageCostType.Default);
                }
                else
                {
                    CTMsg msg = new CTMsg("MsgSupportPlayer");
                    msg.SetInt("PlayerID", playerID);
                    msg.SetInt("Type", i);
                    CTMsgProc.Instance.SendTMsg(msg);

                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                            (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupSuc));

                    leftCount--;
                    supportLeftCount.text = string.Format
                                (CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceSupLeftCount),
                                leftCount);
                }
            }
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                                (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoSupCount));
        }
    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Support, false, true);
    }
}
