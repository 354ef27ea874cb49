/*
 * Lets the player name and request a new alliance. Start wires the submit and close buttons.
 * OnSubmit logs a message for an empty or null name; otherwise it checks the cached nGold against
 * 1000 and either sends MsgCreateGuild with the name and hides the window, or opens the NoRice
 * message box.
 */
using UnityEngine;

public class CUIAlliance_Create : MonoBehaviour
{
    public UIInput allianceName;
    public UIImageButton submit;
    public UIButton close;

    void Start()
    {
        UIEventListener.Get(submit.gameObject).onClick += OnSubmit;
        UIEventListener.Get(close.gameObject).onClick += OnClose;
    }

    void Update()
    {
    }

    void OnSubmit(GameObject go)
    {
        if (allianceName.value == string.Empty || allianceName.value == null)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent
                                 (CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceNoName));
        }
        else
        {
            if(CPlayer.Instance.m_info.nGold >= 1000)
            {
                CTMsg message = new CTMsg("MsgCreateGuild");
                message.SetString("Name", allianceName.value);
                CTMsgProc.Instance.SendTMsg(message);
                // The window is hidden right after the request is queued, without waiting for a
                // reply.
                CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, false, true);
            }
            else
            {
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, string.Empty, string.Empty,
                                               CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
            }
        }
    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Create, false, true);
    }
}
