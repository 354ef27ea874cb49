/*
 * Shows one player skill's level-up cost and description, and sends a level-up request for it.
 * SetInfo picks the skill's level from the player's own skill list, reads that level's table row
 * and fills the coin, description and material labels; the material icon arrives later through
 * SetPropIcon. OnLevelUpHandler reuses the id and level that SetInfo stored, checks the request
 * and sends MsgPlayerSkillLvUpReq. After a request is sent it records the skill, material and
 * cost, so the next SetInfo for the same skill and material shows the bag count less that cost.
 */
using System;
using UnityEngine;

public class CUIPlayerSkillInfoBoard : MonoBehaviour
{
	public UILabel m_uiLabelDes;

	public UILabel m_uiLabelProCost;

	public UILabel m_uiLabelMoney;

	public UISprite m_uiSpritePro;

	public UIImageButton m_uiButtonLvUp;

	/// <summary>
	/// Written by SetInfo and read by OnLevelUpHandler, so the button acts on whatever skill and
	/// level the board last showed; both are 0 until SetInfo runs with a positive id.
	/// </summary>
	protected int m_nCurID;

	protected int m_nCurLevel;

	/// <summary>
	/// The Cur fields hold the skill, material id and material count from the last SetInfo; the
	/// Last fields copy them when a level-up request is sent.
	/// </summary>
	private int m_nCurSkillID;

	private int m_nLastSkillID;

	private int m_nCurCost;

	private int m_nCurItem;

	private int m_nLastCost;

	private int m_nLastItem;

	private void Start()
	{
		UIEventListener.Get(this.m_uiButtonLvUp.gameObject).onClick += OnLevelUpHandler;
	}

	private void Update()
	{
	}

	public void SetInfo(int nSkillID)
	{
		// An id of zero or below leaves every label and field unchanged.
		if (nSkillID > 0)
		{
			this.m_nCurID = nSkillID;
			CPlayerSkillManager.ST_PlayerSkillData skillData = CPlayerSkillManager.Instance.m_listSelfSkills.Find((CPlayerSkillManager.ST_PlayerSkillData item) => item.m_pSkillInfo.nSkillID == this.m_nCurID);
			// A skill the player does not own yet is shown with its level 1 row.
			this.m_nCurLevel = ((skillData != null) ? skillData.m_pSkillInfo.nLevel : 1);
			CTBLInfo.ST_PlayerSkill playerSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel);
			string strCost = string.Empty;
			int dwMoney = CPlayer.Instance.m_info.dwMoney;
			// The NGUI colour prefix turns the amount red when money is short, e.g. money 50 and
			// cost 80 give "[ff0000]80".
			if (dwMoney < playerSkill.nCoinCost)
			{
				strCost = "[ff0000]";
			}
			strCost += playerSkill.nCoinCost;
			this.m_uiLabelMoney.text = strCost;
			this.m_uiLabelDes.text = playerSkill.strComment;
			CTBLInfo.ST_BagObjInfo bagObjInfo = CTBLInfo.Inst.GetBagObjInfo(playerSkill.nMaterialID);
			// The icon loads asynchronously; SetPropIcon applies it only when the picture comes
			// from an atlas.
			FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(bagObjInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetPropIcon, null);
			int nMaterialCount = CPlayer.Instance.m_objMatBag.GetItemCountByTBID(playerSkill.nMaterialID);
			// Subtracts the cost of the last request, e.g. 10 in the bag and a last cost of 3 for
			// this skill and material show "7/" and then the required count.
			if (this.m_nLastItem == playerSkill.nMaterialID && nSkillID == this.m_nLastSkillID)
			{
				nMaterialCount -= this.m_nLastCost;
			}
			else
			{
				// Only the cost is cleared here; the last skill and material ids stay until the
				// next request.
				this.m_nLastCost = 0;
			}
			this.m_uiLabelProCost.text = nMaterialCount + "/" + playerSkill.nMaterialNum;
			// ShowSrc reads the material id back from this SelectItem when the sprite is clicked.
			this.m_uiSpritePro.GetComponent<SelectItem>().Index = playerSkill.nMaterialID;
			// Plain assignment replaces the handler, so calling SetInfo repeatedly does not stack
			// clicks.
			UIEventListener.Get(this.m_uiSpritePro.gameObject).onClick = ShowSrc;
			this.m_nCurSkillID = nSkillID;
			this.m_nCurItem = playerSkill.nMaterialID;
			this.m_nCurCost = playerSkill.nMaterialNum;
		}
	}

	private void SetPropIcon(UnityEngine.Object obj, object data)
	{
		FactoryManager.PictrueBaseData pictrueBaseData = (FactoryManager.PictrueBaseData)data;
		if (pictrueBaseData.Type == CTBLInfo.PictureType.Atlas)
		{
			this.m_uiSpritePro.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
			this.m_uiSpritePro.spriteName = pictrueBaseData.name;
		}
	}

	/// <summary>
	/// Forces the item-source window open, then initialises it with the material id stored on the
	/// clicked sprite.
	/// </summary>
	private void ShowSrc(GameObject go)
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc, null, null, false);
		CUIBase uiItemSrc = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
		if (uiItemSrc != null)
		{
			uiItemSrc.GetObj().GetComponent<CUIItemSrc>().Init(go.GetComponent<SelectItem>().Index);
		}
	}

	private void OnLevelUpHandler(GameObject obj)
	{
		CTBLInfo.ST_PlayerSkill playerSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel);
		CTBLInfo.ST_PlayerSkill nextSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel + 1);
		int nMaterialCount = CPlayer.Instance.m_objMatBag.GetItemCountByTBID(playerSkill.nMaterialID);
		// A row with no material and no coin cost counts as the maximum level; the checks run in
		// order (maximum, unlock level, material, money), and only the first failing one is
		// reported.
		if (playerSkill.nMaterialNum == 0 && playerSkill.nCoinCost == 0)
		{
			CSGMediaPlayer.Click();
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillMax));
		}
		else if (CPlayer.Instance.m_info.nLev < nextSkill.nUnlockLevel)
		{
			// The unlock level comes from the next level's row, not the current one.
			CSGMediaPlayer.Click();
			string strLog = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillNextLock), nextSkill.nUnlockLevel);
			CUIScreenTextMgr.Instance.AddLog(strLog);
		}
		else if (playerSkill.nMaterialNum > nMaterialCount)
		{
			CSGMediaPlayer.Click();
			CUIScreenTextMgr.Instance.AddLog(UIHelpVars.Color2Encoding(Color.red) + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoMaterial));
		}
		else if (playerSkill.nCoinCost > CPlayer.Instance.m_info.dwMoney)
		{
			CSGMediaPlayer.Click();
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipNoMoney));
		}
		else
		{
			// Every check passed, so the request is sent.
			CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
			CTMsg cTMsg = new CTMsg("MsgPlayerSkillLvUpReq");
			cTMsg.SetInt("nSkillID", this.m_nCurID);
			CTMsgProc.Instance.SendTMsg(cTMsg);
			// Recorded only after a send, so failed attempts never change the count SetInfo
			// subtracts.
			this.m_nLastSkillID = this.m_nCurSkillID;
			this.m_nLastCost = this.m_nCurCost;
			this.m_nLastItem = this.m_nCurItem;
		}
	}
}
