/*
 * Abstract base for loaders that deliver parts by path and name. mCallBack maps a hash key to a
 * MultiCallBack whose callBack and datas lists run in parallel, so datas[i] is passed to
 * callBack[i].
 */
using UnityEngine;
using System.Collections.Generic;


// 工厂负责对象的创建与不释放
public abstract class Factory
{
    protected Dictionary<int, MultiCallBack> mCallBack = new Dictionary<int, MultiCallBack>();
    protected class MultiCallBack
    {
        public List<BaseCallBack> callBack = new List<BaseCallBack>();
        public List<object> datas = new List<object>();
    }
    public delegate void BaseCallBack(Object obj, object data);
    public delegate void PartCallBack(PartInfo obj, object data);

    public abstract PartInfo Load(string path, string name, System.Type type, BaseCallBack callBack, object data = null); // T表示模型类型mesh animation ugui等等
    public abstract void Install();
    public abstract void Destroy();
}
