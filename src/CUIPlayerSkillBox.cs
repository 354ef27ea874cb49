/*
 * Fills the skill tip box for one skill and sends level-up requests for it. OnLoadComplete takes
 * the table entry passed when the tip opens and finds the player's current level of that skill in
 * the skill manager, treating unowned skills as level 1. It then reloads the table row for that
 * level and shows its name, icon, text, coin cost and material count. The level-up button checks
 * max level, unlock level, materials and money in that order before sending the request. Closing
 * the box also refreshes the main skill panel.
 */
using System;
using UnityEngine;

public class CUIPlayerSkillBox : MonoBehaviour
{
    public UIButton m_uiCloseBtn;

    public UIImageButton m_uiLevelUpBtn;

    public UISprite m_uiSkillIcon;

    public UILabel m_uiName;

    public UILabel m_uiComment;

    public UISprite m_uiPropIcon;

    public UILabel m_uiPropLabel;

    public UILabel m_uiMoneyLabel;

    public GameObject m_objEffect;

    public CUIEquipStrengthEffectRoot m_uiLevelUpEffect;

    /// <summary>
    /// Skill ID shown in the box; set by OnLoadComplete and reused by Refresh and the level-up
    /// handler.
    /// </summary>
    private int m_nCurID;

    private int m_nCurLevel;

    public void OnLoadComplete(object data)
    {
        CTBLInfo.ST_PlayerSkill skill = data as CTBLInfo.ST_PlayerSkill;
        if (skill != null)
        {
            this.m_nCurID = skill.nSkillID;
            CPlayerSkillManager.ST_PlayerSkillData skillData = CPlayerSkillManager.Instance.m_listSelfSkills.Find((CPlayerSkillManager.ST_PlayerSkillData item) => item.m_pSkillInfo.nSkillID == this.m_nCurID);
            // A skill the player does not own yet is shown at level 1.
            this.m_nCurLevel = ((skillData == null) ? 1 : skillData.m_pSkillInfo.nLevel);
            skill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel);
            // The level is taken from the returned table row, so m_nCurLevel always matches the
            // row being displayed.
            this.m_nCurLevel = skill.nLevel;
            this.m_uiSkillIcon.spriteName = skill.strIcon;
            this.m_uiName.text = skill.strName;
            this.m_uiMoneyLabel.text = skill.nCoinCost.ToString();
            this.m_uiComment.text = skill.strComment;
            CTBLInfo.ST_BagObjInfo bagObjInfo = CTBLInfo.Inst.GetBagObjInfo(skill.nMaterialID);
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(bagObjInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(this.SetPropIcon), null);
            int itemCountByTBID = CPlayer.Instance.m_objMatBag.GetItemCountByTBID(skill.nMaterialID);
            // Material progress reads as owned/needed, e.g. "3/5".
            this.m_uiPropLabel.text = string.Concat(new object[]
            {
                itemCountByTBID,
                "/",
                skill.nMaterialNum
            });
            // The effect object is shown only while the player holds fewer materials than the
            // level-up needs.
            if (itemCountByTBID < skill.nMaterialNum)
            {
                NGUITools.SetActiveSelf(this.m_objEffect, true);
            }
            else
            {
                NGUITools.SetActiveSelf(this.m_objEffect, false);
            }
            // The material ID is stored on the icon so ShowSrc can tell the item source window
            // which item to look up.
            this.m_uiPropIcon.GetComponent<SelectItem>().Index = skill.nMaterialID;
            UIEventListener.Get(this.m_uiPropIcon.gameObject).onClick += new UIEventListener.VoidDelegate(this.ShowSrc);
        }
    }

    private void SetPropIcon(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueBaseData = (FactoryManager.PictrueBaseData)data;
        // Only atlas-type pictures are applied; other picture types leave the icon as it was.
        if (pictrueBaseData.Type == CTBLInfo.PictureType.Atlas)
        {
            this.m_uiPropIcon.atlas = (obj as GameObject).GetComponent<UIAtlas>();
            this.m_uiPropIcon.spriteName = pictrueBaseData.name;
        }
    }

    /// <summary>
    /// Re-runs OnLoadComplete for the current skill, which re-reads the owned level from the skill
    /// manager, so a completed level-up shows the new level's data.
    /// </summary>
    public void Refresh()
    {
        CTBLInfo.ST_PlayerSkill playerSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel);
        this.OnLoadComplete(playerSkill);
    }

    public void ShowEffect()
    {
        GameObject effect = UnityEngine.Object.Instantiate(this.m_uiLevelUpEffect.m_objOneStrengthEffect) as GameObject;
        effect.transform.parent = this.m_uiSkillIcon.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;
    }

    private void Start()
    {
        UIEventListener.Get(this.m_uiCloseBtn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnCloseHandler);
        UIEventListener.Get(this.m_uiLevelUpBtn.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnLevelUpHandler);
    }

    private void OnCloseHandler(GameObject obj)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkillTip, false, true);
        // The main panel is refreshed so its rows and masks reflect any level or toggle changes
        // made while the box was open.
        CUIPlayerSkill skillUI = CUIManager.Instance.GetUIScript<CUIPlayerSkill>(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkill);
        if (skillUI != null)
        {
            skillUI.Refresh(false);
        }
    }

    private void OnLevelUpHandler(GameObject obj)
    {
        CTBLInfo.ST_PlayerSkill playerSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel);
        // The next-level row is read only after the max-level check below has passed.
        CTBLInfo.ST_PlayerSkill nextSkill = CTBLInfo.Inst.GetPlayerSkill(this.m_nCurID, this.m_nCurLevel + 1);
        int itemCountByTBID = CPlayer.Instance.m_objMatBag.GetItemCountByTBID(playerSkill.nMaterialID);
        // A row with no material and no coin cost marks the top level, so no further level-up is
        // offered.
        if (playerSkill.nMaterialNum == 0 && playerSkill.nCoinCost == 0)
        {
            CSGMediaPlayer.Click();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillMax));
            return;
        }
        // Each failed check plays a click, shows a message and stops, so at most one reason is
        // reported per press.
        if (CPlayer.Instance.m_info.nLev < nextSkill.nUnlockLevel)
        {
            CSGMediaPlayer.Click();
            string text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PlayerSkillNextLock), nextSkill.nUnlockLevel);
            CUIScreenTextMgr.Instance.AddLog(text);
            return;
        }
        if (playerSkill.nMaterialNum > itemCountByTBID)
        {
            CSGMediaPlayer.Click();
            CUIScreenTextMgr.Instance.AddLog(UIHelpVars.Color2Encoding(Color.red) + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoMaterial));
            return;
        }
        if (playerSkill.nCoinCost > CPlayer.Instance.m_info.dwMoney)
        {
            CSGMediaPlayer.Click();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipNoMoney));
            return;
        }
        // All checks passed; only the skill ID is sent, and the box updates when Refresh is called
        // later.
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
        CTMsg msg = new CTMsg("MsgPlayerSkillLvUpReq");
        msg.SetInt("nSkillID", this.m_nCurID);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    private void Update()
    {
    }

    private void ShowSrc(GameObject go)
    {
        // Opens the item source window and initialises it with the material ID stored on the
        // clicked icon's SelectItem.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc, null, null, false);
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
        if (ui != null)
        {
            ui.GetObj().GetComponent<CUIItemSrc>().Init(go.GetComponent<SelectItem>().Index);
        }
    }
}
