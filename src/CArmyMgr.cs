/*
 * A lazily created singleton that maps army IDs to CArmy objects; Destroy drops it, so the next
 * Instance access starts with an empty map.
 */
using System.Collections.Generic;

public class CArmyMgr {
  static private CArmyMgr m_Instance = null;
  static public CArmyMgr Instance {
    get {
      if (m_Instance == null) {
        m_Instance = new CArmyMgr();
      }
      return m_Instance;
    }
  }
  static public void Destroy() {
    m_Instance = null;
  }

  public CArmyMgr() { }

  private Dictionary<int, CArmy> m_mArmy = new Dictionary<int, CArmy>();

  public CArmy GetArmy(int nID) {
    CArmy pArmy = null;
    if (m_mArmy.TryGetValue(nID, out pArmy)) {
      return pArmy;
    }
    return null;
  }

  public bool DelArmy(int nID) {
    return m_mArmy.Remove(nID);
  }

  /// <summary>
  /// Keyed by army.ID; Dictionary.Add throws if that ID is already present.
  /// </summary>
  public void AddArmy(CArmy army) {
    m_mArmy.Add(army.ID, army);
  }
}
