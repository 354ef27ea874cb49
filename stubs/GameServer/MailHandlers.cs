// Each character's mail on the game server stand-in (see GameServer.cs), as CMailBox reads it from MsgSynMails:
// the mails come with the login (Load, or New for those the client has not been told of yet) and as they are sent
// (New); the client's MarkRead, Receive (its attachments, which the character then gets) and Delete come back as
// the same events. The server's operator sends a mail with Send (tests call it), a GM through the GM tool
// (MsgGMMsg).
using System;
using System.Collections.Generic;

public class ServerMail
{
    public int m_nID;
    public CMailBox.CMail.EM_Type m_emType = CMailBox.CMail.EM_Type.EM_Type_Sys;
    public CMailBox.CMail.EM_SubType m_emSubType;
    public CMailBox.CMail.EM_State m_emState = CMailBox.CMail.EM_State.EM_State_New;
    public int m_nSendStamp;
    public string m_strTitle;
    public string m_strContent;
    // rewards as "money 0 500" or "item 1001 2" (CMailBox.Attachment), until they are taken
    public List<string> m_listAttachment = new List<string>();
    // the client has been told of it
    public bool m_bKnown;

    public int BodyFlag
    {
        get
        {
            CMailBox.CMail.emBodyFlag emFlag = CMailBox.CMail.emBodyFlag.emBodyFlag_Predefine_Lite;
            return (int)(m_listAttachment.Count > 0 ? emFlag | CMailBox.CMail.emBodyFlag.emBodyFlag_Attachment : emFlag);
        }
    }
}

public partial class ServerCharacter
{
    public List<ServerMail> m_listMail = new List<ServerMail>();
}

public static class MailHandlers
{
    // as many mails as MsgSynMails holds
    const int SYN_MAX = 20;

    // A system mail to the character, with up to three rewards; a character in the game sees it come.
    public static ServerMail Send(GameServer server, ServerCharacter c, string strTitle, string strContent, params string[] arryAttachment)
    {
        lock (server.m_lock)
        {
            ServerMail mail = new ServerMail();
            mail.m_nID = server.NewID();
            mail.m_emSubType = arryAttachment.Length > 0 ? CMailBox.CMail.EM_SubType.EM_SubTypeGift : CMailBox.CMail.EM_SubType.EM_SubTypeUpdate;
            mail.m_nSendStamp = (int)CTTime.Instance.GetTiSecByDT(DateTime.Now);
            mail.m_strTitle = strTitle;
            mail.m_strContent = strContent;
            mail.m_listAttachment.AddRange(arryAttachment);
            c.m_listMail.Add(mail);
            ServerSession s = server.Online(c.m_nID);
            if (s != null)
            {
                SendMails(s, c.m_listMail.FindAll(delegate(ServerMail m) { return !m.m_bKnown; }));
            }
            return mail;
        }
    }

    // Load for the mails the client was told of before, New for the others
    static void SendMails(ServerSession s, List<ServerMail> list)
    {
        for (int nStart = 0; nStart < list.Count; nStart += SYN_MAX)
        {
            CTMsg msg = new CTMsg("MsgSynMails");
            int n = Math.Min(SYN_MAX, list.Count - nStart);
            msg.SetInt("nCount", n);
            for (int i = 0; i < n; i++)
            {
                ServerMail mail = list[nStart + i];
                string strSub = "stMails[" + i + "].";
                msg.SetInt(strSub + "id", mail.m_nID);
                msg.SetInt(strSub + "event", (int)(mail.m_bKnown ? CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Load : CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_New));
                msg.SetInt(strSub + "ack", (int)ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_Succ);
                msg.SetInt(strSub + "nBodyFlag", mail.BodyFlag);
                msg.SetInt(strSub + "nSendStamp", mail.m_nSendStamp);
                msg.SetInt(strSub + "nType", (int)mail.m_emType);
                msg.SetInt(strSub + "nSubType", (int)mail.m_emSubType);
                msg.SetInt(strSub + "nState", (int)mail.m_emState);
                msg.SetString(strSub + "szTitle", mail.m_strTitle);
                msg.SetString(strSub + "szContent", mail.m_strContent);
                msg.SetInt(strSub + "AttachmentRealSize", mail.m_listAttachment.Count);
                for (int j = 0; j < mail.m_listAttachment.Count; j++)
                {
                    msg.SetString(strSub + "Attachment[" + j + "].fmtStr", mail.m_listAttachment[j]);
                }
                mail.m_bKnown = true;
            }
            s.Send(msg);
        }
    }

    public static void SyncMails(ServerSession s)
    {
        SendMails(s, s.Char.m_listMail);
    }

    // The client's requests, each answered with the same event once done: MarkRead reads a mail, Receive gives its
    // attachments (and reads it), Delete drops it; a request that cannot be done is left out of the answer.
    [MsgHandler("MsgSynMails")]
    static void OnMails(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        CTMsg ret = new CTMsg("MsgSynMails");
        int n = 0;
        for (int i = 0; i < msg.GetInt("nCount") && i < SYN_MAX; i++)
        {
            int nID = msg.GetInt("stMails[" + i + "].id");
            CMailBox.CMailEvent.EM_MailEvent emEvent = (CMailBox.CMailEvent.EM_MailEvent)msg.GetInt("stMails[" + i + "].event");
            ServerMail mail = c.m_listMail.Find(delegate(ServerMail m) { return m.m_nID == nID; });
            if (mail == null)
            {
                continue;
            }
            switch (emEvent)
            {
                case CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_MarkRead:
                    mail.m_emState = CMailBox.CMail.EM_State.EM_State_Read;
                    break;
                case CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Receive:
                    if (mail.m_listAttachment.Count == 0)
                    {
                        continue;
                    }
                    foreach (string strReward in mail.m_listAttachment)
                    {
                        ServerGive.Give(s, strReward);
                    }
                    mail.m_listAttachment.Clear();
                    mail.m_emState = CMailBox.CMail.EM_State.EM_State_Read;
                    break;
                case CMailBox.CMailEvent.EM_MailEvent.EM_MailEvent_Delete:
                    c.m_listMail.Remove(mail);
                    break;
                default:
                    continue;
            }
            ret.SetInt("stMails[" + n + "].id", nID);
            ret.SetInt("stMails[" + n + "].event", (int)emEvent);
            ret.SetInt("stMails[" + n + "].ack", (int)ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_Succ);
            n++;
        }
        ret.SetInt("nCount", n);
        s.Send(ret);
    }

    // The GM tool's mail (CUIGMTool): a GM sends it to the character PlayerID.
    [MsgHandler("MsgGMMsg")]
    static void OnGMMail(ServerSession s, CTMsg msg)
    {
        ServerCharacter c;
        if (!s.Char.m_bGM || !s.m_server.m_mChar.TryGetValue(msg.GetInt("PlayerID"), out c))
        {
            return;
        }
        List<string> list = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            string strReward = msg.GetString("Reward" + i);
            if (strReward.Length > 0)
            {
                list.Add(strReward);
            }
        }
        Send(s.m_server, c, msg.GetString("Title"), msg.GetString("Content"), list.ToArray());
    }
}
