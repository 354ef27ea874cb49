/*
 * Keeps the client-side mail list as a singleton and keeps it in step with the server through
 * "MsgSynMails" messages. ProcMailFromMsg decodes a batch of per-mail events and applies each one
 * to the id-keyed dictionary through AddMail, ReadMail, ReceiveMailAttachments or DelMail. Each of
 * those raises a per-mail event, and once the batch is done one sorted snapshot of the whole box
 * is raised. The Req methods only build and send outgoing requests and leave the local mails
 * unchanged. Listeners register through RegEventHandler or RegSorted and, by default, are first
 * handed the current contents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CMailBox
{
    /// <summary>
    /// 附件押金，最大3个
    /// </summary>
    public class Attachment
    {
        /// <summary>
        /// Stores the reward type, id and amount as given; no range checks are made here.
        /// </summary>
        public Attachment(RewardProp rp, int rid, int rnum)
        {
           SetAttachment(rp, rid, rnum);
        }

        /// <summary>
        /// Builds an attachment from one space-separated reward string as read from a sync message,
        /// which ConvertFmtStr.ParseRewardStr splits into type, id and amount.
        /// </summary>
        public Attachment(string fmtStr)
        {
            RewardProp rp; int rid, rnum;
            ConvertFmtStr.ParseRewardStr(ref fmtStr, ' ', out rp, out rid, out rnum);

            SetAttachment(rp, rid, rnum);
        }

        private void SetAttachment(RewardProp rp, int rid, int rnum)
        {
            rewardType = rp;
            rewardId = rid;
            rewardNum = rnum;
        }

        public RewardProp rewardType { get; private set; }
        public int rewardId { get; private set; }
        public int rewardNum { get; private set; }
    }

    /// <summary>
    /// Argument passed to DlgMailevent listeners. Every event raised in this class carries the
    /// affected CMail as MailData and a result code as MailRet, which is ENUM_CommonRetAck_Succ for
    /// Load and New.
    /// </summary>
    public class CMailEvent : EventArgs
    {
        /// <summary>
        /// These values are read from and written to sync messages as plain ints (Load 0, New 1,
        /// Receive 2, MarkRead 3, Delete 4), so reordering the members changes what the numbers in
        /// those messages mean.
        /// </summary>
        public enum EM_MailEvent
        {
            EM_MailEvent_Load,
            EM_MailEvent_New,
            EM_MailEvent_Receive,
            EM_MailEvent_MarkRead,
            EM_MailEvent_Delete,
            EM_MailEvent_Invalid,
        }

        public CMailEvent(EM_MailEvent me, ITMsgProc.ENUM_CommonRetAck ack, object data)
        {
            MailEvent = me;
            MailRet = ack;
            MailData = data;
        }

        public EM_MailEvent MailEvent { get; private set; }
        public ITMsgProc.ENUM_CommonRetAck MailRet { get; private set; }
        public object MailData { get; private set; }
    }

    /// <summary>
    /// One mail as held on the client. BodyFlag records which parts were delivered, and its
    /// attachment bit is cleared once the attachments are received.
    /// </summary>
    public class CMail
    {
        public enum EM_Type
        {
            EM_Type_Sys,
            EM_Type_Person,
        }

        public enum EM_SubType
        {
            EM_SubType_Maintenance, // 维护
            EM_SubTypeUpdate,       // 更新
            EM_SubTypeGift,         // 礼物
            EM_SubTypeMakeup,       // 补偿
        }

        /// <summary>
        /// State is a sort key in SortMail: New (0) orders before Read (1).
        /// </summary>
        public enum EM_State
        {
            EM_State_New,
            EM_State_Read,
        }

        /// <summary>
        /// Backing field for BodyFlag, kept as a field so it can be passed by ref to
        /// TestFlag.ClrFlag.
        /// </summary>
        private int m_bodyFlag = 0;
        /// <summary>
        /// Bit values combined in the server's nBodyFlag. For example, 7 (Predefine_Full) means
        /// title, content and attachments were sent, and 3 (Predefine_Lite) means no attachments
        /// were sent.
        /// </summary>
        [FlagsAttribute]
        public enum emBodyFlag
        {
            emBodyFlag_Title = 1,
            emBodyFlag_Content = 2,
            emBodyFlag_Attachment = 4,

            emBodyFlag_Predefine_Lite = emBodyFlag_Title | emBodyFlag_Content,              // 邮件头 + 邮件体
            emBodyFlag_Predefine_Full = emBodyFlag_Title | emBodyFlag_Content | emBodyFlag_Attachment,  // 邮件头 + 邮件体 + 附件
        }

        /// <summary>
        /// Title and Content start empty rather than null and stay empty when the body flag omits
        /// them. ForeignKey starts at 0, and AddMail sets it only for system mails.
        /// </summary>
        public CMail(EM_Type emType, EM_SubType emSubType, int id, int bodyFlag, EM_State state, int sendingTime)
        {
            Type = emType;
            SubType = emSubType;
            Id = id;
            BodyFlag = bodyFlag;
            State = state;
            SendingTime = sendingTime;

            Title = string.Empty;
            Content = string.Empty;
            ForeignKey = 0;
        }

        /// <summary>
        /// Formats SendingTime through CTTime; AddMail uses this string for its log line.
        /// </summary>
        public override string ToString()
        {
            return "The mail(" + Id + ")has [Title:" + Title + "][Content:" + Content + "]@" + CTTime.Instance.GetDateCharByTiSec(SendingTime);
        }

        public void SetRead()
        {
            State = EM_State.EM_State_Read;
        }

        /// <summary>
        /// Replaces any earlier attachments rather than appending to them. CTCheck requires the
        /// array to hold 1 to 3 entries (EM_MailDef_MaxAttachments).
        /// </summary>
        public void AssignAttachments(Attachment[] szAttachment)
        {
            CTCheck.CHECK(szAttachment.Length > 0 && szAttachment.Length <= (int)EM_MailDef.EM_MailDef_MaxAttachments);

            if (lstAttachments != null)
            {
                lstAttachments.Clear();
            }
            else
            {
                lstAttachments = new List<Attachment>();
            }

            lstAttachments.AddRange(szAttachment);
        }

        /// <summary>
        /// Empties the list and clears the attachment bit in BodyFlag. The mail then drops out of
        /// ReqReceiveMailAllAttachments and sorts lower in SortMail (flag 7 becomes 3).
        /// </summary>
        public void ReceiveAttachments()
        {
            lstAttachments.Clear();
            TestFlag.ClrFlag(ref m_bodyFlag, emBodyFlag.emBodyFlag_Attachment);
        }

        /// <summary>
        /// Returns null, never an empty array, when there is nothing to return. Otherwise it
        /// returns a new array, so callers changing it do not alter the mail's own list.
        /// </summary>
        public Attachment[] GetAttachments()
        {
            if (lstAttachments == null || lstAttachments.Count == 0)
            {
                return null;
            }

            return lstAttachments.ToArray();
        }

        public int Id { get; private set; }
        public int BodyFlag { get { return m_bodyFlag; } private set { m_bodyFlag = value; } }
        public string Title { get; set; }
        public string Content { get; set; }
        public int SendingTime { get; private set; }
        public int ForeignKey { get; set; }

        public EM_State State { get; private set; }
        public EM_Type Type { get; private set; }
        public EM_SubType SubType { get; private set; }
        private List<Attachment> lstAttachments; // 附件列表
    }

    /// <summary>
    /// Per-mail listener, invoked once for each mail an event touches.
    /// </summary>
    public delegate void DlgMailevent(CMailEvent me);
    private DlgMailevent m_mailEventHandler;
    /// <summary>
    /// Entries are read with keys of the form "stMails[i].field", such as "stMails[0].id", for i
    /// from 0 to nCount-1. With nCount 0 the loop does nothing, but RaiseSorted still fires. Event
    /// values with no case below, including Invalid, are ignored.
    /// </summary>
    public void ProcMailFromMsg(CTMsg msgSyn)
    {
        int nSyn = msgSyn.GetInt("nCount");
        for (int i = 0; i < nSyn; i++)
        {
            string fmtStr = string.Format("stMails[{0}].", i);
            int mailId = msgSyn.GetInt(fmtStr + "id");
            var ack = (ITMsgProc.ENUM_CommonRetAck)msgSyn.GetInt(fmtStr + "ack");

            Debug.LogWarning("get a mail id = " + mailId);

            CMailEvent.EM_MailEvent mailEvent = (CMailEvent.EM_MailEvent)msgSyn.GetInt(fmtStr + "event");
            switch (mailEvent)
            {
                case CMailEvent.EM_MailEvent.EM_MailEvent_Load:
                case CMailEvent.EM_MailEvent.EM_MailEvent_New:
                    {
                        bool isLoad = (mailEvent == CMailEvent.EM_MailEvent.EM_MailEvent_Load);

                        int bodyFlag = msgSyn.GetInt(fmtStr + "nBodyFlag");
                        int sendingTime = msgSyn.GetInt(fmtStr + "nSendStamp");

                        AddMail(mailId, bodyFlag, sendingTime, isLoad, fmtStr, msgSyn);
                    }
                    break;
                case CMailEvent.EM_MailEvent.EM_MailEvent_MarkRead:
                    ReadMail(mailId, ack);
                    break;
                case CMailEvent.EM_MailEvent.EM_MailEvent_Receive:
                    ReceiveMailAttachments(mailId, ack);
                    break;
                // An id of -1 means delete by key: every mail matching nType, nSubType and
                // nForeignKey is removed instead of a single mail.
                case CMailEvent.EM_MailEvent.EM_MailEvent_Delete:
                    if (mailId != -1)
                    {
                        DelMail(mailId, ack);
                    }
                    else
                    {
                        CMail.EM_Type mainType = (CMail.EM_Type)msgSyn.GetInt(fmtStr + "nType");
                        CMail.EM_SubType subType = (CMail.EM_SubType)msgSyn.GetInt(fmtStr + "nSubType");
                        int foreignKey = msgSyn.GetInt(fmtStr + "nForeignKey");

                        DelMail(mainType, subType, foreignKey, ack);
                    }
                    break;
            }
        }

        // Raises one sorted snapshot per message, after all its entries are applied, rather than
        // one per mail.
        RaiseSorted();
    }

    /// <summary>
    /// All known mails keyed by server id; AddMail rejects an id already present.
    /// </summary>
    private Dictionary<int, CMail> m_dicMails = new Dictionary<int, CMail>();
    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public CMail GetMail(int id)
    {
        CMail mail = null;
        m_dicMails.TryGetValue(id, out mail);
        return mail;
    }

    /// <summary>
    /// Returns false without raising anything if the id is already present. A repeated Load or New
    /// for the same mail is therefore ignored, and its earlier data is kept.
    /// </summary>
    private bool AddMail(int id, int bodyFlag, int sendingTime, bool isLoad, string fmtStr, CTMsg msgSyn)
    {
        Debug.LogWarning("get a mail bodyflag = " + bodyFlag);

        if (m_dicMails.ContainsKey(id))
        {
            return false;
        }

        CMail.EM_Type mainType = (CMail.EM_Type)msgSyn.GetInt(fmtStr + "nType");
        CMail.EM_SubType subType = (CMail.EM_SubType)msgSyn.GetInt(fmtStr + "nSubType");
        CMail.EM_State state = (CMail.EM_State)msgSyn.GetInt(fmtStr + "nState");

        CMail mail = new CMail(mainType, subType, id, bodyFlag, state, sendingTime);
        m_dicMails.Add(id, mail);

        // Only system mails read a foreign key, and DelMail by type, subtype and key matches on
        // it; person mails keep 0.
        if (mainType == CMail.EM_Type.EM_Type_Sys)
        {
            mail.ForeignKey = msgSyn.GetInt(fmtStr + "nForeignKey");
        }

        // 编辑邮件体
        if (TestFlag.HasFlag(bodyFlag, CMail.emBodyFlag.emBodyFlag_Title))
        {
            string title = msgSyn.GetString(fmtStr + "szTitle");
            // A null or empty string leaves the default empty title in place.
            if (!string.IsNullOrEmpty(title))
            {
                mail.Title = title;
            }
        }

        if (TestFlag.HasFlag(bodyFlag, CMail.emBodyFlag.emBodyFlag_Content))
        {
            string content = msgSyn.GetString(fmtStr + "szContent");
            if (!string.IsNullOrEmpty(content))
            {
                mail.Content = content;
            }
        }

        if (TestFlag.HasFlag(bodyFlag, CMail.emBodyFlag.emBodyFlag_Attachment))
        {
            // The attachment count must be positive whenever the attachment bit is set;
            // AssignAttachments further caps it at 3.
            int nAttachment = msgSyn.GetInt(fmtStr + "AttachmentRealSize");
            CTCheck.CHECK(nAttachment > 0);

            Attachment[] szAttachment = new Attachment[nAttachment];
            for (int j = 0; j < szAttachment.Length; j++)
            {
                // Attachment keys nest under the mail's prefix, for example
                // "stMails[0].Attachment[1].fmtStr".
                string sufStr = fmtStr + string.Format("Attachment[{0}].", j);
                string fmt = msgSyn.GetString(sufStr + "fmtStr");

                Debug.LogWarning("mail fmt string = " + fmt);

                szAttachment[j] = new Attachment(fmt);
            }

            mail.AssignAttachments(szAttachment);
        }

        Debug.LogWarning(mail);

        // Raised after the mail is fully built and stored, so listeners can also find it through
        // GetMail.
        RaiseMailEvent(mail, isLoad ? CMailEvent.EM_MailEvent.EM_MailEvent_Load : CMailEvent.EM_MailEvent.EM_MailEvent_New, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_Succ);

        return true;
    }

    /// <summary>
    /// Sends a single-entry request for MarkRead, Receive or Delete on a known mail; an unknown id
    /// sends nothing. The local mail is not changed here.
    /// </summary>
    public void ReqUpdateMail(int id, CMailEvent.EM_MailEvent mailEvent)
    {
        CTCheck.CHECK(mailEvent == CMailEvent.EM_MailEvent.EM_MailEvent_MarkRead ||
            mailEvent == CMailEvent.EM_MailEvent.EM_MailEvent_Receive ||
            mailEvent == CMailEvent.EM_MailEvent.EM_MailEvent_Delete);

        CMail mail = GetMail(id);
        if (mail == null)
            return;

        CTMsg msgSynMail = new CTMsg("MsgSynMails");

        msgSynMail.SetInt("nCount", 1);
        msgSynMail.SetInt("stMails[0].id", id);
        msgSynMail.SetInt("stMails[0].event", (int)mailEvent);

        CTMsgProc.Instance.SendTMsg(msgSynMail);
    }

    /// <summary>
    /// Requests deletion of every mail in state Read, at most 20 per message
    /// (EM_MailDef_MaxSynMails). With 45 read mails, messages of 20, 20 and 5 entries are sent, and
    /// each message numbers its entries from stMails[0].
    /// </summary>
    public void ReqClearOverReadMails()
    {
        int tSyn = 0;
        CTMsg msgSynMail = new CTMsg("MsgSynMails");

        foreach (KeyValuePair<int, CMail> kvp in m_dicMails)
        {
            CMail mail = kvp.Value;

            if (mail.State == CMail.EM_State.EM_State_Read)
            {
                string fmtStr = string.Format("stMails[{0}].", tSyn++);
                msgSynMail.SetInt(fmtStr + "id", mail.Id);
                msgSynMail.SetInt(fmtStr + "event", (int)CMailEvent.EM_MailEvent.EM_MailEvent_Delete);

                // check and send
                if (tSyn == (int)EM_MailDef.EM_MailDef_MaxSynMails)
                {
                    msgSynMail.SetInt("nCount", tSyn);

                    CTMsgProc.Instance.SendTMsg(msgSynMail);

                    msgSynMail = new CTMsg("MsgSynMails");
                    tSyn = 0;
                }
            }
        }

        if (tSyn > 0)
        {
            msgSynMail.SetInt("nCount", tSyn);

            CTMsgProc.Instance.SendTMsg(msgSynMail);
        }
    }

    /// <summary>
    /// Requests the attachments of every mail still in state New whose attachment bit is set, with
    /// at most 20 entries counted per send.
    /// </summary>
    public void ReqReceiveMailAllAttachments()
    {
        int tSyn = 0;
        CTMsg msgSynMail = new CTMsg("MsgSynMails");

        foreach (KeyValuePair<int, CMail> kvp in m_dicMails)
        {
            CMail mail = kvp.Value;

            if (mail.State == CMail.EM_State.EM_State_New &&
                TestFlag.HasFlag(mail.BodyFlag, CMail.emBodyFlag.emBodyFlag_Attachment))
            {
                string fmtStr = string.Format("stMails[{0}].", tSyn++);
                msgSynMail.SetInt(fmtStr + "id", mail.Id);
                msgSynMail.SetInt(fmtStr + "event", (int)CMailEvent.EM_MailEvent.EM_MailEvent_Receive);

                // check and send
                if (tSyn == (int)EM_MailDef.EM_MailDef_MaxSynMails)
                {
                    msgSynMail.SetInt("nCount", tSyn);

                    CTMsgProc.Instance.SendTMsg(msgSynMail);

                    tSyn = 0;
                }
            }
        }

        if (tSyn > 0)
        {
            msgSynMail.SetInt("nCount", tSyn);

            CTMsgProc.Instance.SendTMsg(msgSynMail);
        }
    }

    /// <summary>
    /// Marks the mail read whatever ack holds, then passes ack to listeners as MailRet. An unknown
    /// id returns false and raises no event.
    /// </summary>
    private bool ReadMail(int id, ITMsgProc.ENUM_CommonRetAck ack)
    {
        CMail mail = GetMail(id);
        if (mail == null)
            return false;

        mail.SetRead();
        RaiseMailEvent(mail, CMailEvent.EM_MailEvent.EM_MailEvent_MarkRead, ack);

        return true;
    }

    /// <summary>
    /// The event is raised before removal, so listeners can still look the mail up by id during the
    /// Delete event.
    /// </summary>
    private bool DelMail(int id, ITMsgProc.ENUM_CommonRetAck ack)
    {
        CMail mail = GetMail(id);
        if (mail == null)
            return false;

        RaiseMailEvent(mail, CMailEvent.EM_MailEvent.EM_MailEvent_Delete, ack);

        m_dicMails.Remove(id);

        mail = null;

        return true;
    }

    /// <summary>
    /// Matches are collected into a list first because DelMail(int) removes from m_dicMails, and
    /// removing entries while enumerating the dictionary would throw. Returns true even when
    /// nothing matched.
    /// </summary>
    private bool DelMail(CMail.EM_Type mainType, CMail.EM_SubType subType, int foreignKey, ITMsgProc.ENUM_CommonRetAck ack)
    {
        List<CMail> lstDelMailPersist = new List<CMail>();
        foreach (KeyValuePair<int, CMail> kvp in m_dicMails)
        {
            CMail mail = kvp.Value;
            if (mail.Type == mainType && mail.SubType == subType && mail.ForeignKey == foreignKey)
            {
                lstDelMailPersist.Add(mail);
            }
        }

        // local delete
        foreach (CMail mail in lstDelMailPersist)
        {
            DelMail(mail.Id, ack);
        }
        lstDelMailPersist.Clear();

        return true;
    }

    /// <summary>
    /// Returns false for an unknown mail or one whose attachment bit is already clear, so a
    /// repeated Receive raises no second event. Otherwise it clears the attachments, marks the mail
    /// read and raises Receive.
    /// </summary>
    private bool ReceiveMailAttachments(int id, ITMsgProc.ENUM_CommonRetAck ack)
    {
        CMail mail = GetMail(id);
        if (mail == null || !TestFlag.HasFlag(mail.BodyFlag, CMail.emBodyFlag.emBodyFlag_Attachment))
            return false;

        mail.ReceiveAttachments();
        mail.SetRead();
        RaiseMailEvent(mail, CMailEvent.EM_MailEvent.EM_MailEvent_Receive, ack);

        mail = null;

        return true;
    }

    #region singleton constructor
    /// <summary>
    /// Created lazily on the first call and reused until Release.
    /// </summary>
    public static CMailBox GetInstance()
    {
        if (s_mailBox == null)
        {
            s_mailBox = new CMailBox();
        }
        return s_mailBox;
    }
    /// <summary>
    /// Drops the shared instance. The next GetInstance builds an empty box, and handlers registered
    /// on the old one are not carried over.
    /// </summary>
    public static void Release()
    {
        s_mailBox = null;
    }
    #endregion

    /// <summary>
    /// With arouseNow, the new handler alone first receives a Load event with Succ for each stored
    /// mail. It is added to the shared delegate only afterwards, so it does not see those replays
    /// twice and earlier handlers see none of them.
    /// </summary>
    public void RegEventHandler(DlgMailevent handler, bool arouseNow = true)
    {
        if (arouseNow && m_dicMails.Count > 0)
        {
            foreach (KeyValuePair<int, CMail> kvp in m_dicMails)
            {
                handler(new CMailEvent(CMailEvent.EM_MailEvent.EM_MailEvent_Load, ITMsgProc.ENUM_CommonRetAck.ENUM_CommonRetAck_Succ, kvp.Value));
            }
        }

        m_mailEventHandler += handler;
    }

    public delegate void DlgSorted(CMail[] szSorted);
    private DlgSorted m_dlgSorted;
    /// <summary>
    /// With arouseNow and at least one mail, the new handler gets one sorted snapshot immediately;
    /// with an empty box it waits for the next RaiseSorted.
    /// </summary>
    public void RegSorted(DlgSorted handler, bool arouseNow = true)
    {
        if (arouseNow && m_dicMails.Count > 0)
        {
            CMail[] sortedMails = SortMail();
            handler(sortedMails);
        }

        m_dlgSorted += handler;
    }

    private CMailBox() { }

    /// <summary>
    /// Reads the delegate once into a local, so the null check and the invocation use the same
    /// value.
    /// </summary>
    private void RaiseMailEvent(CMail mail, CMailEvent.EM_MailEvent me, ITMsgProc.ENUM_CommonRetAck ack, object data = null)
    {
        DlgMailevent e = m_mailEventHandler;
        if (e != null)
        {
            e(new CMailEvent(me, ack, mail));
        }
    }

    private void RaiseSorted()
    {
        DlgSorted d = m_dlgSorted;
        if (d != null)
        {
            d(SortMail());
        }
    }

    /// <summary>
    /// Orders by BodyFlag descending, then State ascending. A mail with flag 7 comes before one
    /// with flag 3, and between equal flags a New mail (0) comes before a Read one (1). Returns a
    /// new array on each call.
    /// </summary>
    private CMail[] SortMail()
    {
        var sortQuery = from m in m_dicMails.Values
                        orderby m.BodyFlag descending,
                                m.State // new -> read
                        select m;
        return sortQuery.ToArray();
    }

    /// <summary>
    /// Limits: 3 attachments per mail and 20 mail entries per outgoing sync message.
    /// </summary>
    private enum EM_MailDef
    {
        EM_MailDef_MaxAttachments = 3,
        EM_MailDef_MaxSynMails = 20
    }
    /// <summary>
    /// Shared instance behind GetInstance; it is null until first use and again after Release.
    /// </summary>
    private static CMailBox s_mailBox = null;
}
