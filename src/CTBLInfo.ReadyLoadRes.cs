/*
 * Lists resources to load in advance, keyed by ID, each with a type, path and resource name.
 * GetReadyLoadRes returns one entry, and GetAllReadyLoadRes returns the whole dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class CTBLInfo
{
    public class ST_ReadyLoadRes
    {
        public int nID;
        public int nType;
        public string strPath;
        public string strName;
    }

    protected Dictionary<int, ST_ReadyLoadRes> m_ReadLoadRes = new Dictionary<int, ST_ReadyLoadRes>();

    public void LoadReadyLoadRes(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_ReadyLoadRes res = new ST_ReadyLoadRes();
            loader.GetIntByName("ID", out res.nID);
            loader.GetIntByName("Type", out res.nType);
            loader.GetStringByName("Path", out res.strPath);
            // The Res column fills strName.
            loader.GetStringByName("Res", out res.strName);
            m_ReadLoadRes.Add(res.nID, res);
        }
    }

    public ST_ReadyLoadRes GetReadyLoadRes(int nID)
    {
        ST_ReadyLoadRes res = null;
        if (m_ReadLoadRes.TryGetValue(nID, out res))
            return res;
        return null;
    }

    /// <summary>
    /// Returns the live dictionary, so adding or removing entries through it changes the table
    /// itself.
    /// </summary>
    public Dictionary<int, ST_ReadyLoadRes> GetAllReadyLoadRes()
    {
        return m_ReadLoadRes;
    }
}
