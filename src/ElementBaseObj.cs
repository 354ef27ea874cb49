/*
 * Element backed by a single asset loaded from the bundle at BaseName's path plus ".assetbundle".
 * StartLoad issues the load once and either calls the callback at once, if the asset is already
 * done, or queues it in m_pdg for OnXTLoad to fire on completion. Generate hands out the loaded
 * object itself after adding a reference for it. Free releases or cancels the load and marks the
 * element invalid, so later Free calls do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementBaseObj : Element
{
    public FileInfo BaseName;

    XTGameObject m_Base;

    [System.NonSerialized]
    public OnComplate m_pdg;
    [System.NonSerialized]
    protected bool m_Validity = true;

    public static void DestroyObj(Object obj)
    {
        if (obj.GetType() == typeof(GameObject))
        {
            Destroy(obj);
        }
        else
        {
            obj = null;
        }
    }

    public override float GetProgress()
    {
        if (m_Base != null)
        {
            return XTResouceLoad.Inst.GetProgress(m_Base.strResName);
        }
        return 0;
    }

    public override void Free()
    {
        if (!Validity() || m_Base == null)
        {
            return;
        }
        m_Base.m_PerfabObj = null;
        if (m_Base.isDone)
        {
            // A finished load is released by the hash of its resource name, the same key Generate
            // records; an unfinished one is cancelled instead.
            XTResouceLoad.Inst.DestroyTObj(m_Base.strResName.GetHashCode());
        }
        else
        {
            XTResouceLoad.Inst.CancelTask(m_Base);
        }
        m_Base = null;
        m_Validity = false;
    }

    public void OnXTLoad(XTGameObject _obj)
    {
        if (!m_Base.isDone)
        {
            return;
        }
        m_pdg();
        m_pdg = null;
    }

    public override bool StartLoad(OnComplate load)
    {
        // Adding the callback before the isDone check, and removing it on the done path, means it
        // is called either directly here or later by OnXTLoad, not both.
        m_pdg += load;
        if (m_Base == null)
        {
            m_Base = XTResouceLoad.Inst.LoadAsync(BaseName.strFilePathName + ".assetbundle", BaseName.strFileName, typeof(Object), OnXTLoad);
        }
        if (!m_Base.isDone)
        {
            return false;
        }
        m_pdg -= load;
        load();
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
        // Each call adds one reference and appends the matching hash key, so lResList gets one
        // entry per added reference.
        XTResouceLoad.Inst.AddRefTObj(m_Base.strResName.GetHashCode());
        lResList.Add(m_Base.strResName.GetHashCode());
        return m_Base.m_PerfabObj;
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
