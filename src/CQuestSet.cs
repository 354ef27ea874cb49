/*
 * Holds the runtime quest objects, keyed by quest id. BuildFromConst must run first: it creates
 * one CQuest per static definition and routes each quest's condition-change event to
 * m_dlgtCdnValueChg. LoadData then reads a byte buffer and hands each quest's record to that
 * quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CQuestSet : IEnumerable
{
	private bool m_bActive = false;
	/// <summary>
	/// Once true, BuildFromConst returns immediately and adds nothing.
	/// </summary>
	private bool m_bBuild = false;

	public Dictionary<int, CQuest> m_mQuestVar = new Dictionary<int, CQuest>();
	public CQuest.FDOnCdnValueChg m_dlgtCdnValueChg = null;
		
	public CQuestSet()
	{
		m_bActive = false;
		m_bBuild = false;
	}

	public IEnumerator GetEnumerator()
	{
		foreach(KeyValuePair<int, CQuest> kvp in m_mQuestVar)
		{
			yield return kvp.Value;
		}
	}
	//==method
	public int GetQuestCount()
	{
		return m_mQuestVar.Count;
	}
	//满足条件的数目
	public int GetValidCount(Predicate<CQuest> pred)
	{
		int c = 0;
		foreach(CQuest q in this)
		{
			if(pred(q))
			{
				c++;
			}
		}
		
		return c;
	}
	
	//从静态数据构造。
	public bool BuildFromConst(CQuestConstSet qcs)
	{
		if(m_bBuild)
		{
			return true;
		}

		foreach(CQuestConst qc in qcs)
		{
			CQuest q = new CQuest(qc);
			q.m_dlgtCdnValueChg += OnCdnValueChg;
			// Dictionary.Add throws if two definitions share an id.
			m_mQuestVar.Add(q.GetID(), q);
		}
		return (m_bBuild=true);
	}
	public CQuest GetQuest(int idQuest)
	{
		// Returns null for an unknown id. The callers below treat null as "return 0 or false".
		if(m_mQuestVar.ContainsKey(idQuest))
		{
			CQuest q=null;
			if(m_mQuestVar.TryGetValue(idQuest, out q))
				return q;
			
		}
		
		return null;
	}
	public double GetQuestValue(int idQuest, int nVarIdx)
	{
		CQuest q = GetQuest(idQuest);
		if(null!=q)
		{
			// Returns the static target value of the condition, not its current progress.
			return q.GetQuestConst().GetCdn(nVarIdx).GetRightValue();
		}
		return 0;
	}
	public bool GetQuestVar(int idQuest, int nVarIdx, out double fVal)
	{
		// fVal is zeroed first, so it is defined even when the quest or variable is missing.
		fVal = 0d;
		CQuest q = GetQuest(idQuest);
		if(null!=q)
		{
			if(q.GetVar(nVarIdx, out fVal))
				return true;
		}
		return false;
	}
	//重置任务变量
	public void ResetQuestVar(int idQuest)
	{
		CQuest q = GetQuest(idQuest);
		if(null!=q)
		{
			q.ResetVar();
		}
	}

	//加载静态数据
	/*
	byte
	tbl_version
	short
	quest_total
	short quest_id
	short cdn_buffer_size
	byte[]
	cdn_data_buffer
	*/
	public bool LoadData(ref byte[] pData, int nSize, EM_QUESTBUILD emBuild)
	{
		// Buffer layout: 1 version byte, a short quest count, then for each quest a short id
		// followed by a record whose length only CQuest.LoadData knows. That call advances nHead
		// past the record. BitConverter reads the shorts in machine byte order.
		int nHead = 0;
		int tbl_version = (int)(pData[nHead]);
		Debug.Log (string.Format ("当前questdata信息版本是{0}", tbl_version));
		nHead++;
		
		short nQuestCount = BitConverter.ToInt16(pData, nHead);
		nHead+=sizeof(short);

		for(int j=0; j<nQuestCount; j++)
		{
			short idQuest = BitConverter.ToInt16(pData, nHead);
			nHead += sizeof(short);

			CQuest q = GetQuest(idQuest);
			if(null == q)
			{
				Debug.LogWarning("Null Quest "+idQuest.ToString());
				// An unknown id still has its record read into a throwaway CQuest, so nHead moves
				// past it and later records stay aligned.
				new CQuest(null).LoadData(ref pData, ref nHead, nSize, emBuild);
				continue;
			}

			q.LoadData(ref pData, ref nHead, nSize, emBuild);
		}
		return true;
	}

	//==Debug==
	public void PrintDebug()
	{
		Debug.Log("CQuestSet::PrintDebug() Begin--------------");
		Debug.Log(string.Format("Count:{0}", m_mQuestVar.Count));
		//index	
		string qinfo = string.Format("{0,-6}{1,-18}{2,-24}", "Id","Type|SecType", "CurVal/CdnVal");
		Debug.Log(qinfo);

		foreach(CQuest q in this)
		{
			int cdn_count = q.GetCdnSize();
			for(int i = 0; i < cdn_count; i++)
			{
				IQuestCdn iCdn = q.GetCdn(i);
				QuestCdnConst cdnConst = iCdn.GetConst();

				// Prints one row per condition, not per quest.
				qinfo = string.Format("{0,-6}{1,6}|{2,-6}|{3,12}/{4,-12}|{5,24}",
				                      q.GetID(),//任务id
				                      (iCdn.GetCdnType()==EM_QuestCdnType.EM_QuestCdnType_Attr)?"attr":"var",
									  cdnConst.GetSecType(),//子类型
				                      iCdn.GetCurValue(),//当前值
				                      cdnConst.GetRightValue(),//目标值
				                      q.GetState().ToString());//状态
				Debug.Log(qinfo);
			}
		}
	}

	public bool IsBuild()
	{
		return m_bBuild;
	}

	public int GetQuestPoints()
	{
		int tot = 0;
		// Sums the points of every static quest table entry, whether or not this set has been
		// built. Ids with no table entry are skipped.
		foreach(CQuestConst q in CQuestConstSet.GetInstance())
		{
			CQuestConstSet.ST_QUEST_TBL quest;
			if(!CQuestConstSet.GetInstance().GetQuestTblById(q.GetID(), out quest))
				continue;

			tot += quest.points;
		}
	
		return tot;
	}

	public void OnCdnValueChg(int idQuest, int nIdx, double fValue)
	{
		// Each quest's change event reaches here after BuildFromConst, and it is dropped when no
		// listener is set.
		if(null != m_dlgtCdnValueChg)
		{
			m_dlgtCdnValueChg(idQuest, nIdx, fValue);
		}
	}

}
