/*
 * Lazily created singleton with no further members.
 */
using UnityEngine;

public class CClientPreload_Effect {
    static CClientPreload_Effect m_Instance = null;
    public static CClientPreload_Effect Instance
    {
        get {
            if (m_Instance == null)
            {
                m_Instance = new CClientPreload_Effect();
            }
            return m_Instance;
        }
    }
}
