/*
 * Singleton that receives preload callbacks, logs progress, and sends MsgClientInit through
 * CTMsgProc once the UI counters show loading complete.
 */
using UnityEngine;

public class CClientPreload {
    public enum PreloadType
    {
        PreloadType_UI,
        PreloadType_Effect,
    }

    /// <summary>
    /// Callback shape that matches OnClientPreloadDel.
    /// </summary>
    public delegate void OnLoadProgress(PreloadType emType, GameObject obj);

    static CClientPreload m_Instance = null;
    public static CClientPreload Instance
    {
        get {
            if (m_Instance == null)
            {
                m_Instance = new CClientPreload();
            }
            return m_Instance;
        }
    }	  

    /// <summary>
    /// Only the UI type reads counters; for effects both stay 0, so an effect callback never
    /// triggers entry.
    /// </summary>
    public void OnClientPreloadDel(PreloadType emType, GameObject obj)
    {
        int nCurCount = 0;
        int nAllCount = 0;
        switch (emType)
        {
            case (PreloadType.PreloadType_UI):
                nCurCount = CClientPreload_UI.Instance.GetCurCount();
                nAllCount = CClientPreload_UI.Instance.GetAllCount();
                break;
            case (PreloadType.PreloadType_Effect):
                break;
            default:
                Debug.LogError("OnClientPreloadDel emType = " + emType);
                break;
        }
       
         Debug.Log("OnClientPreloadDel " + nCurCount + "/" + nAllCount + " " + obj.name);
        
        // Requiring nCurCount above zero keeps zero out of zero from counting as done.
        if (nCurCount > 0 && nCurCount >= nAllCount)
        {
            TryToReadyEnterGame();
        }
    }

    public void TryToReadyEnterGame()
    {
        Debug.Log("进入游戏成功");
        CTMsg tmsg = new CTMsg("MsgClientInit");      
        CTMsgProc.Instance.SendTMsg(tmsg);
    }

}
