/*
 * Shows one skill row with its level, damage text and upgrade cost, and lets the player raise the
 * level locally. Init subscribes OnSkillChg to the skill, and OnSkillChg redraws from the skill's
 * current level and the real bag count and money. OnClickLevUp does not send anything. It raises
 * skillLevel, writes the result into the skill panel's skillLevUpDic and calls Refresh. Refresh
 * subtracts the pending costs held in materialCost and moneyCost from the bag and money, so
 * several clicks can be checked before the panel sends them.
 */
using UnityEngine;

public class CUIGeneralInfo_SkillItem : MonoBehaviour
{
    private CTBLInfo.EM_CharType soldierType;
    private CTBLInfo.CSkillInfo skillInfo;
    private int skillLevel;
    /// <summary>
    /// Material of the current cost item already spent by pending local level-ups; it is cleared
    /// when the material changes or the skill reports a change.
    /// </summary>
    private int materialCost;
    private int moneyCost;
    private int skillId;

    public UISprite m_UISpriteIcon;
    public UISprite m_UISpriteItem;
    public UILabel m_UILabelName;
    public UILabel m_UILabelLev;
    public UILabel m_UILabelItemCost;
    public UISprite m_UISpriteMoney;
    public UILabel m_UILabelMoneyCost;
    public UIImageButton m_UIButtonLevUp;
    public UILabel m_UILabelComment;
    public UILabel m_UILabelDetail;
    public UISprite m_UISpriteLevUp;
    public UILabel m_UILabelUnlock;
    public GameObject m_objEffect;

    //启用升级特效管理工具
    public GameObject levUpEffect;

    /// <summary>
    /// Set by a click and cleared after the level-up effect and log have been shown once.
    /// </summary>
    bool isLevUp = false;

    /// <summary>
    /// Recomputed on every redraw; it does not disable the button, and a click while it is true
    /// only shows a message.
    /// </summary>
    bool lackResources = false;

    private int m_nSkillID = 0;

    private int m_nCharID = -1;

    private bool isLevUpEffect = false;

    /// <summary>
    /// Times how long the level-up effect stays visible; Update polls it.
    /// </summary>
    private CGameTimeout m_timer = new CGameTimeout();

    void Awake()
    {
        UIEventListener tmpUIEvent = null;
        tmpUIEvent = UIEventListener.Get(m_UIButtonLevUp.gameObject);
        tmpUIEvent.onClick += OnClickLevUp;
    }

	public void Init(int nSkillID, int nCharID)
	{
		m_nSkillID = nSkillID;

        m_nCharID = nCharID;

        // Skill id 0 means an empty slot; the row is hidden and no change callback is registered.
        if(nSkillID != 0)
        {
            CSkill tmpSkill = CSkillMgr.Instance.GetSkill(nSkillID);
            tmpSkill.RegisterSkillChg(OnSkillChg);
            base.gameObject.SetActive(true);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Fires for any skill change and ignores it unless both the skill id and the character id
	/// match this row.
	/// </summary>
	void OnSkillChg(int nCharID,int nSkillID)
	{
        if (m_nSkillID != nSkillID || nCharID != m_nCharID)
        {
            return;
        }

        // The skill's stored level already includes earlier upgrades, so pending local costs start
        // again from zero.
        materialCost = 0;
        moneyCost = 0;

        CSkill tmpSkill = CSkillMgr.Instance.GetSkill(nSkillID);
        skillLevel = tmpSkill.nLev;

        // Always reads the level-1 table row; per-level damage is added from nDamageUp below.
        skillInfo = CTBLInfo.Inst.GetSkillInfo(tmpSkill.nTBID, 1);
        skillId = tmpSkill.nTBID;
        CTBLInfo.CSkillCostInfo tmpSkillCost = CTBLInfo.Inst.GetSkillCostInfo(skillInfo.nQuality, tmpSkill.nLev);
        if (isLevUp)
        {
            OnCreateLevUpEffect();
            CUIScreenTextMgr.Instance.AddLog(string.Format(skillInfo.strLvUpDetail, skillInfo.nDamageUp));
            isLevUp = false;
        }

        m_UISpriteIcon.spriteName = skillInfo.strIcon;
        m_UILabelName.text = skillInfo.strName;

        CTBLInfo.ST_BagObjInfo item = CTBLInfo.Inst.GetBagObjInfo(tmpSkillCost.nMaterial);
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(item.nIconID),
                                                FactoryManager.FactoryType.Type_FactoryLocalRes, this.OnLoadItemComplete);
        CBag tmpBag = CPlayer.Instance.GetBagByType(item.m_nBagObjType);

        // Compares the real bag count with the cost for the current level, for example 7 in the
        // bag against 5 needed shows 7/5.
        int ItemCount = tmpBag.GetItemCountByTBID(tmpSkillCost.nMaterial);

        m_UIButtonLevUp.isEnabled = true;

        lackResources = false;
        if (tmpSkillCost.nNum <= ItemCount)
        {
            m_UILabelItemCost.text = ItemCount + "/" + tmpSkillCost.nNum;
        }
        else
        {
            // NGUI color tags show the owned count in red-orange and restore white for the needed
            // amount.
            m_UILabelItemCost.text = "[ff3300]" + ItemCount + "[ffffff]/" + tmpSkillCost.nNum;
            lackResources = true;
        }

        if (CPlayer.Instance.m_info.dwMoney >= tmpSkillCost.nCostMoney)
        {
            m_UILabelMoneyCost.text = tmpSkillCost.nCostMoney.ToString();
        }
        else
        {
            m_UILabelMoneyCost.text = "[ff3300]" + tmpSkillCost.nCostMoney.ToString();
            lackResources = true;
        }

        // A skill cannot go above the character's level: at character level 10 the button is off
        // from skill level 10 upward.
        if(CCharactorMgr.Instance.GetChar(m_nCharID).nLev <= tmpSkill.nLev)
        {
            m_UIButtonLevUp.isEnabled = false;
        }

        CCharactorBaseData tmpChar = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_Soldier tmpSoldier = CTBLInfo.Inst.GetSoliderInfoByID(tmpChar.nCurSoldier);
        // Needs the current soldier's step level to reach the skill's unlock step. Otherwise the
        // unlock hint is shown and the button is disabled, whatever the resources are.
        if (skillInfo.nUnlockStep <= tmpSoldier.nStepLev)
        {
            NGUITools.SetActiveSelf(m_UILabelUnlock.gameObject, false);

            if (m_UIButtonLevUp.isEnabled)
            {
                m_UIButtonLevUp.isEnabled = true;
            }

            NGUITools.SetActiveSelf(m_objEffect.gameObject, lackResources);
        }
        else
        {
            m_UILabelUnlock.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_UnlockSkillByStep), skillInfo.nUnlockStep);
            NGUITools.SetActiveSelf(m_UILabelUnlock.gameObject, true);
            m_UIButtonLevUp.isEnabled = false;
        }

        // The level-up sprite is grey when the button is disabled and green when it is enabled.
        if(!m_UIButtonLevUp.isEnabled)
        {
            m_UISpriteLevUp.GetComponent<UIWidget>().color = new Color(75 / 255.0f, 75 / 255.0f, 75 / 255.0f);
        }
        else
        {
            m_UISpriteLevUp.GetComponent<UIWidget>().color = new Color(85 / 255.0f, 208 / 255.0f, 0 / 255.0f);
        }

        m_UILabelLev.text = "Lv" + CSkillMgr.Instance.GetSkill(nSkillID).nLev;
        m_UILabelComment.text = skillInfo.strComment;
        // Damage is base plus level times increment: with 100 and 20 at level 3 the text gets 160.
        m_UILabelDetail.text = string.Format(skillInfo.strDetail, skillInfo.nDamage + tmpSkill.nLev * skillInfo.nDamageUp);
        m_UISpriteItem.GetComponent<SelectItem>().Index = tmpSkillCost.nMaterial;
        // The material icon keeps the material id in SelectItem.Index, so a click can open that
        // item's sources.
        UIEventListener.Get(m_UISpriteItem.gameObject).onClick += ShowSrc;
    }

    void OnClickLevUp(GameObject go)
    {
        CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.Click, CClientPreload_UI.UIIdentity.UIIdentity_UISkillInfo, go);

        if (lackResources)
        {
            CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SkillLevUpLackResources));
            return;
        }
        else
        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);

            isLevUp = true;
            // skillLevel now runs ahead of the stored skill level until the skill panel sends the
            // recorded levels and the skill reports a change.
            skillLevel++;
            CUIBase tmpUIBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISkillInfo);

            int skillLev = 0;
            // Stores the newest target level, not a count of clicks, so repeated clicks overwrite
            // the same entry.
            if (tmpUIBase.GetObj().GetComponent<CUIGeneralInfo_SkillInfo>().skillLevUpDic.TryGetValue(m_nSkillID, out skillLev))
            {
                tmpUIBase.GetObj().GetComponent<CUIGeneralInfo_SkillInfo>().skillLevUpDic[m_nSkillID] = skillLevel;
            }
            else
            {
                tmpUIBase.GetObj().GetComponent<CUIGeneralInfo_SkillInfo>().skillLevUpDic.Add(m_nSkillID, skillLevel);
            }

            Refresh();
        }
    }


    /// <summary>
    /// Runs after a local level-up. Cost at level L is what L to L+1 needs, so the row at
    /// skillLevel - 1 is the cost just paid and the row at skillLevel is the next cost.
    /// </summary>
    private void Refresh()
    {
        CTBLInfo.CSkillCostInfo curSkillCost = CTBLInfo.Inst.GetSkillCostInfo(skillInfo.nQuality, skillLevel);
        CTBLInfo.CSkillCostInfo lastSkillCost = CTBLInfo.Inst.GetSkillCostInfo(skillInfo.nQuality, skillLevel - 1);

        // The paid material counts against the bag only while the next level uses the same
        // material: with 10 owned and 3 paid, 7 remains for a next cost of 4. A different material
        // starts again at 0.
        if (lastSkillCost.nMaterial == curSkillCost.nMaterial)
        {
            materialCost += lastSkillCost.nNum;
        }
        else
        {
            materialCost = 0;
        }

        // Money spent is added up over all pending level-ups whatever the material.
        moneyCost += lastSkillCost.nCostMoney;

        if (isLevUp)
        {
            OnCreateLevUpEffect();
            CUIScreenTextMgr.Instance.AddLog(string.Format(skillInfo.strLvUpDetail, skillInfo.nDamageUp));

            isLevUp = false;
        }

        m_UISpriteIcon.spriteName = skillInfo.strIcon;
        m_UILabelName.text = skillInfo.strName;

        CTBLInfo.ST_BagObjInfo item = CTBLInfo.Inst.GetBagObjInfo(curSkillCost.nMaterial);
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(item.nIconID),
                                                FactoryManager.FactoryType.Type_FactoryLocalRes, this.OnLoadItemComplete);
        CBag tmpBag = CPlayer.Instance.GetBagByType(item.m_nBagObjType);

        int ItemCount = tmpBag.GetItemCountByTBID(curSkillCost.nMaterial) - materialCost;

        m_UIButtonLevUp.isEnabled = true;

        lackResources = false;
        if (curSkillCost.nNum <= ItemCount)
        {
            m_UILabelItemCost.text = ItemCount + "/" + curSkillCost.nNum;
        }
        else
        {
            m_UILabelItemCost.text = "[ff3300]" + ItemCount + "[ffffff]/" + curSkillCost.nNum;
            lackResources = true;
        }

        // The player's money minus the pending spend must still cover the next cost.
        if (CPlayer.Instance.m_info.dwMoney - moneyCost >= curSkillCost.nCostMoney)
        {
            m_UILabelMoneyCost.text = curSkillCost.nCostMoney.ToString();
        }
        else
        {
            m_UILabelMoneyCost.text = "[ff3300]" + curSkillCost.nCostMoney.ToString();
            lackResources = true;
        }

        // Unlike OnSkillChg, this redraw does not check the unlock step again.
        if (CCharactorMgr.Instance.GetChar(m_nCharID).nLev <= skillLevel)
        {
            m_UIButtonLevUp.isEnabled = false;
        }

        if (!m_UIButtonLevUp.isEnabled)
        {
            m_UISpriteLevUp.GetComponent<UIWidget>().color = new Color(75 / 255.0f, 75 / 255.0f, 75 / 255.0f);
        }
        else
        {
            m_UISpriteLevUp.GetComponent<UIWidget>().color = new Color(85 / 255.0f, 208 / 255.0f, 0 / 255.0f);
        }

        m_UILabelLev.text = "Lv" + skillLevel;
        m_UILabelComment.text = skillInfo.strComment;
        m_UILabelDetail.text = string.Format(skillInfo.strDetail, skillInfo.nDamage + skillLevel * skillInfo.nDamageUp);
    }

    private void OnLoadItemComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData tmpdata = (FactoryManager.PictrueBaseData)data;
        m_UISpriteItem.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_UISpriteItem.spriteName = tmpdata.name;
    }

    /// <summary>
    /// Shows the effect and starts the timer with 1000; Update hides the effect once the timer
    /// reports a timeout.
    /// </summary>
    public void OnCreateLevUpEffect()
    {
        NGUITools.SetActiveSelf(levUpEffect.gameObject, true);
        isLevUpEffect = true;
        m_timer.Startup(1000);
    }
    /// <summary>
    /// Opens the item-source panel for the material id saved in the clicked icon's
    /// SelectItem.Index.
    /// </summary>
    void ShowSrc(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc, null);
        CUIBase tmpUIBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
        if (tmpUIBase != null)
        {
            tmpUIBase.GetObj().GetComponent<CUIItemSrc>().Init(go.GetComponent<SelectItem>().Index);
        }
    }

    void Update()
    {
        if (isLevUpEffect)
        {
            if (m_timer.IsTimeOut())
            {
                NGUITools.SetActiveSelf(levUpEffect, false);
                isLevUpEffect = false;
            }
        }
    }
}
