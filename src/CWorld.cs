/*
 * Keeps one lazily created instance that holds the UI and cursor camera objects and a short
 * rolling debug log. InitCamera configures the UI camera with orthographicSize 1, a clip range
 * from -100 to 100 and a black solid-color clear, then hands it to CUIManager. UnPreLoad destroys
 * both camera objects through XTLoadMgr and drops the references. Log numbers each message with a
 * running counter and keeps only the newest 20 for GetLog and GetLogCount.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CWorld
{
    private static CWorld m_Instance;
    public static CWorld Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CWorld();
            }
            return m_Instance;
        }
    }
    public static void Destroy()
    {
        m_Instance = null;
    }
    public void InitCamera(Camera objUICamera, Camera objCursorCamera)
    {
        if (objUICamera != null)
        {
            m_goUICamera = objUICamera.gameObject;
            m_goUICamera.camera.orthographicSize = 1.0f;
            m_goUICamera.camera.farClipPlane = 100.0f;
            m_goUICamera.camera.nearClipPlane = -100.0f;
            m_goUICamera.camera.clearFlags = CameraClearFlags.Color;
            // 清屏颜色黑色
            m_goUICamera.camera.backgroundColor = new Color(0.0f, 0.0f, 0.0f);
            // The camera is fully configured before CUIManager receives it.
            CUIManager.Instance.SetUICamera(m_goUICamera.camera);

        }
        else
        {
            Debug.LogError("CWorld.InitCamera.else ");
        }

        if (objCursorCamera != null)
        {
            m_goCursorCamera = objCursorCamera.gameObject;
        }
        else
        {
            Debug.LogError("CWorld.InitCamera.else ");
        }
    }

    public void UnPreLoad()
    {
        XTLoadMgr.Inst.Destroy(Instance.m_goUICamera);
        XTLoadMgr.Inst.Destroy(Instance.m_goCursorCamera);

        Instance.m_goUICamera = null;
        Instance.m_goCursorCamera = null;
    }

    /// <summary>
    /// Resources.Load returns null for a missing path, giving null here. The cast throws
    /// InvalidCastException when the asset found is not a GameObject.
    /// </summary>
    public static GameObject LoadPrefab(string strPath)
    {
        UnityEngine.Object pref = Resources.Load(strPath);
        if (pref != null)
        {
            return (GameObject)UnityEngine.Object.Instantiate(pref);
        }
        return null;
    }

    public Camera GetUICamera()
    {
        // UnityEngine.Object converts to false when destroyed as well as when null, so this
        // returns null after UnPreLoad.
        if (m_goUICamera)
        {
            return m_goUICamera.camera;
        }
        return null;
    }


    public void Log(string strLog)
    {
        m_nLogIdx++;
        string _strLog = m_nLogIdx.ToString();
        _strLog = _strLog + ":" + strLog;
        m_vDebugStr.Add(_strLog);
        // The oldest entry drops once a 21st is added. After 25 calls the list holds messages 6 to
        // 25, and GetLogIdx returns 25.
        if (m_vDebugStr.Count > 20)
        {
            m_vDebugStr.RemoveAt(0);
        }
    }

    /// <summary>
    /// Index 0 is the oldest kept message, and valid indexes run from 0 to GetLogCount() - 1.
    /// </summary>
    public string GetLog(int nIdx)
    {
        return m_vDebugStr[nIdx];
    }

    public int GetLogCount()
    {
        return m_vDebugStr.Count;
    }

    public int GetLogIdx()
    {
        return m_nLogIdx;
    }
    private CWorld() { }
    int m_nLogIdx = 0;
    
    private GameObject m_goUICamera;
    private GameObject m_goCursorCamera;
    List<string> m_vDebugStr = new List<string>();
}
