/*
 * Represents one [name] section. _Parse accepts a trimmed line in brackets and takes its name, and
 * AddExp, GetExp and GetExpSize keep and look up its expressions in file order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class IniSessionComponent : IniComponent
{
    private string m_strSessnName;
    private List<IniExpComponent> m_vtExp = new List<IniExpComponent>();

    public IniSessionComponent()
    {

    }

    public bool AddExp(IniExpComponent exp, bool bMulti)
    {
        // When bMulti is set, an expression already in the list is refused; List.Contains decides
        // this using IniExpComponent.Equals.
        if (bMulti && m_vtExp.Contains(exp))
        {
            return false;
        }

        m_vtExp.Add(exp);

        return true;
    }

    public IniExpComponent GetExp(int idx)
    {
        if (idx < 0 || idx >= m_vtExp.Count)
        {
            return null;
        }

        return m_vtExp[idx];
    }

    public IniExpComponent GetExp(string key)
    {

        // Returns the first expression with the key; later duplicates are reached only by index.
        foreach (IniExpComponent iec in m_vtExp)
        {
            if (iec.GetKey() == key)
            {
                return iec;
            }
        }

        return null;
    }

    public int GetExpSize()
    {
        return m_vtExp.Count;

    }
    public string GetName()
    {
        return m_strSessnName;
    }

    protected override bool _Parse(ref string exp)
    {
        if (exp.Length == 0)
        {
            return false;
        }

        if (!exp.StartsWith(_INISESSIONLEFT) || !exp.EndsWith(_INISESSIONRIGHT))
        {
            return false;
        }
        //[ZLib.EchoTimer]
        //[CBinMisc]
        int iLeft = exp.IndexOf(_INISESSIONLEFT);
        int iRight = exp.IndexOf(_INISESSIONRIGHT);
        if (iLeft < 0 || iRight < 0)
        {
            return false;
        }
        iLeft += 1;
        // The name runs from after the first '[' to the first ']', so for "[CBinMisc]" it starts
        // at 1 with length 8 and gives "CBinMisc".
        int iCopyed = iRight - iLeft;
        m_strSessnName = exp.Substring(iLeft, iCopyed);

        return true;
    }

}
