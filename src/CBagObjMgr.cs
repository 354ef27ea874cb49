/*
 * A singleton registry of bag objects by ID, shared by every bag, that keeps their reference
 * counts and a per-ID "new" flag. Objects added before InitSucc are flagged not new and later ones
 * new, until SetObjBeNewFalse clears the flag.
 */
using System.Collections.Generic;

internal class CBagObjMgr {
  static private CBagObjMgr m_Instance = null;
  static public CBagObjMgr Instance {
    get {
      if (m_Instance == null) {
        m_Instance = new CBagObjMgr();
      }
      return m_Instance;
    }
  }
  static public void Destroy() {
    m_Instance = null;
  }

  public CBagObjMgr() { }

  private bool m_bInit = false;

  private Dictionary<int, IBagObj> m_mBagObj = new Dictionary<int, IBagObj>();

  private Dictionary<int, bool> m_mBagObjBeNew = new Dictionary<int, bool>();

  public IBagObj GetBagObj(int id) {
    IBagObj pBagObj;
    if (m_mBagObj.TryGetValue(id, out pBagObj)) {
      return pBagObj;
    }
    return null;
  }

  /// <summary>
  /// Removes the entry only when the decremented nRefCount drops to 0 or below; for example, a
  /// count of 2 becomes 1, the object stays and false is returned.
  /// </summary>
  public bool DelItem(int id) {
    IBagObj pBagObj = GetBagObj(id);
    --pBagObj.nRefCount;
    if (pBagObj.nRefCount > 0) return false;

    return m_mBagObj.Remove(id);
  }
  /// <summary>
  /// The flag is set only for an ID seen for the first time and survives removal, so a re-added ID
  /// keeps its earlier flag.
  /// </summary>
  public bool AddBagObj(IBagObj pObj) {
    m_mBagObj.Add(pObj.nID, pObj);

    if (m_bInit) {
      bool bNouse;
      if (!m_mBagObjBeNew.TryGetValue(pObj.nID, out bNouse)) {
        m_mBagObjBeNew.Add(pObj.nID, true);
      }
    } else {
      bool bNouse;
      if (!m_mBagObjBeNew.TryGetValue(pObj.nID, out bNouse)) {
        m_mBagObjBeNew.Add(pObj.nID, false);
      }
    }

    return true;
  }

  public void InitSucc() {
    m_bInit = true;
  }
  public bool BeInit() {
    return m_bInit;
  }

  /// <summary>
  /// An unknown ID reads as not new.
  /// </summary>
  public bool BeNewBagObj(int nObjID) {
    bool bNew = false;
    m_mBagObjBeNew.TryGetValue(nObjID, out bNew);

    return bNew;
  }
  public void SetObjBeNewFalse(int nObjID) {
    m_mBagObjBeNew[nObjID] = false;
  }
}
