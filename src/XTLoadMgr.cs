/*
 * Loads Unity resources and asset bundles. XTLoadMgr is a lazy singleton that sends each request
 * to one loader per EMType, and it always tries the local-resource loader before the requested
 * one. XTLoadTask is the handle that callers get back. XTResouceLoad is a separate background
 * bundle loader. LoadAsync and ProcTask queue an XTGameObject in m_WWWDic. Update must then run
 * every frame to start WWW downloads, load the asset from each finished bundle, and move the
 * result into m_Objs. Pending tasks are delivered from m_Objs. Reference counts on m_Objs and
 * m_assetPack decide when entries, bundles and unused assets are released.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/***************************************************************************/
/*						    资源加载管理器                           */
/***************************************************************************/

public class XTLoadMgr
{
    /// <summary>
    /// Built on the first Inst access; after Destroy the next access builds a new instance with
    /// fresh loaders.
    /// </summary>
    static private XTLoadMgr m_Instance;
    /// <summary>
    /// The constructor fills this with one loader for each of the four EMType members.
    /// </summary>
    private Dictionary<EMType, IXTResLoad> m_loader = new Dictionary<EMType, IXTResLoad>();
    private XTLoadMgr()
    {
        //生成各种加载器
        m_loader.Add(EMType.emType_ElementBaseObj, new XTResLoad<ElementBaseObj>());
        m_loader.Add(EMType.emType_ElementPrefabNGUI, new XTResLoad<ElementPrefabNGUI>());
        m_loader.Add(EMType.emType_ElementPrefabRenderer, new XTResLoad<ElementPrefabRenderer>());
        m_loader.Add(EMType.emType_ElementLocalResource, new XTResLoad<ElementLocalResource>());
    }

    static public XTLoadMgr Inst
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new XTLoadMgr();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Only drops the reference; the loaders' OnDestroy is not called here.
    /// </summary>
    static public void Destroy()
    {
        m_Instance = null;
    }
    #region public
    //取得资源加载的进度
    public float GetProgress(string strName, EMType emType)
    {
        // strName must contain a separator. A backslash is preferred because task names are joined
        // with one. For example "UI\card" gives path "UI" and name "card". With no separator pos
        // stays -1 and Substring throws.
        int pos = strName.LastIndexOf('\\');
        if (pos == -1)
            pos = strName.LastIndexOf('/');
        string strPath = strName.Substring(0, pos);
        string strPerfabName = strName.Substring(pos + 1);

        IXTResLoad pdg = GetLoader(emType);
        if (pdg != null)
            return pdg.GetProgress(strPath, strPerfabName);

        Debug.Log("GetProgress Mgr");
        return 0.0f;
    }


    /// <summary>
    /// With useNew, the result is accepted only when the local-resource loader produced an object;
    /// otherwise control reaches the final return null. Without useNew, the asset is loaded
    /// synchronously with Resources.Load, and any callback runs before this returns.
    /// </summary>
    private XTLoadTask ResourcesLoad(string strPath, string strPerfabName, XTLoadTask.OnComplate load, EMType emType, bool bCreateInstance, bool useNew = true, object data = null,bool DonDestryOnChgLev = false)
	{
        if (useNew)
        {
            IXTResLoad pdg = GetLoader(EMType.emType_ElementLocalResource);
            if (pdg != null)
            {
                XTLoadTask task = pdg.LoadAsync(strPath, strPerfabName, load, data, bCreateInstance,DonDestryOnChgLev);
                if (task.m_obj != null)
                {
                    // The backslash join is what GetProgress later splits on.
                    task.strName = strPath + "\\" + strPerfabName;
                    task.emType = EMType.emType_ElementLocalResource;
                    return task;
                }
            }
            else
            {
                // With no local-resource loader, an empty task is returned, which LoadAsync treats
                // the same as a miss.
                XTLoadTask task = new XTLoadTask();
                task.m_obj = null;
                return task;
            }
        }
        else
        {
            UnityEngine.Object ObjPrefab = Resources.Load(strPath + "/" + strPerfabName);
            XTLoadTask task = new XTLoadTask();
            if (ObjPrefab != null)
            {
                // Start and end times are the same because the load has already finished.
                task.timeStart = System.DateTime.Now;
                task.m_pdg += load;
                task.m_data = data;
                task.timeEnd = System.DateTime.Now;
                if (task.m_pdg != null)
                {
                    // Base objects are not instantiated, so for them m_obj stays as the new task
                    // left it.
                    if (emType != EMType.emType_ElementBaseObj)
                        task.m_obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ObjPrefab);
                    task.m_pdg(task.m_obj, task.m_data);
                }
                return task;
            }
            else
            {
                task.m_obj = null;
                return task;
            }
        }
        // Reached when the local-resource loader exists but gave no object.
        return null;
	}

    /// <summary>
    /// Every backslash pair and single backslash becomes '/', so only the '/' search can match. For
    /// example "UI\\Atlases\\card" gives "UI/Atlases" and "card". A name with no separator makes
    /// Substring throw.
    /// </summary>
    void AnalyzePath(string strAllPerfabName, out string strPath, out string strPerfabName)
    {
        //判断有多少个\\, 切断前面的路径
        strAllPerfabName = strAllPerfabName.Replace("\\\\", "/");
        strAllPerfabName = strAllPerfabName.Replace('\\', '/');

        int pos = strAllPerfabName.LastIndexOf('\\');
        if (pos == -1)
            pos = strAllPerfabName.LastIndexOf('/');
        strPath = strAllPerfabName.Substring(0, pos);
        strPerfabName = strAllPerfabName.Substring(pos + 1);

    }

    //实例化出一个Prefab
    public UnityEngine.Object InstancePrefab(string strAllPerfabName, EMType emType,bool DonDestryOnChgLev = false)
    {
        string strPath, strPerfabName;
        AnalyzePath(strAllPerfabName, out strPath, out strPerfabName);
        return InstancePrefab(strPath, strPerfabName, emType,DonDestryOnChgLev);
    }

    /// <summary>
    /// The local-resource loader is tried first and the requested type's loader second. If the
    /// local-resource loader is missing, null is returned without trying the other.
    /// </summary>
    public UnityEngine.Object InstancePrefab(string strPath, string strPerfabName, EMType emType,bool DonDestryOnChgLev = false)
    {
        IXTResLoad pdg = null;
        pdg = GetLoader(EMType.emType_ElementLocalResource);
        UnityEngine.Object obj = null;
        if (pdg != null)
        {
            obj = pdg.InstancePrefab(strPath, strPerfabName,DonDestryOnChgLev);
            if (obj != null)
                return obj;
            else
            {
                if (emType != EMType.emType_ElementLocalResource)
                {
                    pdg = GetLoader(emType);
                    if (pdg != null)
                        return pdg.InstancePrefab(strPath, strPerfabName,DonDestryOnChgLev);
                }

            }
        }
        return null;
    }

    //异步加载资源
    public XTLoadTask LoadAsync(string strAllPerfabName, XTLoadTask.OnComplate load, EMType emType, bool bCreateInst = false, object data = null ,bool DonDestryOnChgLev = false)
    {
        string strPath, strPerfabName;
        AnalyzePath(strAllPerfabName, out strPath, out strPerfabName);
        return LoadAsync(strPath, strPerfabName, load, emType, bCreateInst, data,DonDestryOnChgLev);
    }

    //异步加载资源
    public XTLoadTask LoadAsync(string strPath, string strPerfabName, XTLoadTask.OnComplate load, EMType emType, bool bCreateInst = false, object data = null, bool DonDestryOnChgLev = false)
    {
        // Loading always goes through the local-resource path first; the emType loader is asked
        // only when that yields no object.
        XTLoadTask task;
        task = ResourcesLoad(strPath, strPerfabName, load, emType, bCreateInst ,true,data,DonDestryOnChgLev);
        if (task != null && task.m_obj != null)
            return task;
        IXTResLoad pdg = GetLoader(emType);
        if (pdg != null)
        {
            task = pdg.LoadAsync(strPath, strPerfabName, load, data, bCreateInst,DonDestryOnChgLev);
            // Name and type are stamped on the task so that XTLoadTask.GetProgress can query the
            // same loader later.
            task.strName = strPath + "\\" + strPerfabName;
            task.emType = emType;
            return task;
        }

        return null;
    }

    //删除预置资源
    public void DeletePrefab(string strAllPerfabName)
    {
        string strPath, strPerfabName;
        AnalyzePath(strAllPerfabName, out strPath, out strPerfabName);
        DeletePrefab(strPath, strPerfabName);
    }

    //删除预置资源
    public void DeletePrefab(string strPath, string strPerfabName)
    {
        // Every loader is asked to delete the prefab, since the caller does not say which loader
        // holds it.
        foreach (IXTResLoad pdg in m_loader.Values)
            pdg.DeletePrefab(strPath, strPerfabName);
    }

    //销毁容器中所有预置
    public void OnDestroy()
    {
        foreach (IXTResLoad pdg in m_loader.Values)
            pdg.OnDestroy();
    }

    /// <summary>
    /// For each loader, DestroyUseObj is tried first and Destroy second. The search stops at the
    /// first true, and false means no loader claimed the object.
    /// </summary>
    public bool Destroy(UnityEngine.Object obj)
    {
        foreach (IXTResLoad pdg in m_loader.Values)
        {
            if (pdg.DestroyUseObj(obj) == false)
            {
                if (pdg.Destroy(obj))
                {
                    return true;
                }
            }
            else
                return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Returns null for a type with no registered loader, so callers check before use.
    /// </summary>
    IXTResLoad GetLoader(EMType emType)
    {
        IXTResLoad pdg;
        if (m_loader.TryGetValue(emType, out pdg))
            return pdg;
        return null;
    }

    #region private
    public enum EMType
    {
        emType_ElementBaseObj,
        emType_ElementPrefabNGUI,
        emType_ElementLocalResource,
        emType_ElementPrefabRenderer,
    }
    #endregion

    #region clone elemnt

    public GameObject CloneElemnt(string strName, EMType emType)
    {
        IXTResLoad pdg = GetLoader(emType);
        if (pdg != null)
            return pdg.CloneElemnt(strName);
        return null;
    }
    #endregion

    #region MyRegion

    /// <summary>
    /// Every loader gets the level change first, and then the background bundle loader, which also
    /// schedules Resources.UnloadUnusedAssets.
    /// </summary>
    public void ChgLevel()
    {
        foreach (IXTResLoad loader in m_loader.Values)
            loader.ChgLevel();
        XTResouceLoad.Inst.ChgLevel();
    }
    #endregion
}

/// <summary>
/// Handle returned by XTLoadMgr.LoadAsync. strName and emType let it ask the manager for progress,
/// and m_pdg and m_data form the completion callback.
/// </summary>
public class XTLoadTask
{
    public delegate void OnComplate(UnityEngine.Object obj, object data);
    public OnComplate m_pdg;
    public UnityEngine.Object m_obj;
    public object m_data;
    public DateTime timeStart;
    public DateTime timeEnd;
    public string strName = string.Empty;
    public XTLoadMgr.EMType emType;
    public XTLoadTask()
    {
    }

    /// <summary>
    /// A task that was never given a name reports 100; this includes tasks built by the
    /// Resources.Load branch of ResourcesLoad.
    /// </summary>
    public float GetProgress()
    {
        if (strName == string.Empty)
        {
            return 100;
        }

        return XTLoadMgr.Inst.GetProgress(strName, this.emType);
    }
}

/// <summary>
/// One request to XTResouceLoad. Its Update fills m_PerfabObj, which is null for a failed download,
/// then sets isDone, and then calls m_pdg.
/// </summary>
[Serializable]
public class XTGameObject
{
    public delegate void OnLoad(XTGameObject obj);

    /// <summary>
    /// Holds the name after XTAppPath.ReplaceString; its hash is the key into m_WWWDic and m_Objs.
    /// </summary>
    public string strResName;
    public string strPerfabName;
    public System.Type type;
    public OnLoad m_pdg;
    public UnityEngine.Object m_PerfabObj;
    protected bool bReady;

    public XTGameObject()
    {
    }

    #region MyRegion
    public bool isDone
    {
        get
        {
            return bReady;
        }
        set
        {
            bReady = value;
        }
    }
    #endregion
	
	internal void ReplaceIns()
	{
		
	}
}
//增加后台loader
public class XTResouceLoad
{
    /// <summary>
    /// The constructor is private, so instances come only through Inst.
    /// </summary>
    private XTResouceLoad()
    {
    }

    static private XTResouceLoad m_Inst = null;
    static public XTResouceLoad Inst
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new XTResouceLoad();
            }
            return m_Inst;
        }
    }

    /// <summary>
    /// Unlike XTLoadMgr.Destroy, this releases loaded objects through OnDestroy before dropping the
    /// instance.
    /// </summary>
    static public void Destroy()
    {
        if (m_Inst != null)
            m_Inst.OnDestroy();
        m_Inst = null;
    }

    ~XTResouceLoad()
    {
    }
	
    /// <summary>
    /// The pending Resources.UnloadUnusedAssets operation. A new one starts only while this is
    /// null, and Update clears it once it is done.
    /// </summary>
    AsyncOperation m_AsyOp = null;
    /// <summary>
    /// Counts m_Objs entries removed since the last unload; Update starts an unload once it passes
    /// 100.
    /// </summary>
    int m_ClearCount = 0;
    /// <summary>
    /// Set by ChgLevel when an unload was already running, so Update starts another one as soon as
    /// that unload finishes.
    /// </summary>
    bool m_bChgLev = false;

    public void Start()
    {
    }

    public void End()
    {
    }

    #region MyRegion

    #region private
    /// <summary>
    /// One bundle download, shared by every task asking for the same name while it is in flight.
    /// m_bLoadIng marks that the WWW has started, and req is the asset load from the finished
    /// bundle.
    /// </summary>
    public class WWWReq
    {
        public string m_ResName = string.Empty;
		public string m_strPerfabName = string.Empty;
        public List<XTGameObject> m_TaskList = new List<XTGameObject>();
        public bool m_bLoadIng = false;
        public AssetBundleRequest req;
        public bool m_TaskDone = false;
        public System.Type type;
        public WWW m_LoadObj;

        #region MyRegion

        /// <summary>
        /// Reads m_LoadObj without a null check, so it is only used after the download has started.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                if (!m_LoadObj.isDone)
                    return false;
                return true;
            }
        }
        #endregion

        #region MyRegion

        public XTGameObject GetFirst()
        {
            if (m_TaskList.Count >= 1)
                return m_TaskList[0];
            return null;
        }
        #endregion
    };
	
	public class AssetPack
	{
		public string m_BundleName;
		public int m_assetBundleID;
		public int m_Count = 0;
		public WWW m_www;
		public AssetBundle m_assetBundle;
        public List<XTGameObject> m_assectObjs = new List<XTGameObject>();
	};

    /// <summary>
    /// An asset that has finished loading, plus tasks not yet notified. m_nCount counts deliveries
    /// and AddRefTObj calls minus DestroyTObj calls; the entry is removed once it is zero or less.
    /// </summary>
    public class ObjectT //已经加载到内存的Obj
    {
        public UnityEngine.Object m_obj;
        public List<XTGameObject> m_TaskList = new List<XTGameObject>();
        public int m_nCount = 0;
        public string m_ResName = string.Empty;
        public bool m_bNormal = true; //是否正确资源
    }
    #endregion

    #region private
    /// <summary>
    /// Keys are the GetHashCode of the normalized resource name, so every lookup must hash the same
    /// ReplaceString result.
    /// </summary>
    public Dictionary<int, WWWReq> m_WWWDic = new Dictionary<int, WWWReq>(); //所有请求
    public Dictionary<int, ObjectT> m_Objs = new Dictionary<int, ObjectT>(); //所有加载完成的资源
	public Dictionary<int, AssetPack> m_assetPack = new Dictionary<int, AssetPack>(); 
	#endregion
    #endregion

    #region AssetBundleLoad

    
	/// <summary>
	/// The name is normalized as in LoadAsync so that the hash matches. The result is 1 once the
	/// entry is in m_Objs, even for a failed download, the WWW progress while downloading, and 0
	/// otherwise.
	/// </summary>
	public float GetProgress(string strName)
	{
        strName = XTAppPath.ReplaceString(strName);
		UnityEngine.Object obj;
		if(GetTObj(strName.GetHashCode(),out obj))
            return 1.0f;
		
		WWWReq req = GetWWWReq(strName.GetHashCode());
		if(req != null && req.m_LoadObj != null)
		{
			return req.m_LoadObj.progress;
		}
		
		
        return 0.0f;
	}
	
	public class AssetBundleReq
    {
        public List<XTGameObject> m_TaskList = new List<XTGameObject>();
        public AssetBundleRequest m_LoadObj;

        #region MyRegion

        public bool IsLoaded
        {
            get
            {
                if (!m_LoadObj.isDone)
                    return false;
                return true;
            }
        }
        #endregion

        #region MyRegion

        public XTGameObject GetFirst()
        {
            if (m_TaskList.Count >= 1)
                return m_TaskList[0];
            return null;
        }
        #endregion
    };
	

    #region MyRegion

    /// <summary>
    /// The result arrives in a later Update through the callback and isDone. The returned task can
    /// be passed to CancelTask until it is delivered.
    /// </summary>
    public XTGameObject LoadAsync(string strName,string strPerfabName,System.Type type, XTGameObject.OnLoad load,string strReplaceRes = null)
    {
        XTGameObject task = new XTGameObject(); //一个任务
        task.strResName = XTAppPath.ReplaceString(strName);
        task.strPerfabName = strPerfabName;
        task.type = type;
        if (load != null)
            task.m_pdg += load;
        ProcTask(task);
        return task;
    }
    #endregion
	
    #region MyRegion

    /// <summary>
    /// Removes the task from whichever list still holds it; once Update has delivered it, nothing
    /// changes.
    /// </summary>
    public void CancelTask(XTGameObject task)
    {
		ObjectT tObj;
		if(FindTObj(task.strResName.GetHashCode(),out tObj))
		{
			tObj.m_TaskList.Remove(task);
			return;
		}
		
        WWWReq req = GetWWWReq(task.strResName.GetHashCode());
        if (req != null)
        {
            req.m_TaskList.Remove(task);
            return;
        }
    }
    #endregion
	
    #region MyRegion

    /// <summary>
    /// First raises the use count of the bundle's AssetPack if one exists. The task then joins an
    /// already-loaded entry, or an in-flight download, or a new WWWReq. For example, two requests
    /// for the same name during one download share that download.
    /// </summary>
    public void ProcTask(XTGameObject task)
    {
		AddUseBundle(task.strResName.GetHashCode());
		
		ObjectT tObj;
		if(FindTObj(task.strResName.GetHashCode(),out tObj))
		{
			tObj.m_TaskList.Add(task);
			return;
		}
		
        WWWReq req = GetWWWReq(task.strResName.GetHashCode());
        if (req != null)
        {
            req.m_TaskList.Add(task);
            return;
        }

        req = new WWWReq();
        req.m_ResName = task.strResName;
        req.m_TaskList.Add(task);
        req.type = task.type;
		req.m_strPerfabName = task.strPerfabName;
        // The two lookups above ensure the key is not present yet, which Dictionary.Add requires.
        m_WWWDic.Add(req.m_ResName.GetHashCode(), req); //加入列表
    }
    #endregion
	
    #region MyRegion

    /// <summary>
    /// Counts Update calls; it is used only in the null-asset error log.
    /// </summary>
    static int iCountFrame = 0;

    /// <summary>
    /// Per frame: finish a pending unload, advance downloads, move finished assets into m_Objs,
    /// deliver tasks, release entries and bundles with no users, and start a new unload when
    /// needed.
    /// </summary>
    public void Update()
    {
        iCountFrame++;
        int nNotNormal = 0; //不正确的资源
        List<int> listRemove = new List<int>();

        if (m_AsyOp != null)
        {
            if (m_AsyOp.isDone)
            {
                m_AsyOp = null;
            }
        }
        // Requests already downloading count toward the limit, so at most 100 are started or in
        // flight. For example, 120 new requests start 100 now, and the rest wait for later frames.
        int nLoadIng = 0;
        //如果文件加载完成
        foreach (WWWReq req in m_WWWDic.Values) //处理WWW加载请求
        {
            if (req.m_bLoadIng == false) //开始下载
            {
                if (nLoadIng < 100)
                {
                    if (XTAppPath.IsNet)
                    {
                        // Networked builds go through the WWW cache, keyed by the file version
                        // from CVersionFile; otherwise a plain WWW is used.
                        req.m_LoadObj = WWW.LoadFromCacheOrDownload(XTAppPath.AssetbundleURL + req.m_ResName, CVersionFile.Instance.GetFileVersion(req.m_ResName));
                    }
                    else
                    {
                        req.m_LoadObj = new WWW(XTAppPath.AssetbundleURL + req.m_ResName);
                    }
                    req.m_bLoadIng = true;
                    nLoadIng++;
                }
                else
                {
                    //进入队列等待
                }

            }
            else if (req.IsLoaded && req.m_TaskDone == false)
            {
                // A finished download without a bundle hands its tasks a null object and is
                // removed from m_WWWDic.
                if (req.m_LoadObj.assetBundle == null)
                {
                    Debug.LogWarning("www.m_LoadObj.assetBundle == null");
                    if (req.m_TaskList.Count > 0)
                    {
                        ObjectT tFail = new ObjectT();
                        tFail.m_obj = null;
                        tFail.m_bNormal = false;
                        tFail.m_ResName = req.m_ResName;
                        // The task list is copied because req.m_TaskList is cleared right after.
                        tFail.m_TaskList = new List<XTGameObject>(req.m_TaskList.ToArray());
                        m_Objs.Add(tFail.m_ResName.GetHashCode(), tFail);
                    }
                    req.m_LoadObj.Dispose();
                    req.m_LoadObj = null;
                    req.m_TaskDone = true;
                    req.m_TaskList.Clear();
                    listRemove.Add(req.m_ResName.GetHashCode());
                    continue;
                }

                UnityEngine.Object loadVal = null;
                AssetBundle CacheWWW = req.m_LoadObj.assetBundle;
                if (req.req == null)
                {
                    // The asset load is started once and then polled on later frames.
                    req.req = CacheWWW.LoadAsync(req.m_strPerfabName, req.type);
                }
                if (req.req.isDone)
                {
                    loadVal = req.req.asset;

                    bool bNormal = true;

                    if (m_AsyOp != null && !bNormal)
                    {
                        nNotNormal++;
                        continue;
                    }

                    if (req.m_TaskList.Count > 0)
                    {
						ObjectT t = new ObjectT();
						t.m_obj = loadVal;
						t.m_bNormal = bNormal;
						t.m_ResName = req.m_ResName;
						t.m_TaskList = new List<XTGameObject>(req.m_TaskList.ToArray());
						if (!bNormal)
						{
							Debug.LogError("assertbundle error");
                            int hashCode = req.m_ResName.GetHashCode();
                            if (!m_assetPack.ContainsKey(hashCode))
                            {
                                m_assetPack.Add(hashCode, new AssetPack());
                                m_assetPack[hashCode].m_BundleName = req.m_ResName;
                                m_assetPack[hashCode].m_assetBundleID = req.m_ResName.GetHashCode();
                                m_assetPack[hashCode].m_assetBundle = req.m_LoadObj.assetBundle;
                                m_assetPack[hashCode].m_www = req.m_LoadObj;
                                m_assetPack[hashCode].m_Count = req.m_TaskList.Count;
                            }
							m_Objs.Add(t.m_ResName.GetHashCode(), t);
						}
						else
						{
							m_Objs.Add(t.m_ResName.GetHashCode(), t);
							
							// Unload(false) frees the bundle's data but keeps the asset already
							// loaded from it, which stays in m_Objs.
							CacheWWW.Unload(false);
							req.m_LoadObj.Dispose();
							req.m_LoadObj = null;
							
							if(loadVal == null)
							{
								Debug.LogError("NULL OBJ " + req.m_ResName + " " + iCountFrame);
							}
						}
                    }
                    else
                    {
						// No task is waiting, so the bundle and download are released and nothing
						// is stored.
						CacheWWW.Unload(false);
						req.m_LoadObj.Dispose();
						req.m_LoadObj = null;
                    }
                    req.m_TaskDone = true;
                    req.m_TaskList.Clear();
                    listRemove.Add(req.m_ResName.GetHashCode());
                }
                else
                {
                    continue;
                }
            }
            else
            {
                nLoadIng++;
                //进入队列等待
            }
        }

        // Removal waits until the loop ends because a Dictionary cannot be changed while it is
        // being enumerated.
        foreach (int i in listRemove)
        {
            m_WWWDic.Remove(i);
        }
        listRemove.Clear();

        //消息处理对加载资源
        foreach (ObjectT t in m_Objs.Values)
        {
            // Tasks are taken from the front one at a time. Each delivery raises m_nCount before
            // the callback runs.
            while (t.m_TaskList.Count > 0)
            {
                XTGameObject task = t.m_TaskList[0];
                t.m_TaskList.RemoveAt(0);
                task.m_PerfabObj = t.m_obj;
				task.ReplaceIns();
                task.isDone = true;
                t.m_nCount++;
                if (task.m_pdg != null)
                    task.m_pdg(task);
            }
            t.m_TaskList.Clear();
            // An entry with no deliveries and no references is removed, for example when every
            // task was cancelled or DestroyTObj brought the count back to zero. Its bundle's use
            // count is lowered too.
            if (t.m_nCount <= 0)
            {
				DestroyBundle(t.m_ResName.GetHashCode());
                listRemove.Add(t.m_ResName.GetHashCode());
            }
        }

        foreach (int i in listRemove)
        {
            RemoveTObj(i);
            m_ClearCount++;
        }
        listRemove.Clear();
		
		// listRemove is reused to collect bundles whose use count has fallen to zero or below.
		foreach(KeyValuePair<int,AssetPack> assetBundle in m_assetPack)
		{
			if(assetBundle.Value.m_Count <= 0)
				listRemove.Add(assetBundle.Key);
		}
		
		
		foreach(int key in listRemove)
		{
			UnloadUseBundle(key);
		} 
        // An unload starts after a level change or after more than 100 removals, but only once any
        // earlier unload has finished; until then the flag stays set.
        if (m_bChgLev || m_ClearCount > 100)
        {
            if (m_AsyOp == null)
            {
                m_bChgLev = false;
                m_ClearCount = 0;
                m_AsyOp = Resources.UnloadUnusedAssets();
                Debug.Log("UnloadUnusedAssets");
            }

        }
    }
    #endregion
	
    #region MyRegion

    /// <summary>
    /// Each loaded object is destroyed with destroying assets allowed, both dictionaries are
    /// emptied, and an unload of unused assets is started.
    /// </summary>
    public void OnDestroy()
    {
        foreach (ObjectT t in m_Objs.Values)
        {
            GameObject.DestroyImmediate(t.m_obj, true);
        }

        m_WWWDic.Clear();
        m_Objs.Clear();

        m_AsyOp = Resources.UnloadUnusedAssets();
    }
	
    /// <summary>
    /// Runs the same release pass as Update, without delivering tasks, and then asks for an unload
    /// of unused assets.
    /// </summary>
    public void ChgLevel()
    {
        List<int> listRemove = new List<int>();
        //消息处理对加载资源
        foreach (ObjectT t in m_Objs.Values)
        {
            if (t.m_nCount <= 0)
            {
				DestroyBundle(t.m_ResName.GetHashCode());
                listRemove.Add(t.m_ResName.GetHashCode());
            }
        }

        foreach (int i in listRemove)
        {
            RemoveTObj(i);
            m_ClearCount++;
        }
        listRemove.Clear();
		
		foreach(KeyValuePair<int,AssetPack> assetBundle in m_assetPack)
		{
			if(assetBundle.Value.m_Count <= 0)
				listRemove.Add(assetBundle.Key);
		}

        foreach (int i in listRemove)
        {
            UnloadUseBundle(i);
        }

        // The flag is set first so that, if an unload is still running, the next Update that finds
        // m_AsyOp clear starts one.
        m_bChgLev = true;
        if (m_AsyOp == null)
        {
            m_bChgLev = false;
            m_ClearCount = 0;
            m_AsyOp = Resources.UnloadUnusedAssets();
            Debug.Log("UnloadUnusedAssets");
        }
    }
    #endregion

    #region MyRegion

    /// <summary>
    /// Adds a reference to a loaded entry so that Update keeps it. Pair each call with DestroyTObj;
    /// false means the id is not in m_Objs.
    /// </summary>
    public bool AddRefTObj(int id)
    {
        ObjectT tObj = null;
        if (m_Objs.TryGetValue(id, out tObj))
        {
            tObj.m_nCount++;
            return true;
        }
        else
            return false;
    }
    #endregion

    #region MyRegion

    /// <summary>
    /// Debug text with the number of entries and the use count of each bundle.
    /// </summary>
    public string GetBundleInfo()
    {
		string strInfo = "TObj : " + m_Objs.Count + "\tAssetsBundle : " + m_assetPack.Count + "\n";
		foreach(KeyValuePair<int,AssetPack> pack in m_assetPack)
		{
			strInfo += "" + pack.Key + "  Use Count：" + pack.Value.m_Count + "\n";
		}
		return strInfo;
    }
    #endregion

    #region Bundle manager

    /// <summary>
    /// Does nothing when no AssetPack exists for the id.
    /// </summary>
    void	//使用一次当前的资源AssetBundle，使其引用计数增加
	AddUseBundle(int id)
	{
		if(m_assetPack.ContainsKey(id))
		{
            m_assetPack[id].m_Count++;
			
			Debug.Log("AddUseBundle " + id + " " + m_assetPack[id].m_Count);
		}
	}

    /// <summary>
    /// Only lowers the count; the bundle is unloaded later by Update or ChgLevel once the count is
    /// zero or below.
    /// </summary>
    public bool	//使用完毕之后，当前资源AssetBundle，使其引用计数减少
	DestroyBundle(int id)
	{
		if(m_assetPack.ContainsKey(id))
		{
			m_assetPack[id].m_Count--;
			Debug.Log("DestroyBundle " + id + " " + m_assetPack[id].m_Count);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Unload(false) keeps assets already loaded. The WWW is disposed, and the id is dropped from
    /// m_WWWDic and m_assetPack.
    /// </summary>
    bool	//卸载当前的资源AssetBundle
	UnloadUseBundle(int id)
	{
		if(m_assetPack.ContainsKey(id))
		{
			Debug.Log(m_assetPack[id].m_BundleName + "  AssetBundle Unload");
			m_assetPack[id].m_assetBundle.Unload(false);
			m_assetPack[id].m_www.Dispose();
			m_assetPack[id].m_www = null;
			m_assetPack[id].m_assetBundle = null;
			
			m_WWWDic.Remove(m_assetPack[id].m_assetBundleID);
			m_assetPack.Remove(id);
			return true;
		}
		return false;
	}
    #endregion

    #region MyRegion

    /// <summary>
    /// Releases a reference taken by delivery or AddRefTObj; Update removes the entry once the
    /// count reaches zero or below.
    /// </summary>
    public bool DestroyTObj(int id)
    {
        ObjectT tObj = null;
        if (m_Objs.TryGetValue(id, out tObj))
        {
            tObj.m_nCount--;
            return true;
        }
        else
            return false;
    }
    #endregion

    #region MyRegion

    /// <summary>
    /// The id must be in m_Objs, or tObj stays null and the field access throws. A loaded object
    /// that is an Element has Free called before removal.
    /// </summary>
    protected bool RemoveTObj(int id)
    {
        ObjectT tObj = null;
        FindTObj(id, out tObj);
        if (tObj.m_obj != null)
        {
            Element etc = tObj.m_obj as Element;
            if (etc != null)
                etc.Free();
        }

        return m_Objs.Remove(id);
    }
    #endregion
	
    protected bool FindTObj(int id, out ObjectT objT)
    {
        return m_Objs.TryGetValue(id, out objT);
    }
    protected bool GetTObj(int id, out UnityEngine.Object obj)
    {
        obj = null;
        ObjectT tObj = null;
        if (m_Objs.TryGetValue(id, out tObj))
        {
            obj = tObj.m_obj;
            return true;
        }
        else
            return false;
    }
    protected WWWReq GetWWWReq(int id)
    {
        WWWReq item = null;
        if (m_WWWDic.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    #region MyRegion

    /// <summary>
    /// Counts only downloads still in m_WWWDic; loaded entries and kept bundles are not counted.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            return m_WWWDic.Count == 0;
        }
    }
    #endregion
    #endregion
}
