/*
 * Collects one record per strengthening attempt and turns them into the result text. The text
 * holds a header chosen by the last record's code, the equipment name with its final level, the
 * total money, and one line per successful or failed attempt. AddRecord and Clear manage the list.
 * m_nCurEquipID and m_nTotalMoney must be set before RefreshRecords. The OK button hides the
 * ten-times strengthening effect UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIEquipStrengthResult : MonoBehaviour
{
	/// <summary>
	/// The outcome code of one attempt, with the level before and after it.
	/// </summary>
	public	class	ST_StrengthRecord
	{
		public	ITMsgProc.ENUM_EquipStrengthAckCode emResCode;
		public	int									nPreLev;
		public	int									nCurLev;
	}
	
	public	UIScrollView								m_uiScrollView;
	public	UIImageButton								m_uiButtonOK;
	public	UILabel										m_uiLabelContent;
	[HideInInspector]
	public	int											m_nTotalMoney = 0;
	[HideInInspector]
	public	int											m_nCurEquipID;
	
	protected	List<ST_StrengthRecord>					m_listResults	= new List<ST_StrengthRecord>();
	
	void Start()
	{
		UIEventListener.Get( m_uiButtonOK.gameObject ).onClick	=	OnClickOK;
	}

	void Update ()
	{
	
	}
	
	public void RefreshRecords()
	{
		if( m_listResults.Count > 0 )
		{
			ITMsgProc.ENUM_EquipStrengthAckCode rescode = m_listResults[m_listResults.Count-1].emResCode;
			
			// When the last code is success or failure, every record counts as an attempt.
			// Otherwise the last record carries the stop reason and is not counted. For example,
			// seven records ending in NoMoney give 6.
			int nCount = (rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Suc || rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Failed )
							? m_listResults.Count : m_listResults.Count-1;
			
			m_uiLabelContent.text = string.Empty;
			string strText = string.Empty;
			// Codes other than these four produce no header line.
			if( rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Suc ||
				rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Failed )
			{
				strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenResOver), nCount ) + "\r\n\r\n";
			}
			else if( rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_NoMoney )
			{
				strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenResNoMoney), nCount ) + "\r\n\r\n";
			}
			else if( rescode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_MaxLev )
			{
				strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenResLvOver), nCount ) + "\r\n\r\n";
			}
			m_uiLabelContent.text += strText;
			
			IBagObj bag = CBagObjMgr.Instance.GetBagObj( m_nCurEquipID );
			CTBLInfo.ST_BagObjInfo info = CTBLInfo.Inst.GetBagObjInfo( bag.nTBID );
			m_uiLabelContent.text += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenResGet) +
				UIHelpVars.strItemQualityColors[info.m_nQuality] + info.m_strName + "+" + m_listResults[m_listResults.Count-1].nCurLev + "\r\n";
			m_uiLabelContent.text += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenMoneyCost) + m_nTotalMoney + "\r\n\r\n";
			
			for( int i = 0; i < m_listResults.Count; ++i )
			{
				ST_StrengthRecord record = m_listResults[i];
				if( record.emResCode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Suc )
				{
					int nLead = record.nCurLev - record.nPreLev;
					// A success that raised the level by two or more is reported as critical, for
					// example 5 to 7. A gain of one uses the plain success text. Attempts are
					// numbered i+1, and records with other codes print nothing.
					if( nLead >= 2 )
					{
						strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenCritical), i+1, record.nCurLev - record.nPreLev ) + "\r\n";
					}
					else
					{
						strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenSuccess), i+1, record.nCurLev - record.nPreLev ) + "\r\n";
					}
					
					m_uiLabelContent.text += strText;
				}
				else if( record.emResCode == ITMsgProc.ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Failed )
				{
					strText = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipTenFailed), i+1 ) + "\r\n";
					m_uiLabelContent.text += strText;
				}
			}
		}
		else
		{
			// An empty list only logs an error and leaves the label unchanged.
			Debug.LogError("None Equip Strength Results");
		}
	}
	
	public void AddRecord( ST_StrengthRecord info )
	{
		// Records accumulate across calls until Clear empties the list.
		m_listResults.Add( info );
	}
	
	public void Clear()
	{
		m_listResults.Clear();
	}
	
	public void OnClickOK( GameObject go)
	{
		CSGMediaPlayer.Click();
		CUIManager.Instance.SetUIVisiable( CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrengthEffect, false, true );
	}
}
