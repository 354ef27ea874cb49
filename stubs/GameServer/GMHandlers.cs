// GM accounts and commands of the game server stand-in (see GameServer.cs):
// - an account named in the [GMList] of the ServerList.ini that the start serves (m_strGMList, read at
//   each entry) enters as a GM (MsgSyncBaseInfo IsGM), which takes the client to SG_GMTool;
// - MsgCmd {cmd}, what the GM box sends: the stand-in serves no command of its own. testpay and
//   testmpay, the client's payment tests, are refused with a toast (MsgFlyText): a payment is credited
//   only when the billing service confirms it, and its stand-in never does. Others are only logged.
using System.IO;
using UnityEngine;

public partial class GameServer
{
    public string m_strGMList;

    public bool IsGM(string strName)
    {
        bool bList = false;
        foreach (string strLine in m_strGMList != null && File.Exists(m_strGMList) ? File.ReadAllLines(m_strGMList) : new string[0])
        {
            string strItem = strLine.Replace(" ", "").Trim();
            if (strItem.StartsWith("["))
            {
                bList = strItem == "[GMList]";
            }
            else if (bList && strItem == strName)
            {
                return true;
            }
        }
        return false;
    }
}

public static class GMHandlers
{
    // before the base info of the burst after MsgClientInit
    [InitSync(-1)]
    static void SetGM(ServerSession s)
    {
        s.Char.m_bGM = s.m_server.IsGM(s.m_account.m_strName);
    }

    [MsgHandler("MsgCmd")]
    static void OnCmd(ServerSession s, CTMsg msg)
    {
        string strCmd = msg.GetString("cmd");
        Debug.Log("[GameServer] GM command of " + s.Char.m_strName + ": " + strCmd);
        string[] arryWord = strCmd.Trim('/').Split(' ');
        if (arryWord[0] == "testpay" || arryWord[0] == "testmpay")
        {
            CTMsg ret = new CTMsg("MsgFlyText");
            ret.SetString("text", arryWord[0] + ": no payment; only the billing service confirms one.");
            s.Send(ret);
        }
    }
}
