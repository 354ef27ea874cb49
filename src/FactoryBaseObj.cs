/*
 * Loads bundle assets through one WorkerBaseObj per path-and-name key and merges repeated
 * requests. The first request creates and starts the worker, requests made while it is loading
 * queue their callback in mCallBack, and requests after it is done get their callback at once with
 * the worker's installed object. The worker reports completion through Complate, which runs and
 * removes every queued callback. Load itself returns null in every branch, so results arrive only
 * through callbacks.
 */
using System.Collections.Generic;

public class FactoryBaseObj : Factory
{
    Dictionary<int, WorkerBaseObj> m_Prefab = new Dictionary<int, WorkerBaseObj>();

    public override PartInfo Load(string path, string name, System.Type type, BaseCallBack callBack, object data = null)
    {
        string strFilePath = path + ".assetBundle";
        // The key is the hash of path + ".assetBundle" + name; for example, ("ui/main", "Panel")
        // hashes "ui/main.assetBundlePanel".
        int nKey = (strFilePath + name).GetHashCode();
        if (!m_Prefab.ContainsKey(nKey))
        {
            m_Prefab.Add(nKey, new WorkerBaseObj());
            if (null != callBack && !mCallBack.ContainsKey(nKey))
            {
                mCallBack.Add(nKey, new MultiCallBack());
                mCallBack[nKey].callBack = new List<BaseCallBack>();
                mCallBack[nKey].datas = new List<object>();
                mCallBack[nKey].callBack.Add(callBack);
                mCallBack[nKey].datas.Add(data);
            }
            // The worker and the first callback are stored before StartLoad, so a completion
            // reported during StartLoad already finds them.
            m_Prefab[nKey].StartLoad(strFilePath, name, type, Complate);
        }
        else if (!m_Prefab[nKey].Done)
        {
            if (!mCallBack.ContainsKey(nKey))
            {
                mCallBack.Add(nKey, new MultiCallBack());
                mCallBack[nKey].callBack = new List<BaseCallBack>();
                mCallBack[nKey].datas = new List<object>();
            }
            if (null != callBack)
            {
                mCallBack[nKey].callBack.Add(callBack);
                mCallBack[nKey].datas.Add(data);
            }
        }
        else
        {
            if (null != callBack)
            {
                callBack(m_Prefab[nKey].Install(), data);
            }
        }
        return null;
    }

    public void Complate(int key)
    {
        MultiCallBack datas;
        // A key with no entry in mCallBack is ignored. Each queued callback calls worker.Install()
        // separately and gets its own data. Removing the entry afterwards sends later Loads for
        // this now-done key straight to the immediate branch.
        if (mCallBack.TryGetValue(key, out datas))
        {
            int nSize = datas.callBack.Count;
            if (nSize != 0)
            {
                WorkerBaseObj worker = m_Prefab[key];
                for (int i = 0; i < nSize; ++i)
                {
                    datas.callBack[i](worker.Install(), datas.datas[i]);
                }
            }
            mCallBack.Remove(key);
        }
    }

    public override void Install()
    {

    }

    public override void Destroy()
    {

    }

    public static void ReverseEngineering(string[] datas, ref Dictionary<int, PartsWarehouse.UseInfo> partsList)
    {
        // Skips the first string, then for each other one adds an empty UseInfo keyed by the hash
        // of the text before its first '|'. Example: "hero|3" adds the key "hero".GetHashCode(). A
        // repeated name makes Dictionary.Add throw.
        bool bPass = true;
        foreach (string a in datas)
        {
            if (bPass)
            {
                bPass = false;
            }
            else
            {
                string[] b = a.Split('|');
                partsList.Add(b[0].GetHashCode(), new PartsWarehouse.UseInfo());
                partsList[b[0].GetHashCode()].InstanceIDs = new List<int>();
            }
        }
    }
}
