/*
 * Passes messages between state-machine owners. SendMsg builds a CSMMsg and either routes it at
 * once or queues it with a delivery time taken from Environment.TickCount in milliseconds.
 * BattleScene.OnSceneUpdate calls DeliverDelayedMessages every frame, which routes queued messages
 * whose time has come. Routing hands each message to the receiver's StateMachine as an
 * EM_SMEvent_Message trigger.
 */
using System;
using System.Collections.Generic;

public class CSMMsg
{
    public enum EM_SMMsgType
    {
        eAttack = 400,
    }

    /// <summary>
    /// Sender and receiver states are captured from their engines when the message is built, not
    /// when it is delivered.
    /// </summary>
    public CSMMsg(SMOwner snd, SMOwner rcv, int nType, int nDeliveryTime = 0, object nInfo = null, int nState = -1)
    {
        SetSender(snd);
        SetReceiver(rcv);
        m_nDeliveryTime = nDeliveryTime;
        m_nType = nType;
        m_nState = nState;
        m_nInfoAdd = nInfo;
        SetDelivered(false);
    }
    //Getter
    public int GetType() { return m_nType; }
    public void SetSender(SMOwner snd)
    {
        // The state is re-read only when the sender changes; a null sender leaves the recorded
        // state as it was.
        if (m_sender != snd)
        {
            m_sender = snd;
            if (m_sender != null)
                m_nSenderState = m_sender.SMEngine.GetState();
        }
    }
    public void SetReceiver(SMOwner rcv)
    {
        if (m_receiver != rcv)
        {
            m_receiver = rcv;
            if (m_receiver != null)
                m_nReceiverState = m_receiver.SMEngine.GetState();
        }
    }
    public SMOwner GetSender() { return m_sender; }
    public SMOwner GetReceiver() { return m_receiver; }
    public int GetMsgState() { return m_nState; }
    public int GetSenderState() { return m_nSenderState; }
    public int GetReceiverState() { return m_nReceiverState; }
    public int GetDeliveryTime() { return m_nDeliveryTime; }
    public bool IsDelivered() { return m_Delivered; }
    public void SetDelivered(bool b) { m_Delivered = b; }
    public void SetInfoAdd(object nInfo) { m_nInfoAdd = nInfo; }
    public object GetInfoAdd() { return m_nInfoAdd; }
    //Data
    protected SMOwner m_sender;
    protected SMOwner m_receiver;
    protected int m_nType;                                  //发出去的消息，需要方法有方法引用
    protected int m_nState;                                 //-1为当前状态
    protected int m_nSenderState;
    protected int m_nReceiverState;
    protected int m_nDeliveryTime;
    protected bool m_Delivered;
    protected object m_nInfoAdd;
}

public class CSMMsgRoute
{
    //单件模式使用
    private CSMMsgRoute()
    {
    }
    private static CSMMsgRoute s_msgRoute = null;
    public static CSMMsgRoute Inst()
    {
        // Created lazily on first use. Release drops the instance, so the next Inst starts with an
        // empty delayed list.
        if (null == s_msgRoute)
            s_msgRoute = new CSMMsgRoute();
        return s_msgRoute;
    }
    public static void Release()
    {
        s_msgRoute = null;
    }

    public void DeliverDelayedMessages()
    {
        //update the remain delayedMsgs
        for (int i = m_lstDelayMsg.Count - 1; i >= 0; --i)
        {
            // The loop walks backwards so RemoveAt does not shift entries not yet visited. A due
            // message is removed whether or not RouteMsg could hand it over.
            CSMMsg msg = m_lstDelayMsg[i];
            if (msg.GetDeliveryTime() <= Environment.TickCount)
            {
                RouteMsg(msg);
                m_lstDelayMsg.RemoveAt(i);
            }
        }
    }

    public void SendMsg(SMOwner snd, SMOwner rcv, int nType, int nDelay = 0, object nInfo = null, int nState = -1)
    {
        CSMMsg msg = null;
        int nTime = Environment.TickCount;
        if (0 == nDelay)
        {
            //send to the destination
            msg = new CSMMsg(snd, rcv, nType, nTime, nInfo, nState);
            RouteMsg(msg);
        }
        else
        {
            // A delayed send is dropped when an undelivered queued message already has the same
            // type and state, whatever its sender or receiver.
            for (int i = 0; i < m_lstDelayMsg.Count; i++)
            {
                if (!m_lstDelayMsg[i].IsDelivered() && m_lstDelayMsg[i].GetType() == nType && m_lstDelayMsg[i].GetMsgState() == nState)
                    return;
            }
            // For example, TickCount 10000 with nDelay 500 gives a delivery time of 10500; the
            // first DeliverDelayedMessages at or after that time routes it.
            nTime += nDelay;
            msg = new CSMMsg(snd, rcv, nType, nTime, nInfo, nState);
            m_lstDelayMsg.Add(msg);
        }
    }

    private void RouteMsg(CSMMsg msg)
    {
        SMOwner rcv = msg.GetReceiver();
        if (null != rcv)
        {
            // A message to a null receiver, or to one whose engine is missing or inactive, is
            // dropped without being marked delivered.
            if (null != rcv.SMEngine && rcv.SMEngine.IsActive())
            {
                msg.SetDelivered(true);
                rcv.SMEngine.Trigger(StateMachine.EM_SMEvent.EM_SMEvent_Message, msg);
            }
        }
    }

    private List<CSMMsg> m_lstDelayMsg = new List<CSMMsg>();
}
