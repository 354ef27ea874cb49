/*
 * Unity asset holding a serialized list of file names, each paired with an integer version that
 * starts at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class FileVersionMgr : ScriptableObject
{
    [Serializable]
    public class FileVersion
    {
        public string m_FileName = string.Empty;
        public int m_Version = 1;
    }

    public List<FileVersion> m_Version = new List<FileVersion>();
}
