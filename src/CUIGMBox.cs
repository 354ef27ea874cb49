/*
 * Debug command box. Typed text is turned into a slash command, and its first word is checked
 * against a few commands handled on the client: a duel request, opening the guild, quest or role
 * windows, loading a scene, flagging a combat-power change, and extending pay test commands. The
 * full text is then sent to the server as MsgCmd. ActiveTween slides the panel back and forth
 * between the tween's original from and to positions.
 */
using UnityEngine;

public class CUIGMBox : MonoBehaviour
{
    public UIInput m_uiInputGMTag = null;
    public UIButton m_uiButtonSend = null;

    public TweenPosition m_uiTweenPanel = null;
    protected Vector3 vFrom;
    protected Vector3 vTo;
    /// <summary>
    /// False means the next ActiveTween moves the panel to vTo.
    /// </summary>
    protected bool bShowed = false;

    public CUIGMBox()
    {

    }

	// Use this for initialization
	void Start ()
    {
        UIEventListener clickListener = null;
        clickListener = UIEventListener.Get(m_uiButtonSend.gameObject);
        clickListener.onClick = OnClickButtonSend;

        // The endpoints are captured once in Start, so later toggles keep moving between the
        // original positions.
        vFrom = m_uiTweenPanel.from;
        vTo = m_uiTweenPanel.to;
        ActiveTween();
	}

    //协议发送
    private void OnClickButtonSend(GameObject go)
    {
        if (m_uiInputGMTag.value.Length > 0)
        {
            bool bSend = true; //默认是发送GM命令的

            string strMsg = m_uiInputGMTag.value;
            // 补足“/”
            if (!strMsg.StartsWith("/"))
            {
                strMsg = "/" + strMsg;
            }
            // 去除空(/字符
            string strContent = strMsg.Trim('/');
            // 为了 log 使用。第一个是protocol。
            string[] vStr = strContent.Split(' ');

            // Trim strips slashes at both ends. "duel 5 7" becomes "/duel 5 7", then "duel 5 7",
            // and splits into "duel", "5" and "7". The first token is the command.
            Debug.Log(vStr[0]);
            if (vStr[0].Equals("testgm"))
            {
          
            }
            else if (vStr[0].Equals("duel"))
            {
                //双人切磋
                int Char_ID = int.Parse(vStr[1]);
                // Expects two integer tokens after the command. int.Parse throws if either is
                // missing or not a number.
                int Target_ID = int.Parse(vStr[2]);
                CTMsg tmsg = new CTMsg("MsgDuelEvent");
                tmsg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_Duel);
                tmsg.SetInt("ID_A", Char_ID);
                tmsg.SetInt("ID_B", Target_ID);
                CTMsgProc.Instance.SendTMsg(tmsg);
            }
            else if (vStr[0].Equals("guild"))
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild, null, null, false);
            }
            else if (vStr[0].Equals("Load"))
            {
                CSceneMgr.Instance.LoadScene(vStr[1]);
            }
            else if (vStr[0].Equals("gquest"))
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIQuest,new XTLoadTask.OnComplate(OnDelegateQuest),null);
            }
            else if (vStr[0].Equals("ff"))
            {
                CFightingForce.GetInstance().Chg = true;
            }
            else if (vStr[0].Equals("testpay") || vStr[0].Equals("testmpay"))
            {
                // Pay test commands need exactly two arguments. With any other count, the method
                // returns and nothing is sent.
                if (vStr.Length != 3)
                {
                    return;
                }
                GameDef.PlatformInfo platformInfo;
                if (PlatformSdk.GetPlatformInfo(out platformInfo))
                {
                    // The platform id and a generated unique id are appended, so the sent text
                    // carries both extra fields.
                    strMsg = string.Format("{0} {1} {2}", strMsg, platformInfo.platformId,
                                           LoginUtility.MakeUniqueId(4, false));
                    bSend = true;
                }
            }
            else if(vStr[0].Equals("role"))
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_RoleModer, null, null, false);
            }
            else
            {
                bSend = true;
            }
            // bSend is only ever set to true. Every path that does not return early therefore also
            // forwards the text as MsgCmd, including commands already handled locally above.
            if (bSend)
            {
                Debug.Log(string.Format("Send GM ComandTag[{0}]", strMsg));
                CTMsg tMsg = new CTMsg("MsgCmd");
                tMsg.SetString("cmd", strMsg);
                CTMsgProc.Instance.SendTMsg(tMsg);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("Empty GM Tag."));
        }

    }


    /// <summary>
    /// Runs after the quest window has loaded and switches it to guild quests.
    /// </summary>
    private void OnDelegateQuest(UnityEngine.Object obj, System.Object data)
    {
        GameObject gObj = obj as GameObject;
        CUIQuest questUI = gObj.GetComponent<CUIQuest>();
        questUI.InitGuildQuest();
    }

    public void ActiveTween()
    {
        // Picks the target from the current state and then flips the state, so calls alternate
        // between vTo and vFrom, each over 0.2 seconds.
        Vector3 v = bShowed ? vFrom : vTo;
        TweenPosition.Begin(m_uiTweenPanel.gameObject, 0.2f, v);
        bShowed = !bShowed;
    }
}
