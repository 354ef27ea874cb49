/// <summary>
/// Mirrors one synced bag as an array of per-slot item IDs, while the objects themselves are held
/// and reference-counted in the shared CBagObjMgr. The constructor picks the data layout by RTTI,
/// and LoadData sizes the slots on first load and reports changed slots to listeners. SASCCreator
/// and OnPostDelSubComp share or release objects, and OnSubCompChg turns object edits into slot
/// notifications through FindPos. A positive slot value is an item ID; any other value counts as
/// empty.
/// </summary>
public class CBag : ISynAtomComp {
  public delegate void OnBagChg(int nBagType, int nOwnerID, int nSubID, int nPos, int nItemID);
  // 背包物件
  public enum EM_BAGOBJ {
    Null = 0,
    Item = 1,
    Equip = 2,
    Mat = 3,
    Max
  }
  public enum EUM_BAGTYPE {
    Null = 0,
    PlayerItemBag = 1,
    PlayerEquipBag = 2,
    PlayerMatBag = 3,
    HeroCharactorBag = 4,
  }

  protected CTData m_pData;
  protected int[] m_pIteamID;

  public CBag.OnBagChg m_pdg;

  /// <summary>
  /// Any other RTTI leaves m_pData null, so LoadData must not run on such a bag.
  /// </summary>
  public CBag(int id, int nType) : base(id, nType) {
    nID = id;
    m_pData = null;
    switch ((EM_SAtomCompRTTI)nType) {
      case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_ITEM:
        m_pData = new CTData(20026, nID);
        break;
      case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_EQUIP:
        m_pData = new CTData(20028, nID);
        break;
      case EM_SAtomCompRTTI.EM_SACRTTI_BAG_PLAYER_MAT:
        m_pData = new CTData(20029, nID);
        break;
      case EM_SAtomCompRTTI.EM_SACRTTI_BAG_HERO_EQUIP:
        m_pData = new CTData(20027, nID);
        break;
      default:
        break;
    }
  }

  public override int LoadData(byte[] pData, int nSize) {
    int nLen = m_pData.LoadData(pData, nSize);
    nID = m_pData.GetInt("Id");
    nType = m_pData.GetInt("Type");
    nOwnerID = m_pData.GetInt("OwnerID");
    nSubID = m_pData.GetInt("SubID");

    // The first load fixes the capacity; every later load must report the same value.
    if (m_pIteamID == null) {
      nCapacity = m_pData.GetInt("nCapacity");
      m_pIteamID = new int[nCapacity];
    } else {
      // node: other sync the data in the bag; don't need further recover; 
      CTCheck.CHECK(nCapacity == m_pData.GetInt("nCapacity"));
    }

    // Only changed slots are stored and reported. A positive ID fires only once its object is in
    // CBagObjMgr, while an emptied slot always fires. For example, slot 3 going from 0 to 57, with
    // object 57 registered, calls m_pdg(type, owner, sub, 3, 57).
    for (int i = 0; i < m_pIteamID.Length; ++i) {
      if (m_pIteamID[i] != m_pData.GetInt("stObjs[" + i + "]")) {
        m_pIteamID[i] = m_pData.GetInt("stObjs[" + i + "]");
        if (m_pdg != null) {
          if (m_pIteamID[i] > 0) {
            IBagObj pObj = CBagObjMgr.Instance.GetBagObj(m_pIteamID[i]);
            // node: other sync the data in the bag; don't need further recover; 
            if (pObj != null) {
              m_pdg((int)(EM_SAtomCompRTTI)nType, nOwnerID, nSubID, i, m_pIteamID[i]);
            }
          } else {
            m_pdg((int)(EM_SAtomCompRTTI)nType, nOwnerID, nSubID, i, m_pIteamID[i]);
          }
        }
      }
    }
    return nLen;
  }
  /// <summary>
  /// An object that is already registered is shared and its nRefCount is raised; otherwise a CItem
  /// or CEquip is created and added to the manager.
  /// </summary>
  public override ISynAtomComp SASCCreator(int nRTTI, int id) {
    IBagObj pItem = CBagObjMgr.Instance.GetBagObj(id);
    if (pItem == null) {
      EM_SAtomCompRTTI rtti = (EM_SAtomCompRTTI)nRTTI;
      switch (rtti) {
        case EM_SAtomCompRTTI.EM_SACRTTI_ITEM:
          pItem = new CItem(id);
          break;
        case EM_SAtomCompRTTI.EM_SACRTTI_EQUIP:
          pItem = new CEquip(id);
          break;
        default:
          CTCheck.CHECK(false);
          break;
      }
      CBagObjMgr.Instance.AddBagObj(pItem);
    } else {
      ++pItem.nRefCount;
    }
    return pItem;
  }

  /// <summary>
  /// Gives back one reference; the manager removes the object when its count reaches zero.
  /// </summary>
  public override void OnPostDelSubComp(int nRTTI, int id) {
    EM_SAtomCompRTTI rtti = (EM_SAtomCompRTTI)nRTTI;
    switch (rtti) {
      case EM_SAtomCompRTTI.EM_SACRTTI_ITEM:
      case EM_SAtomCompRTTI.EM_SACRTTI_EQUIP:
        CBagObjMgr.Instance.DelItem(id);
        break;
      default:
        CTCheck.CHECK(false);
        break;
    }
  }
  public override void OnSubCompChg(int nRTTI, int id) {
    EM_SAtomCompRTTI rtti = (EM_SAtomCompRTTI)nRTTI;
    switch (rtti) {
      case EM_SAtomCompRTTI.EM_SACRTTI_ITEM:
      case EM_SAtomCompRTTI.EM_SACRTTI_EQUIP:
        OnBagObjRefush(id);
        break;
      default:
        CTCheck.CHECK(false);
        break;
    }
  }

  /// <summary>
  /// Releases one reference for each filled slot whose object is still registered; the slot array
  /// and the delegates are left as they are.
  /// </summary>
  public void Destroy() {
    if (m_pIteamID == null) return;
    for (int i = 0; i < m_pIteamID.Length; ++i) {
      if (m_pIteamID[i] != 0) {
        IBagObj pItem = CBagObjMgr.Instance.GetBagObj(m_pIteamID[i]);
        if (pItem != null) {
          CBagObjMgr.Instance.DelItem(m_pIteamID[i]);
        }
      }
    }
  }

  public int nID { get; set; }
  public int nCapacity { get; set; }
  public int nOwnerID { get; set; }
  // eg. PlayerID
  public int nSubID { get; set; }
  // eg. EquipPos
  public int nType { get; set; }

  /// <summary>
  /// Before the first LoadData this returns without registering. The replay runs before the
  /// delegate is added, so the new delegate sees each slot once and the existing delegates are not
  /// called.
  /// </summary>
  public void RegistChgDlg(CBag.OnBagChg dlg, bool bEx = true) {
    if (m_pIteamID == null) return;

    if (bEx) {
      for (int i = 0; i < m_pIteamID.Length; i++) {
        if (m_pIteamID[i] > 0) {
          IBagObj pItem = CBagObjMgr.Instance.GetBagObj(m_pIteamID[i]);
          if (pItem != null) {
            dlg((int)(EM_SAtomCompRTTI)nType, nOwnerID, nSubID, i, m_pIteamID[i]);
          }
        } else {
          dlg((int)(EM_SAtomCompRTTI)nType, nOwnerID, nSubID, i, m_pIteamID[i]);
        }
      }
    }

    m_pdg += dlg;
  }

  public void UnRegistChgDlg(CBag.OnBagChg dlg) {
    m_pdg -= dlg;
  }

  public void OnBagObjRefush(int nItemID) {
    int nPos = FindPos(nItemID);
    if (nPos != -1) {
      IBagObj pItem = CBagObjMgr.Instance.GetBagObj(nItemID);
      if (pItem != null) {
        if (m_pdg != null) {
          m_pdg((int)(EM_SAtomCompRTTI)nType, nOwnerID, nSubID, nPos, nItemID);
        }
      }
    }
  }

  /// <summary>
  /// Returns the first slot that holds the ID, or -1 if none does or the bag is not loaded.
  /// </summary>
  public int FindPos(int nItemID) {
    if (m_pIteamID == null) return -1;
    for (int i = 0; i < m_pIteamID.Length; ++i) {
      if (nItemID == m_pIteamID[i]) {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Yields -1 for an unloaded bag, an out-of-range slot or an empty slot.
  /// </summary>
  public int FindItem(int nPos) {
    if (m_pIteamID == null) return -1;
    if (nPos >= 0 && nPos < m_pIteamID.Length && m_pIteamID[nPos] > 0) {
      return m_pIteamID[nPos];
    }
    return -1;
  }

  /// <summary>
  /// Returns the slot count, not the number of occupied slots; it is -1 before the first load.
  /// </summary>
  public int GetItemCount() {
    if (m_pIteamID == null) return -1;
    return m_pIteamID.Length;
  }

  public int GetItemCountInBag() {
    int ret = 0;
    if (m_pIteamID == null) return ret;
    for (int i = 0; i < m_pIteamID.Length; i++) {
      if (m_pIteamID[i] > 0) {
        ret++;
      }
    }
    return ret;
  }

  /// <summary>
  /// Scans nCapacity slots and returns the first empty one, or -1 when all are filled.
  /// </summary>
  public int FindEmptyPos() {
    for (int i = 0; i < nCapacity; i++) {
      if (FindItem(i) == -1) {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Adds up nNum over every slot whose object has that TBID; for example, stacks of 5 and 3 give
  /// 8.
  /// </summary>
  public int GetItemCountByTBID(int nTBID) {
    int sum = 0;
    for (int i = 0; i < nCapacity; i++) {
      if (FindItem(i) > 0) {
        IBagObj Item = CBagObjMgr.Instance.GetBagObj(FindItem(i));
        if (Item != null) {
          if (Item.nTBID == nTBID) {
            sum += Item.nNum;
          }
        }
      }
    }
    return sum;
  }
}
