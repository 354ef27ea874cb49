/*
 * Holds two tables: soldier groups by step type, and alliance-support entries. LoadStepTypeInfo
 * builds a two-level index from character type to step type to the soldier IDs, in file order.
 * GetStepTypeList reads that index back and returns null when either level is missing.
 * LoadAllianceSupInfoByLoader stores support rows keyed by ID and sets the emAllianceSup flag; the
 * step-type loader sets no flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class CAllianceSupport
    {
        public int nID;
        public int nSupType;
        public int nSupCost;
        public int nReward;
        public int nUnlockLev;
    }

    /// <summary>
    /// Character type, then step type, then the soldier IDs in the order their rows appear.
    /// </summary>
    private Dictionary<EM_CharType, Dictionary<int, List<int>>> m_mStepType = new Dictionary<EM_CharType, Dictionary<int, List<int>>>();
    private Dictionary<int, CAllianceSupport> m_mAllianceSupInfo = new Dictionary<int, CAllianceSupport>();

    private void LoadStepTypeInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            string strType = string.Empty;
            loader.GetStringByName("Type", out strType);
            // The Type cell must be an EM_CharType name such as "EM_CharType_Saber", or its
            // number. Any other text makes Enum.Parse throw an ArgumentException.
            EM_CharType emType = (EM_CharType)Enum.Parse(typeof(EM_CharType), strType);
            int nStepType = 0;
            loader.GetIntByName("Steptype", out nStepType);
            int nSoldierID = 0;
            loader.GetIntByName("SoldierID", out nSoldierID);

            // Inner dictionaries and lists are created the first time a type or step type is seen.
            // Example: rows (Saber, 2, 301) and (Saber, 2, 302) leave m_mStepType[Saber][2] as
            // [301, 302].
            Dictionary<int, List<int>> dicStepType = null;
            if (!m_mStepType.TryGetValue(emType, out dicStepType))
            {
                dicStepType = new Dictionary<int, List<int>>();
                m_mStepType.Add(emType, dicStepType);
            }
            List<int> listSoldier = null;
            if (!dicStepType.TryGetValue(nStepType, out listSoldier))
            {
                listSoldier = new List<int>();
                dicStepType.Add(nStepType, listSoldier);
            }
            listSoldier.Add(nSoldierID);
        }
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so a caller that changes it changes the table.
    /// </summary>
    public List<int> GetStepTypeList(EM_CharType emType, int nStepType)
    {
        Dictionary<int, List<int>> dicStepType = null;
        if (m_mStepType.TryGetValue(emType, out dicStepType))
        {
            List<int> listSoldier = null;
            if (dicStepType.TryGetValue(nStepType, out listSoldier))
                return listSoldier;
        }
        return null;
    }

    private void LoadAllianceSupInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CAllianceSupport support = new CAllianceSupport();
            loader.GetIntByName("ID", out support.nID);
            // The table's Type and Cost columns land in nSupType and nSupCost.
            loader.GetIntByName("Type", out support.nSupType);
            loader.GetIntByName("Cost", out support.nSupCost);
            loader.GetIntByName("Reward", out support.nReward);
            loader.GetIntByName("UnlockLev", out support.nUnlockLev);
            m_mAllianceSupInfo.Add(support.nID, support);
        }
        m_bInited[(int)emFileUse.emAllianceSup] = true;
    }

    public CAllianceSupport getAllianceSupInfo(int nID)
    {
        CAllianceSupport support;
        if (m_mAllianceSupInfo.TryGetValue(nID, out support))
            return support;
        return null;
    }
}
