/*
 * Shows the step-up screen for a character's soldier. Init records the character, shows the soul
 * count and subscribes to soul and soldier changes. OnSoldierChg fills the step items and shows
 * the current soldier. Clicking a step item calls SetSelectInfo, which shows stats and costs,
 * decides whether an upgrade is allowed, and stores the id that OK sends as MsgSoldierLevUp. Other
 * controls open the discharge window, a soul purchase box, press-held attribute tips, and the
 * material's source window.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUISoldierStepLevUp : IMonoUIBase
{
    public UIImageButton m_UIButtonOk;
    public UIButton m_UIButtonClose;
    public GameObject m_objReset;
    public UIButton m_UIButtonBuy;
    public UILabel m_UILabelCostItem;
    public UILabel m_UILabelCostSouls;
    public UILabel m_UILabelNeedLev;
    public UISprite m_UISpriteItem;

    public UILabel m_UILabelInfo;
    public UILabel m_UILabelName;
    public UILabel m_UILabelNum;
    public UILabel m_UILabelHp;
    public UILabel m_UILabelAtk;
    public UILabel m_UILabelDef;
    public UILabel m_UILabelSouls;

    public List<CUISoldierStepLevUp_Item> m_listItem;
    public List<GameObject> m_objAttr;

    public CUIBaseItemSlot m_slotItem;
    public GameObject m_objEffect;
    public GameObject m_objSoulIcon;
    /// <summary>
    /// Set by Init, and used by every later CCharactorMgr lookup.
    /// </summary>
    private int m_nCharID = -1;
    private int m_nCurIndx = 0;
    /// <summary>
    /// True only when the selected soldier passes the level and step checks in SetSelectInfo.
    /// </summary>
    private bool m_bCanUp = false;
    private bool isEnabled = true;
    /// <summary>
    /// Soldier id from the last OnSoldierChg call. OnSoulChg reads its cost through it.
    /// </summary>
    private int m_nCurSoldierID = -1;
    /// <summary>
    /// Soldier id the OK button sends, or -1 when the selection cannot be upgraded.
    /// </summary>
    private int m_nSelectTBID = -1;
    /// <summary>
    /// Material id of the shown step-up cost, read by ShowSrc.
    /// </summary>
    private int m_nCurObjTBID = -1;
    /// <summary>
    /// Passed as callback data to EnforceOpenUI and read back in OnDelegateAttrTip.
    /// </summary>
    class CAttrData
    {
        public GameObject obj;
        public int nType;
    }
    /// <summary>
    /// Picture record that also carries the sprite to fill, as SetIcon expects.
    /// </summary>
    class CIconData : FactoryManager.PictrueBaseData
    {
        public UISprite uisprite;
    }
    private void Awake()
    {
        UIEventListener listen = null;

        listen = UIEventListener.Get(m_UIButtonOk.gameObject);
        listen.onClick += OnClickOk;

        listen = UIEventListener.Get(m_UIButtonClose.gameObject);
        listen.onClick += OnClickClose;

        listen = UIEventListener.Get(m_objReset);
        listen.onClick += OnClickReset;

        listen = UIEventListener.Get(m_UIButtonBuy.gameObject);
        listen.onClick += OnClickBuy;

        // These four areas react to press and release rather than click, so their tip shows only
        // while held. m_objAttr needs at least four entries.
        listen = UIEventListener.Get(m_objAttr[0]);
        listen.onPress += OnClickAttrHp;

        listen = UIEventListener.Get(m_objAttr[1]);
        listen.onPress += OnClickAttrAtk;

        listen = UIEventListener.Get(m_objAttr[2]);
        listen.onPress += OnClickAttrDef;

        listen = UIEventListener.Get(m_objAttr[3]);
        listen.onPress += OnClickAttrNum;

        listen = UIEventListener.Get(m_slotItem.gameObject);
        listen.onClick += ShowSrc;
    }
    private void OnClickOk(GameObject go)
    {
        if (!m_bCanUp)
        {
            CUIScreenTextMgr.Instance.AddLog("条件不足");
            return;
        }
        if (m_nSelectTBID != -1)
        {
            CTMsg msg = new CTMsg("MsgSoldierLevUp");
            msg.SetInt("CharID", m_nCharID);
            msg.SetInt("SoldierTBID", m_nSelectTBID);
            CTMsgProc.Instance.SendTMsg(msg);
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
        }
    }
    private void OnClickClose(GameObject go)
    {
        // 关闭音效
        CSGMediaPlayer.Close();

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp, false, true);
        CUIBase soliderUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (soliderUI != null)
        {
            CUIGeneralInfo ui = soliderUI.GetObj().GetComponent<CUIGeneralInfo>();
            ui.HideAnimation(true);
        }
    }
    private void OnClickReset(GameObject go)
    {
        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(m_nCharID);
        // 已重置则不显示提示界面
        CTBLInfo.ST_Soldier soldierTexData = CTBLInfo.Inst.GetSoliderInfoByID(charData.nCurSoldier);
        // The discharge window opens only when the current soldier's step level is 2 or more.
        // Otherwise a localized message is shown.
        if(soldierTexData.nStepLev >= 2)
            // 显示界面
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIDischarge, OnDelegateDischarge, null);
        else
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(
                CStringContainer.EMCONTENT.EMCONTENT_UI_SoldierResetLev));
    }
    private void OnDelegateDischarge(Object obj, System.Object data)
    {
        GameObject modelObj = (GameObject)obj;
        CUIGeneralInfo_Discharge ui = modelObj.GetComponent<CUIGeneralInfo_Discharge>();
        // 透传元神ID
        ui.Init(m_nCharID, true);
    }
    private void OnClickBuy(GameObject go)
    {
        // 金钱界面
        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BuySoul,
            null,
            null,
            CUIMessage.EM_MessageIncomeType.Soul,
            CUIMessage.EM_MessageCostType.Rice,
            new int[] { }
            );
    }
    private void OnClickAttrHp(GameObject go, bool isPressed)
    {
        // Each area passes its own tip type code, which reaches CUIAttrTipInfo.Init unchanged.
        OnClickAttr(2, isPressed, go);
    }
    private void OnClickAttrAtk(GameObject go, bool isPressed)
    {
        OnClickAttr(0, isPressed, go);
    }
    private void OnClickAttrDef(GameObject go, bool isPressed)
    {
        OnClickAttr(1, isPressed, go);
    }
    private void OnClickAttrNum(GameObject go, bool isPressed)
    {
        OnClickAttr(10, isPressed, go);
    }
    private void OnClickAttr(int nType, bool isPressed, GameObject obj)
    {
        // Pressing opens the tip and initialises it in the open callback. Releasing hides it and
        // initialises the existing tip again with the same arguments.
        if (isPressed)
        {
			CAttrData data = new CAttrData();
			data.nType = nType;
			data.obj = obj;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, OnDelegateAttrTip, data);
        }
        else
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip, false, true);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAttrTip);
            if (ui != null)
            {
                CUIAttrTipInfo attrTip = ui.GetObj().GetComponent<CUIAttrTipInfo>();
                attrTip.Init(nType, obj, false);
            }
        }
    }
    private void OnDelegateAttrTip(Object obj, System.Object data)
    {
        GameObject modelObj = obj as GameObject;
        CAttrData attrData = data as CAttrData;
        CUIAttrTipInfo attrTip = modelObj.GetComponent<CUIAttrTipInfo>();
        attrTip.Init(attrData.nType, attrData.obj, false);
    }

    private void ShowSrc(GameObject go)
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc, null, null);
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
        if (ui != null)
        {
            // m_nCurObjTBID is set only when SetSelectInfo shows a soldier below full step, so it
            // stays -1 until then.
            ui.GetObj().GetComponent<CUIItemSrc>().Init(m_nCurObjTBID);
        }
    }

    public void Init(int nCharID)
    {
        m_nCharID = nCharID;

        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(nCharID);

        // OnVisibleChange removes only the soldier-change subscription, so showing the screen
        // again needs another Init to resubscribe.
        CPlayer.Instance.RegisterBaseInfoChgDel(OnSoulChg);
        charData.RegistSoldireChgDlg(OnSoldierChg);
        m_UILabelSouls.text = CPlayer.Instance.m_info.nSouls.ToString();
    }

    /// <summary>
    /// Step level 1 counts as full step: the cost widgets are hidden and upgrading is off.
    /// Otherwise the cost row is taken at nStepLev - 1, so step 3 uses row 2. Material and soul
    /// shortages only turn their numbers red. A low character level, picking the current soldier,
    /// or a step not above the current one turns upgrading off. Returns false every time, and bHide
    /// clears all step item highlights.
    /// </summary>
    private bool SetSelectInfo(int nTBID, bool bHide)
    {
        CTBLInfo.ST_Soldier soldierData = CTBLInfo.Inst.GetSoliderInfoByID(nTBID);
        CTCheck.CHECK(soldierData != null);
        // 满阶
        if (soldierData.nStepLev == 1)
        {
            isEnabled = false;
            m_bCanUp = false;
            NGUITools.SetActive(m_UILabelCostSouls.gameObject, false);
            NGUITools.SetActive(m_UILabelCostItem.gameObject, false);
            NGUITools.SetActive(m_UILabelNeedLev.gameObject, false);
            NGUITools.SetActive(m_slotItem.gameObject, false);
            NGUITools.SetActive(m_objSoulIcon, false);
        }
        else
        {
            // 不满阶显示
            NGUITools.SetActive(m_UILabelCostSouls.gameObject, true);
            NGUITools.SetActive(m_UILabelCostItem.gameObject, true);
            NGUITools.SetActive(m_UILabelNeedLev.gameObject, true);
            NGUITools.SetActive(m_slotItem.gameObject, true);
            NGUITools.SetActive(m_objSoulIcon, true);

            CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(m_nCharID);
            // 寻找模板
            m_bCanUp = true;
            int nLevTBID = soldierData.nStepLev;
            CTBLInfo.ST_StepUpCost stepUpData = CTBLInfo.Inst.GetStepUpCost(--nLevTBID);
            CTBLInfo.ST_BagObjInfo objData = CTBLInfo.Inst.GetBagObjInfo(stepUpData.nMaterial);
            CBag bag = CPlayer.Instance.GetBagByType(objData.m_nBagObjType);
            int nHaveNum = bag.GetItemCountByTBID(stepUpData.nMaterial);
            int nNeedNum = stepUpData.nMaterialNum;
            int nNeedSouls = stepUpData.nSouls;
            m_nCurObjTBID = stepUpData.nMaterial;
            string str_Num = string.Empty;
            // 背包中物品不足,则显示红色
            if (nHaveNum < nNeedNum)
            {
                // With 3 of 5 materials the label reads 3/5, with the 3 in red and the rest in
                // white, and the effect object is shown.
                str_Num += "[ff0000]";
                NGUITools.SetActive(m_objEffect, true);
            }
            else
            {
                NGUITools.SetActive(m_objEffect, false);
            }
            str_Num += nHaveNum;
            str_Num += "[ffffff]/" + nNeedNum;
            m_UILabelCostItem.text = str_Num;
            // 元神数量不足,则显示红色
            string str_Soul = string.Empty;
            if (CPlayer.Instance.m_info.nSouls < nNeedSouls)
            {
                str_Soul += "[ff0000]";
            }
            str_Soul += nNeedSouls;
            m_UILabelCostSouls.text = str_Soul;
            // 玩家等级不足则显示红色
            string str_Lev = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NeedGeneralLev);
            if (charData.nLev < stepUpData.nNeedLev)
            {
                str_Lev += "[ff0000]";
                m_bCanUp = false;
            }
            str_Lev += "Lv " + stepUpData.nNeedLev;
            m_UILabelNeedLev.text = str_Lev;
            // 设置item
            m_slotItem.SetBaseTBInfo(stepUpData.nMaterial, 0);

            CTBLInfo.ST_Soldier oldSoldier = CTBLInfo.Inst.GetSoliderInfoByID(charData.nCurSoldier);
            // Upgrading is allowed only towards a soldier of a higher step than the one the
            // character now uses.
            if (nTBID == charData.nCurSoldier
                || soldierData.nStepLev <= oldSoldier.nStepLev)
                m_bCanUp = false;
        }
        // 如果可以升阶则发消息，否则不发
        if (m_bCanUp)
            m_nSelectTBID = nTBID;
        else
            m_nSelectTBID =  -1;


        // 名字
        m_UILabelName.text = soldierData.strName;
        // 描述
        m_UILabelInfo.text = soldierData.strInfo;
        // num
        m_UILabelNum.text = soldierData.nNum.ToString();
        // hp
        m_UILabelHp.text = soldierData.strHpInfo;
        // atk
        m_UILabelAtk.text = soldierData.strAtkInfo;
        // def
        m_UILabelDef.text = soldierData.strDefInfo;

        // 不是current时隐藏select
        if (bHide)
        {
            for (int i = 0; i < m_listItem.Count; i++)
            {
                m_listItem[i].HideSelect();
            }
        }

        return false;
    }
    private void OnSoulChg()
    {
        // 寻找模板
        CTBLInfo.ST_Soldier soldierData = CTBLInfo.Inst.GetSoliderInfoByID(m_nCurSoldierID);
        // The soul cost label is recomputed from the step-up row at m_nCurSoldierID's own step
        // level, and the player's soul total is refreshed.
        CTCheck.CHECK(soldierData != null);
        CTBLInfo.ST_StepUpCost stepUpData = CTBLInfo.Inst.GetStepUpCost(soldierData.nStepLev);
        // 元神数量不足,则显示红色
        string str_Soul = string.Empty;
        if (CPlayer.Instance.m_info.nSouls < stepUpData.nSouls)
        {
            str_Soul += "[ff0000]";
        }
        str_Soul += stepUpData.nSouls;
        m_UILabelCostSouls.text = str_Soul;
        m_UILabelSouls.text = CPlayer.Instance.m_info.nSouls.ToString();
        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_Soldier curSoldierData = CTBLInfo.Inst.GetSoliderInfoByID(charData.nCurSoldier);
        CTBLInfo.ST_StepUpCost curSoldierStepUpData = CTBLInfo.Inst.GetStepUpCost(curSoldierData.nStepLev);
        CTBLInfo.ST_BagObjInfo objData = CTBLInfo.Inst.GetBagObjInfo(curSoldierStepUpData.nMaterial);
        CBag bag = CPlayer.Instance.GetBagByType(objData.m_nBagObjType);
        
    }
    private void OnSoldierChg(int nCharID, int nSoldierID)
    {
        m_nCurSoldierID = nSoldierID;
        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(nCharID);
        CTBLInfo.ST_General generalData = CTBLInfo.Inst.GetGeneralInfo(charData.nTBLID);
        // Each of the general's first two types gives a list of step soldier ids, so arryType
        // needs at least two entries.
        int nType1 = generalData.arryType[0];
        int nType2 = generalData.arryType[1];
        CTBLInfo.ST_Soldier soldierData = CTBLInfo.Inst.GetSoliderInfoByID(nSoldierID);

        // 用于显示当前阶和可升阶的。
        List<int> curType1List = CTBLInfo.Inst.GetStepTypeList(soldierData.emAdvancedType, nType1);
        CTCheck.CHECK(curType1List != null);
        // The first list fills items from index 0. The second list starts at its third entry, and
        // entry j goes to item j + 7, so a list of 4 fills items 9 and 10. m_listItem must be long
        // enough for both.
        for (int j = 0; j < curType1List.Count; ++j)
        {
            m_listItem[j].Init(curType1List[j], soldierData, SetSelectInfo);

        }
        List<int> curType2List = CTBLInfo.Inst.GetStepTypeList(soldierData.emAdvancedType, nType2);
        CTCheck.CHECK(curType2List != null);
        for (int j = 2; j < curType2List.Count; ++j)
        {
            m_listItem[j + 7].Init(curType2List[j], soldierData, SetSelectInfo);

        }

        // Shows the new soldier without clearing the step item highlights.
        SetSelectInfo(nSoldierID, false);
    }
    private void SetIcon(Object obj, System.Object data)
    {
        // Picture load callback. It puts the loaded atlas and the named sprite onto the sprite
        // carried in the CIconData.
        CIconData pictrueData = data as CIconData;
        pictrueData.uisprite.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        pictrueData.uisprite.spriteName = pictrueData.name;
    }
    public override void OnVisibleChange(bool bVisible)
    {
        if (!bVisible)
        {
            CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(m_nCharID);
            charData.UnRegistSoldireChgDlg(OnSoldierChg);
        }
    }
}
