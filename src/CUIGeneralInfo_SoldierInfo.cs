/*
 * Shows the soldier currently assigned to a character, with its name, count, attack, defense, HP,
 * text and icon. Init only stores the character id and registers OnSoldierChg on the character.
 * The labels are filled when that callback reports this character. The buttons open the step-up
 * and soldier-change panels, and each panel receives m_nCharID through the callback EnforceOpenUI
 * calls. Pressing an attribute shows a tip, and releasing it hides the tip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGeneralInfo_SoldierInfo : MonoBehaviour
{
	public UIButton m_UIButtonClose;

	public UIImageButton m_UIButtonLevUp;

	public UIImageButton m_UIButtonChg;

	public List<GameObject> m_objAttr;

	public UILabel m_UILabelName;

	public UILabel m_UILabelNum;

	public UILabel m_UILabelHp;
	public UILabel m_UILabelDef;
	public UILabel m_UILabelAtk;
	public UILabel m_UILabelInfo;

    public UISprite m_UISriteIcon;

	/// <summary>
	/// Holds -1 until Init runs; the step-up and change panels are opened for this id.
	/// </summary>
	private int m_nCharID=-1;

	void Awake()
	{
		UIEventListener tmpUIEvent = null;
		tmpUIEvent = UIEventListener.Get(m_UIButtonClose.gameObject);
		tmpUIEvent.onClick += OnClickClose;

		tmpUIEvent = UIEventListener.Get(m_UIButtonLevUp.gameObject);
		tmpUIEvent.onClick += OnClickLevUp;

		tmpUIEvent = UIEventListener.Get(m_UIButtonChg.gameObject);
		tmpUIEvent.onClick += OnClickChg;

		// The three attribute objects are in HP, attack, defense order, and each one is bound
		// through onPress so both press and release arrive.
		tmpUIEvent = UIEventListener.Get(m_objAttr[0]);
		tmpUIEvent.onPress += OnClickAttrHp;
		tmpUIEvent = UIEventListener.Get(m_objAttr[1]);
		tmpUIEvent.onPress += OnClickAttrAtk;
		tmpUIEvent = UIEventListener.Get(m_objAttr[2]);
		tmpUIEvent.onPress += OnClickAttrDef;

	}

	void OnClickClose(GameObject go)
	{
		CSGMediaPlayer.Close();
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierInfo, false);
	}

	void OnClickLevUp(GameObject go)
	{
		CSGMediaPlayer.Click();
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp, OnDelegateSoldierLevUp);
	}

	void OnDelegateSoldierLevUp(Object obj, object data)
	{
		GameObject tmpGameObject = (GameObject)obj;
		CUIRoleModel_StepUp tmpUISoldierStepLevUp = tmpGameObject.GetComponent<CUIRoleModel_StepUp>();
		// The step-up panel receives -1 as its second argument.
		tmpUISoldierStepLevUp.Init(m_nCharID, -1);
	}

	void OnClickChg(GameObject go)
	{
		CSGMediaPlayer.Click();
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierChg, OnDelegateSoldierChg);
	}

	void OnDelegateSoldierChg(Object obj, object data)
	{
		GameObject tmpGameObject = (GameObject)obj;
		CUISoliderChg tmpUISoldierChg = tmpGameObject.GetComponent<CUISoliderChg>();
		tmpUISoldierChg.Init(m_nCharID);
	}

	/// <summary>
	/// The tip types do not follow list order: HP is 2, attack is 0 and defense is 1.
	/// </summary>
	void OnClickAttrHp(GameObject go,bool isPressed)
	{
		OnClickAttr(2,isPressed,go);
	}

	void OnClickAttrAtk(GameObject go,bool isPressed)
	{
		OnClickAttr(0, isPressed,go);
	}

	void OnClickAttrDef(GameObject go,bool isPressed)
	{
		OnClickAttr(1, isPressed,go);
	}

	/// <summary>
	/// On press the tip panel is opened and set up in its load callback, using a CAttrData that
	/// carries the type and the pressed object. On release the panel is hidden and then set up
	/// again with the same arguments.
	/// </summary>
	void OnClickAttr(int nType, bool isPressed,GameObject obj)
	{
		if (isPressed)
		{
			CAttrData data = new CAttrData();
			data.nType = nType;
			data.obj = obj;
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, OnDelegateAttrTip, data);
		}
		else
		{
			CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, false);
			CUIBase tmpObj = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip);
			if (tmpObj!=null)
			{
				CUIAttrTipInfo tmpUIAttrTipInfo = tmpObj.GetObj().GetComponent<CUIAttrTipInfo>();
				tmpUIAttrTipInfo.Init(nType,obj,false);
			}
		}		
	}

	void OnDelegateAttrTip(Object obj, object data)
	{
		GameObject tmpGameObject = obj as GameObject;
		CAttrData tmpdata = data as CAttrData;
		CUIAttrTipInfo tmpUIAttrTipInfo = tmpGameObject.GetComponent<CUIAttrTipInfo>();
		tmpUIAttrTipInfo.Init(tmpdata.nType, tmpdata.obj, false);
	}

	/// <summary>
	/// Carries the attribute type and the pressed object through EnforceOpenUI to
	/// OnDelegateAttrTip.
	/// </summary>
	class CAttrData
	{
		public GameObject obj;
		public int nType;
    }

	public void Init(int nCharID)
	{
		m_nCharID = nCharID;

		CCharactorBaseData tmpChar = CCharactorMgr.Instance.GetChar(nCharID);
		// The labels are not filled here; they change only when the character reports a soldier
		// change.
		tmpChar.RegistSoldireChgDlg(OnSoldierChg);
	}

    /// <summary>
    /// Notifications for other characters are ignored, and the soldier is read again from the
    /// character's nCurSoldier, not from nSoldierID. If no soldier is found, the old labels stay.
    /// </summary>
    void OnSoldierChg(int nCharID, int nSoldierID)
    {
        if(nCharID == m_nCharID)
        {
            CCharactorBaseData tmpChar = CCharactorMgr.Instance.GetChar(nCharID);
            CTBLInfo.ST_General tmpInfo = CTBLInfo.Inst.GetGeneralInfo(tmpChar.nTBLID);
            CTBLInfo.ST_Soldier tmpSoldier = CTBLInfo.Inst.GetSoliderInfoByID(tmpChar.nCurSoldier);
            if (tmpSoldier != null)
            {
                m_UILabelName.text = tmpSoldier.strName;
                m_UILabelNum.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SoldierNum) + tmpSoldier.nNum;
                m_UILabelAtk.text = tmpSoldier.nAttack.ToString();
                m_UILabelDef.text = tmpSoldier.nDef.ToString();
                m_UILabelHp.text = tmpSoldier.nHp.ToString();
                m_UILabelInfo.text = tmpSoldier.strInfo;
                m_UIButtonChg.isEnabled = true;
                // Changing needs at least two soldier ids on the general, so the button is
                // disabled at one or none.
                if (tmpInfo.listSoldierIDs.Count <= 1)
                {
                    m_UIButtonChg.isEnabled = false;
                }

                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tmpSoldier.nIconSID),
                                        FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon);
            }
        }
    }

    /// <summary>
    /// LoadPictrue callback that always targets m_UISriteIcon, taking the atlas from the loaded
    /// GameObject and the sprite name from the load data.
    /// </summary>
    public void SetIcon(Object obj, object data)
    {
        FactoryManager.PictrueBaseData tmpData = data as FactoryManager.PictrueBaseData;
        UISprite tmpIcon = m_UISriteIcon;
        tmpIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        tmpIcon.spriteName = tmpData.name;
    }
}
