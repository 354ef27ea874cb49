/*
 * Shows what a character gives back when it is discharged or its soldier is reset, and asks for
 * confirmation before anything is done. Init clears the previous preview and fills the reward
 * slots in order. For a general it first turns the character's experience into big, middle and
 * small experience items, then adds the soldier's step-up materials and souls. For a soldier it
 * adds only the step-up materials and souls. m_nCount is the shared slot cursor: each filled
 * reward takes the next icon and number and advances it. Slots left over get an empty-item icon
 * and a hidden number.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGeneralInfo_Discharge : MonoBehaviour
{
	public UIButton m_UIButtonClose;

	public UIImageButton m_UIButtonOK;

	public UILabel m_UILabelInfo;

	public List<UISprite> m_listIcon;

	public List<UILabel> m_listNum;

	public List<CUIBaseItemSlot> m_slotItem;

	public UILabel m_UILabelButtonInfo;

	/// <summary>
	/// Holds -1 until Init stores the character whose rewards are shown; OnClickOk passes it to the
	/// confirmation box.
	/// </summary>
	private int m_nCharID = -1;

	/// <summary>
	/// Index of the next free reward slot, shared by Init, SetGeneralRestoration and the material
	/// and soul steps, so the order in which they run decides slot order.
	/// </summary>
	private int m_nCount;

	private bool m_bSoldier;

	class CIconData : FactoryManager.PictrueBaseData
	{
		public UISprite uisprite;
	}

	/// <summary>
	/// Step-up material table id mapped to the summed quantity over all step levels below the
	/// soldier's current one.
	/// </summary>
	private Dictionary<int, int> m_mMaterial = new Dictionary<int, int>();

	/// <summary>
	/// Raw soul total from SetSoldierRestoration; Init overwrites it with the scaled amount it
	/// displays.
	/// </summary>
	private int m_nSouls = 0;

	void Awake()
	{
		UIEventListener tmpUIEvent = null;
		tmpUIEvent = UIEventListener.Get(m_UIButtonClose.gameObject);
		tmpUIEvent.onClick += OnClickClose;		

		tmpUIEvent = UIEventListener.Get(m_UIButtonOK.gameObject);
		tmpUIEvent.onClick += OnClickOk;
	}

	/// <summary>
	/// Hides this panel and calls HideAnimation(true) on the general info panel if that panel
	/// exists.
	/// </summary>
	void OnClickClose(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIDischarge, false);

		CUIBase tmpUIBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
		if (tmpUIBase != null)
		{
			CUIGeneralInfo tmpUIgeneralinfo = tmpUIBase.GetObj().GetComponent<CUIGeneralInfo>();
			tmpUIgeneralinfo.HideAnimation(true);
		}
	}

	/// <summary>
	/// Passed to the message box as an int, so None is 0 and IsSoldier is 1.
	/// </summary>
	enum Type
	{
		None,
		IsSoldier,
	}

	void OnClickOk(GameObject go)
	{
		Type t = Type.None;
		if (m_bSoldier)
			t = Type.IsSoldier;
		// Only opens the confirmation box; the discharge itself is not started here.
		CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.Discharge,string.Empty,string.Empty, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Rice,m_nCharID,(int)t);
	}

	/// <summary>
	/// Must run before the panel is used; it rebuilds every slot from scratch, so calling it again
	/// for another character replaces the earlier preview.
	/// </summary>
	public void Init(int nCharID, bool bSoldier = false)
	{
		m_nCharID = nCharID;
		m_bSoldier = bSoldier;
		m_nCount = 0;
		m_nSouls = 0;
		m_mMaterial.Clear();

		// A previous Init may have hidden some numbers, so all of them are shown again before
		// slots are counted.
		for (int i = 0; i < m_listNum.Count; i++)
		{
			NGUITools.SetActiveByEnable(m_listNum[i].gameObject, true, false);
		}

		CCharactorBaseData tmpChar = CCharactorMgr.Instance.GetChar(nCharID);
		if (!bSoldier)
		{
			CTBLInfo.ST_General tmpInfo = CTBLInfo.Inst.GetGeneralInfo(tmpChar.nTBLID);
			// 飞升
			m_UILabelInfo.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_DischargeInfo), tmpInfo.strName, tmpChar.nLev);
			m_UILabelButtonInfo.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ExtractExp);
			SetGeneralRestoration();

			// 卸下侍妾
			SetSoldierRestoration(tmpChar.nCurSoldier);
		}
		else
		{
			// 侍妾升阶
			CTBLInfo.ST_Soldier tmpSoldier = CTBLInfo.Inst.GetSoliderInfoByID(tmpChar.nCurSoldier);
			m_UILabelInfo.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SoldierResetInfo), tmpSoldier.strName);
			m_UILabelButtonInfo.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Reset);
			SetSoldierRestoration(tmpChar.nCurSoldier);
		}

		// One return ratio applies to both materials and souls, truncated toward zero: with a
		// ratio of 0.5 and 3 of a material, (int)(0.5 * 3) gives 1.
		float fNum = GlobalParam.Instance.GetFloat(GlobalParam.EMDATA.EMDATA_RESETBACKVALUE);
		CIconData data = new CIconData();
		// Material counts go into the item slot's SetBaseTBInfo, not into m_listNum, and iteration
		// follows the dictionary's order.
		foreach (KeyValuePair<int, int> m in m_mMaterial)
		{
			data.uisprite = m_listIcon[m_nCount];
			CTBLInfo.ST_BagObjInfo tmpItem = CTBLInfo.Inst.GetBagObjInfo(m.Key);
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tmpItem.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
			int iNum = (int)(fNum * m.Value);
			m_slotItem[m_nCount].SetBaseTBInfo(m.Key, iNum);
			m_nCount++;
		}

		// The soul bottle takes one extra slot, and only when some step level gave souls.
		if (m_nSouls > 0)
		{
			data.uisprite = m_listIcon[m_nCount];
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SOULBOTTLETEXTURE)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
			m_nSouls = (int)(fNum * m_nSouls);
			m_listNum[m_nCount].text = m_nSouls.ToString();
			m_nCount++;
		}

		// Slots past the cursor show no number; the icon list is handled separately below because
		// the two lists can differ in length.
		for (int i = m_nCount; i < m_listNum.Count; i++)
		{
			NGUITools.SetActiveByEnable(m_listNum[i].gameObject, false, false);
		}

		for (int i = m_nCount; i < m_listIcon.Count; i++)
		{
			data.uisprite = m_listIcon[i];
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_NULLITEMTEXTURE)), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
		}
	}

	/// <summary>
	/// Adds the experience of every level below the current one to the leftover experience. It
	/// scales the total by the character reset ratio and splits it greedily into big, middle and
	/// small items.
	/// </summary>
	void SetGeneralRestoration()
	{
		CCharactorBaseData tmpChar = CCharactorMgr.Instance.GetChar(m_nCharID);
		// 武将返还道具
		int iNum = tmpChar.nExp;

		// 加上原等级级别的经验值
		CTBLInfo.ST_TmpLevExp tmpLevExp = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp2);
		CTCheck.CHECK(tmpLevExp!=null);

		// For level 3 this adds nLevExp[2] and nLevExp[1]; a level-1 character keeps only its
		// current experience.
		int iLev = tmpChar.nLev;
		while (iLev > 1)
		{
			iLev--;
			iNum += tmpLevExp.nLevExp[iLev];
		}

		float fNum = GlobalParam.Instance.GetFloat(GlobalParam.EMDATA.EMDATA_CHARACTORRESETBACKVALUE);
		iNum = (int)(iNum * fNum);

		int[] iItemObjIDlist = new int[3];
		iItemObjIDlist[0] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHARITEMID);
		iItemObjIDlist[1] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHARITEMID);
		iItemObjIDlist[2] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHARITEMID);

		int[] iExpValue = new int[3];
		iExpValue[0] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHAREXP);
		iExpValue[1] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHAREXP);
		iExpValue[2] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHAREXP);

		// With example values of 2000, 500 and 100 for big, middle and small and a scaled total of
		// 4750, this gives 2 big, then 750 % 500 / 100... that is, 1 middle from 750, and 2 small
		// from 250, while 50 is dropped.
		int iNumBig = iNum / iExpValue[2];
		if (iNumBig > 0)
		{
			CIconData data = new CIconData();
			data.uisprite = m_listIcon[m_nCount];
			CTBLInfo.ST_BagObjInfo tmpInfo = CTBLInfo.Inst.GetBagObjInfo(iItemObjIDlist[2]);
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tmpInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
			m_listNum[m_nCount].text = iNumBig.ToString();
			m_nCount++;
		}

		// A tier is skipped when its count is 0, so it takes no slot.
		int iNumMid = (iNum % iExpValue[2]) / iExpValue[1];
		if (iNumMid > 0)
		{
			CIconData data = new CIconData();
			data.uisprite = m_listIcon[m_nCount];
			CTBLInfo.ST_BagObjInfo tmpInfo = CTBLInfo.Inst.GetBagObjInfo(iItemObjIDlist[1]);
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tmpInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
			m_listNum[m_nCount].text = iNumMid.ToString();
			m_nCount++;
		}

		// The small count is taken from the remainder after both the big and the middle step.
		int iNumSmall = ((iNum % iExpValue[2]) % iExpValue[1]) / iExpValue[0];
		if (iNumSmall > 0)
		{
			CIconData data = new CIconData();
			data.uisprite = m_listIcon[m_nCount];
			CTBLInfo.ST_BagObjInfo tmpInfo = CTBLInfo.Inst.GetBagObjInfo(iItemObjIDlist[0]);
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tmpInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetIcon), data);
			m_listNum[m_nCount].text = iNumSmall.ToString();
			m_nCount++;
		}
	}

	/// <summary>
	/// Walks every step level below the soldier's current one; at step 4 it adds the costs of steps
	/// 3, 2 and 1. Material quantities are merged by material id and souls are summed.
	/// </summary>
	void SetSoldierRestoration(int nTBID)
	{
		CTBLInfo.ST_Soldier tmpSoldier = CTBLInfo.Inst.GetSoliderInfoByID(nTBID);
		CTBLInfo.EM_CharType emType = tmpSoldier.emType;
		int iStepLev = tmpSoldier.nStepLev;
		int iStepType = tmpSoldier.nStepType;

		while (iStepLev > 1)
		{
			iStepLev--;
			CTBLInfo.ST_StepUpCost tmpInfo = CTBLInfo.Inst.GetStepUpCost(iStepLev);
			int i = 0;
			if (m_mMaterial.TryGetValue(tmpInfo.nMaterial, out i))
			{
				m_mMaterial[tmpInfo.nMaterial] += tmpInfo.nMaterialNum;
			}
			else
			{
				m_mMaterial.Add(tmpInfo.nMaterial, tmpInfo.nMaterialNum);
			}
			m_nSouls += tmpInfo.nSouls;
		}
	}

	/// <summary>
	/// LoadPictrue callback: the loaded object is a GameObject with the atlas, and data is the
	/// CIconData given to the load, carrying the target sprite and the sprite name.
	/// </summary>
	public void SetIcon(Object obj, object data)
	{
		CIconData tmpData = data as CIconData;
		UISprite tmpIcon = tmpData.uisprite;
		tmpIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
		tmpIcon.spriteName = tmpData.name;
	}
}
