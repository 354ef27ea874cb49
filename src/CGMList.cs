/*
 * Keeps a process-wide list of distinct GM use ID strings behind a lazily created singleton.
 * Destroy drops the instance, so the next read of Instance starts with an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGMList {
    private CGMList() {

    }

    private static CGMList m_Instance = null;
    public static CGMList Instance {
        get {
            if (m_Instance == null)
                m_Instance = new CGMList();
            return m_Instance;
        }
    }
    /** 
    * 析构函数 
    */
    public static void Destroy() {
        m_Instance = null;
    }
    private List<string> m_lstGMUseID = new List<string>();

    public void ClearUp() {
        
    }

    /// <summary>
    /// A linear scan with string equality, so lookup time grows with the list.
    /// </summary>
    public bool Exists(string useID) {
        foreach (string guid in m_lstGMUseID) {
            if (guid == useID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Duplicates are ignored, and only newly added IDs are logged.
    /// </summary>
    public void AddGMUseID(string useID) {
        if (Exists(useID) == false) {
            m_lstGMUseID.Add(useID);
            Debug.Log("[GMLIST]" + useID);
        }
    }

    public void Print() {
        
    }
}
