/*
 * Element whose loading completes immediately: StartLoad fires its callback right away and
 * GetProgress always reports 1. Generate returns a new copy of m_Base's object and records the
 * hash of its name. Free drops the object reference and marks the element invalid without calling
 * the loader.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementLocalResource : Element
{
    public FileInfo BaseName;

    XTGameObject m_Base;

    [System.NonSerialized]
    public OnComplate m_pdg;
    [System.NonSerialized]
    protected bool m_Validity = true;

   public static void DestroyObj(Object obj)
    {
        
    }

    public override float GetProgress()
    {
        return 1.0f;
    }

    public override void Free()
    {
        if (!Validity())
        {
            return;
        }
        if (m_Base != null)
            m_Base.m_PerfabObj = null;
        m_Base = null;
        m_Validity = false;
    }

    public void OnXTLoad(XTGameObject _obj)
    {
        m_pdg();
        m_pdg = null;
    }

    public override bool StartLoad(OnComplate load)
    {
        // The callback passes through m_pdg so that OnXTLoad invokes and then clears it, the same
        // path the asynchronous elements use.
        m_pdg += load;
        OnXTLoad(null);
        return true;
    }

    GameObject PreGenerate()
    {
        return null;
    }

    public override Object GetObjFromMem()
    {
        return null;
    }

    public override Object Generate(ref List<int> lResList)
    {
        lResList.Add(m_Base.strResName.GetHashCode());
        return Instantiate(m_Base.m_PerfabObj);
    }

    public override void ChgLevel()
    {
        Free();
    }

    public override bool Validity()
    {
        return m_Validity;
    }
}
