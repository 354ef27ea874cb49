/*
 * Caches assets loaded by path and name under an integer key, and tracks every object handed out
 * from them so that each can be destroyed and its asset released. LoadAsync starts one load holder
 * per key, and T picks its kind: a synchronous Resources.Load, a bundle loaded as a plain Object,
 * or a bundle holding a T that must run StartLoad before it can generate instances. Requests that
 * arrive while a key is still loading wait in its CPrefab; PrefabDone answers them and marks the
 * key done, while PrefabError answers them with null and forgets the key. Each handed-out object
 * is recorded twice: in m_UseObj under its prefab key, and in m_ObjHold under its instance id with
 * a reference count. ChgLevel cancels unfinished loads, deletes prefabs that have no uses, and
 * destroys the instances that are not flagged to survive a level change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//资源加载，管理基类
public class XTResLoad<T> : IXTResLoad where T : Element
{
    /// <summary>
    /// Holds the holders that have not yet reported completion, with each holder as both key and
    /// value. OnComplate removes a holder, and ChgLevel walks this set to cancel the loads that are
    /// not flagged to survive.
    /// </summary>
    public Dictionary<ILoadHolder, ILoadHolder> m_ObjDic = new Dictionary<ILoadHolder, ILoadHolder>();
    /// <summary>
    /// Keyed by the instance id of a handed-out object. When the same id is added again, AddObjInfo
    /// only raises the existing entry's reference count.
    /// </summary>
    public Dictionary<CInfoIdx, ObjInfo> m_ObjHold = new Dictionary<CInfoIdx, ObjInfo>(infoComparer);//包括了该包中所有Obj 最后计算是否引用尽了再删除
    
    /// <summary>
    /// Gets an entry only in PrefabDone, so a key that is still loading is in m_PrefabObj but not
    /// here. DeletePrefab removes a key from both dictionaries together.
    /// </summary>
    private Dictionary<CInfoIdx, UseObjInfo> m_UseObj = new Dictionary<CInfoIdx, UseObjInfo>(infoComparer);//保存所有 Insatance 物体，方便 Distroy
    /// <summary>
    /// Gets an entry with m_Done false as soon as LoadAsync starts a load, so a second request for
    /// the same key queues instead of loading twice.
    /// </summary>
    private Dictionary<CInfoIdx, CPrefab> m_PrefabObj = new Dictionary<CInfoIdx, CPrefab>(infoComparer);//保存perfab

    /// <summary>
    /// Makes CInfoIdx keys equal by nID, so the new CInfoIdx(key) built at each lookup finds the
    /// entry added earlier.
    /// </summary>
    public static CInfoIdxEqualComparer infoComparer = new CInfoIdxEqualComparer();
    //计算Key
    public int AnalyzeKey(string strPath,string strName)
    {
        // Example: for path "UI" and name "Btn", a local-resource T hashes "UI/Btn" and any other
        // T hashes "UI/Btn.assetbundle", after XTAppPath.ReplaceString has rewritten the string.
        // The key is only the string's hash, so it is valid only within the running process.
        string strKeyPath = null;
        if (typeof(ElementLocalResource) == typeof(T))
        {
            strKeyPath = strPath + "/" + strName;
        }
        else
        {
            strKeyPath = strPath + "/" + strName + ".assetbundle";
        }

        strKeyPath = XTAppPath.ReplaceString(strKeyPath);
        return strKeyPath.GetHashCode();
    }

    #region Stream
    //删除一个物体
    public bool DestroyUseObj(Object obj)
    {
        if (obj == null)
        {
            return false;
        }
        // Instantiate appends "(Clone)" to a GameObject's name, so "Hero(Clone)" becomes "Hero".
        // For element T it then becomes "HeroElement", the name form that LoadHolder requests.
        string strName = obj.name;
        if (obj.GetType() == typeof(GameObject))
        {
            strName = obj.name.Substring(0, obj.name.Length - "(Clone)".Length);
        }
        if (typeof(T) != typeof(ElementBaseObj) && typeof(T) != typeof(ElementLocalResource))
        {
            strName += "Element";
        }
        
        
        // Searches only finished prefabs, since only they have an m_UseObj entry to index. Their
        // names are compared by hash, and the first prefab whose use list holds this instance id
        // is the one used.
        foreach (KeyValuePair<CInfoIdx, CPrefab> pair in m_PrefabObj)
        {
            if (pair.Value.m_Done == false)
            {
                continue;
            }
            if (pair.Value.m_Prefab.strPerfabName.GetHashCode() != strName.GetHashCode())
            {
                continue;
            }
            int index = m_UseObj[pair.Key].FindIndex(obj.GetInstanceID());
            if (index >= 0)
            {
                // Non-local T goes through Destroy(Object), which handles the ObjInfo reference
                // count and T's DestroyObj. For local T only GameObjects are destroyed; any other
                // asset was handed out as itself, so only the parameter is cleared.
                if (typeof(T) != typeof(ElementLocalResource))
                {
                    Destroy(obj);
                }
                else
                {
                    if (obj.GetType() == typeof(GameObject))
                    {
                        Object.Destroy(obj);
                    }
                    else
                    {
                        obj = null;
                    }
                }

                // The method returns right after this step, so the foreach never continues after
                // DeletePrefab has changed m_PrefabObj. When the last use goes, the whole prefab
                // is deleted.
                m_UseObj[pair.Key].DestroyByIndex(index);

                if (m_UseObj[pair.Key].m_count <= 0)
                {
                    DeletePrefab(pair.Key.nID);
                }
                return true;
            }
        }
        return false;
    }
    //销毁所有的单例类型物品
    public void OnDestroy()
    {
        // Copies the keys first because DeletePrefab removes entries from m_UseObj, which would
        // break a live enumeration. Loads still in progress have no m_UseObj entry and are left
        // alone.
        List<CInfoIdx> list = new List<CInfoIdx>();
        foreach (CInfoIdx item in m_UseObj.Keys)
        {
            list.Add(item);
        }
        foreach (CInfoIdx key in list)
        {
            DeletePrefab(key.nID);
        }
        list.Clear();
        
    }
    #endregion

    #region OBJ
    //销毁 Instance 引用
    public bool Destroy(Object obj)
    {
        // Looks up the object by instance id. ObjInfo.Destroy lowers the count, releases the
        // resource keys and calls T's DestroyObj. The entry is removed once the count reaches
        // zero. Returns true whenever the id was tracked, and false for null or for an untracked
        // object.
        if (obj == null)
        {
            return false;
        }
        ObjInfo info = null;
        if (m_ObjHold.TryGetValue(new CInfoIdx(obj.GetInstanceID()), out info) == true)
        {
            if (info.Destroy(obj) == true)
            {
                m_ObjHold.Remove(new CInfoIdx(info.m_id));
            }
            
            return true;
        }
        return false;
    }

    #endregion

    #region Prefab 管理

    /// <summary>
    /// Calls each queued request with a null object, then removes the pending entry, so a later
    /// LoadAsync for this key starts a fresh load. A key that is not known is ignored.
    /// </summary>
    public void PrefabError(int nKey)
    {
        if (m_PrefabObj.ContainsKey(new CInfoIdx(nKey)))
        {
            foreach (CallBackInfo info in m_PrefabObj[new CInfoIdx(nKey)].m_CallBack)
            {
                if (info.m_CallBack != null)
                {
                    info.m_CallBack(null, info.m_data);
                }
                info.m_CallBack = null;
            }
            
            m_PrefabObj.Remove(new CInfoIdx(nKey));
        }
    }

    /// <summary>
    /// Acts only on a key that is still pending, so a repeated call for a finished key does
    /// nothing. Because a pending key never has an m_UseObj entry, the Add below cannot hit a
    /// duplicate.
    /// </summary>
    public void PrefabDone(int nKey, XTGameObject obj, bool DonDestryOnChgLev)
    {
        if(m_PrefabObj.ContainsKey(new CInfoIdx(nKey)) && m_PrefabObj[new CInfoIdx(nKey)].m_Done == false)
        {
            m_UseObj.Add(new CInfoIdx(nKey), new UseObjInfo());
            m_UseObj[new CInfoIdx(nKey)].m_donDestroyOnChgLv = DonDestryOnChgLev;
            m_PrefabObj[new CInfoIdx(nKey)].m_Prefab = obj;

            if (m_PrefabObj[new CInfoIdx(nKey)].m_bCallBack == false)
            {
                foreach (CallBackInfo info in m_PrefabObj[new CInfoIdx(nKey)].m_CallBack)
                {
                    // A queued request gets a generated object if it asked for an instance, or if
                    // the asset is not a GameObject. A request that asked for no instance of a
                    // GameObject prefab is dropped without any call.
                    if (info.m_bInstance || obj.m_PerfabObj.GetType() != typeof(GameObject))
                    {
                        if (info.m_CallBack != null)
                        {

                            info.m_CallBack(Generate(nKey, m_PrefabObj[new CInfoIdx(nKey)].m_Prefab, info.m_dontDestroy),
                                info.m_data);
                        }
                    }
                    info.m_CallBack = null;
                }
                // The queue is marked as answered and emptied before m_Done is set. Any LoadAsync
                // that runs after this sees the key as done and is served directly.
                m_PrefabObj[new CInfoIdx(nKey)].m_bCallBack = true;
                m_PrefabObj[new CInfoIdx(nKey)].m_CallBack.Clear();
            }
            m_PrefabObj[new CInfoIdx(nKey)].m_Done = true;
        }
    }



    /// <summary>
    /// True only when the prefab is known and has no recorded uses. The m_UseObj entry is read
    /// without a check, so this expects a key whose load has finished.
    /// </summary>
    public bool CanDelPrefab(int key)
    {
        if (m_PrefabObj.ContainsKey(new CInfoIdx(key)) && m_UseObj[new CInfoIdx(key)].m_count <= 0 )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Turns path and name into the same key that LoadAsync used.
    /// </summary>
    public void DeletePrefab(string strPath, string strPerfabName)
    {
        int key = AnalyzeKey(strPath, strPerfabName);
        DeletePrefab(key);
    }
    


    /// <summary>
    /// Does nothing for an unknown key, and only logs for a key still loading. Otherwise it
    /// destroys each recorded instance, clears the use record, asks XTResouceLoad to release the
    /// resource by the hash of strResName, and removes the key from both dictionaries.
    /// </summary>
    public void DeletePrefab(int key)
    {
        CPrefab spr = null;
      
        if (m_PrefabObj.TryGetValue(new CInfoIdx(key), out spr))
        {
            if (spr.m_Done == false)
            {
                Debug.Log("[" + key + "]  IO未完成");
                return;
            }
            // Logs when the use count no longer matches the number of recorded objects, for
            // example after list entries were changed outside AddUse and DestroyByIndex.
            if (m_UseObj[new CInfoIdx(key)].m_count >= 0 && m_UseObj[new CInfoIdx(key)].m_count != m_UseObj[new CInfoIdx(key)].m_UseObj.Count)
            {
                Debug.LogError(spr.m_Prefab.strPerfabName + " 该对象的引用与实例不匹配，可能会产生内存泄漏！");
            }
            // i holds the list length read once at the start; j walks from 0 up to it.
            for (int i = m_UseObj[new CInfoIdx(key)].m_UseObj.Count, j = 0; j < i; j++)
            {
                
                if (m_UseObj[new CInfoIdx(key)].m_UseObj[j] != null)
                {
                    if (typeof(T) != typeof(ElementLocalResource))
                    {
                        // For non-local T each instance goes through Destroy, which drops its
                        // ObjInfo reference and releases the resources that instance holds.
                        Destroy(m_UseObj[new CInfoIdx(key)].m_UseObj[j]);
                    }
                    else
                    {
                        if (m_UseObj[new CInfoIdx(key)].m_UseObj[j].GetType() == typeof(GameObject))
                        {
                            Object.Destroy(m_UseObj[new CInfoIdx(key)].m_UseObj[j]);
                        }
                        else
                        {
                            m_UseObj[new CInfoIdx(key)].m_UseObj[j] = null;
                        }
                    }
                }
            }
            m_UseObj[new CInfoIdx(key)].m_UseObj.Clear();
            m_UseObj[new CInfoIdx(key)].m_count = 0;
            spr.m_Prefab.m_PerfabObj = null;
            XTResouceLoad.Inst.DestroyTObj(spr.m_Prefab.strResName.GetHashCode());
            m_PrefabObj.Remove(new CInfoIdx(key));
            m_UseObj.Remove(new CInfoIdx(key));
            
        }
    }

    /// <summary>
    /// Records a handed-out object under its prefab key. Keys unknown to m_PrefabObj are ignored,
    /// so callers call this after PrefabDone.
    /// </summary>
    public void AddUseInfo(int key, Object gameObj, bool donDestroy)
    {
        if(m_PrefabObj.ContainsKey(new CInfoIdx(key)))
        {
            m_UseObj[new CInfoIdx(key)].AddUse(gameObj, donDestroy);
        }
    }
    #endregion

    /// <summary>
    /// Objects are matched by instance id. Example: a non-GameObject asset handed out twice has one
    /// id, so it gets count 2 and needs two Destroy calls before its entry goes. A repeat keeps the
    /// first ObjInfo and its resource list, and the new one is discarded.
    /// </summary>
    public void AddObjInfo(ObjInfo objInfo)
    {
        ObjInfo info = null;
        if (m_ObjHold.TryGetValue(new CInfoIdx(objInfo.m_id), out info))
        {
            info.m_nRefCount ++;
            return;
        }
        objInfo.m_nRefCount = 1;
        m_ObjHold.Add(new CInfoIdx(objInfo.m_id), objInfo);
    }

    #region Userful Function

    //生成对象
    private  Object Generate(int key, XTGameObject prefab, bool DonDestryOnChgLev)
    {
        // For base and local T, a GameObject asset is cloned and any other asset is returned as
        // itself. For element T, T.Generate builds the object and fills info.m_ResList with the
        // resource keys that the instance holds.
        ObjInfo info = new ObjInfo();
        info.m_ResName = prefab.strResName;
        Object getObj = null;
        if (typeof(ElementLocalResource) == typeof(T) || typeof(ElementBaseObj) == typeof(T))
        {
            if (prefab.m_PerfabObj.GetType() == typeof(GameObject))
            {
                getObj = Object.Instantiate(prefab.m_PerfabObj);
            }
            else
            {
                getObj = prefab.m_PerfabObj;
            }
        }
        else
        {
            getObj = (prefab.m_PerfabObj as T).Generate(ref info.m_ResList);
        }
        // The object is recorded in both m_ObjHold and m_UseObj, so it can later be destroyed by
        // instance id or by prefab.
        info.m_id = getObj.GetInstanceID();
        AddObjInfo(info);
        AddUseInfo(key, getObj, DonDestryOnChgLev);
        return getObj;
    }


    /// <summary>
    /// Returns null when the key is unknown or its load has not finished. Otherwise it generates
    /// and records a new object.
    /// </summary>
    public Object InstancePrefab(string strPath, string strPerfabName, bool DonDestryOnChgLev)
    {
        int key = AnalyzeKey(strPath, strPerfabName);
        CPrefab spr = null;
        if (m_PrefabObj.TryGetValue(new CInfoIdx(key), out spr))
        {
            if (spr.m_Done == false)
            {
                return null;
            }
            else
            {
                return Generate(key, spr.m_Prefab ,DonDestryOnChgLev);
            }
        }        
        return null;
    }

    #endregion

    #region Load
    //异步方式加载资源
    public XTLoadTask LoadAsync(string strPath, string strPerfabName, XTLoadTask.OnComplate load, object data, bool bCreateInstance, bool DonDestryOnChgLev)
    {
        // Handles three cases. For a new key it starts a holder. For a pending key it queues the
        // request in CPrefab. For a finished key it instances at once if an instance was asked
        // for, or if T is ElementBaseObj; otherwise it returns the task without any call.
        XTLoadTask task = new XTLoadTask();
        task.timeStart = System.DateTime.Now;


        task.m_pdg += load;
        task.m_data = data;
        CPrefab sp = null;
        int key = AnalyzeKey(strPath, strPerfabName);
        if (!m_PrefabObj.TryGetValue(new CInfoIdx(key), out sp))
        {
            sp = new CPrefab();
            sp.m_Done = false;
            sp.m_bCallBack = false;
            sp.m_CallBack = new List<CallBackInfo>();


            ILoadHolder holder = null;
            if (typeof(ElementBaseObj) == typeof(T))
            {
                holder = new BaseLoadHolder();
            }
            else
            {
                if (typeof(ElementLocalResource) == typeof(T))
                {
                    holder = new LocalResLoadHolder();
                }
                else
                {
                    holder = new LoadHolder();
                }
            }
            // When a holder finishes it calls m_pdg, which removes it from m_ObjDic.
            holder.m_pdg += this.OnComplate;
            holder.m_task = task;
            holder.m_Name = strPerfabName;
            holder.m_Path = strPath;
            holder.m_pResLoad = this;

            holder.m_bCreateInstance = bCreateInstance;
            holder.m_DonDestryOnChgLev = DonDestryOnChgLev;
            // Both entries are added before Start because LocalResLoadHolder completes inside
            // Start, and its PrefabDone and OnComplate calls need the entries to be there.
            m_ObjDic.Add(holder, holder);
            m_PrefabObj.Add(new CInfoIdx(key), sp);
            holder.Start();
        }
        else
        {
            if (sp.m_Done == false)
            {
                // A queued request is answered only through this callback. The task returned here
                // never receives the object.
                CallBackInfo info = new CallBackInfo();
                info.m_bInstance = bCreateInstance;
                info.m_dontDestroy = DonDestryOnChgLev;
                info.m_data = data;
                info.m_CallBack = load;
                
                sp.m_CallBack.Add(info);
            }
            else
            {
                if (bCreateInstance || typeof(T) == typeof(ElementBaseObj))
                {
                    task.m_obj = InstancePrefab(strPath, strPerfabName, DonDestryOnChgLev);
                    task.m_pdg(task.m_obj, task.m_data);
                }
            }
        }
        return task;
    }


    /// <summary>
    /// Called by each holder at its end, whether it succeeded or failed.
    /// </summary>
    public void OnComplate(ILoadHolder loader)
    {
        m_ObjDic.Remove(loader);
    }
    #endregion

    #region Clone
    //克隆元素
    public GameObject CloneElemnt(string strName)
    {
        // Returns null for every name.
        return null;
    }

    /// <summary>
    /// 获取进度 
    /// </summary>
    public float GetProgress(string strPath, string strPerfabName)
    {
        // Returns 0 for any path and name.
        return 0.0f;
    }

    #endregion

    /// <summary>
    /// Logs the number of pending holders and tracked instances, then each instance's resource
    /// name, id and reference count.
    /// </summary>
    public void Dump()
    {
        Debug.Log("Load " + typeof(T) + " " + m_ObjDic.Count + "    " + m_ObjHold.Count);
        foreach (ObjInfo info in m_ObjHold.Values)
        {
            Debug.Log(info.m_ResName + " " + info.m_id + " " + info.m_nRefCount);
        }
    }

    //切换场景时释放不需要保留的资源
    public void ChgLevel()
    {
        // Step one: each holder not flagged to survive runs its own ChgLevel, which cancels or
        // releases its load, and is then removed from m_ObjDic. The removal happens after the
        // loop, because removing while enumerating would throw.
        Debug.Log("ChgLevel Begin  >> " + typeof(T).ToString() + " Prefab Count : " + m_UseObj.Count);
        List<ILoadHolder> holderList = new List<ILoadHolder>();
        foreach (ILoadHolder holder in m_ObjDic.Values)
        {
            if (holder.m_DonDestryOnChgLev == false)
            {
                holderList.Add(holder);
                holder.ChgLevel();
            }
        }
        foreach (ILoadHolder holder in holderList)
        {
            m_ObjDic.Remove(holder);
        }
        holderList.Clear();

        // Step two: finished prefabs with no uses are deleted. Their keys are gathered first
        // because DeletePrefab changes m_UseObj.
        List<CInfoIdx> unusedList = new List<CInfoIdx>();
        foreach (KeyValuePair<CInfoIdx, UseObjInfo> pair in m_UseObj)
        {
            if (pair.Value.m_count <= 0)
            {
                unusedList.Add(pair.Key);
                Debug.Log(m_PrefabObj[pair.Key].m_Prefab.strPerfabName);
            }
        }
        foreach (CInfoIdx key in unusedList)
        {
            DeletePrefab(key.nID);
        }

        // Step three: collects every object whose own keep flag is false, then destroys each one
        // through DestroyUseObj. That call may delete a prefab whose last use goes, so the objects
        // are gathered before any change is made.
        List<Object> objList = new List<Object>();
        foreach (KeyValuePair<CInfoIdx, UseObjInfo> pair in m_UseObj)
        {
            for (int i = 0; i < pair.Value.m_UseObj.Count; i++)
            {
                if (pair.Value.m_useDestroy[i] == false)
                {
                    objList.Add(pair.Value.m_UseObj[i]);
                }
            }
        }
        for (int i = 0; i < objList.Count; i++)
        {
            DestroyUseObj(objList[i]);
            objList[i] = null;
        }
        objList.Clear();
        Debug.Log("ChgLevel End  >> " + typeof(T).ToString() + " Prefab Count : " + m_UseObj.Count);
    }



    /// <summary>
    /// m_UseObj and m_useDestroy are parallel lists that share indexes. m_count counts recorded
    /// uses and is expected to equal the list length. m_donDestroyOnChgLv is true while any
    /// remaining entry is flagged to survive.
    /// </summary>
    public class UseObjInfo
    {
        public int m_count;//使用的数量
        public bool m_donDestroyOnChgLv;

        public List<bool> m_useDestroy = new List<bool>();
        public List<Object> m_UseObj = new List<Object>();
        public UseObjInfo()
        {
                
        }

        /// <summary>
        /// Searches in a straight line by instance id and returns -1 when the id is absent.
        /// </summary>
        public int FindIndex(int id)
        {
            int index = 0;
            foreach (Object gameObj in m_UseObj)
            {
                if (gameObj.GetInstanceID() == id)
                {
                   return index;
                }
                index++;
            }
            return -1;
        }

        
        /// <summary>
        /// Removes the entry from both lists, then recomputes the flag from the entries left.
        /// Example: flags [true, false] with index 0 removed leave [false], so the flag becomes
        /// false.
        /// </summary>
        public void DestroyByIndex(int nIndex)
        {
            m_count--;
            m_UseObj[nIndex] = null;
            m_UseObj.RemoveAt(nIndex);
            m_useDestroy.RemoveAt(nIndex);

            foreach (bool bDontDestroy in m_useDestroy)
            {
                if (bDontDestroy == true)
                {
                    m_donDestroyOnChgLv = true;
                    return;
                }
            }
            m_donDestroyOnChgLv = false;
        }

        /// <summary>
        /// The prefab-level flag only turns on here; only DestroyByIndex can clear it again.
        /// </summary>
        public void AddUse(Object gameObj, bool donDestroy)
        {
            m_count ++;
            m_UseObj.Add(gameObj);
            m_useDestroy.Add(donDestroy);

            if (m_donDestroyOnChgLv == false)
            {
                m_donDestroyOnChgLv = donDestroy;
            }

        }

    }

	/// <summary>
	/// Stores a request that arrived while its key was loading, waiting for PrefabDone or
	/// PrefabError. m_bInstance defaults to true.
	/// </summary>
	public class CallBackInfo
    {
        public bool m_dontDestroy;
        public object m_data;
        public XTLoadTask.OnComplate m_CallBack;
        public bool m_bInstance = true;
    }


    /// <summary>
    /// m_Done and m_Prefab are set by PrefabDone. m_bCallBack marks that the queue has been
    /// answered.
    /// </summary>
    public class CPrefab
    {
        public bool m_Done;
        public bool m_bCallBack;
        public List<CallBackInfo> m_CallBack;
        public XTGameObject m_Prefab;
    }

    //对象信息
    public class ObjInfo
    {
        /// <summary>
        /// m_id is the instance id of the handed-out object. m_ResList holds the resource keys to
        /// release when that object is destroyed.
        /// </summary>
        public int m_id;
        public string m_ResName;
        public int m_nRefCount;
        public List<int> m_ResList = new List<int>();

        /// <summary>
        /// Each call releases every key in m_ResList once and calls T's static DestroyObj with the
        /// object, and it returns true once the count reaches zero. Example: with count 2, the
        /// first call returns false and the second returns true.
        /// </summary>
        public bool Destroy(Object obj)
        {
            m_nRefCount --;
            foreach (int nResKey in m_ResList)
            {
                XTResouceLoad.Inst.DestroyTObj(nResKey);
            }
            // GetMethod finds only a public method by this name, and Invoke with a null target
            // needs it to be static.
            System.Reflection.MethodInfo mInfo = typeof(T).GetMethod("DestroyObj");
            object[] ob = new object[] { obj };
            mInfo.Invoke(null, ob);

            if (m_nRefCount <= 0)
            {
                return true;
            }
            return false;
        }

    }

    //加载基类
    public abstract class ILoadHolder
    {
        /// <summary>
        /// A holder runs Start, then OnXTLoad, then either OnLoaded or PrefabError, and finally
        /// m_pdg so that the owning XTResLoad forgets it. OnInsLoad makes the instance for the
        /// first request.
        /// </summary>
        public delegate void OnComplate(ILoadHolder loader);
        public string m_Name;
        public string m_Path;
        public XTLoadTask m_task;

        public XTResLoad<T> m_pResLoad;
        public OnComplate m_pdg;

        public bool m_bCreateInstance = true;
        public bool m_DonDestryOnChgLev;

        public XTGameObject m_Elmobj;

        public abstract void Start();
        public abstract void OnXTLoad(XTGameObject obj);
        public abstract void OnLoaded();
        public abstract void OnInsLoad();
        public abstract void ChgLevel();
    }


    //加载本地资源
    public  class LocalResLoadHolder : ILoadHolder
    {
        /// <summary>
        /// Example: path "Assets/Resources/UI" with name "Btn" gives "UI/Btn". Path
        /// "Assets/Resources" puts pos past the end and gives "Btn". A path without "Resources" is
        /// used in full.
        /// </summary>
        public override void Start()
        {
            m_Elmobj = new XTGameObject();
            string _path = string.Empty;
            int pos = m_Path.IndexOf("Resources");
            if (pos >= 0)
            {
                pos += "Resources".Length + 1;
                if (m_Path.Length <= pos)
                {
                    _path = m_Name;
                }
                else
                {
                    _path = m_Path.Substring(pos) + "/" + m_Name;
                }
            }
            else
            {
                _path = m_Path + "/" + m_Name;
            }
            

            // strResName keeps the full path after ReplaceString; DeletePrefab later releases the
            // resource by its hash.
            m_Elmobj.strResName = XTAppPath.ReplaceString(m_Path + "/" + m_Name);
            m_Elmobj.strPerfabName = m_Name;
            m_Elmobj.m_PerfabObj = Resources.Load(_path);
            // Resources.Load is synchronous, so the whole load finishes inside Start. OnXTLoad
            // reads m_Elmobj and not its argument.
            OnXTLoad(null);
        }

        public override void OnXTLoad(XTGameObject obj)
        {
            // On failure, the queued requests get null through PrefabError. The first requester's
            // task callback is not called.
            if (m_Elmobj.m_PerfabObj != null)
            {
                m_Elmobj.isDone = true;
                OnLoaded();
            }
            else
            {
                m_task.m_obj = null;


                m_pResLoad.PrefabError(m_pResLoad.AnalyzeKey(m_Path, m_Name));
                m_pdg(this);
            }
        }

        /// <summary>
        /// PrefabDone runs first, so waiting requests are served and the m_UseObj entry exists
        /// before OnInsLoad records the instance.
        /// </summary>
        public override void OnLoaded()
        {
            Debug.Log(m_Path + "   " +  m_Name + " Key: " + m_pResLoad.AnalyzeKey(m_Path, m_Name));

            if (m_Elmobj != null)
            {
                m_pResLoad.PrefabDone(m_pResLoad.AnalyzeKey(m_Path, m_Name), m_Elmobj, m_DonDestryOnChgLev);
            }
            else
            {
                Debug.LogError(typeof(T) + "  m_Elmobj == null ");
            }
            if (m_bCreateInstance == true)
            {
                OnInsLoad();
            }
            else
            {
                // Without an instance, the asset itself is passed to the callback and is not
                // recorded as a use.
                m_task.m_obj = m_Elmobj.m_PerfabObj;

                if (m_task.m_pdg != null)
                {
                    m_task.m_pdg(m_Elmobj.m_PerfabObj, m_task.m_data);
                }
            }

            m_pdg(this);
        }

        public override void OnInsLoad()
        {
            if (m_Elmobj.m_PerfabObj.GetType() == typeof(GameObject))
            {
                m_task.m_obj = Object.Instantiate(m_Elmobj.m_PerfabObj);
            }
            else
            {
                m_task.m_obj = m_Elmobj.m_PerfabObj;
            }
            if (m_task.m_pdg != null)
            {
                m_task.m_pdg(m_task.m_obj, m_task.m_data);
            }
            if (m_task.m_obj != null)
            {
                // This key is the plain hash of path/name without ReplaceString, so the use is
                // recorded only when it equals the AnalyzeKey result.
                m_pResLoad.AddUseInfo((m_Path + "/" + m_Name).GetHashCode(), m_task.m_obj, m_DonDestryOnChgLev);
            }
        }
        /// <summary>
        /// Nothing to cancel, because the load finished synchronously in Start.
        /// </summary>
        public override void ChgLevel(){}
    }

	//加载骨架
    public class BaseLoadHolder : ILoadHolder
    {
        public override void Start()
        {
            // Loads the bundle "name.assetbundle" as a plain Object. The returned XTGameObject is
            // what OnXTLoad checks once XTResouceLoad calls back.
            m_Elmobj = XTResouceLoad.Inst.LoadAsync(m_Path + "/" + m_Name + ".assetbundle", m_Name, typeof(Object), OnXTLoad);
        }

        public override void OnXTLoad(XTGameObject obj)
        {
            if (m_Elmobj.m_PerfabObj != null)
            {
                OnLoaded();
            }
            else
            {
                // On failure, the pending entry is dropped and the bundle's resource is released
                // by the hash of strResName.
                m_task.timeEnd = System.DateTime.Now;
                m_task.m_obj = null;

                m_pResLoad.PrefabError(m_pResLoad.AnalyzeKey(m_Path, m_Name));
                XTResouceLoad.Inst.DestroyTObj(m_Elmobj.strResName.GetHashCode());
                m_pdg(this);
            }
        }

        /// <summary>
        /// Unused, because OnLoaded makes the instance itself.
        /// </summary>
        public override void OnInsLoad()
        {
            
        }

        public override void OnLoaded()
        { 
            // When the task has a callback, an object is handed out whatever m_bCreateInstance
            // says; without a callback nothing is created or recorded.
            m_pResLoad.PrefabDone(m_pResLoad.AnalyzeKey(m_Path, m_Name), m_Elmobj, m_DonDestryOnChgLev);

            m_task.timeEnd = System.DateTime.Now;
            if (m_task.m_pdg != null)
            {
                ObjInfo info = new ObjInfo();
                info.m_ResName = m_task.strName;
                //设定头不消耗
                if (m_Elmobj.m_PerfabObj.GetType() == typeof(GameObject))
                {
                    m_task.m_obj = Object.Instantiate(m_Elmobj.m_PerfabObj);
                }
                else
                {
                    m_task.m_obj = m_Elmobj.m_PerfabObj;
                }
                // Adds a reference to the bundle's resource and lists its key on the instance's
                // ObjInfo, so ObjInfo.Destroy releases that reference when the instance goes.
                XTResouceLoad.Inst.AddRefTObj(m_Elmobj.strResName.GetHashCode());
                info.m_ResList.Add(m_Elmobj.strResName.GetHashCode());

                if (m_task.m_obj != null)
                {
                    info.m_id = m_task.m_obj.GetInstanceID();
                    m_pResLoad.AddObjInfo(info);
                    m_pResLoad.AddUseInfo(m_pResLoad.AnalyzeKey(m_Path, m_Name), m_task.m_obj, m_DonDestryOnChgLev);
                }
                m_task.m_pdg(m_task.m_obj, m_task.m_data);
            }
            m_pdg(this);
        }

        public override void ChgLevel()
        {
            // Reached only while the holder is still in m_ObjDic, meaning before m_pdg ran. It
            // drops the pending entry and cancels the request.
            m_pResLoad.PrefabError(m_pResLoad.AnalyzeKey(m_Path, m_Name));
            XTResouceLoad.Inst.CancelTask(m_Elmobj);
        }
    }
    //加载部件 部件存储的数据类中不要加其他依赖数据的类对象
	public class LoadHolder : ILoadHolder
    {
        public override void Start()
        {
            // Requests "nameElement.assetbundle" typed as T. Once it loads, the T must still run
            // StartLoad before it can generate objects.
            m_Elmobj = XTResouceLoad.Inst.LoadAsync(m_Path + "/" + m_Name + "Element.assetbundle", m_Name + "Element", typeof(T), OnXTLoad);
        }

        public override void OnXTLoad(XTGameObject obj)
        {
            // If the loaded object is not a T, the load is treated as failed: queued requests get
            // null and the bundle's resource is released.
            T prefab = (obj.m_PerfabObj as T);
            if (prefab == null)
            {
                Debug.LogError("OnXTLoad 类型转换错误 obj:" + (obj.m_PerfabObj != null ? obj.m_PerfabObj.name + " Type:" + obj.m_PerfabObj.GetType().Name : "null"));
            }
            if (prefab != null)
            {
                prefab.StartLoad(OnLoaded);
            }    
            else
            {
                m_task.timeEnd = System.DateTime.Now;
                m_task.m_obj = null;

                m_pResLoad.PrefabError(m_pResLoad.AnalyzeKey(m_Path, m_Name));
                XTResouceLoad.Inst.DestroyTObj(m_Elmobj.strResName.GetHashCode());
                m_pdg(this);
            }
        }

        /// <summary>
        /// PrefabDone runs before any instance is made, so AddUseInfo in OnInsLoad finds the
        /// m_UseObj entry.
        /// </summary>
        public override void OnLoaded()
        {
            if (m_Elmobj != null)
            {
                m_pResLoad.PrefabDone(m_pResLoad.AnalyzeKey(m_Path, m_Name), m_Elmobj, m_DonDestryOnChgLev);
            }
            if (m_bCreateInstance)
            {
                OnInsLoad();
            }
            else
            {
                if (m_task.m_pdg != null)
                {
                    // Without an instance, the callback gets whatever GetObjFromMem returns, and
                    // it is not recorded.
                    m_task.m_pdg((m_Elmobj.m_PerfabObj as T).GetObjFromMem(), m_task.m_data);
                }
            }
            
            m_pdg(this);
        }

		//从内存实例化物体
        public override void OnInsLoad()
        {
            T prefab = (m_Elmobj.m_PerfabObj as T);
            m_task.timeEnd = System.DateTime.Now;
            // An object is generated only when there is a callback and Validity returns true;
            // otherwise the first requester gets no call.
            if (m_task.m_pdg != null && prefab.Validity())
            {
                ObjInfo info = new ObjInfo();
                info.m_ResName = m_task.strName;
                m_task.m_obj = prefab.Generate(ref info.m_ResList);
                m_task.m_pdg(m_task.m_obj, m_task.m_data);
                if (m_task.m_obj != null)
                {
                    info.m_id = m_task.m_obj.GetInstanceID();
                    m_pResLoad.AddObjInfo(info);
                    // Records the use under the plain hash of path/name.assetbundle, which matches
                    // AnalyzeKey only when ReplaceString leaves that string unchanged.
                    m_pResLoad.AddUseInfo((m_Path + "/" + m_Name + ".assetbundle").GetHashCode(), m_task.m_obj, m_DonDestryOnChgLev);
                }
            }
        }

        public override void ChgLevel()
        {
            Debug.Log("LoadHolder  ChgLevel " + m_Elmobj.strPerfabName + " " + m_Elmobj.isDone);
            // A finished bundle is deleted outright when no uses are recorded under the hash of
            // strResName. Otherwise T's ChgLevel runs and one resource reference is released. An
            // unfinished load has its pending entry dropped and is cancelled.
            if (m_Elmobj.isDone)
            {
                if (m_pResLoad.CanDelPrefab(m_Elmobj.strResName.GetHashCode()))
                {
                    m_pResLoad.DeletePrefab(m_Elmobj.strResName.GetHashCode());
                }
                else
                {
                    T prefab = (m_Elmobj.m_PerfabObj as T);
                    if (prefab != null)
                    {
                        prefab.ChgLevel();
                    }
                    XTResouceLoad.Inst.DestroyTObj(m_Elmobj.strResName.GetHashCode());
                }
            }
            else
            {
                m_pResLoad.PrefabError(m_pResLoad.AnalyzeKey(m_Path, m_Name));
                XTResouceLoad.Inst.CancelTask(m_Elmobj);
            }
        }
    }




    //AssetBundle 加载索引
    public  class CInfoIdx
    {
        /// <summary>
        /// CInfoIdx does not override Equals or GetHashCode, so dictionaries keyed by it need
        /// infoComparer to match by nID.
        /// </summary>
        public int nID;
        public CInfoIdx(int id)
        {
            nID = id;
        }
    }

    public class CInfoIdxEqualComparer : IEqualityComparer<CInfoIdx>
    {
        /// <summary>
        /// Two entries are equal when their nID values match. A null argument throws.
        /// </summary>
        public bool Equals(CInfoIdx info_1, CInfoIdx info_2)
        {
            return info_1.nID == info_2.nID;
        }

        public int GetHashCode(CInfoIdx info)
        {
            return info.nID.GetHashCode();
        }
    }
}
