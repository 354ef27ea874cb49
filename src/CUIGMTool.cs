/*
 * GM mail form. OK reads a player ID, title, content and three reward ID/count pairs, checks each
 * nonzero reward, packs the accepted ones into strings and sends them with the mail fields as
 * MsgGMMsg. Reset clears the text fields and puts "0" back into every reward field, which marks
 * each pair as unused.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGMTool : MonoBehaviour {

    public UIButton m_UIButtonClose;
    public UIImageButton m_UIButtonOK;
    public UIImageButton m_UIButtonReset;

    public UIInput m_UIInputPlayerID;
    public UIInput m_UIInputTitle;
    public UIInput m_UIInputContent;

    public List<UIInput> m_listUIInputID;
    public List<UIInput> m_listUIInputNum;

    // Use this for initialization
    private void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        listener.onClick += OnClickClose;

        listener = UIEventListener.Get(m_UIButtonOK.gameObject);
        listener.onClick += OnClickOk;

        listener = UIEventListener.Get(m_UIButtonReset.gameObject);
        listener.onClick += OnClickReset;
    }

    void OnClickClose(GameObject go)
    {
        
    }

    void OnClickOk(GameObject go)
    {
        string strPlayerID = m_UIInputPlayerID.value;
        string strTitle = m_UIInputTitle.value;
        string strContent = m_UIInputContent.value;

        // All six reward fields are parsed before any check. An empty or non-numeric field throws
        // here, even when the player ID or title is also missing.
        int nRewardID1 = int.Parse(m_listUIInputID[0].value);
        int nNum1 = int.Parse(m_listUIInputNum[0].value);
        int nRewardID2 = int.Parse(m_listUIInputID[1].value);
        int nNum2 = int.Parse(m_listUIInputNum[1].value);
        int nRewardID3 = int.Parse(m_listUIInputID[2].value);
        int nNum3 = int.Parse(m_listUIInputNum[2].value);

        if (strPlayerID.Length <= 0 || strTitle.Length <= 0)
        {
            CUIScreenTextMgr.Instance.AddLog("请输入玩家ID或者邮件标题");
            return;
        }
        // Accepted rewards are packed from index 0 with no gaps, and nIndx ends up as their count.
        string[] vStr = new string[3];
        int nIndx = 0;

        //道具1
        if (nRewardID1 != 0)
        {
            // A zero ID skips the pair. A nonzero ID with an unknown type or a zero count aborts
            // the whole send with an on-screen message; the same rule applies to pairs 2 and 3.
            if (IsTrueRewardType(nRewardID1) && nNum1 != 0)
            {
                vStr[nIndx++] = GetRewardString(nRewardID1, nNum1);
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog("奖励1的类型或者数量不对");
                return;
            }
        }

        //道具2
        if (nRewardID2 != 0)
        {
            if (IsTrueRewardType(nRewardID2) && nNum2 != 0)
            {
                vStr[nIndx++] = GetRewardString(nRewardID2, nNum2);
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog("奖励2的类型或者数量不对");
                return;
            }
        }

        //道具3
        if (nRewardID3 != 0)
        {
            if (IsTrueRewardType(nRewardID3) && nNum3 != 0)
            {
                vStr[nIndx++] = GetRewardString(nRewardID3, nNum3);
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog("奖励3的类型或者数量不对");
                return;
            }
        }

        // Parsed only after validation, so a non-numeric player ID throws here.
        int nPlayerID = int.Parse(strPlayerID);

        CTMsg tMsg = new CTMsg("MsgGMMsg");
        tMsg.SetInt("PlayerID", nPlayerID);
        tMsg.SetString("Title", strTitle);
        tMsg.SetString("Content", strContent);
        // Keys follow the packed order. If only pair 2 is filled, with 3 and 50, the message holds
        // just Reward0 = "gold 0 50".
        for (int i = 0; i < nIndx; i++)
        {
            string strTemp;
            strTemp = "Reward" + i;
            tMsg.SetString(strTemp, vStr[i]);
        }
         
        CTMsgProc.Instance.SendTMsg(tMsg);
    }

    /// <summary>
    /// IDs 1 to 5 are fixed reward kinds. Any other value is valid only if the bag object table has
    /// an entry for it.
    /// </summary>
    bool IsTrueRewardType(int nType)
    {
        switch (nType)
        {
            case 1://exp 0 amount
                {
                    return true;
                }
            case 2://money 0 amount
                {
                    return true;
                }
            case 3://gold 0 amount
                {
                    return true;
                }
            case 4://medal 0 amount
                {
                    return true;
                }
            case 5://soul 0 amount
                {
                    return true;
                }
            default://item itemId amount
                {
                    CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(nType);
                    if (objInfo != null)
                    {
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Fixed kinds produce "&lt;kind&gt; 0 &lt;count&gt;", so 1 and 200 give "exp 0 200". Any other
    /// ID produces "item &lt;id&gt; &lt;count&gt;".
    /// </summary>
    string GetRewardString(int nType, int nNum)
    {
        string stRet = string.Empty;
        switch (nType)
        {
            case 1://exp 0 amount
                {
                    stRet = "exp 0 " + nNum;
                }
                break;
            case 2://money 0 amount
                {
                    stRet = "money 0 " + nNum;
                }
                break;
            case 3://gold 0 amount
                {
                    stRet = "gold 0 " + nNum;
                }
                break;
            case 4://medal 0 amount
                {
                    stRet = "medal 0 " + nNum;
                }
                break;
            case 5://soul 0 amount
                {
                    stRet = "soul 0 " + nNum;
                }
                break;
            default://item itemId amount
                {
                    stRet = "item " + nType + " " + nNum;
                }
                break;
        }
        return stRet;
    }

    void OnClickReset(GameObject go)
    {
        m_UIInputPlayerID.value = string.Empty;
        m_UIInputTitle.value = string.Empty;
        m_UIInputContent.value = string.Empty;
        // The loop uses the ID list's count for both lists, so the count list must be at least as
        // long.
        for (int i = 0; i < m_listUIInputID.Count; i++)
        {
            m_listUIInputID[i].value = "0";
            m_listUIInputNum[i].value = "0";
        }
    }
}
