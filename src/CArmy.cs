/*
 * Keeps one army's hero formations as a grid of 10 formation types by 20 slots of character IDs,
 * filled either from a message or from a synced data block. As a sync component it gets
 * SASCCreator and OnPostDelSubComp calls that create, share or release characters in
 * CCharactorMgr, and it records in m_listAllCharID the IDs it created. RegistCharacterChgDlg
 * replays the filled slots to each new listener, and Clear empties the grid and deletes each
 * recorded character.
 */
using UnityEngine;

public class CArmy : ISynAtomComp {
  public enum EM_FormationType {
    EM_FormationType_Normal = 0,     // 普通英靈陣形
    EM_FormationType_PVP = 1,        // PVP產生隨機英靈陣形
    EM_FormationType_Saber = 2,      // 假的英靈陣形,針對Saber之騎士王弓騎兵聯軍副本
    EM_FormationType_Rider = 3,      // 假的英靈陣形,針對Rider之騎士王弓騎兵聯軍副本
    EM_FormationType_Lancer = 4,     // 假的英靈陣形,針對Lancer之騎士王弓騎兵聯軍副本
    EM_FormationType_Archar = 5,     // 假的英靈陣形,針對Archer之騎士王弓騎兵聯軍副本
    EM_FormationType_Tower = 6,      // 試煉之塔
    EM_FormationType_Temp01 = 7,     // 測試副本用陣形
    EM_FormationType_Temp02 = 8,     // 測試用(圍剿隨機Boss地穴) 
    EM_FormationType_Temp03 = 9,     // 測試用(圍剿隨機Boss地穴) 
    EM_FormationType_Max
  }

  public const int MAXTYPECOUNT = 10;
  public const int MAXHEROCOUNT = 20;

  public delegate void OnCharacterChg(int nArmyID, int nIndx, int nCharID);

  protected CTData m_pData;
  protected int m_nPlayerID;
  protected int m_nID;

  /// <summary>
  /// Indexed [type, slot]; 0 marks an empty slot.
  /// </summary>
  protected int[,] m_arryHeroPos = new int[MAXTYPECOUNT, MAXHEROCOUNT];
  public CArmy.OnCharacterChg m_pdg;

  private System.Collections.Generic.List<int> m_listAllCharID = new System.Collections.Generic.List<int>();

  /// <summary>
  /// Reads one key per cell; for example, type 3 slot 7 reads "HeroPos3[7]".
  /// </summary>
  public CArmy(CTMsg msg) : base(msg.GetInt("ArmyID"), 1003) {
    m_nID = msg.GetInt("ArmyID");
    m_nPlayerID = msg.GetInt("PlayerID");
    for (int i = 0; i < CArmy.MAXTYPECOUNT; ++i) {
      for (int j = 0; j < CArmy.MAXHEROCOUNT; ++j) {
        m_arryHeroPos[i, j] = msg.GetInt("HeroPos" + i + "[" + j + "]");
      }
    }
    m_pData = new CTData(20047, m_nID);
  }
  public CArmy(int nID) : base(nID, 1003) {
    m_nID = nID;
    m_pData = new CTData(20047, nID);
  }
  /// <summary>
  /// Refreshes the ID, the player and all slots from the parsed block, and returns the byte count
  /// that block reports; no change delegates fire here.
  /// </summary>
  public override int LoadData(byte[] pData, int nSize) {
    int nRetUse = m_pData.LoadData(pData, nSize);
    m_nID = m_pData.GetInt("ArmyID");
    m_nPlayerID = m_pData.GetInt("PlayerID");

    for (int i = 0; i < CArmy.MAXTYPECOUNT; ++i) {
      for (int j = 0; j < CArmy.MAXHEROCOUNT; ++j) {
        if (m_arryHeroPos[i, j] != m_pData.GetInt("HeroPos" + i + "[" + j + "]")) {
          m_arryHeroPos[i, j] = m_pData.GetInt("HeroPos" + i + "[" + j + "]");
        }
      }
    }
    return nRetUse;
  }
  /// <summary>
  /// A character the manager already holds is shared and its nRefCount is raised; otherwise it is
  /// created, registered and recorded. The hero RTTI and any other type return null.
  /// </summary>
  public override ISynAtomComp SASCCreator(int nRTTI, int id) {
    ISynAtomComp pSelfChild = null;
    EM_SAtomCompRTTI EmType = (EM_SAtomCompRTTI)nRTTI;
    switch (EmType) {
      case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER:
        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(id);
        if (pChar == null) {
          pChar = new CCharactorBaseData(id);
          CCharactorMgr.Instance.AddChar(pChar);
          m_listAllCharID.Add(id);
        } else {
          ++pChar.nRefCount;
        }
        pSelfChild = pChar;
        break;
      case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTERHERO:
        break;
      default:
        CTCheck.CHECK(false);
        break;
    }
    return pSelfChild;
  }

  /// <summary>
  /// List.Remove drops only the first matching ID and ignores an ID that is not in the list.
  /// </summary>
  public override void OnPostDelSubComp(int nRTTI, int id) {
    EM_SAtomCompRTTI EmType = (EM_SAtomCompRTTI)nRTTI;
    switch (EmType) {
      case EM_SAtomCompRTTI.EM_SACRTTI_CHARACTER:
        CCharactorMgr.Instance.DelChar(id);
        m_listAllCharID.Remove(id);
        break;
      default:
        CTCheck.CHECK(false);
        break;
    }
  }

  public int ID { get { return m_nID; } }
  public int PlayerID { get { return m_nPlayerID; } }

  /// <summary>
  /// Registered delegates are kept and are not notified.
  /// </summary>
  public void Clear() {
    for (int i = 0; i < CArmy.MAXTYPECOUNT; i++) {
      for (int j = 0; j < CArmy.MAXHEROCOUNT; j++) {
        m_arryHeroPos[i, j] = 0;
      }
    }

    for (int i = 0; i < m_listAllCharID.Count; i++) {
      CCharactorMgr.Instance.DelChar(m_listAllCharID[i]);
    }

    m_listAllCharID.Clear();
  }

  /// <summary>
  /// Slots outside 0..19 are ignored without error; nType is not checked and must lie in 0..9.
  /// </summary>
  public void SetCharID(int nCharID, int nPos, int nType = 0) {
    if (nPos >= 0 && nPos < m_arryHeroPos.GetLength(1)) {
      m_arryHeroPos[nType, nPos] = nCharID;
    }
  }

  int FindPos(int nCharID) {
    return -1;
  }

  /// <summary>
  /// Listeners hear of an update only when FindPos yields a slot and the manager still holds the
  /// character.
  /// </summary>
  public void OnCharRefush(int nCharID) {
    int nPos = FindPos(nCharID);
    if (nPos != -1) {
      CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
      if (pChar != null) {
        if (m_pdg != null) {
          m_pdg(m_nID, nPos, nCharID);
        }
      }
    }
  }

  /// <summary>
  /// The new delegate is called alone, once per nonzero slot whose character the manager holds, in
  /// type-then-slot order.
  /// </summary>
  public void RegistCharacterChgDlg(OnCharacterChg dlg, bool bExcute = true) {
    m_pdg += dlg;
    if (bExcute) {
      for (int i = 0; i < CArmy.MAXTYPECOUNT; i++) {
        for (int j = 0; j < CArmy.MAXHEROCOUNT; j++) {
          if (m_arryHeroPos[i, j] != 0) {
            CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(m_arryHeroPos[i, j]);
            if (pChar != null) {
              dlg(m_nID, i, m_arryHeroPos[i, j]);
            }
          }
        }
      }
    }
  }

  public void UnRegistCharacterChgDlg(OnCharacterChg dlg) {
    m_pdg -= dlg;
  }

  /// <summary>
  /// The arguments are (slot, type), while the array is laid out [type, slot].
  /// </summary>
  public int GetCharID(int nPos, int nTyep = 0) {
    CTCheck.CHECK(nPos >= 0 && nPos < CArmy.MAXHEROCOUNT);
    CTCheck.CHECK(nTyep >= 0 && nTyep < CArmy.MAXTYPECOUNT);

    return m_arryHeroPos[nTyep, nPos];
  }
  /// <summary>
  /// Both overloads return a fresh 20-element copy of one type's row, so callers can change it
  /// without touching the grid.
  /// </summary>
  public void GetHeroIDArryByType(int nType, out int[] arry) {
    arry = new int[CArmy.MAXHEROCOUNT];

    for (int i = 0; i < CArmy.MAXHEROCOUNT; i++) {
      arry[i] = GetCharID(i, nType);
    }
  }
  public int[] GetHeroIDArryByType(int nType) {
    int[] arry = new int[CArmy.MAXHEROCOUNT];

    for (int i = 0; i < CArmy.MAXHEROCOUNT; i++) {
      arry[i] = GetCharID(i, nType);
    }

    return arry;
  }

  public int GetCollectCharCount() {
    return m_listAllCharID.Count;
  }

  /// <summary>
  /// For example, a row of 12, 0, 7 and seventeen zeros gives 2.
  /// </summary>
  public int GetCharNumByType(CArmy.EM_FormationType emType) {
    int count = 0;
    int[] HIDs = GetHeroIDArryByType((int)emType);
    for (int i = 0; i < HIDs.Length; ++i) {
      if (HIDs[i] > 0) {
        ++count;
      }
    }
    return count;
  }

  /// <summary>
  /// An out-of-range index yields 0.
  /// </summary>
  public int GetCollectCharID(int nIndx) {
    if (nIndx >= 0 && nIndx < m_listAllCharID.Count) {
      return m_listAllCharID[nIndx];
    }
    return 0;
  }

  /// <summary>
  /// Adds the ID without registering it in the manager or checking for duplicates, so Clear calls
  /// DelChar once for each entry.
  /// </summary>
  public void AddCollectCharID(int nID) {
    m_listAllCharID.Add(nID);
  }
}
