/*
 * Element for a UI prefab whose atlases, fonts and materials load from separate asset bundles.
 * StartLoad queues the prefab and every listed dependency with OnXTLoad as their shared completion
 * callback. The callbacks held in m_pdg run only once the prefab and all dependencies are done,
 * whichever finishes last. Generate copies the prefab and hands each UISprite, UILabel and
 * UITexture the loaded atlas, font or material whose holder matches the widget's hierarchy name
 * and type, adding a reference each time. Free releases or cancels every load and empties the
 * holder lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementPrefabNGUI : Element
{
    public FileInfo BaseName;
    /// <summary>
    /// A holder's strObjName is compared with the backslash-joined name from GetPerfabOnlyName,
    /// with "(Clone)" appended to it, because Unity adds that suffix to the root of an instantiated
    /// copy.
    /// </summary>
    public List<GameObjectHolder> gameUIAtlase;
    public List<GameObjectHolder> gameUIFont;
    public List<GameObjectHolder> gameMaterial;

    XTGameObject m_Base;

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
            foreach (GameObjectHolder a in gameUIAtlase)
            {
                foreach (XTGameObject b in a.ObjContent)
                {
                    fProgress += XTResouceLoad.Inst.GetProgress(b.strResName);
                    ++nCount;
                }
            }
            foreach (GameObjectHolder a in gameUIFont)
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
        if (!Validity() || m_Base == null)
        {
            return;
        }
        m_Base.m_PerfabObj = null;
        // Finished loads are released by the hash of their resource name, and unfinished ones are
        // cancelled instead.
        if (m_Base.isDone)
        {
            XTResouceLoad.Inst.DestroyTObj(m_Base.strResName.GetHashCode());
        }
        else
        {
            XTResouceLoad.Inst.CancelTask(m_Base);
        }
        m_Base = null;
        // Dependencies follow the same release-or-cancel rule, in the order materials, fonts,
        // atlases.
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
        foreach (GameObjectHolder a in gameUIFont)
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
        foreach (GameObjectHolder a in gameUIAtlase)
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
        gameUIAtlase.Clear();
        gameUIFont.Clear();
        gameMaterial.Clear();
        // With the element invalid, any later Free returns at once.
        m_Validity = false;
    }

    public void OnXTLoad(XTGameObject _obj)
    {
        // The loader calls this as each handle completes. It returns early while the prefab or any
        // atlas, font or material is still pending, so the queued callbacks run only when the last
        // one finishes. The argument is not used; state is read from the handles.
        if (!m_Base.isDone)
        {
            return;
        }
        foreach(GameObjectHolder a in gameUIAtlase)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return;
                }
            }
        }
        foreach(GameObjectHolder a in gameUIFont)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return;
                }
            }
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
        // m_pdg is cleared after the call so the same callbacks are not fired again.
        m_pdg();
        m_pdg = null;
    }

    public override bool StartLoad(OnComplate load)
    {
        m_pdg += load;
        // m_Base doubles as the started flag: loads are issued only on the first call, and later
        // calls only add their callback and check again.
        if (m_Base == null)
        {
            m_Base = XTResouceLoad.Inst.LoadAsync(BaseName.strFilePathName + ".assetbundle", BaseName.strFileName, typeof(GameObject), OnXTLoad);
            foreach (GameObjectHolder a in gameUIAtlase)
            {
                // ObjContent has no initializer, unlike strContent, so it is created here before
                // handles are appended.
                if (null == a.ObjContent)
                {
                    a.ObjContent = new List<XTGameObject>();
                }
                foreach (FileInfo b in a.strContent)
                {
                    // One handle per FileInfo, in strContent order, each requesting its asset as a
                    // UIAtlas with OnXTLoad as the callback.
                    XTGameObject newXt = XTResouceLoad.Inst.LoadAsync(b.strFilePathName + ".assetbundle", b.strFileName, typeof(UIAtlas), OnXTLoad);
                    a.ObjContent.Add(newXt);
                }
            }
            foreach (GameObjectHolder a in gameUIFont)
            {
                if (null == a.ObjContent)
                {
                    a.ObjContent = new List<XTGameObject>();
                }
                foreach (FileInfo b in a.strContent)
                {
                    XTGameObject newXt = XTResouceLoad.Inst.LoadAsync(b.strFilePathName + ".assetbundle", b.strFileName, typeof(UIFont), OnXTLoad);
                    a.ObjContent.Add(newXt);
                }
            }
            foreach (GameObjectHolder a in gameMaterial)
            {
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
        }
        // When everything is already done, the callback is taken out of m_pdg and called directly,
        // and true is returned. Otherwise it stays queued for OnXTLoad and false is returned.
        if (!m_Base.isDone)
        {
            return false;
        }
        foreach (GameObjectHolder a in gameUIAtlase)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return false;
                }
            }
        }
        foreach (GameObjectHolder a in gameUIFont)
        {
            foreach (XTGameObject b in a.ObjContent)
            {
                if (!b.isDone)
                {
                    return false;
                }
            }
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
        m_pdg -= load;
        load();
        return true;
    }

    GameObjectHolder GetUISpriteHolder(string name, string strObjType)
    {
        // The name is compared ignoring case and the type name must match exactly. The first match
        // wins and null means no holder. GetUILabelHolder and GetUITextureHolder apply the same
        // rule to fonts and materials.
        foreach(GameObjectHolder a in gameUIAtlase)
        {
            if (string.Compare(a.strObjName + "(Clone)", name, true) == 0 && a.strObjType == strObjType)
            {
                return a;
            }
        }
        return null;
    }

    GameObjectHolder GetUILabelHolder(string name, string strObjType)
    {
        foreach (GameObjectHolder a in gameUIFont)
        {
            if (string.Compare(a.strObjName + "(Clone)", name, true) == 0 && a.strObjType == strObjType)
            {
                return a;
            }
        }
        return null;
    }

    GameObjectHolder GetUITextureHolder(string name, string strObjType)
    {
        foreach(GameObjectHolder a in gameMaterial)
        {
            if (string.Compare(a.strObjName + "(Clone)", name, true) == 0 && a.strObjType == strObjType)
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
        // Builds a name from the node up to the root, node first, joined by backslashes. Example:
        // Label under Panel under the root Window(Clone) gives "Label\Panel\Window(Clone)". The
        // recursion stops at the object that has no parent.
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
        // Returns the loaded prefab itself, not a copy.
        return m_Base.m_PerfabObj;
    }

    public override Object Generate(ref List<int> lResList)
    {
        // A missing loaded prefab logs a warning with this asset's name and yields null.
        if (null == m_Base.m_PerfabObj)
        {
            Debug.LogWarning("ElementPrefabNGUI Generate this.name = " + this.name);
            return null;
        }
        // Works on a fresh copy, so the rebinding below changes only the instance and not the
        // loaded prefab.
        GameObject retObj = (GameObject)Instantiate(m_Base.m_PerfabObj);
        // Passing true includes inactive children, so hidden widgets are rebound as well.
        UISprite[] pSpriteArr = retObj.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sprite in pSpriteArr)
        {
            string strPerfabOnlyName = GetPerfabOnlyName(sprite.gameObject);
            GameObjectHolder pHolder = GetUISpriteHolder(strPerfabOnlyName, sprite.GetType().ToString());
            if (null == pHolder)
            {
                continue;
            }
            // When a holder has several handles, each is assigned in turn and the last one stays
            // on the widget, but every handle still gets a reference and an entry in lResList.
            foreach (XTGameObject x in pHolder.ObjContent)
            {
                UIAtlas atlas = (UIAtlas)x.m_PerfabObj;
                sprite.atlas = atlas;
                XTResouceLoad.Inst.AddRefTObj(x.strResName.GetHashCode());
                lResList.Add(x.strResName.GetHashCode());
            }
        }
        UILabel[] pLabelArr = retObj.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in pLabelArr)
        {
            string strPerfabOnlyName = GetPerfabOnlyName(label.gameObject);
            GameObjectHolder pHolder = GetUILabelHolder(strPerfabOnlyName, label.GetType().ToString());
            if (null == pHolder)
            {
                continue;
            }
            foreach (XTGameObject x in pHolder.ObjContent)
            {
                UIFont font = (UIFont)x.m_PerfabObj;
                label.font = font;
                XTResouceLoad.Inst.AddRefTObj(x.strResName.GetHashCode());
                lResList.Add(x.strResName.GetHashCode());
            }
        }
        UITexture[] pTextureArr = retObj.GetComponentsInChildren<UITexture>(true);
        foreach (UITexture texture in pTextureArr)
        {
            string strPerfabOnlyName = GetPerfabOnlyName(texture.gameObject);
            GameObjectHolder pHolder = GetUITextureHolder(strPerfabOnlyName, texture.GetType().ToString());
            if (null == pHolder)
            {
                continue;
            }
            foreach (XTGameObject x in pHolder.ObjContent)
            {
                Material mat = (Material)x.m_PerfabObj;
                texture.material = mat;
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
