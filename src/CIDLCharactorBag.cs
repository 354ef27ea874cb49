/*
 * Character collection held twice: a dictionary by ID for lookup and a list for stable index order
 * in UI loops. AddChar and DelChar update both stores, and change listeners receive the character
 * ID plus a removal flag.
 */
using System.Collections.Generic;
using UnityEngine;
public class CIDLCharactorBag
{
    public CIDLCharactorBag()
    {
    }

    protected Dictionary<int, CCharactorBaseData> m_mChar = new Dictionary<int, CCharactorBaseData>();
    protected List<CCharactorBaseData> m_listChar = new List<CCharactorBaseData>();
    
	public CCharactorBaseData[] GetCharctorBaseDataAll()
    {
        return m_listChar.ToArray();
    }

    public CCharactorBaseData GetChar(int id)
    {
        CCharactorBaseData pChar = null;
        if (m_mChar.TryGetValue(id, out pChar))
        {
            return pChar;
        }
        return null;
    }

    // for UI For
    public CCharactorBaseData GetCharByIndex(int nIndex)
    {
        if (nIndex >= 0 && nIndex < m_listChar.Count)
        {
            return m_listChar[nIndex];
        }
        return null;
    }
    
    public int GetCharCount()
    {
        // If the two stores disagree in size, the error is logged and 0 is reported instead of
        // either count.
        if (m_mChar.Count != m_listChar.Count)
        {
            Debug.LogError("CIDLCharBag m_mChar.Count != m_listChar.Count");
            return 0; 
        }
        return m_mChar.Count; 
    }

    public bool DelChar(int nID)
    {

        // The dictionary removal result is returned, and listeners are notified with bRemove true
        // even when the ID was not present.
        bool bRes = m_mChar.Remove(nID);

        bool bResList = false;
        for (int i = 0; i < m_listChar.Count; i++)
        {
            if (m_listChar[i].nID == nID)
            {
                m_listChar.RemoveAt(i);
                bResList = true;
                break;
            }
        }

        if (!bResList)
        {
            Debug.LogWarning("CIDLCharBag DelChar id = " + nID + " from m_listChar,failed!");
        }

        if (m_pdg != null)
        {
            m_pdg(nID, true);
        }
        return bRes;
    }

    public bool AddChar(CCharactorBaseData pChar)
    {
        // Dictionary.Add throws on a duplicate ID before the list is touched, so a duplicate never
        // adds an extra list entry.
        m_mChar.Add(pChar.nID, pChar);
        m_listChar.Add(pChar);
        return true;
    }

    public delegate void OnCharacterChg(int nCharID, bool bRemove); //>- 角色道具包变化委托回调
    public OnCharacterChg m_pdg = null;                  //>- 变化委托对象指针
	public void RegistCharacterChgDlg(OnCharacterChg dlg)    //>-注册回调
    {
        // Existing characters are replayed to the new listener as non-removal events before it is
        // subscribed, so it starts with the full current set.
        foreach (var pChar in m_mChar.Values)
        {
            dlg(pChar.nID, false);
        }
        m_pdg += dlg;
    }
	public void UnRegistCharacterChgDlg(OnCharacterChg dlg)  //>-反注册回调
    {
        m_pdg -= dlg;
    }

    public void OnCharRefresh(CCharactorBaseData pChar)
    {
        Debug.Log("TDL OnCharRefush " + pChar.nID);
        // Only IDs already in the bag are announced; the passed object is used for its ID and is
        // not stored.
        CCharactorBaseData charOld = GetChar(pChar.nID);
        if (charOld != null)
        {
            if(m_pdg != null)
            {
                m_pdg(charOld.nID, false);
            }
        }
    }

}
