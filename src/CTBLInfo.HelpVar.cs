/*
 * Loads help-guide steps and indexes each one four ways: by ID, by trigger type (first row, and
 * all rows), and by SignID. Each row is parsed into ST_HelpVar, with enum cells resolved by name
 * through Enum.Parse. Desc is passed through CStringContainer.Replace, and Init loads
 * StringContent before this table. The four getters read the matching index and return null when
 * nothing was stored under the key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_HelpVar
    {
        public int nID;
        public int nSignID;
        public int nSave;

        /// <summary>
        /// IDs from the '|'-separated NextIDs cell; null when the cell is empty.
        /// </summary>
        public List<int> listNextID;
        public bool bAutoActive;

        public CClientPreload_UI.UIIdentity emTargetUI;
        public string strTargetName;

        public CHelpMgr.EM_HelpTrigger emTriggerType;
        public int nTrggerValue01;
        public CClientPreload_UI.UIIdentity emTrggerValue02;

        public CUIHelpDialog.EM_ClewPos emClewPos;

        public CClientPreload_UI.UIIdentity emProcUI;
        public string strProcObjName;

        /// <summary>
        /// Loaded from the ChildSize_x and ChildSize_y columns.
        /// </summary>
        public int nTargetSize_x; public int nTargetSize_y;

        public string strDesc;
        public int nOffsetX;
        public int nOffsetY;
    }

    /// <summary>
    /// Every row by its Id; a repeated Id makes Add throw.
    /// </summary>
    protected Dictionary<int, ST_HelpVar> m_dirHelpVar_ID = new Dictionary<int, ST_HelpVar>();
    /// <summary>
    /// The first row seen for each trigger type. Later rows with the same trigger are not stored
    /// here.
    /// </summary>
    protected Dictionary<CHelpMgr.EM_HelpTrigger, ST_HelpVar> m_dirHelpVar_Enum_Single = new Dictionary<CHelpMgr.EM_HelpTrigger, ST_HelpVar>();
    /// <summary>
    /// Every row for each trigger type, in file order.
    /// </summary>
    protected Dictionary<CHelpMgr.EM_HelpTrigger, List<ST_HelpVar>> m_dirHelpVar_Enum_Multi = new Dictionary<CHelpMgr.EM_HelpTrigger, List<ST_HelpVar>>();
    /// <summary>
    /// Every row that shares a SignID, in file order.
    /// </summary>
    protected Dictionary<int, List<ST_HelpVar>> m_dicHelpVar_SignID = new Dictionary<int, List<ST_HelpVar>>();

    private void LoadHelpVar(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            ST_HelpVar helpVar = new ST_HelpVar();
            loader.GoToLineByIndex(nLine);
            loader.GetIntByName("Id", out helpVar.nID);
            loader.GetIntByName("SignID", out helpVar.nSignID);

            string strNextIDs = string.Empty;
            loader.GetStringByName("NextIDs", out strNextIDs);
            if (strNextIDs.Length > 0)
            {
                helpVar.listNextID = new List<int>();
                string[] arrNextIDs = strNextIDs.Split('|');
                for (int i = 0; i < arrNextIDs.Length; i++)
                {
                    helpVar.listNextID.Add(Convert.ToInt32(arrNextIDs[i]));
                }
            }

            int nAutoActive = 0;
            loader.GetIntByName("AutoActive", out nAutoActive);
            // Convert.ToBoolean of an int is true for any nonzero value, so 2 also turns it on.
            helpVar.bAutoActive = Convert.ToBoolean(nAutoActive);
            loader.GetIntByName("Save", out helpVar.nSave);

            string strTriggerType = string.Empty;
            loader.GetStringByName("TriggerType", out strTriggerType);
            // TriggerType must name a CHelpMgr.EM_HelpTrigger member; an empty or unknown cell
            // makes Enum.Parse throw.
            helpVar.emTriggerType = (CHelpMgr.EM_HelpTrigger)Enum.Parse(typeof(CHelpMgr.EM_HelpTrigger), strTriggerType);
            loader.GetIntByName("TriggerValue01", out helpVar.nTrggerValue01);

            string strTriggerValue02 = string.Empty;
            loader.GetStringByName("TriggerValue02", out strTriggerValue02);
            // TriggerValue02 is optional; when it is left empty, the field keeps its default enum
            // value.
            if (strTriggerValue02 != string.Empty)
                helpVar.emTrggerValue02 = (CClientPreload_UI.UIIdentity)Enum.Parse(typeof(CClientPreload_UI.UIIdentity), strTriggerValue02);

            string strTriggerUI = string.Empty;
            loader.GetStringByName("TriggerUI", out strTriggerUI);
            // Unlike TriggerValue02, TriggerUI has no empty check, so every row must name a
            // UIIdentity.
            helpVar.emTargetUI = (CClientPreload_UI.UIIdentity)Enum.Parse(typeof(CClientPreload_UI.UIIdentity), strTriggerUI);

            string strClewPos = string.Empty;
            loader.GetStringByName("EmClemPos", out strClewPos);
            // The column is spelled EmClemPos in the table.
            helpVar.emClewPos = (CUIHelpDialog.EM_ClewPos)Enum.Parse(typeof(CUIHelpDialog.EM_ClewPos), strClewPos);

            loader.GetStringByName("ChildName", out helpVar.strTargetName);

            string strProcUI = string.Empty;
            loader.GetStringByName("ProcUI", out strProcUI);
            // ProcObj is read only when ProcUI names a UI; otherwise strProcObjName stays null.
            if (strProcUI != string.Empty)
            {
                helpVar.emProcUI = (CClientPreload_UI.UIIdentity)Enum.Parse(typeof(CClientPreload_UI.UIIdentity), strProcUI);
                loader.GetStringByName("ProcObj", out helpVar.strProcObjName);
            }

            loader.GetIntByName("ChildSize_x", out helpVar.nTargetSize_x);
            loader.GetIntByName("ChildSize_y", out helpVar.nTargetSize_y);
            loader.GetStringByName("Desc", out helpVar.strDesc);
            // Runs after the Desc read, so the stored text is the replaced version.
            CStringContainer.Replace(ref helpVar.strDesc);
            loader.GetIntByName("OffsetX", out helpVar.nOffsetX);
            loader.GetIntByName("OffsetY", out helpVar.nOffsetY);

            m_dirHelpVar_ID.Add(helpVar.nID, helpVar);

            ST_HelpVar single = null;
            // TryGetValue keeps the first row per trigger. A later row with the same trigger is
            // left out of this index only.
            if (!m_dirHelpVar_Enum_Single.TryGetValue(helpVar.emTriggerType, out single))
                m_dirHelpVar_Enum_Single.Add(helpVar.emTriggerType, helpVar);

            List<ST_HelpVar> listMulti = null;
            if (m_dirHelpVar_Enum_Multi.TryGetValue(helpVar.emTriggerType, out listMulti))
            {
                listMulti.Add(helpVar);
            }
            else
            {
                listMulti = new List<ST_HelpVar>();
                listMulti.Add(helpVar);
                m_dirHelpVar_Enum_Multi.Add(helpVar.emTriggerType, listMulti);
            }

            List<ST_HelpVar> listSign = null;
            if (m_dicHelpVar_SignID.TryGetValue(helpVar.nSignID, out listSign))
            {
                listSign.Add(helpVar);
            }
            else
            {
                listSign = new List<ST_HelpVar>();
                listSign.Add(helpVar);
                m_dicHelpVar_SignID.Add(helpVar.nSignID, listSign);
            }
        }
    }

    public ST_HelpVar GetHelpVar_ID(int nID)
    {
        ST_HelpVar helpVar = null;
        if (m_dirHelpVar_ID.TryGetValue(nID, out helpVar))
            return helpVar;
        return null;
    }

    /// <summary>
    /// Returns the first-loaded row for the trigger even when several rows share it;
    /// GetHelpVar_Multi returns all of them.
    /// </summary>
    public ST_HelpVar GetHelpVar_Single(CHelpMgr.EM_HelpTrigger emHelpDef)
    {
        ST_HelpVar helpVar = null;
        if (m_dirHelpVar_Enum_Single.TryGetValue(emHelpDef, out helpVar))
            return helpVar;
        return null;
    }

    public List<ST_HelpVar> GetHelpVar_Multi(CHelpMgr.EM_HelpTrigger emHelpDef)
    {
        List<ST_HelpVar> listHelpVar = null;
        if (m_dirHelpVar_Enum_Multi.TryGetValue(emHelpDef, out listHelpVar))
            return listHelpVar;
        return null;
    }

    /// <summary>
    /// Returns the shared list for the SignID, in file order.
    /// </summary>
    public List<ST_HelpVar> GetHelpVarList_Sign(int nSign)
    {
        List<ST_HelpVar> listHelpVar = null;
        if (m_dicHelpVar_SignID.TryGetValue(nSign, out listHelpVar))
            return listHelpVar;
        return null;
    }
}
