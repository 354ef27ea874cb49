/*
 * Caches Unity objects from loaded asset bundles and from individually stored resources, hands out
 * parts and counts their use. Bundles are registered through Storage with a blueprint string that
 * FactoryManager parses into per-name UseInfo entries, and StorageObj later attaches the loaded
 * object to an entry. Produce returns a PartInfo holding either a fresh clone or the shared
 * object, depending on NeedInstance, recording instance ids and raising UseCount. DestroyObject
 * and the Checkup methods undo this. Packages and entries are keyed by the string hash of their
 * path and name, so the string and int overloads must be given the same strings.
 */
using System;
using System.Collections.Generic;

//打包后的文件存储的位置为：  StreamingAssets/bundle/1.x/文件
//资源要移动至Assets/Without_Com/resource/GUI/bundle/一级索引/文件中，因为assetbundle只能包含这些文件夹中的文件

//打包后的AssetBundle中的包信息
public class PartsWarehouse
{
    //有关使用的部件信息
    public class UseInfo {
        public Type Type;                   //保存的对象的类型
        public UnityEngine.Object data;     //保存的对象
        public int UseCount;                //有多少个实例
        public List<int> InstanceIDs;       //记录包中所有的实例ID
    }

    //打包时没有按照引擎的方式进行素材的打包 Ifyou dont understand what I mean。
    //the biggest advantage of this method is that you can manage the creation and
    //destruction of objects at any time,and you are not at the mercy of the engine
    public class PartsPackage
    {                           
        //内存包内部使用一个特殊的属性（blueprint）来保存数据和文件、以及资源之间的调用关系
        public string pageageName;      //包的名称
        public UnityEngine.AssetBundle assetPackage;          //内存中保存的一个包
        public string blueprint;        //用来保存这个AssetBundle中的内容和引用关系。(ResourceList)。
        /// <summary>
        /// Keyed by the hash of a part name and filled from the blueprint by
        /// FactoryManager.ReverseEngineering when the package is stored.
        /// </summary>
        public Dictionary<int, UseInfo> useManager;
    }

    /// <summary>
    /// Keyed by the package name's GetHashCode, the same key that InquirePackage, Produce and
    /// Checkup compute from a name.
    /// </summary>
    Dictionary<int, PartsPackage> m_MemoryManager = new Dictionary<int, PartsPackage>();     //用来保存当前内存中的package

    //每次请求的资源都会被保存到此位置，内存将按照需要同时加载多个NIP包   这个类似于unity的2017.2中的streamingload（streamingload不用再加载完成后释放资源）
    Dictionary<int, UseInfo> m_localResource = new Dictionary<int, UseInfo>();//用来保存非NipPackage打包的资源   Without_DLC/Resources/UI/Texture

    //========= construct function =================    
    #region 单例
    private PartsWarehouse() { }
    static PartsWarehouse m_Instance = null;
    /// <summary>
    /// Lazily created on first access; Destroy clears it so the next access starts with empty
    /// caches.
    /// </summary>
    public static PartsWarehouse Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PartsWarehouse();
            }
            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }

    #endregion

    //寻找是否有包已经加载到内存
    public bool InquirePackage(string name)
    {
        return InquirePackage(name.GetHashCode());
    }
    public bool InquirePackage(int key)
    {
        return m_MemoryManager.ContainsKey(key);
    }
    public bool InquireParts(int key, string name)
    {
        return InquireParts(key, name.GetHashCode());
    }
    /// <summary>
    /// True only when the package is loaded, the name is in its blueprint and StorageObj has
    /// attached an object to that entry.
    /// </summary>
    public bool InquireParts(int key, int nameKey)//寻找某个包裹中的单个零件，输入两项值1.包名就是包所在的目录包括名称，2.包体：需要的零件的名称
    {
        PartsPackage package = null;
        if (m_MemoryManager.TryGetValue(key, out package) && package.useManager.ContainsKey(nameKey))
        {
            return package.useManager[nameKey].data != null;
        }
        return false;
    }

    //有些对象不需要实例化，比如可以进行复用的贴图之类的类型，但是没有实例化的部件在引擎代码不同步升级时会出问题，所以应当经过实例化在使用
    //反过来也是一样的一个部件如果返回的是其他的类型，目前只有两种2D图片才返回引用，当此2D图片是SpriteAtlas类型时，返回的也是引用，而当此图片是Sprite类型时，返回的和NGUI一样
    //如果NGUI正式发布支持SpriteAtlas类型，则方法应当重写

    public bool NeedInstance(Type type)//是否需要实例化
    {
        // Texture2D, Sprite, UIAtlas and TextAsset are shared by reference; every other type is
        // cloned with Instantiate on each Produce.
        if (type == typeof(UnityEngine.Texture2D)
            || type == typeof(UnityEngine.Sprite)
            || type == typeof(UIAtlas)
            || type == typeof(UnityEngine.TextAsset))
        {
            return false;
        }
        return true;
    }

    public bool WithInstanceID(Type type)//是否被实例化过
    {
        // Differs from NeedInstance only for UIAtlas, which is shared yet tracked by its object
        // instance id.
        if (type == typeof(UnityEngine.Texture2D)
            || type == typeof(UnityEngine.Sprite)
            || type == typeof(UnityEngine.TextAsset))
        {
            return false;
        }
        return true;
    }

    public string GetPackageName(int key)
    {
        // Dictionary indexer access: an unloaded key throws KeyNotFoundException instead of
        // returning null, here and in GetAssetBundlePackage.
        return m_MemoryManager[key].pageageName;
    }
    public UnityEngine.AssetBundle GetAssetBundlePackage(int key)
    {
        return m_MemoryManager[key].assetPackage;
    }
    //取得某个包内的某个NIP对象
    public PartInfo Produce(string path, string name)//这块是整个过程的核心部分，通过对名称索引的方式取得包中保存的数据，返回拆分的零件
    {
        PartInfo part = null;
        // Returns null after logging when the path is not a loaded package or the name is not in
        // its blueprint.
        int pathKey = path.GetHashCode();
        if ( InquirePackage(pathKey) )
        {
            int nameKey = name.GetHashCode();
            if ( m_MemoryManager[pathKey].useManager.ContainsKey(nameKey) )
            {
                // UseCount rises on every successful call, cloned or shared, so each produced part
                // needs a matching DestroyObject.
                ++m_MemoryManager[pathKey].useManager[nameKey].UseCount;
                part = new PartInfo();
                part.LoadResource = false;
                part.PackageName = path;
                part.Name = name;
                part.type = m_MemoryManager[pathKey].useManager[nameKey].Type;


                if ( NeedInstance(part.type) )//需要实例化
                {
                    part.data = UnityEngine.Object.Instantiate( m_MemoryManager[pathKey].useManager[nameKey].data );
                    // Each clone's instance id is recorded so DestroyObject can find and destroy
                    // exactly that clone.
                    m_MemoryManager[pathKey].useManager[nameKey].InstanceIDs.Add( part.data.GetInstanceID() );
                }
                else
                {
                    // A shared object's id is recorded only once, and only for UIAtlas, the one
                    // shared type with WithInstanceID true, so repeated calls keep a single id in
                    // the list.
                    if ( WithInstanceID(part.type) && m_MemoryManager[pathKey].useManager[nameKey].InstanceIDs.Count == 0)
                    {
                        m_MemoryManager[pathKey].useManager[nameKey].InstanceIDs.Add(m_MemoryManager[pathKey].useManager[nameKey].data.GetInstanceID());
                    }
                    part.data = m_MemoryManager[pathKey].useManager[nameKey].data;
                }                
                // For shared parts this is the stored object's own id, the same for every caller.
                part.InstanceID = part.data.GetInstanceID();
            }
            else
            {
                UnityEngine.Debug.LogError("This " + name + " does not exist!\n" + m_MemoryManager[pathKey].blueprint);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Path  [" + path + "] does not exist!\n");
        }
        return part;
    }
    public void StorageObj(int key, int nameKey, Type type, UnityEngine.Object obj)
    {
        // Ignored when the package or the blueprint name is unknown, so an object can only fill an
        // entry the blueprint declared.
        if ( m_MemoryManager.ContainsKey(key) && m_MemoryManager[key].useManager.ContainsKey(nameKey) )
        {
            m_MemoryManager[key].useManager[nameKey].data = obj;
            m_MemoryManager[key].useManager[nameKey].Type = type;
        }
    }
    //存储包信息
    //先判断文件是否存在于管理器的目录列表中，如果没有则说明是第一次载入 那就把信息赋值给管理器
    public void Storage(UnityEngine.AssetBundle package, string name, string packageInfo)//保存一个包。  ps ： AssetBundle有自动卸载功能，记得
    {
        // A name already registered is ignored, so the first bundle and blueprint stored under
        // that name stay in place.
        if (!InquirePackage(name.GetHashCode()))
        {
            PartsPackage item = new PartsPackage();
            item.pageageName = name;//为了方便调试查阅，数据数组转为字符串后进行保存。
            item.blueprint = packageInfo;
            item.assetPackage = package;
            item.useManager = new Dictionary<int, UseInfo>();
            FactoryManager.ReverseEngineering(packageInfo, ref item.useManager);//解析并将蓝图中的数据储存到useManager中
            m_MemoryManager.Add( name.GetHashCode(), item );
        }
    }
    /// <summary>
    /// Null when no package is stored under the key.
    /// </summary>
    public string GetBlueprint( int key )
    {
        PartsPackage bp = null;

        if (m_MemoryManager.TryGetValue(key, out bp))//如果文件存在则会让传过来的引用指向求到的位置
        {
            return bp.blueprint;
        }
        return null;
    }
    //================= 以下是自定义的数据 （必须强制类型转换后使用） =======

    //取部件
    public PartInfo Produce(string path)
    {
        PartInfo part = null;

        UseInfo useInfo = null;
        // Looks only in the loose-resource cache; an unknown path returns null without logging,
        // unlike the package overload.
        if( m_localResource.TryGetValue(path.GetHashCode(), out useInfo) )
        {
            part = new PartInfo(); //返回部件
            part.LoadResource = true;
            part.type = useInfo.Type; //部件类型
            // Clones are activated with SetActive(true) and tracked by instance id.
            if ( NeedInstance(useInfo.Type) ) //如果是UnityEngine.GameObject需要实例化后使用
            {
                part.data = UnityEngine.Object.Instantiate( useInfo.data );
                (part.data as UnityEngine.GameObject).SetActive(true);
                part.InstanceID = part.data.GetInstanceID();//传出去一个实例ID给部件的实例ID赋值
                useInfo.InstanceIDs.Add( part.InstanceID ); //把实例ID加入列表
            }
            else //图片类型直接返回
            {
                // UIAtlas is recorded by its object instance id; the other shared types go through
                // the native texture id branch; either way only once.
                if ( WithInstanceID(useInfo.Type) )
                {
                    if ( useInfo.InstanceIDs.Count == 0 )
                    {
                        useInfo.InstanceIDs.Add( ( useInfo.data as UIAtlas ).GetInstanceID() );
                    }
                }
                else
                {
                    if (useInfo.InstanceIDs.Count == 0)
                        useInfo.InstanceIDs.Add( ( useInfo.data as UnityEngine.Texture ).GetNativeTextureID() );
                }
                part.data = useInfo.data;
            }
            // UseCount counts every call, but the Checkup() sweep decides by InstanceIDs, not by
            // UseCount.
            ++useInfo.UseCount; //使用次数 + 1
        }
        return part;
    }

    //存储部件
    public void Storage(string path, ref UnityEngine.Object obj, Type type)
    {
        // A path can be stored only once; a second call logs, keeps the first object and leaves
        // the passed reference unchanged.
        if (m_localResource.ContainsKey(path.GetHashCode()))
        {
            UnityEngine.Debug.LogError("Repeated loading");
            return;
        }
        else
        {
            UseInfo dataInfo = new UseInfo();
            dataInfo.Type = type;
            dataInfo.data = obj;
            dataInfo.UseCount = 0;
            dataInfo.InstanceIDs = new List<int>();//记录包中所有的实例ID
            m_localResource.Add(path.GetHashCode(), dataInfo);
        }
    }

    //考察某个包是否还有人使用
    public void Checkup( string name )
    {
        Checkup( name.GetHashCode() );
    }
    public void Checkup( int key )
    {
        PartsPackage package = null;
        m_MemoryManager.TryGetValue( key, out package);

        // Packages that are unknown, or whose bundle has already been unloaded, are skipped.
        if (null != package && null != package.assetPackage)//去除了内存中加载的非Resources中的资源和Resource中加载的部件，UI，而Resource中加载的Prefab模型将会在切换level时使用Resources.UnloadUnusedAssets()卸载

        {
            // can stays true only if every entry has a UseCount other than zero; an empty
            // useManager also leaves it true.
            bool can = true;
            foreach (var item in package.useManager.Values)
            {
                if ( item.UseCount == 0 )
                {
                    can = false;
                    break;
                }
            }
            // Unload(false) frees the bundle but keeps objects already loaded from it, and the
            // null marks the package as unloaded for later calls.
            if ( can )
            {
                package.assetPackage.Unload(false);
                package.assetPackage = null;
            }
        }
    }

    //考察零散的包是否还有人使用
    public void Checkup()//此处用来释放Resources中的ui(GUI_VCL)---无用
    {
        //检查临时的资源
        List<int> key = new List<int>();
        // Entries with no recorded id are unloaded and removed; keys are gathered first because
        // removing from a Dictionary while enumerating it throws.
        foreach (KeyValuePair<int, UseInfo> element in m_localResource)
        {
            if (element.Value.InstanceIDs.Count <= 0)
            {
                UnityEngine.Resources.UnloadAsset(element.Value.data);
                // Shared types are also destroyed immediately after UnloadAsset.
                if ( !NeedInstance( element.Value.Type ) )
                {
                    UnityEngine.Object.DestroyImmediate(element.Value.data);
                }
                element.Value.data = null;
                key.Add(element.Key);
            }
        }
        foreach ( var item in key )
        {
            m_localResource.Remove(item);
        }
        key.Clear();
    }

    //取消部件
    public void DestroyPart(ref PartInfo part)
    {
    }
    //================ 回收资源（释放内存） ===========
    private bool DestroyLocalObject(UnityEngine.Object obj)
    {
        //整个内存管理的内存池
        foreach (KeyValuePair<int, UseInfo> element in m_localResource)
        {
            int pk = element.Value.InstanceIDs.Count;
            for (int k = 0; k < pk; ++k)
            {
                if (obj.GetType() != element.Value.Type)
                {
                    continue;
                }

                if (obj.GetType() == typeof(UnityEngine.Texture2D))
                {
                    --element.Value.UseCount;
                }
                else
                {
                    if (element.Value.InstanceIDs[k] == obj.GetInstanceID())
                    {
                        UnityEngine.Object.Destroy(obj);
                        obj = null;
                        --element.Value.UseCount;

                    }
                }
            }
        }
        return false;
    }

    public void DestroyObject(PartInfo part)
    {
        PartsPackage package = null;
        if ( m_MemoryManager.TryGetValue( part.PackageName.GetHashCode(), out package ) )
        {
            UseInfo info = null;
            if (package.useManager.TryGetValue(part.Name.GetHashCode(), out info))
            {
                // Clones are matched by recorded instance id: the id is removed, the clone
                // destroyed and UseCount lowered; an id not in the list changes nothing.
                if (NeedInstance(info.Type))
                {
                    for (int i = 0; i < info.InstanceIDs.Count; ++i)
                    {
                        if (info.InstanceIDs[i] == part.InstanceID)
                        {
                            info.InstanceIDs.RemoveAt(i);
                            --info.UseCount;
                            UnityEngine.Object.Destroy(part.data);
                            part.data = null;
                            part = null;
                            break;
                        }
                    }
                }
                else
                {
                    // Shared parts only lower UseCount and drop the part's reference; the shared
                    // object itself stays cached.
                    --info.UseCount;
                    part.data = null;
                    part = null;
                }
            }
        }
    }
}
