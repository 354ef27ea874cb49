using UnityEngine;

/// <summary>
/// 管理游戏的基层驱动，整个游戏中最为驱动的一层，无视场景状态每帧会驱动的
/// </summary>
public class BaseUpdate : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
        CTBLInfo.Inst.Init();
    }

    // Update is called once per frame
    void Update()
    {
        LoadManager.Instance.Update();
    }

    /// <summary>
    /// Loader and warehouse singletons are torn down before the final unload, so their assets can
    /// be freed by it.
    /// </summary>
    [ExecuteInEditMode]
    void OnApplicationQuit()
    {
        LoadManager.Destroy();
        PartsWarehouse.Instance.Checkup();
        PartsWarehouse.Destroy();
        
        Resources.UnloadUnusedAssets();
    }

    public static void Exit()
    {
        Application.Quit();
    }
}
