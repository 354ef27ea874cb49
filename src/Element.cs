/*
 * Abstract base for loadable display resources kept as ScriptableObject assets. Subclasses start
 * loading with StartLoad, report GetProgress, build objects with Generate while appending resource
 * keys to the caller's list, and release with Free or ChgLevel.
 */
using System.Collections.Generic;
using UnityEngine;

// 此类负责对 显示对象的持有和加载管理
public abstract class Element : ScriptableObject, IElement
{
    [System.Serializable]
    public class FileInfo
    {
        public string strFilePathName;
        public string strFileName;
    };

    [System.Serializable]
    public class GameObjectHolder
    {
        // T代表type类型 如texture ugui等等GameObject
        public string strObjName;
        public string strObjType;
        /// <summary>
        /// strContent lists what to load; subclasses append one load handle per entry to
        /// ObjContent, in the same order, once loading starts.
        /// </summary>
        public List<XTGameObject> ObjContent;
        public List<FileInfo> strContent = new List<FileInfo>();
    };

    public abstract Object Generate(ref List<int> lResList); // 生成资源对象 带Ugui
    public abstract void Free(); // 释放资源
    public abstract float GetProgress();
    public delegate void OnComplate();
    public abstract bool StartLoad(OnComplate load);
    public abstract void ChgLevel();
    public abstract bool Validity();
    public abstract Object GetObjFromMem();
}
