/*
 * Runs a multi-run level sweep on the client. SweepStart shows a waiting tip and sends the sweep
 * request. SweepEnd stores the server's results and merges repeated stackable awards. The results
 * panel opens only after both the reply and the waiting animation's end have arrived;
 * complateCount and reqOpenSweepUI coordinate these two events, since either may come first. When
 * the panel loads, OnComplate hides the tip and copies the stored totals, hero data and awards
 * into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSweepMgr
{
	private static CSweepMgr m_Instance = null;

	/// <summary>
	/// Counts waiting-animation ends since the last SweepStart; SweepEnd opens the results panel
	/// directly only once this exceeds one.
	/// </summary>
	private int complateCount;

	/// <summary>
	/// Set by SweepEnd when the reply arrives before enough animation ends, so that OnAnimationEnd
	/// opens the panel instead.
	/// </summary>
	private bool reqOpenSweepUI = false;

	private CUISweepWait sweepWait;

	private CUISweep uiSweep;

	private int m_PlayerID;

	private int m_BeforeLv;

	private int m_SweepCount;

	private int m_Money;

	private int m_Exp;

	private int m_Soul;

	private int m_HeroExp;

	private int m_SpOver;

	private int m_CountOver;

	private List<int> m_HeroStage = new List<int>();

	private List<CTBLInfo.Award> m_awards = new List<CTBLInfo.Award>();

	private CSweepMgr()
	{
	}

	public static CSweepMgr Instance
	{
		get
		{
			if (CSweepMgr.m_Instance == null)
			{
				CSweepMgr.m_Instance = new CSweepMgr();
			}
			return CSweepMgr.m_Instance;
		}
	}

	public static void Destroy()
	{
		CSweepMgr.m_Instance = null;
	}

	public void SweepStart(int levelID, int count)
	{
		// The tip's load callback wires up OnAnimationEnd; the counter is reset after sending, so
		// counts from a previous sweep are discarded.
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISweepTip, new XTLoadTask.OnComplate(this.OnWaitComplate), null, false);
		CTMsg cTMsg = new CTMsg("MsgSweep");
		cTMsg.SetInt("PlayerId", CPlayer.Instance.m_PlayerID);
		cTMsg.SetInt("LevelID", levelID);
		cTMsg.SetInt("Count", count);
		CTMsgProc.Instance.SendTMsg(cTMsg);
		this.complateCount = 0;
	}

	private void OnWaitComplate(UnityEngine.Object obj, object data)
	{
		if (this.sweepWait == null)
		{
			GameObject objWait = obj as GameObject;
			if (objWait != null)
			{
				this.sweepWait = objWait.GetComponent<CUISweepWait>();
			}
			// Hooked only on the first load, because the cached component is reused for later
			// sweeps.
			this.sweepWait.onFinished = new CUISweepWait.OnFinished(this.OnAnimationEnd);
		}
		this.sweepWait.OnEnabled();
	}

	private void OnComplate(UnityEngine.Object obj, object data)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISweepTip, false, true);
		if (this.uiSweep == null)
		{
			GameObject objSweep = obj as GameObject;
			if (objSweep != null)
			{
				this.uiSweep = objSweep.GetComponent<CUISweep>();
			}
		}
		if (this.sweepWait == null)
		{
			GameObject objWait = obj as GameObject;
			if (objWait != null)
			{
				this.sweepWait = objWait.GetComponent<CUISweepWait>();
			}
		}
		this.sweepWait.OnDisabled();
		this.uiSweep.Exp = this.m_Exp;
		this.uiSweep.Money = this.m_Money;
		this.uiSweep.Soul = this.m_Soul;
		this.uiSweep.SweepCount = this.m_SweepCount;
		this.uiSweep.SweepSp = this.m_SpOver;
		// Shows the change from the level stored by SweepEnd to the player's current level.
		this.uiSweep.LevelChange(this.m_BeforeLv, CPlayer.Instance.m_info.nLev);
		this.uiSweep.ShowHero(this.m_HeroExp, this.m_HeroStage.ToArray());
		this.uiSweep.ShowItem(this.m_awards.ToArray());
	}

	private void OnAnimationEnd()
	{
		this.complateCount++;
		if (this.reqOpenSweepUI && this.complateCount != 0)
		{
			// Clearing the flag stops later animation ends from reopening the panel for the same
			// reply.
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISweep, new XTLoadTask.OnComplate(this.OnComplate), null, false);
			this.reqOpenSweepUI = false;
		}
	}

	public void Error(CTMsg msg)
	{
		this.sweepWait.OnDisabled();
	}

	public void SweepEnd(CTMsg msg)
	{
		this.m_PlayerID = msg.GetInt("PlayerId");
		this.m_BeforeLv = msg.GetInt("LvStage");
		this.m_SweepCount = msg.GetInt("Count");
		this.m_Money = msg.GetInt("Money");
		this.m_Exp = msg.GetInt("Exp");
		this.m_Soul = msg.GetInt("Soul");
		this.m_HeroExp = msg.GetInt("Hexp");
		this.m_SpOver = msg.GetInt("SpOver");
		this.m_CountOver = msg.GetInt("CountOver");
		int nItemCount = msg.GetInt("ItemCount");
		int nHeroCount = msg.GetInt("HeroCount");
		Debug.LogWarning("Item Count : " + nItemCount + "HeroCount" + nHeroCount);
		this.m_HeroStage.Clear();
		for (int i = 0; i < nHeroCount; i++)
		{
			this.m_HeroStage.Add(msg.GetInt("Hero[" + i + "]"));
		}
		this.m_awards.Clear();
		for (int j = 0; j < nItemCount; j++)
		{
			CTBLInfo.Award award = new CTBLInfo.Award();
			award.BagID = msg.GetInt("Item[" + j + "].ItemID");
			award.BagNum = msg.GetInt("Item[" + j + "].Count");
			// Items whose max stack exceeds one are merged by ID, so entries for one item with
			// counts 2 and 3 become a single award of 5. Other items, and the first item of the
			// reply, are appended as separate entries.
			if (CTBLInfo.Inst.GetBagObjInfo(award.BagID).m_nMaxNum > 1 && this.m_awards.Count > 0)
			{
				bool bNewID = true;
				for (int k = 0; k < this.m_awards.Count; k++)
				{
					if (this.m_awards[k].BagID == award.BagID)
					{
						bNewID = false;
						this.m_awards[k].BagNum += award.BagNum;
					}
				}
				if (bNewID)
				{
					this.m_awards.Add(award);
				}
			}
			else
			{
				this.m_awards.Add(award);
			}
		}
		if (this.complateCount > 1)
		{
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISweep, new XTLoadTask.OnComplate(this.OnComplate), null, false);
		}
		else
		{
			this.reqOpenSweepUI = true;
		}
	}
}
