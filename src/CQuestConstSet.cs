/*
 * Builds one shared registry of quest definitions from a table file. LoadFromTBL reads each row's
 * Id and turns the row into an ST_QUEST_TBL with GetQuestTblById. AddQuestConst then creates a
 * CQuestConst from a per-quest file and stores it by id. The set is reached through GetInstance,
 * and lookups or enumeration of the stored CQuestConst objects find nothing until LoadFromTBL has
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CQuestConstSet : IEnumerable
{
    public struct ST_QUEST_TBL
    {
        public int id;
        public EM_QUESTTYPE emType;
        public int points;
        public string effectName;
        public string strIntro;
        public int nQuestType;     //任务类型1：主线任务，2：日常任务，3：事件任务，4：星级任务
        public int nStars;
    }
    public IEnumerator GetEnumerator()
    {
        foreach (KeyValuePair<int, CQuestConst> kvp in m_mQuestConst)
        {
            yield return kvp.Value;
        }
    }

    private CQuestConstSet()
    {
        m_bLoad = false;
    }

    public static CQuestConstSet GetInstance()
    {
        if (Singleton == null)
            Singleton = new CQuestConstSet();
        return Singleton;
    }
    public bool LoadFromTBL(string szFile)
    {
        if (m_bLoad)
            return true;
        m_pTblQuest = new CTBLLoader();
        m_pTblQuest.LoadFromFile(szFile);
        // Each iteration repositions the loader with GoToLineByIndex before reading, because
        // GetQuestTblById moves the same loader's current line by id.
        for (int i = 0; i < m_pTblQuest.GetLineCount(); i++)
        {
            m_pTblQuest.GoToLineByIndex(i);
            int idQuest;
            m_pTblQuest.GetIntByName("Id", out idQuest);

            // The id is padded to at least four digits, so id 7 gives config/Quest/Quest_0007
            // while 12345 stays Quest_12345.
            string szQstFile = string.Format("config/Quest/Quest_{0:0000}", idQuest); ;

            ST_QUEST_TBL QuestTbl;

            if (GetQuestTblById(idQuest, out QuestTbl))
            {
                AddQuestConst(szQstFile, ref QuestTbl);
            }
        }

        // The set is marked loaded even when rows were skipped, so any later call returns true at
        // once without rereading the file.
        return m_bLoad = true;
    }

    public CQuestConst GetQuestConst(int idQuest)
    {
        if (m_mQuestConst.ContainsKey(idQuest))
        {
            CQuestConst pQuest = null;
            if (m_mQuestConst.TryGetValue(idQuest, out pQuest))
            {
                return pQuest;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns false only when no table has been loaded or it has no lines; otherwise it returns
    /// true after reading the row chosen by GoToLineByID, with nQuestType taken from the BeVip
    /// column.
    /// </summary>
    public bool GetQuestTblById(int idQuest, out ST_QUEST_TBL tblQuest)
    {
        tblQuest = new ST_QUEST_TBL();

        if (m_pTblQuest == null || m_pTblQuest.GetLineCount() == 0)
            return false;

        m_pTblQuest.GoToLineByID(idQuest);
        m_pTblQuest.GetIntByName("Id", out tblQuest.id);
        int nType = 0;
        m_pTblQuest.GetIntByName("Type", out nType);
        tblQuest.emType = (EM_QUESTTYPE)nType;
        m_pTblQuest.GetIntByName("Points", out tblQuest.points);
        m_pTblQuest.GetStringByName("Effect", out tblQuest.effectName);
        m_pTblQuest.GetStringByName("Intro", out tblQuest.strIntro);
        m_pTblQuest.GetIntByName("BeVip", out tblQuest.nQuestType);
        m_pTblQuest.GetIntByName("Star", out tblQuest.nStars);
        
        return true;
    }

    public bool IsLoad() { return m_bLoad; }

    protected bool AddQuestConst(string szQstFile, ref ST_QUEST_TBL tblInfo)
    {
        //没挂过
        if (GetQuestConst(tblInfo.id) != null)
            return false;

        // A null result leaves nothing stored and returns false, as does an id that is already
        // present, which keeps the first entry.
        CQuestConst pQuestConst = CQuestConst.CreateFromFile(szQstFile, tblInfo.id, tblInfo.emType);
        if (pQuestConst == null)
            return false;
        pQuestConst.SetQuestSecondType(tblInfo.nQuestType);
        pQuestConst.SetQuestStars(tblInfo.nStars);
        m_mQuestConst.Add(tblInfo.id, pQuestConst);

        return true;
    }

    private CTBLLoader m_pTblQuest;

    private Dictionary<int, CQuestConst> m_mQuestConst = new Dictionary<int, CQuestConst>();

    bool m_bLoad = false;

    private static CQuestConstSet Singleton;
}
