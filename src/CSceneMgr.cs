/*
 * Runs scene switching as a per-frame state machine that moves at most one load task at a time.
 * LoadScene queues a task built from the m_dicSceneInfo entry for the scene. Each Update call then
 * moves the head task through ReadyLoad, Loading, LoadComplete and possibly LoadPref. Once the
 * task is removed, Update and LastUpdate go back to forwarding to m_objCurScene. When the new
 * scene finishes loading, its object comes from GetSceneScriptObj, and every UILabel found is
 * passed to CStringContainer for text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSceneMgr
{
    protected const float SCENELOAD_MAXPROGRESS = 1.0f;

    protected const string SCENENAME_Login = "LoginTest";
    protected const string SCENENAME_Battle = "BattleTest";
    protected const string SCENENAME_HOME = "CSGHome";

    /// <summary>
    /// Created lazily on first access; Destroy only drops the reference, so the next access builds
    /// a fresh manager with empty scene info and no tasks.
    /// </summary>
    private static CSceneMgr m_Instance;
    public static CSceneMgr Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new CSceneMgr();

            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Starts as a plain CSceneBase so SceneLeave and the per-frame forwards have an object before
    /// the first load.
    /// </summary>
    public CSceneBase m_objCurScene = new CSceneBase();
    public Dictionary<string, ST_SceneInfo> m_dicSceneInfo = new Dictionary<string, ST_SceneInfo>();
    /// <summary>
    /// Holds at most one task, because LoadScene refuses to add while the list is non-empty.
    /// </summary>
    public List<ST_TaskSceneLoad> m_listSceneTask = new List<ST_TaskSceneLoad>();


    public void LoadScene(string szSceneName)
    {
        // A request made while another load is pending is dropped without notice, not queued.
        if (m_listSceneTask.Count > 0)
            return;

        Debug.Log("Start Load Scene: "+ szSceneName);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UILoadMap);

        ST_TaskSceneLoad load = new ST_TaskSceneLoad();
        load.m_nSceneID = szSceneName.GetHashCode();
        load.m_szSceneName = szSceneName;
        // The scene must be registered in m_dicSceneInfo; otherwise GetSceneInfo returns null and
        // this line throws NullReferenceException after the loading UI is already open.
        load.m_szSceneScript = GetSceneInfo(szSceneName).szSceneScript;
        load.m_AsyncInfo = null;
        load.m_emState = ST_TaskSceneLoad.EM_SceneState.EM_SceneState_ReadyLoad;
        m_listSceneTask.Add(load);
        
    }

    // 这是一定先调CUI ，再调CSence
    public void Update()
    {
        //队列空说明已经加载完毕
        if (m_listSceneTask.Count == 0)
        {
            // While a task is pending this is skipped, which is what keeps the null left by
            // SceneLeave from being touched between leaving the old scene and creating the new
            // one.
            m_objCurScene.OnSceneUpdate();
            return;
        }

        ST_TaskSceneLoad LoadTask = m_listSceneTask[0];
        switch (LoadTask.m_emState)
        {
            case ST_TaskSceneLoad.EM_SceneState.EM_SceneState_ReadyLoad:
                //开始加载
                if (LoadTask.m_AsyncInfo == null)
                {
                    //加载场景
                    LoadTask.m_AsyncInfo = Application.LoadLevelAsync(LoadTask.m_szSceneName);

                    // SceneLeave runs only once the async load has actually started; on a null
                    // result the old scene stays current and keeps updating after the failed task
                    // is dropped.
                    if (LoadTask.m_AsyncInfo != null)
                    {
                        //卸载current场景
                        SceneLeave();

                        //开始
                        LoadTask.m_emState = ST_TaskSceneLoad.EM_SceneState.EM_SceneState_Loading;
                    }
                    else
                    {
                        // Handled on the next frame by the default branch, which logs and removes
                        // the task.
                        LoadTask.m_emState = ST_TaskSceneLoad.EM_SceneState.EM_SceneState_Failed;
                    }
                }
                break;
            case ST_TaskSceneLoad.EM_SceneState.EM_SceneState_Loading:
                //加载完成
                if ((LoadTask.m_AsyncInfo.progress >= SCENELOAD_MAXPROGRESS) && LoadTask.m_AsyncInfo.isDone)
                {
                    LoadTask.m_emState = ST_TaskSceneLoad.EM_SceneState.EM_SceneState_LoadComplete;
                }
                break;
            // Example: LoadScene("CSGHome") with szSceneScript "CSGHome" reaches this state after
            // progress hits 1.0 and isDone is true, then a CSGHome object is awakened, pref-loaded
            // and, if ready, started in this same frame.
            case ST_TaskSceneLoad.EM_SceneState.EM_SceneState_LoadComplete:
                //初始化场景数据
                m_objCurScene = GetSceneScriptObj(LoadTask.m_szSceneScript);
                m_objCurScene.szSceneName = LoadTask.m_szSceneName;
                m_objCurScene.OnSceneAwake();
                //中间事件构成逻辑
                m_objCurScene.OnScenePrefLoad();

                // Runs after OnScenePrefLoad so labels created there also receive their localised
                // text.
                UILabel[] labelTextArr = GameObject.FindObjectsOfType<UILabel>();
                foreach (var lab in labelTextArr)
                {
                    CStringContainer.Instance.SetUIStringContent(lab);
                }

                if (m_objCurScene.IsPrefLoadComplete())
                {
                    m_objCurScene.OnSceneStart();
                    Debug.LogWarning("Scene 【" + m_objCurScene.szSceneName + "】 Load Complete.");
                    m_listSceneTask.Remove(LoadTask);
                }
                else
                {
                    // OnSceneStart is postponed; the LoadPref branch polls IsPrefLoadComplete
                    // every frame until it is true.
                    LoadTask.m_emState = ST_TaskSceneLoad.EM_SceneState.EM_SceneState_LoadPref;
                }
                break;
            case ST_TaskSceneLoad.EM_SceneState.EM_SceneState_LoadPref:
                if(m_objCurScene.IsPrefLoadComplete())
                {
                    m_objCurScene.OnSceneStart();
                    Debug.LogWarning("Scene 【" + m_objCurScene.szSceneName + "】 Load Complete.");
                    m_listSceneTask.Remove(LoadTask);
                }
                break;
            // Catches Failed and also Null and Max, so any unexpected state ends the task instead
            // of stalling the queue.
            default:
                Debug.LogError("Scene 【" + LoadTask.m_szSceneName + "】 Load Failed.");
                m_listSceneTask.Remove(LoadTask);
                break;
        }
    }

    public void LastUpdate()
    {
        // Same gate as Update: no late update reaches the scene while a load is in progress.
        if (m_listSceneTask.Count == 0)
        {
            m_objCurScene.OnSceneLateUpdate();
            return;
        }
    }


    public void SceneLeave()
    {
        Debug.LogWarning("Leave Scene: "+ m_objCurScene.szSceneName);
        m_objCurScene.OnSceneLeave();
        // Leaves no current scene until the LoadComplete branch assigns a new one.
        m_objCurScene = null;
    }

    /// <summary>
    /// Matches the script name from the scene info, not the scene name. An unknown or null name
    /// falls to default and yields a bare CSceneBase; for example, "BattleTest" yields a new
    /// BattleTest.
    /// </summary>
    public CSceneBase GetSceneScriptObj(String szSceneScriptName)
    {
        CSceneBase retObj = null;
        switch(szSceneScriptName)
        {
            case SCENENAME_Login:
                retObj = new LoginTest();
                break;
            case SCENENAME_Battle:
                retObj = new BattleTest();
                break;
            case SCENENAME_HOME:
                retObj = new CSGHome();
                break;
            default:
                retObj = new CSceneBase();
                break;
        }

        return retObj;
    }

    public ST_SceneInfo GetSceneInfo(String szSceneName)
    {
        ST_SceneInfo retInfo = null;
        // On a miss TryGetValue leaves retInfo null, which is returned; a null key makes the
        // dictionary throw ArgumentNullException.
        if (m_dicSceneInfo.TryGetValue(szSceneName, out retInfo))
        {
            // do nothing
        }

        return retInfo;
    }

    /// <summary>
    /// One registered scene; LoadScene reads only szSceneScript from it.
    /// </summary>
    public class ST_SceneInfo
    {
        public CSceneBase SceneScript;
        public string szSceneName = string.Empty;
        public string szSceneScript = string.Empty;
    }

    public class ST_TaskSceneLoad
    {
        /// <summary>
        /// Update moves a task forward through these values in order; Failed, Null and Max all end
        /// in removal with an error log.
        /// </summary>
        public enum EM_SceneState
        {
            EM_SceneState_Null = 0,
            EM_SceneState_ReadyLoad = 1,
            EM_SceneState_Loading = 2,
            EM_SceneState_LoadComplete = 3,
            EM_SceneState_LoadPref = 4,
            EM_SceneState_Failed = 5,
            EM_SceneState_Max = 6
        }

        public int m_nSceneID;

        public EM_SceneState m_emState;

        public string m_szSceneName;

        public string m_szSceneScript;

        public AsyncOperation m_AsyncInfo;

        public WWW m_assetDownload;
    }
}
