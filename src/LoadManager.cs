/*
 * Downloads asset bundles and loads named assets out of them, storing both in PartsWarehouse;
 * nothing progresses unless Update is called each frame. LoadAsync only records work: bundle
 * downloads go into m_WWWDic keyed by the path's hash, and asset requests go into m_TaskDic.
 * Update advances downloads, then reads each finished bundle's PackageHead text and stores the
 * bundle, then starts, finishes or fails waiting asset tasks, calling their callbacks with the
 * package key. A bundle entry that an asset task depends on is kept until that task starts
 * loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadManager
{
    /// <summary>
    /// independent becomes false once an asset task waits on this bundle; such an entry stays in
    /// m_WWWDic after storage until a task removes it.
    /// </summary>
    public class WWWStatus
    {
        public bool loading = false;
        public bool loadMainAsset = false;
        public bool done = false;
        public WWW www;
        public bool independent = true;

        public string path = string.Empty;
        public string packName = string.Empty;
    }

    public class AssetBaseStream
    {
        public bool loading = false;
        public AssetBundleRequest mainAsset;
    }

    public class AssetBundleReq
    {
        public string PackageName;
        public string Name;
        public Type type;
        public AssetBundleRequest AssetReq;
    }

    /// <summary>
    /// loading is false while the task waits for its bundle, and true once an asset request on the
    /// stored bundle is running.
    /// </summary>
    public class LoadTask
    {
        public bool loading = false;
        public int packKey;
        public string assetName;
        public Type type;
        public Worker.OnComplate complate;
        public AssetBundleRequest assetBundleReq;
    }


    private Dictionary<int, WWWStatus> m_WWWDic = new Dictionary<int, WWWStatus>();
    /// <summary>
    /// Header requests, keyed the same way as m_WWWDic.
    /// </summary>
    private Dictionary<int, AssetBundleRequest> m_ABSDic = new Dictionary<int, AssetBundleRequest>();
    
    private Dictionary<int, LoadTask> m_TaskDic = new Dictionary<int, LoadTask>();

    // Singleton (on demand)
    private LoadManager()
    {

    }

    private static LoadManager m_Instance = null;
    public static LoadManager Instance
    {
        get
        {
            if (m_Instance == null) m_Instance = new LoadManager();
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }
    // Singleton (on demand) END

    public void LoadAsync(string path, string assetName, Type type, Worker.OnComplate complate)
    {
        // With no asset name, only the bundle download is queued, as an independent entry, and no
        // task or callback is registered.
        if (string.IsNullOrEmpty(assetName))
        {
            LoadAsync(path, type);
        }
        else
        {
            LoadTask task = new LoadTask();
            int packKey = path.GetHashCode();
            if (PartsWarehouse.Instance.InquirePackage(packKey))
            {
                // An asset already in the warehouse completes at once, synchronously, without a
                // task entry.
                if (PartsWarehouse.Instance.InquireParts(packKey, assetName.GetHashCode()))
                {
                    if (complate != null)
                    {
                        complate(packKey);
                    }
                    return;
                }

                AssetBundle req = PartsWarehouse.Instance.GetAssetBundlePackage(packKey);
                task.packKey = packKey;
                task.assetName = assetName;
                task.type = type;
                // The bundle is already stored, so the asset load starts now and Update only has
                // to wait for it.
                task.assetBundleReq = req.LoadAsync(assetName, type);
                task.loading = true;

            }
            else
            {
                WWWStatus www = null;
                if (m_WWWDic.TryGetValue(packKey, out www))
                {
                    // A download already queued is reused; marking it non-independent keeps its
                    // entry until this task picks up the bundle.
                    www.independent = false;
                }
                else
                {
                    // Queued as non-independent for the same reason.
                    LoadAsync(path, type, false);
                }

                task.loading = false;
                task.packKey = packKey;
                task.assetName = assetName;
                task.type = type;
                task.assetBundleReq = null;
            }
            task.complate = complate;
            // Keyed by the hash of path plus name. Queuing the same pair again while pending adds
            // its callback to the pending task.
            int taskKey = (path + assetName).GetHashCode();
            LoadTask pending;
            if (m_TaskDic.TryGetValue(taskKey, out pending))
            {
                pending.complate += complate;
            }
            else
            {
                m_TaskDic.Add(taskKey, task);
            }
        }
    }

    /// <summary>
    /// Does nothing if the bundle is already stored or already queued, so repeated calls share one
    /// download. A new entry starts unloaded, and Update begins the request.
    /// </summary>
    public void LoadAsync(string package, Type type, bool independent = true)
    {
        // 判断包裹在本地仓库存不存在
        if (PartsWarehouse.Instance.InquirePackage(package.GetHashCode()))
        {
            return;
        }

        if (!GetWWWReq(package))
        {
            string name = XTAppPath.GetFileName(package);
            var status = new WWWStatus();
            status.path = package;
            status.packName = name;
            status.independent = independent;
            m_WWWDic.Add(package.GetHashCode(), status);
        }
    }

    public void Update()
    {
        // Failed keys are collected and removed after the loop, since a dictionary can't change
        // while it is enumerated. Tasks further down check the same list in this call.
        List<int> failList = new List<int>();
        foreach (var www in m_WWWDic)
        {
            if (!www.Value.loading)
            {
                // 使用WWW类下载AssetBundle，并对它进行缓存
                if (XTAppPath.IsNet)
                {
                    // Over the network, the version from CVersionFile selects the cached copy;
                    // otherwise the bundle is read straight from the path without caching.
                    www.Value.www = WWW.LoadFromCacheOrDownload(XTAppPath.AssetbundleURL + www.Value.path, CVersionFile.Instance.GetFileVersion(www.Value.path));
                }
                else
                {
                    www.Value.www = new WWW(XTAppPath.AssetbundleURL + www.Value.path);
                }
                www.Value.loading = true;
            }
            else if (www.Value.www != null && www.Value.www.isDone && !www.Value.loadMainAsset)
            {
                // Runs once per bundle after the download finishes; a bundle that didn't load
                // takes the failure path.
                if (www.Value.www.assetBundle != null)
                {
                    // Each bundle is expected to carry a TextAsset named PackageHead, whose text
                    // is stored with the bundle.
                    AssetBundleRequest req = www.Value.www.assetBundle.LoadAsync("PackageHead", typeof(TextAsset));
                    m_ABSDic.Add(www.Key, req);
                    www.Value.loadMainAsset = true;
                }
                else
                {
                    // A failed bundle is dropped, and the assets waiting for it are completed
                    // without it.
                    Debug.LogWarning("Package Load Fail");
                    www.Value.www.Dispose();
                    www.Value.www = null;
                    failList.Add(www.Key);
                }
            }
        }
        foreach (var key in failList)
        {
            m_WWWDic.Remove(key);
        }

        List<int> abpList = new List<int>();
        foreach (var ab in m_ABSDic)
        {
            if (ab.Value != null && ab.Value.isDone)
            {
                TextAsset txt = ab.Value.asset as TextAsset;
                // Failed entries never reach m_ABSDic because they get no header request, so the
                // lookup here finds the entry that started this header request.
                PartsWarehouse.Instance.Storage(m_WWWDic[ab.Key].www.assetBundle, m_WWWDic[ab.Key].path, txt.text);
                m_WWWDic[ab.Key].www.Dispose();
                m_WWWDic[ab.Key].www = null;

                // 判断包在本地仓储是取出来的还是右路径缓冲中取出来的，如果是从路径中取的，不得释放池
                if (m_WWWDic[ab.Key].independent)
                {
                    // Non-independent entries stay with www now null, so the first phase skips
                    // them until a task removes them.
                    m_WWWDic.Remove(ab.Key);
                }
                abpList.Add(ab.Key);
            }
        }
        foreach (var key in abpList)
        {
            m_ABSDic.Remove(key);
        }
        abpList.Clear();

        // Tasks run after storage, so a task whose bundle was stored in this call starts its asset
        // load in the same call.
        List<int> tskList = new List<int>();

        foreach (var tsk in m_TaskDic)
        {
            if (tsk.Value.loading)
            {
                if (tsk.Value.assetBundleReq != null && tsk.Value.assetBundleReq.isDone)
                {
                    // A missing asset only logs an error: the callback is not called, and the task
                    // is still removed.
                    if (tsk.Value.assetBundleReq.asset != null)
                    {
                        PartsWarehouse.Instance.StorageObj(tsk.Value.packKey, tsk.Value.assetName.GetHashCode(), tsk.Value.type, tsk.Value.assetBundleReq.asset);

                        if (tsk.Value.complate != null)
                        {
                            tsk.Value.complate(tsk.Value.packKey);
                        }

                        Debug.LogWarning(tsk.Value.type.ToString() + " : " + tsk.Value.assetName + "(" + tsk.Value.assetName.GetHashCode() + ") >>> " + tsk.Value.assetBundleReq.asset.ToString() + " Loading Done !!!!  CallBack!!!");
                    }
                    else
                    {
                        Debug.LogError("Check Asset : " + PartsWarehouse.Instance.GetPackageName(tsk.Value.packKey) + " >>> " + tsk.Value.assetName + "   [" + tsk.Value.type.ToString() + "]");
                    }

                    tsk.Value.assetBundleReq = null;

                    tskList.Add(tsk.Key);
                }
            }
            else if (PartsWarehouse.Instance.InquirePackage(tsk.Value.packKey))
            {
                // The bundle is now stored, so the asset load begins and the kept download entry
                // is removed; when several tasks share one bundle, each tries that removal.
                AssetBundle req = PartsWarehouse.Instance.GetAssetBundlePackage(tsk.Value.packKey);
                tsk.Value.assetBundleReq = req.LoadAsync(tsk.Value.assetName, tsk.Value.type);
                tsk.Value.loading = true;

                // 移除控制参数
                m_WWWDic.Remove(tsk.Value.packKey);
            }
            else if (failList.Contains(tsk.Value.packKey))
            {
                // A failed bundle completes the task with the same callback argument as a success,
                // so the callback can't tell the two apart by its argument.
                if (tsk.Value.complate != null)
                {
                    tsk.Value.complate(tsk.Value.packKey);
                }
                tskList.Add(tsk.Key);
            }
        }

        foreach (var key in tskList)
        {
            m_TaskDic.Remove(key);
        }

    }

    private bool GetWWWReq(string path)
    {
        return GetWWWReq(path.GetHashCode());
    }

    /// <summary>
    /// Checks only whether a download entry exists, whatever its state.
    /// </summary>
    private bool GetWWWReq(int key)
    {
        return m_WWWDic.ContainsKey(key);
    }

    private bool GetAssetBundleReq(string name)
    {
        return GetAssetBundleReq(name.GetHashCode());
    }

    /// <summary>
    /// Checks the task table, whose keys are hashes of path plus asset name.
    /// </summary>
    private bool GetAssetBundleReq(int key)
    {
        return m_TaskDic.ContainsKey(key);
    }   
}
