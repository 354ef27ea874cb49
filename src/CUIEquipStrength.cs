/*
 * Equipment strengthening panel. SetEquipInfo caches the item's ids and fills in the name, icon,
 * quality colour, cost, success chance and one row per attribute, loading icons asynchronously.
 * Both strengthen buttons check player level, the configured level cap and money, and the
 * ten-times button first checks VIP level. Each then sends MsgEquipStrength with the cached ids
 * and a count of 1 or 10. The ten-times path also opens the separate effect UI. Closing the panel
 * hides it and starts the hide animation of the general info panel if that panel is visible.
 */
using UnityEngine;

public class CUIEquipStrength : IMonoUIBase
{
	public	UILabel									m_uiLabelName;
	public	UILabel									m_uiLabelType;
	public	UILabel									m_uiLabelMoneyCost;
	public	UILabel									m_uiLabelChance;
	public	UIImageButton							m_uiButtonStrengthOne;
	public	UIImageButton							m_uiButtonStrengthTen;
	public	UIButton								m_uiButtonClose;
	public	UISprite								m_uiSpriteIcon;
	public	UISprite								m_uiSpriteQuality;
	public	UISprite[]								m_uiSpritePro;
	public	UILabel[]								m_uiLabelPro;
	public	UILabel[]								m_uiLabelAddPro;
	
	public CUIEquipStrengthEffectRoot objEffectRoot;
	
	protected int									m_nCurID;
	protected int									m_nCurSubID;
	protected int									m_nCurBagType;
	/// <summary>
	/// Position index of the equipment; -1 until SetEquipInfo sets it.
	/// </summary>
	protected int									m_nCurPos = -1;
	
	void Start()
	{
		UIEventListener lsn = null;
		lsn = UIEventListener.Get(m_uiButtonStrengthOne.gameObject);
		// This button uses += and so adds to any existing click handler, while the other two
		// buttons replace theirs.
		lsn.onClick += OnClickStrengthOne;
		
		lsn = UIEventListener.Get(m_uiButtonStrengthTen.gameObject);
		lsn.onClick = OnClickStrengthTen;
		
		lsn = UIEventListener.Get(m_uiButtonClose.gameObject);
		lsn.onClick = OnClickClose;
	}
	
	public void SetEquipInfo( int nID, int nIdx, int nSubID, int nBagType )
	{
		m_nCurID = nID;
		m_nCurPos = nIdx;
		m_nCurSubID = nSubID;
		m_nCurBagType = nBagType;
		// nID must resolve to a CEquip with an equipment table entry for the casts below to yield
		// usable objects.
		IBagObj equipbag = CBagObjMgr.Instance.GetBagObj( nID );
		CEquip equipInfo =  equipbag as CEquip;
		CTBLInfo.ST_BagObjInfo pBagObjInfo = CTBLInfo.Inst.GetBagObjInfo( equipbag.nTBID );
		CTBLInfo.ST_BagEquipInfo info = pBagObjInfo as CTBLInfo.ST_BagEquipInfo;
		// The name is prefixed with the quality colour code and gets a +level suffix only when the
		// level is above zero. For example, level 3 appends " +3".
		m_uiLabelName.text = UIHelpVars.strItemQualityColors[info.m_nQuality] + info.m_strName + (equipInfo.nEquipLev > 0 ? " +" + equipInfo.nEquipLev : string.Empty );
		FactoryManager.Instance.LoadPictrue( CTBLInfo.Inst.GetPictureInfo(info.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, this.OnLoadIconComplete, null );
		
		// All attribute rows are hidden first so rows from a previously shown item do not linger.
		for( int i = 0; i < m_uiLabelPro.Length; ++i )
		{
			NGUITools.SetActive( m_uiLabelPro[i].gameObject, false );
		}
		
		for( int i = 0; i < m_uiLabelAddPro.Length; ++i )
		{
			NGUITools.SetActive( m_uiLabelAddPro[i].gameObject, false );
		}
		
		for( int i = 0; i < m_uiSpritePro.Length; ++i )
		{
			NGUITools.SetActive( m_uiSpritePro[i].gameObject, false );
		}
		
		m_uiSpriteQuality.color = new Color( UIHelpVars.spriteQualitiColors[pBagObjInfo.m_nQuality].x, UIHelpVars.spriteQualitiColors[pBagObjInfo.m_nQuality].y, UIHelpVars.spriteQualitiColors[pBagObjInfo.m_nQuality].z, 1.0f );
		m_uiLabelMoneyCost.text = "" + equipInfo.GetStrengthCost();
		m_uiLabelChance.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipChance) + (int)(equipInfo.GetStrengthRage()) + "%";
		CTBLInfo.ST_EquipAttribute pEquipAttr = CTBLInfo.Inst.GetEquipAttribute( info.m_nBasePropID );
	
		// index counts shown rows, so rows are packed: attribute i goes into the next free UI row,
		// not row i. The UI arrays therefore need as many entries as there are positive
		// attributes.
		int index = 0;
		for( int i = 0; i < pEquipAttr.nPro.Length; ++i )
		{
			if( pEquipAttr.nPro[i] > 0 )		//can show the attr
			{
				NGUITools.SetActive( m_uiLabelPro[index].gameObject, true );
				NGUITools.SetActive( m_uiSpritePro[index].gameObject, true );
				m_uiLabelPro[index].text = "" + equipInfo.GetProperty(i);
				
				// Bonus text appears only below the level cap and when the table gives a positive
				// per-level gain for this attribute. The length check covers an nStrengthPro array
				// shorter than nPro.
				if( equipInfo.nEquipLev < GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthMaxLev) && i < pEquipAttr.nStrengthPro.Length && pEquipAttr.nStrengthPro[i] > 0 )
				{
					NGUITools.SetActive( m_uiLabelAddPro[index].gameObject, true );
					m_uiLabelAddPro[index].text = "[50ff00]+" + pEquipAttr.nStrengthPro[i];
				}
				
				FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
				// The row index travels with the load request so OnLoadProIconComplete updates the
				// right sprite.
				data.nAddi = index;
				// Attribute icon ids are consecutive global params starting at the attack icon,
				// offset by the attribute index i.
				FactoryManager.Instance.LoadPictrue( CTBLInfo.Inst.GetPictureInfo( GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipAttribute_Icon_Atk + i) ), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadProIconComplete, data );
				index++;
			}
		}
	}
	
	public void OnClickStrengthOne( GameObject go )
	{
		CHelpMgr.Instance.OnTrigger( CHelpMgr.EM_HelpTrigger.Click, CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength, go );
		
		IBagObj equipbag = CBagObjMgr.Instance.GetBagObj( m_nCurID );
		CEquip pEquip =  equipbag as CEquip;
		if( !CheckStrength( pEquip ) )
		{
			CSGMediaPlayer.Invalid();
			return;
		}
		
		CSGMediaPlayer.Click();
		
		CTMsg msg = new CTMsg("MsgEquipStrength");
		msg.SetInt("ID", m_nCurID );
		msg.SetInt("Pos", m_nCurPos );
		msg.SetInt("SubID", m_nCurSubID );
		msg.SetInt("BagType", m_nCurBagType );
		msg.SetInt("Count", 1 );
		
		CTMsgProc.Instance.SendTMsg( msg );
	}
	
	public void OnClickStrengthTen( GameObject go )
	{
		// Ten-times strengthening is gated on VIP level before the per-item checks.
		if( CPlayer.Instance.m_info.nVipLevel < GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthTenVipLev) )
		{
			CSGMediaPlayer.Invalid();
			CUIMessageBoxMgr.Instance.ShowMsgBox( CUIMessage.EM_MessageType.EquipStrengthNoVipLev, string.Empty, string.Empty,	CUIMessage.EM_MessageIncomeType.Default, 
								CUIMessage.EM_MessageCostType.Default, 	new int[0] );
			return;
		}
		
		IBagObj equipbag = CBagObjMgr.Instance.GetBagObj( m_nCurID );
		CEquip pEquip =  equipbag as CEquip;
		if( !CheckStrength( pEquip ) )
		{
			CSGMediaPlayer.Invalid();
			return;
		}
		
		CSGMediaPlayer.Click();
		// The effect UI is opened before the request is sent.
		OnCreateTenEffect();
		
		
		CTMsg msg = new CTMsg("MsgEquipStrength");
		msg.SetInt("ID", m_nCurID );
		msg.SetInt("Pos", m_nCurPos );
		msg.SetInt("SubID", m_nCurSubID );
		msg.SetInt("BagType", m_nCurBagType );
		msg.SetInt("Count", 10 );
		
		CTMsgProc.Instance.SendTMsg( msg );
	}
	
	/// <summary>
	/// Returns false and shows the reason in three cases. The same text is shown when the equipment
	/// level has reached the player's level or the configured cap. A message box is shown when
	/// money is below the cost of a single strengthening.
	/// </summary>
	protected bool CheckStrength( CEquip pEquip )
	{
		if( pEquip.nEquipLev >= CPlayer.Instance.m_info.nLev )
		{
			CUIScreenTextMgr.Instance.AddLog( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipLvOver) );
			return false;
		}
		
		if( pEquip.nEquipLev >= GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthMaxLev) )		//如果等级大于等级上限
		{
			CUIScreenTextMgr.Instance.AddLog( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipLvOver) );
			return false;
		}
		
		if( CPlayer.Instance.m_info.dwMoney < pEquip.GetStrengthCost() )
		{
			CUIMessageBoxMgr.Instance.ShowMsgBox( CUIMessage.EM_MessageType.EquipStrengthNoMoney, string.Empty, string.Empty,	CUIMessage.EM_MessageIncomeType.Default, 
								CUIMessage.EM_MessageCostType.Default, 	new int[0] );
			return false;
		}
		
		return true;
	}
	
	public void OnClickClose( GameObject go )
	{
		CSGMediaPlayer.Close();
		CUIManager.Instance.SetUIVisiable( CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength, false, true );
		CUIBase pUIBase = CUIManager.Instance.GetUI( CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo );
		// The hide animation runs only when the general info panel exists and is visible.
		if( pUIBase != null && pUIBase.GetVisiable() == true )
		{
			CUIGeneralInfo pUIGeneralInfo = pUIBase.GetObj().GetComponent<CUIGeneralInfo>();
			pUIGeneralInfo.HideAnimation( true );
		}
	}
	
	public override void OnLoadComplete(object data)
	{
	}
	public override void OnVisibleChange(bool bVisible)
	{
	}
	
	private void OnLoadIconComplete( UnityEngine.Object obj, object data )
	{
		// Expects the loaded object to be a GameObject with a UIAtlas, and data to be
		// PictrueBaseData naming the sprite.
		FactoryManager.PictrueBaseData pData = (FactoryManager.PictrueBaseData)data;
		m_uiSpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>() ;
		m_uiSpriteIcon.spriteName = pData.name;
	}
	
	private void OnLoadProIconComplete( UnityEngine.Object obj, object data )
	{
		FactoryManager.PictrueBaseData pData = (FactoryManager.PictrueBaseData)data;
		// nAddi is the row index set in SetEquipInfo.
		m_uiSpritePro[pData.nAddi].atlas = ((GameObject)obj).GetComponent<UIAtlas>() ;
		m_uiSpritePro[pData.nAddi].spriteName = pData.name;
	}
	
	public void OnCreateOneEffect()
	{
		// Spawns the single-strengthen effect as a child of the icon, at zero offset and unit
		// scale.
		GameObject effectObj = GameObject.Instantiate(objEffectRoot.m_objOneStrengthEffect) as GameObject;
		effectObj.transform.parent = m_uiSpriteIcon.transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.transform.localScale = Vector3.one;
		
	}
	
	public void OnCreateTenEffect()
	{
		CUIManager.Instance.EnforceOpenUI( CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrengthEffect, null, null, false );
	}
}
