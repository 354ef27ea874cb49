/*
 * Bootstraps the game once and then drives it every frame from a single persistent object. Awake
 * hooks the log callback, keeps this object and the battle camera across scene loads, starts
 * analytics, builds the scene table from two index-paired inspector lists, initialises the table,
 * audio and media singletons, walks the msgDef folder creating a CTMsg per XML file, and creates
 * the loading-screen UIs. Start then loads the login scene. Update ticks the managers in a fixed
 * order and shows one network-error box when the connection fails. OnApplicationQuit tears the
 * singletons down.
 */
using UnityEngine;

using System.Collections.Generic;

public class CMNGlobalUpdate : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector: Awake reads its gameObject before any other setup runs,
    /// so a null here throws and skips all initialisation.
    /// </summary>
    public Camera GlobalBattleCamera = null;
    public UICamera GlobalUICamera = null;   
	public int analyticsDebugMode;

	/// <summary>
	/// Static copy set in Awake, so other code can reach the battle camera without a reference to
	/// this component.
	/// </summary>
	public static Camera pBattleCamera = null;

    /// <summary>
    /// Paired by index with m_listSceneScript: entry i here names the scene whose script is entry i
    /// there. InitSceneInfo refuses to build when the counts differ.
    /// </summary>
    public List<string> m_listSceneName = new List<string>();
    public List<string> m_listSceneScript = new List<string>();

    public int isNet = 1;

    public enum BVSSTATUS
    {
        PVE = 0,
        REQUERST_SERVER = 1,
    }

    void Awake()
    {
		// Registered first, so warnings and errors raised by the rest of Awake already reach
		// ProcessException.
		Application.RegisterLogCallback(ProcessException);

        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(GlobalBattleCamera.gameObject);

        pBattleCamera = GlobalBattleCamera;

		PlatformSdk.SetAnalyticsDebug(analyticsDebugMode == 1 ? true : false);
		PlatformSdk.StartAnalytics();
		anysdk.AnySDKUser.setListener(AndroidSdk.OnUserAction);
		ProjectAnalytics.SignIn(ProjectAnalytics.LoginType.StartUp);

        InitSceneInfo();
				
        CTBLInfo.Inst.Init();

        CAudio.Instance.Init();
		CSGMediaPlayer.Instance.Init();

        CQuestConstSet.GetInstance().LoadFromTBL("config/tbl/quest");

        // 循环 加载msgDef
        System.Collections.Stack stack = new System.Collections.Stack();
        // Depth-first walk with an explicit stack instead of recursion. The path is relative and
        // resolved against the process working directory by System.IO.
        stack.Push("Assets\\Resources\\config\\msgDef");

        while (stack.Count > 0)
        {
            string dir = (string)stack.Pop();
            string DirFilePath = string.Empty;

            try
            {               
                // Popped entries are normally directories. This branch only handles a path that is
                // itself a file.
                if (System.IO.File.Exists(dir))
                {
                    string strExtension = System.IO.Path.GetExtension(dir);

                    if (strExtension == ".xml")
                    {
                        // get filename without extension
                        string file = System.IO.Path.GetFileNameWithoutExtension(dir);

                        // Only the bare name is passed: "...\msgDef\Login.xml" gives "Login". The
                        // created object is not kept here.
                        CTMsg tMsg = new CTMsg(file);
                    }
                }

                if (System.IO.Directory.Exists(dir))
                {
                    string[] files = System.IO.Directory.GetFiles(dir);

                    for (int i = 0; i < files.Length; i++)
                    {
                        // Kept outside the loop so the catch can report the file in progress. It
                        // stays empty if the failure happens before the loop.
                        DirFilePath = files[i];

                        string strExtension = System.IO.Path.GetExtension(DirFilePath);

                        if (strExtension == ".xml")
                        {
                            // get filename without extension
                            string file = System.IO.Path.GetFileNameWithoutExtension(files[i]);

                            CTMsg tMsg = new CTMsg(file);
                        }
                    }

                    // Subfolders are pushed after the current folder's files are handled. The last
                    // one pushed is walked next.
                    foreach (string str in System.IO.Directory.GetDirectories(dir))
                    {
                        stack.Push(str);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failing folder is only logged. The walk continues with what is left on the
                // stack.
                Debug.LogError("Could not access file: \"" + DirFilePath + "\"[" + ex.Message + "]");
            }
        }

		// Load UI_Loading
		PrefabLoadUI ();
    }

    public void InsertSceneInfo(int nIdx)
    {
        // Accepts 0..Count-1, or any index when both lists are empty. With Count 3, nIdx 3 is
        // rejected, so this never appends at the end.
        if (m_listSceneName.Count == 0 ||
            (nIdx < m_listSceneName.Count && nIdx >= 0))
        {
            m_listSceneName.Insert(nIdx, string.Empty);
            m_listSceneScript.Insert(nIdx, string.Empty);
        }
        else
        {
            Debug.LogError("Insert SceneInfo Index is Error");
        }
    }

    public void DeleteSceneInfo(int nIdx)
    {
        // Has no range check. An out-of-range index throws from the first RemoveAt, before either
        // list changes.
        m_listSceneName.RemoveAt(nIdx);
        m_listSceneScript.RemoveAt(nIdx);
    }

	/// <summary>
	/// 初始化场景信息
	/// </summary>
	public void InitSceneInfo()
	{
	    // Cleared first, so a repeated call rebuilds the table instead of adding to it.
	    CSceneMgr.Instance.m_dicSceneInfo.Clear ();

        if (m_listSceneName.Count == m_listSceneScript.Count)
        {
            for (int i = 0; i < m_listSceneName.Count; ++i)
            {
                CSceneMgr.ST_SceneInfo info = new CSceneMgr.ST_SceneInfo();

                info.szSceneName = m_listSceneName[i];
                info.szSceneScript = m_listSceneScript[i];

                // Dictionary.Add throws on duplicate names, for example two empty names left by
                // InsertSceneInfo.
                CSceneMgr.Instance.m_dicSceneInfo.Add(info.szSceneName, info);
            }
        }
        else
        {
            Debug.LogError("Scene Info Init Error");
        }
	}

	void PrefabLoadUI()
	{
		Dictionary<int, CTBLInfo.CUIPrefab> dicUIInfo = CTBLInfo.Inst.GetUI_Loading ();

		foreach(int key in dicUIInfo.Keys)
		{
			// Each key of the loading table is cast to a UI identity, and that UI is created.
			CUIManager.Instance.CreateUI ((CClientPreload_UI.UIIdentity)key, false, null, null, false, false);
		}
	}

	 
    void Start()
    {
        // Start runs after every Awake, so the scene table and singletons are ready before the
        // first scene loads.
        CSceneMgr.Instance.LoadScene("SG_Login");
    }

    void OnDestroy()
    {
		PlatformSdk.StopAnalytics();
	}

    /// <summary>
    /// 逻辑update
    /// </summary>
    void Update()
    {
        CTMsgProc.Instance.Update();
        CAudio.Instance.Update();
        LoadManager.Instance.Update();
        CSceneMgr.Instance.Update();
        CRoleManager.Instance.Update();
        CInputManager.Instance.UpdateInput();

        TalkingData.Instance.OnUpdate();

        // On Android the Back button arrives as Escape.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
			PlatformSdk.Quit(true);
		}

        // m_isNeedExit latches, so the error box appears once rather than every frame while the
        // state stays EM_Error.
        if (!m_isNeedExit && CTMsgProc.Instance.m_emConnState == ITMsgProc.EM_CONNSTATE.EM_Error)
        {
            m_isNeedExit = true;

            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NetworkError,string.Empty,string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default);
        }
    }

	[ExecuteInEditMode]
	void OnApplicationQuit()
	{
		// Destruct NTMsgInfo
		DynamicObject.Instance.Clear ();
        DynamicObject.Destroy();

        LoadManager.Destroy ();

        PartsWarehouse.Instance.Checkup ();
        PartsWarehouse.Destroy ();

        CRoleManager.Destroy();
        CInputManager.Destroy();

        CFightingForce.Release();
        TalkingData.Instance.OnDestroy();
        Resources.UnloadUnusedAssets();
    }

	private void ProcessException(string condition, string stackTrace, LogType type)
	{
		// Plain Log messages are dropped. Each kept entry writes a type-tagged line and then its
		// stack trace.
		if (type == LogType.Warning || type == LogType.Error || type == LogType.Exception) {
			XTFile.Instance.Log ("[" + type.ToString () + "]:" + condition);
			XTFile.Instance.Log (stackTrace);
		}
	}

    public class BattleValueEx 
    {
        /// <summary>
        /// Shared static battle context, with every field starting at -1.
        /// </summary>
        public static int CurrLevel = -1;
		public static int CurrGuildRaid = -1;
        public static int CurrActivShowID = -1;
        public static int CurrActivID = -1;
        public static int CurrActivFightID = -1;
		public static int CurrItemSrcID = -1;
    }

    /// <summary>
    /// 初始化一些特效 只初始化一次
    /// </summary>
    public static void StartReadyLoadRes()
    {
        foreach (CTBLInfo.ST_ReadyLoadRes readyLoadRes in CTBLInfo.Inst.GetAllReadyLoadRes().Values)
        {
            PartInfo pPartInfo = FactoryManager.Instance.Load(readyLoadRes.strPath, readyLoadRes.strName, FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));

            // Entries of type 1 are loaded and then destroyed straight away. Other entries stay
            // loaded.
            if (readyLoadRes.nType == 1)
            {
                Object.Destroy(pPartInfo.data as GameObject);
                FactoryManager.Instance.DestroyObject(ref pPartInfo);
            }
        }
    }

    /// <summary>
    /// Only ever set to true in Update. Nothing shown resets it.
    /// </summary>
    private bool m_isNeedExit = false;
}
