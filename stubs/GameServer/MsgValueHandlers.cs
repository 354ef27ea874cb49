// MsgValue {Type, Value} carries many of the client's requests, told apart by Type (ITMsgProc.ENUM_ResultType). The
// game server stand-in (see GameServer.cs) hands each to a static void M(ServerSession, int nValue) marked
// [MsgValueHandler(type)], in the file of the job it belongs to.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class MsgValueHandlerAttribute : Attribute
{
    public int m_nType;

    public MsgValueHandlerAttribute(ITMsgProc.ENUM_ResultType emType)
    {
        m_nType = (int)emType;
    }
}

public static class MsgValueHandlers
{
    public delegate void ValueHandler(ServerSession session, int nValue);

    static Dictionary<int, ValueHandler> s_mHandler;

    [MsgHandler("MsgValue")]
    static void OnValue(ServerSession s, CTMsg msg)
    {
        if (s_mHandler == null)
        {
            Dictionary<int, ValueHandler> mHandler = new Dictionary<int, ValueHandler>();
            foreach (Type type in typeof(MsgValueHandlers).Assembly.GetTypes())
            {
                foreach (MethodInfo mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (MsgValueHandlerAttribute attr in mi.GetCustomAttributes(typeof(MsgValueHandlerAttribute), false))
                    {
                        mHandler.Add(attr.m_nType, (ValueHandler)Delegate.CreateDelegate(typeof(ValueHandler), mi));
                    }
                }
            }
            s_mHandler = mHandler;
        }
        ValueHandler handler;
        if (s_mHandler.TryGetValue(msg.GetInt("Type"), out handler))
        {
            handler(s, msg.GetInt("Value"));
        }
        else
        {
            Debug.LogWarning("[GameServer] no handler for MsgValue " + (ITMsgProc.ENUM_ResultType)msg.GetInt("Type"));
        }
    }
}
