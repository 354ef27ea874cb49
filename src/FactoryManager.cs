/*
 * Keeps one lazily created instance that routes resource loads to one of two Factory objects,
 * keyed by FactoryType and created in the constructor. LoadAsync forwards to the chosen factory
 * and returns a PartInfo only for the local-resource one, while Load always uses the
 * local-resource factory. LoadPictrue loads a texture or prefab synchronously with Resources.Load
 * and reports it through the callback, together with a PictrueBaseData keyed by a hash of its
 * path. ReverseEngineering reads a text blueprint whose first line names a PaceageType and passes
 * BaseObj blueprints to FactoryBaseObj.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FactoryManager
{
    public enum FactoryType
    {
        Type_FactoryBaseObj,
        Type_FactoryLocalRes,
    };

    public class PictrueBaseData
    {
        public int key;
        public string name;
        public CTBLInfo.PictureType Type;
        public int nAddi;
    }

    // 是外部接口，内部加载请用factoty去加载  非外部接口调用，可能会导致资源冗余
    public PartInfo LoadAsync(string path, string name, FactoryType loadType, Factory.BaseCallBack callBack, object data = null, System.Type type = null)
    {
        // info is still null here, so the branch always runs. For non-local types the factory's
        // return value is not kept and callers get null, which leaves the callback as the only
        // result.
        PartInfo info = null;

        if (info == null)
        {
            if (loadType != FactoryType.Type_FactoryLocalRes)
            {
                m_factor[loadType].Load(path, name, type, callBack, data);
            }
            else
            {
                // A null type defaults to UnityEngine.Object.
                info = m_factor[FactoryType.Type_FactoryLocalRes].Load(path, name, type == null ? typeof(UnityEngine.Object) : type, callBack, data);
            }
        }

        return info;
    }

    public void LoadPictrue(CTBLInfo.PictureInfo info, FactoryType loadType, Factory.BaseCallBack callBack = null, PictrueBaseData data = null)
    {
        if (info == null) { return; }

        string _path;
        string _name;

        System.Type _type = null;

        if (info.Type == CTBLInfo.PictureType.Texture)
        {
            _path = info.Path;
            _name = info.Name;
            _type = typeof(Texture2D);
        }
        else
        {
            // Prefab pictures split info.Path into a directory and a file name. Textures use
            // info.Path and info.Name as given.
            _path = XTAppPath.GetDirectoryName(info.Path);
            _name = XTAppPath.GetFileName(info.Path);
            _type = typeof(GameObject);
        }

        if (data == null)
        {
            data = new PictrueBaseData();
        }

        data.name = info.Name;
        // The key is the string hash of path and name joined by '/'. For example, path "UI/Icon"
        // with name "a" hashes "UI/Icon/a".
        data.key = (_path + "/" + _name).GetHashCode();
        data.Type = info.Type;

        // The asset is loaded synchronously from info.Path, whichever branch ran above. A miss
        // leaves partInfo null, and the callback then receives a null asset.
        UnityEngine.Object _data = Resources.Load(info.Path, _type);
        PartInfo partInfo = null;
        if (_data == null)
        {
        }
        else
        {
            partInfo = new PartInfo();
            partInfo.data = _data;
            partInfo.type = _type;
            partInfo.PackageName = info.Path;
            partInfo.Name = info.Name;
            partInfo.InstanceID = _data.GetInstanceID();
        }
        if (callBack != null)
        {
            // The callback runs within this call, on failure too, and always receives the filled
            // data object.
            callBack(partInfo != null ? partInfo.data : null, data);
        }
    }

    /// 是外部接口，内部加载请用factoty去加载  非外部接口调用，可能会导致资源冗余
    public PartInfo Load(string path, string name, FactoryType loadType, Factory.BaseCallBack callBack = null, object data = null, System.Type type = null)
    {
        // loadType is not consulted; every call goes to the local-resource factory.
        return m_factor[FactoryType.Type_FactoryLocalRes].Load(path, name, type == null ? typeof(UnityEngine.Object) : type, callBack, data);
    }

    /// <summary>
    /// singleton
    /// </summary>
    private static FactoryManager m_Instance = null;
    public static FactoryManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new FactoryManager();
            }

            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    private FactoryManager()
    {
        m_factor.Add(FactoryType.Type_FactoryBaseObj, new FactoryBaseObj());
        m_factor.Add(FactoryType.Type_FactoryLocalRes, new FactoryLocalRes());
    }
    private Dictionary<FactoryType, Factory> m_factor = new Dictionary<FactoryType, Factory>();

    public void DestroyObject(ref PartInfo obj)
    {
        PartsWarehouse.Instance.DestroyPart(ref obj);
    }

    // 未检测入库是否存在
    public void DestroyObject(ref UnityEngine.Object obj)
    {
    }

    public static void ReverseEngineering(string blueprint, ref Dictionary<int, PartsWarehouse.UseInfo> partsList)
    {
        // Splitting on both CR and LF with RemoveEmptyEntries drops the blank entries that CRLF
        // endings would create. Enum.Parse throws ArgumentException when the first line is not a
        // PaceageType name, and an empty blueprint fails at text[0].
        string[] text = blueprint.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        PaceageType type = (PaceageType)Enum.Parse(typeof(PaceageType), text[0]);
        switch (type)
        {
            case PaceageType.BaseObj:
                {
                    FactoryBaseObj.ReverseEngineering(text, ref partsList);
                }
                break;

            default:
                Debug.LogError("Data type does not exist !!!!");
                break;
        }
    }
}
