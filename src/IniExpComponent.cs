/*
 * Parses one key = value line into a key and a list of space-separated values, and returns value
 * ranges only to callers asking for the matching key.
 */
using System;
using UnityEngine;


public class IniExpComponent : IniComponent
{
    private IniKeyComponent m_Key = new IniKeyComponent();
    private IniValueComponent m_Value = new IniValueComponent(' ');

    public IniExpComponent()
    {
    }

    public int GetValueSize()
    {
        return m_Value.GetValueSize();
    }

    //upper == -1 for end of the val
    public string GetValue(string key, int lower, int upper)
    {
        // A different key yields an empty string, which IniLoader.GetString treats as not found.
        if (m_Key.GetKey() != key)
        {
            return System.String.Empty;
        }

        return m_Value.GetValue(lower, upper);
    }
    public string GetKey()
    {
        return m_Key.GetKey();
    }

    public override bool Equals(object obj)
    {
        if (!base.Equals(obj))
        {
            return false;
        }

        if (!(obj is IniExpComponent))
        {
            return false;
        }

        IniExpComponent ie = (IniExpComponent)obj;

        return (m_Key.GetKey() == ie.GetKey());
    }

    public override int GetHashCode()
    {
        return m_Key.GetKey().GetHashCode();
    }

    protected override bool _Parse(ref string exp)
    {
        if (exp.Length == 0)
        {
            return false;
        }

        char[] sep = { '=' };
        // Exactly two non-empty parts are required, so "a=b=c", "a=" and "=b" are all rejected.
        string[] strSection = exp.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
        if (strSection.Length != 2)
        {
            Debug.Log("strSection.Length != 2");
            return false;
        }

        Clear();

        if (!m_Key.Parse(ref strSection[0], true))
        {
            return false;
        }

        if (!m_Value.Parse(ref strSection[1], true))
        {
            return false;
        }


        return true;
    }

    public override void Clear()
    {
        m_Key.Clear();
        m_Value.Clear();
    }
}
