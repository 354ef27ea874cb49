/*
 * Fills the item detail popup from the bag-object table and closes it when the button is clicked.
 */
using System;
using UnityEngine;


public class CUIItemInfo : MonoBehaviour
{
	public UIButton m_UIButton_Close;
	public UILabel m_UILabel_Name;
	public UILabel m_UILabel_Info;
	public UISprite m_SpriteIcon;
	public UISprite m_UISpriteQual;


	private void Awake ()
	{
		UIEventListener tmpLst = null;
		tmpLst = UIEventListener.Get(m_UIButton_Close.gameObject);
		tmpLst.onClick += this.OnClickClose;
	}

	private void OnClickClose(GameObject go)
	{
		CSGMediaPlayer.Click ();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, false);
	}

	public void SetItemInfo(int nTBID)
	{
		CTBLInfo.ST_BagObjInfo objTblVar = CTBLInfo.Inst.GetBagObjInfo(nTBID);
		
		m_UILabel_Name.text = objTblVar.m_strName;
		
		// The icon arrives later through SetIcon; the text fields are set without waiting for it.
		FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(objTblVar.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, null);
		
		// m_nQuality indexes the quality colour table, and alpha is fixed at 1.
		m_UISpriteQual.color = new Color(UIHelpVars.spriteQualitiColors[objTblVar.m_nQuality].x, UIHelpVars.spriteQualitiColors[objTblVar.m_nQuality].y, UIHelpVars.spriteQualitiColors[objTblVar.m_nQuality].z, 1.0f);
		
		m_UILabel_Info.text = objTblVar.m_strDesc;
	}


	public void SetIcon(UnityEngine.Object obj, object data)
	{
		// data is taken as the picture's PictrueBaseData; its name picks the sprite in the loaded
		// atlas.
		FactoryManager.PictrueBaseData pictrueDataInfo = (FactoryManager.PictrueBaseData)data;
		
		m_SpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
		m_SpriteIcon.spriteName = pictrueDataInfo.name;
	}
}
