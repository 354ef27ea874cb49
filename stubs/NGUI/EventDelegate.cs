// Stands in for NGUI's EventDelegate: a callback kept in the lists of tweens, sliders and toggles.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public bool oneShot;
    Callback m_callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    // Binds by name to a method without parameters, public or not.
    public void Set(MonoBehaviour target, string methodName)
    {
        MethodInfo mi = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        m_callback = mi == null ? null : (Callback)Delegate.CreateDelegate(typeof(Callback), target, mi);
    }

    public void Execute()
    {
        if (m_callback != null)
        {
            m_callback();
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    // Walks a copy, so callbacks may change the list; one-shot entries leave it before they run.
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
        {
            if (del.oneShot)
            {
                list.Remove(del);
            }
            del.Execute();
        }
    }
}
