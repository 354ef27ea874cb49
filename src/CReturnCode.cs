/*
 * Turns an integer result code into client reactions. AnalyseCode reads bits 16–19 to choose
 * between the success table Code and the failure table ExceptionCode. CatchCode or
 * CatchExceptionCode then logs the value and acts on it. Most successes dismiss the wait indicator
 * through UIWaitMgr.Cancel, some also show a message or play a sound, and the LayoutTo* values
 * start a battle through the matching ready-war UI. Failures mostly show a localized message from
 * CStringContainer through CUIScreenTextMgr. The class is a lazily created singleton.
 */
using System;
using UnityEngine;

public class CReturnCode
{
	public enum Code
	{
		/// <summary>
		/// Values whose bits 16–19 are zero; AnalyseCode sends them to CatchCode.
		/// </summary>
		CodeMask				= 0x00000000,
		/// <summary>
		/// 布阵完成
		/// </summary>
		LayoutComplate			= 0x00000001,
		/// <summary>
		/// 复置参加次数完成
		/// </summary>
		ResetJionCountComplate	= 0x00000002,
		/// <summary>
		/// 复置所有参加次数完成
		/// </summary>
		ResetAllJionCountComplate=0X00000003,
		/// <summary>
		/// 领取章节奖励完成
		/// </summary>
		ChapterAwardComplate	= 0x00000004,
		
		/// <summary>
		/// Handled by cancelling the wait indicator only.
		/// </summary>
		TrialsComplate			= 0x00000005,
		
		/// <summary>
		/// Handled by cancelling the wait indicator and showing the raid-complete message.
		/// </summary>
		RaidComplate			= 0x00000006,
		/// <summary>
		/// 布阵完成，进入战斗
		/// </summary>
		LayoutToPVE				= 0x00000007,
		
		/// <summary>
		/// Starts the battle on the PVP ready-war UI, if that UI exists.
		/// </summary>
		LayoutToPVP				= 0x00000008,
		
		LayoutToTrials			= 0x00000009,
		
		LayoutToGuildRaid		= 0x0000000A,
		
		LayoutToActiv			= 0x00000013,
	};
	
	public enum ExceptionCode
	{
		/// <summary>
		/// Values whose bits 16–19 equal 1; AnalyseCode sends them to CatchExceptionCode.
		/// </summary>
		ExceptionMask			= 0x00010000,
		/// <summary>
		/// 章节星级不够
		/// </summary>
		ChapterStarLack			= 0x00010001,
		/// <summary>
		/// 章节奖励已经领取完
		/// </summary>
		ChapterRewardOver		= 0x00010002,
		/// <summary>
		/// 章节不能更改难度
		/// </summary>
		ChapterChangeDifficulty	= 0x00010003,
		/// <summary>
		/// 英雄数量超出上限
		/// </summary>
		BettleHeros				= 0x00010004,
		/// <summary>
		/// 扫荡体力不够
		/// </summary>
		StaminaInvalid			= 0x00010005,
		/// <summary>
		/// 扫荡金币不够
		/// </summary>
		GlodInvalid				= 0x00010006,
		/// <summary>
		/// 扫荡时参战次数不够
		/// </summary>
		JionCountInvalid		= 0x00010007,
		/// <summary>
		/// 扫荡失败
		/// </summary>
		SweepError				= 0x00010008,
		/// <summary>
		/// 星级不足
		/// </summary>
		StarInvalid				= 0x00010009,
		/// <summary>
		/// 错序领取章节奖励
		/// </summary>
		ChapterRewardUnordered	= 0x0001000A,
	};
	
	private CReturnCode()
	{
	}
	
	private static CReturnCode m_Instance = null;
	
	public static CReturnCode Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CReturnCode();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy()
	{
		m_Instance = null;
	}


	public void AnalyseCode(int code)
	{
		// Keeps bits 16–19 only. Example: 0x00010005 gives 0x00010000 and is handled as
		// StaminaInvalid. 0x00000007 gives 0 and is handled as LayoutToPVE. 0x00020003 matches
		// neither case and only logs a warning.
		int mask = 0x000F0000 & code;
		
		switch (mask)
		{
		case 0X00000000:
			// The cast accepts any int, so a value missing from Code reaches CatchCode's default
			// branch and is logged by number.
			CatchCode((Code)code);
			break;
		case 0X00010000:
			CatchExceptionCode((ExceptionCode)code);
			break;
		default:
			Debug.LogWarning("Unresolved type");
			break;
		}
	}
	
	void CatchCode(Code code)
	{
		Debug.Log(code);
		switch (code)
		{
		// Dismisses the wait indicator and hides the layout menu UI.
		case Code.LayoutComplate:
			UIWaitMgr.Cancel();
			CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuLayout, false);
			break;
		case Code.ResetJionCountComplate:
			UIWaitMgr.Cancel();
			break;
		case Code.ResetAllJionCountComplate:
			UIWaitMgr.Cancel();
			break;
		case Code.TrialsComplate:
			UIWaitMgr.Cancel();
			break;
		case Code.RaidComplate:
		{
			UIWaitMgr.Cancel();
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RaidComplate));
			break;
		}
		// The LayoutTo* cases do not call UIWaitMgr.Cancel. Each fetches its ready-war UI and
		// calls the start method on its component only when that UI exists; otherwise the code is
		// dropped without any log.
		case Code.LayoutToPVE:
		{
			CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve);
			if (ui != null)
			{
				var ct = ui.GetObj().GetComponent<CUIReadyWarPve>();
				ct.BattlePVE();
			}
			break;
		}
		case Code.LayoutToTrials:
		{
			CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarTrials);
			if (ui != null)
			{
				var ct = ui.GetObj().GetComponent<CUIReadyWarTrials>();
				ct.StartBattle();
			}
			break;
		}
		case Code.LayoutToPVP:
		{
			CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPVP);
			if (ui != null)
			{
				var ct = ui.GetObj().GetComponent<CUIReadyWarPvP>();
				ct.StartBattle();
			}
			break;
		}
		case Code.LayoutToGuildRaid:
		{
			CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarGuildRaid);
			if (ui != null)
			{
				var ct = ui.GetObj().GetComponent<CUIReadyWarGuildRaid>();
				ct.StartBattle();
			}
			break;
		}
		case Code.LayoutToActiv:
		{
			CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarActiv);
			if (ui != null)
			{
				var ct = ui.GetObj().GetComponent<CUIReadyWarActiv>();
				ct.StartBattle();
			}
			break;
		}
		// Dismisses the wait indicator, plays the awards sound through CSGMediaPlayer, and shows
		// the chapter-award message.
		case Code.ChapterAwardComplate:
			UIWaitMgr.Cancel();
			CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.ReceiveAwards);
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ChapterAward));
			break;
		default:
			Debug.Log("Log : " + (int)code);
			break;
		}
	}
	void CatchExceptionCode(ExceptionCode code)
	{
		Debug.Log(code);
		switch (code)
		{
		// Only ChapterStarLack and ChapterRewardOver dismiss the wait indicator. The other failure
		// cases only show a message, and SweepError also notifies CSweepMgr before its message.
		case ExceptionCode.BettleHeros:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_BettleHeroCountError));
			break;
		case ExceptionCode.ChapterStarLack:
			UIWaitMgr.Cancel();
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ChapterStarLack));
			break;
		case ExceptionCode.ChapterRewardOver:
			UIWaitMgr.Cancel();
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ChapterRewardOver));
			break;
		case ExceptionCode.ChapterChangeDifficulty:
			// ChapterChangeDifficulty is reported with the elite-lock string.
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_EliteLock));
			break;
		case ExceptionCode.StaminaInvalid:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_StaminaInvalid));
			break;
		case ExceptionCode.GlodInvalid:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_GlodInvalid));
			break;
		case ExceptionCode.JionCountInvalid:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_JionCountInvalid));
			break;
		case ExceptionCode.SweepError:
			CSweepMgr.Instance.Error(null);
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_SweepError));
			break;
		case ExceptionCode.StarInvalid:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_StarInvalid));
			break;
		case ExceptionCode.ChapterRewardUnordered:
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_RewardUnordered));
			break;
		// Failure values not listed above are logged as a warning with their number.
		default:
			Debug.LogWarning("Exception : " + (int)code);
			break;
		}
	}
}
