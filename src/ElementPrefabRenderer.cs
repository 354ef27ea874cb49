/*
 * Loads a prefab from an asset bundle together with the materials and meshes listed in
 * gameMaterial and gameMesh, each as its own asynchronous load with OnXTLoad as the completion
 * callback. The callbacks queued in m_pdg fire only when the prefab and every dependency are done.
 * Generate copies the prefab, then for each Renderer and MeshFilter finds a holder by the node's
 * hierarchy name and replaces its materials or mesh, counting a reference per assignment. Free
 * releases or cancels all loads, clears both lists and marks the element invalid.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementPrefabRenderer : Element
{
    public FileInfo BaseName;
    public List<GameObjectHolder> gameMesh;
    public List<GameObjectHolder> gameMaterial;

    XTGameObject m_Base;
    GameObject m_Obj;

    [System.NonSerialized]
    public OnComplate m_pdg;
    [System.NonSerialized]
    protected bool m_Validity = true;

    public static void DestroyObj(Object obj)
    {
        Destroy(obj);
    }

    public override float GetProgress()
    {
        if (m_Base != null)
        {
            int nCount = 1;
            float fProgress = XTResouceLoad.Inst.GetProgress(m_Base.strResName);
            foreach (GameObjectHolder a in gameMaterial)
            {
                foreach (XTGameObject b in a.ObjContent)
                {
                    fProgress += XTResouceLoad.Inst.GetProgress(b.strResName);
                    ++nCount;
                }
            }
            foreach (GameObjectHolder a in gameMesh)
            {
                foreach (XTGameObject b in a.ObjContent)
                {
                    fProgress += XTResouceLoad.Inst.GetProgress(b.strResName);
                    ++nCount;
                }
            }
            return fProgress / nCount;
        }
        return 0;
    }

    public override void Free()
    {
        // Returns at once if the element was already freed or its load never started.
        if (!Validity() || null == m_Base)
        {
            return;
        }
        m_Base.m_PerfabObj = null;
        if (m_Base.isDone)
        {
            XTResouceLoad.Inst.DestroyTObj(m_Base.strResName.GetHashCode());
        }
        else
        {
            XTResouceLoad.Inst.CancelTask(m_Base);
        }
        m_Base = null;
        m_Obj = null;
        // Dependencies are released when finished and cancelled otherwise, materials before
        // meshes.
        foreach (GameObjectHolder a in gameMaterial)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (b.isDone)
                {
                    XTResouceLoad.Inst.DestroyTObj(b.strResName.GetHashCode());
                }
                else
                {
                    XTResouceLoad.Inst.CancelTask(b);
                }
            }
        }
        foreach (GameObjectHolder a in gameMesh)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (b.isDone)
                {
                    XTResouceLoad.Inst.DestroyTObj(b.strResName.GetHashCode());
                }
                else
                {
                    XTResouceLoad.Inst.CancelTask(b);
                }
            }
        }
        // Once cleared, GetProgress, OnXTLoad and StartLoad find no dependencies on this object.
        gameMesh.Clear();
        gameMaterial.Clear();
        m_Validity = false;
    }

    public void OnXTLoad(XTGameObject _obj)
    {
        // Returns early until the prefab and every material and mesh are done, so the queued
        // callbacks run once, after the last completion.
        if (!m_Base.isDone)
        {
            return;
        }
        foreach (GameObjectHolder a in gameMaterial)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return;
                }
            }
        }
        foreach (GameObjectHolder a in gameMesh)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return;
                }
            }
        }
        // m_pdg may be null here, for example after an earlier call has already run and cleared
        // it, so it is checked before being invoked.
        if (null != m_pdg)
        {
            m_pdg();
        }
        m_pdg = null;
    }

    public override bool StartLoad(OnComplate load)
    {
        m_pdg += load;
        // Loads are issued only while m_Base is still null; later calls just queue their callback
        // and check completion again.
        if (m_Base == null)
        {
            m_Base = XTResouceLoad.Inst.LoadAsync(BaseName.strFilePathName + ".assetbundle", BaseName.strFileName, typeof(GameObject), OnXTLoad);
            foreach (GameObjectHolder a in gameMaterial)
            {
                // ObjContent has no initializer, so it is created here before load handles are
                // appended in strContent order.
                if (null == a.ObjContent)
                {
                    a.ObjContent = new List<XTGameObject>();
                }
                foreach (FileInfo b in a.strContent)
                {
                    XTGameObject newXt = XTResouceLoad.Inst.LoadAsync(b.strFilePathName + ".assetbundle", b.strFileName, typeof(Material), OnXTLoad);
                    a.ObjContent.Add(newXt);
                }
            }
            foreach (GameObjectHolder a in gameMesh)
            {
                if (null == a.ObjContent)
                {
                    a.ObjContent = new List<XTGameObject>();
                }
                foreach (FileInfo b in a.strContent)
                {
                    // Meshes are requested as the Mesh type, and materials above as Material.
                    XTGameObject newXt = XTResouceLoad.Inst.LoadAsync(b.strFilePathName + ".assetbundle", b.strFileName, typeof(Mesh), OnXTLoad);
                    a.ObjContent.Add(newXt);
                }
            }
        }
        // Returns false and leaves the callback queued for OnXTLoad while anything is pending;
        // once all is done, it removes the callback, calls it directly and returns true.
        if (!m_Base.isDone)
        {
            return false;
        }
        foreach (GameObjectHolder a in gameMaterial)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return false;
                }
            }
        }
        foreach (GameObjectHolder a in gameMesh)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return false;
                }
            }
        }
        if (null == m_Obj)
        {
            m_Obj = PreGenerate();
        }
        m_pdg -= load;
        load();
        return true;
    }

    GameObjectHolder GetMaterialHolder(string name, string strObjType)
    {
        // Compares the name ignoring case, with "(Clone)" appended, and requires the exact
        // renderer type name as given by Type.ToString, e.g. "UnityEngine.MeshRenderer".
        foreach (GameObjectHolder a in gameMaterial)
        {
            if (string.Compare(a.strObjName + "(Clone)", name, true) == 0 && a.strObjType == strObjType)
            {
                return a;
            }
        }
        return null;
    }

    GameObjectHolder GetMeshHolder(string name)
    {
        // Meshes are matched by name only, with no type check.
        foreach (GameObjectHolder a in gameMesh)
        {
            if (string.Compare(a.strObjName + "(Clone)", name, true) == 0)
            {
                return a;
            }
        }
        return null;
    }

    GameObject PreGenerate()
    {
        return null;
    }

    static string GetPerfabOnlyName(GameObject obj)
    {
        string strRet = string.Empty;
        if (null == obj.transform || null == obj.transform.parent || null == obj.transform.parent.gameObject)
        {
            strRet = obj.name;
        }
        else
        {
            strRet = obj.name + "\\" + GetPerfabOnlyName(obj.transform.parent.gameObject);
        }
        return strRet;
    }

    public override Object GetObjFromMem()
    {
        return m_Base.m_PerfabObj;
    }

    public override Object Generate(ref List<int> lResList)
    {
        // Guards against a missing handle and a missing loaded object, logging this asset's name
        // and returning null.
        if (null == m_Base || null == m_Base.m_PerfabObj)
        {
            Debug.LogWarning("ElementPrefabRenderer Generate this.name = " + this.name);
            return null;
        }
        GameObject retObj = (GameObject)Instantiate(m_Base.m_PerfabObj);
        // Called without includeInactive, so renderers on inactive children are not rebound.
        Renderer[] pRenderArr = retObj.GetComponentsInChildren<Renderer>();
        foreach(Renderer render in pRenderArr)
        {
            string strPerfabOnlyName = GetPerfabOnlyName(render.gameObject);
            GameObjectHolder pHolder = GetMaterialHolder(strPerfabOnlyName, render.GetType().ToString());
            if (null == pHolder)
            {
                continue;
            }
            // All of a holder's materials are gathered in ObjContent order and set together as the
            // renderer's material array, so two handles give two material slots.
            List<Material> materialArray = new List<Material>();
            foreach (XTGameObject x in pHolder.ObjContent)
            {
                materialArray.Add((Material)x.m_PerfabObj);
                XTResouceLoad.Inst.AddRefTObj(x.strResName.GetHashCode());
                lResList.Add(x.strResName.GetHashCode());
            }
            render.materials = materialArray.ToArray();
        }
        MeshFilter[] filterArr = retObj.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter filter in filterArr)
        {
            string strPerfabOnlyName = GetPerfabOnlyName(filter.gameObject);
            GameObjectHolder pHolder = GetMeshHolder(strPerfabOnlyName);
            if (null == pHolder)
            {
                continue;
            }
            // With several mesh handles, each is assigned in turn and the last one stays, though
            // every handle is counted in lResList.
            foreach (XTGameObject x in pHolder.ObjContent)
            {
                Mesh meh = (Mesh)x.m_PerfabObj;
                filter.mesh = meh;
                XTResouceLoad.Inst.AddRefTObj(x.strResName.GetHashCode());
                lResList.Add(x.strResName.GetHashCode());
            }
        }
        return retObj;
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
