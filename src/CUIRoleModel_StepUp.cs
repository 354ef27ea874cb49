/*
 * Runs the soldier step-up panel for one character. It shows the current and next soldier tier
 * side by side, with the projected stat gains and the material, soul and level costs, and sends a
 * level-up message when OK is pressed. Init binds the panel to a character: it moves the
 * soldier-change and experience-change callbacks from the previous character to the new one,
 * re-registers a player info callback, and shows either a shared card object or a loaded bust
 * picture. OnSoldierChg fills the tier widgets and records the next soldier table ID and material
 * ID, which OnClickOk and OnClickShowSrc read later. The m_bMax flag it sets makes OnSoulChg, and
 * the requirement part of OnExpChg, skip their work. Swiping over the press area rebinds the panel
 * to a neighbouring character through the barrack panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIRoleModel_StepUp : MonoBehaviour
{
    /// <summary>
    /// Awake reads the gameObject of the OK, close, buy and add-exp buttons, the item slot and the
    /// press area, so those references must be set in the inspector.
    /// </summary>
    public UIButton          m_UIButtonClose     = null;
    public UIImageButton     m_UIButtonOk        = null;
    
    /// <summary>
    /// The G labels show the character's final HP, attack and defence from its fight data; the S
    /// labels show the soldier table's description strings.
    /// </summary>
    public UILabel           m_UILabelGHp        = null;
    public UILabel           m_UILabelGAtk       = null;
    public UILabel           m_UILabelGDef       = null;

    public UILabel           m_UILabelSHp        = null;
    public UILabel           m_UILabelSAtk       = null;
    public UILabel           m_UILabelSDef       = null;

    public UIButton          m_UIButtonBuy       = null;
    public UILabel           m_UILabelCostItem   = null;
    public UILabel           m_UILabelCostSouls  = null;
    public UILabel           m_UILabelNeedLev    = null;

    public CUIBaseItemSlot   m_slotItem          = null;

    public GameObject        m_objEffect         = null;

    public GameObject        m_objSoulIcon       = null;

    public UIButton          m_objLeftArrow      = null;
    public UIButton          m_objRightArrow     = null;

    public GameObject        m_objPress          = null;

    public UILabel           m_UILabelExp        = null;
    public UILabel           m_UILabelLev        = null;
    public UISlider          m_UISliderExp       = null;
    public UIButton          m_UIButtonAddExp    = null;

    public UISprite          m_UISpriteBust      = null;

    /// <summary>
    /// Entry 0 parents the current tier's animation and entry 1 the next tier's, so the list needs
    /// at least two entries.
    /// </summary>
    public List<GameObject>  m_objSoldiers       = null;

    public UILabel           m_UILabelCurNum     = null;
    public UILabel           m_UILabelNextNum    = null;

    /// <summary>
    /// Filled by CaculateNextAttr with the projected next value minus the current final value, and
    /// emptied at the last tier.
    /// </summary>
    public UILabel           m_UILabelGHpUp      = null;
    public UILabel           m_UILabelGAtkUp     = null;
    public UILabel           m_UILabelGDefUp     = null;

    public UILabel           m_UILabelSHpUp      = null;
    public UILabel           m_UILabelSAtkUp     = null;
    public UILabel           m_UILabelSDefUp     = null;

    public UILabel           m_UILabelCurName    = null;
    public UILabel           m_UILabelNextName   = null;

    public GameObject        m_objMax            = null;

    public GameObject        m_objBack01         = null;
    public GameObject        m_objBack02         = null;

    public GameObject        m_objLevUpEffect    = null;

    /// <summary>
    /// Mouse x recorded on press; the release branch acts only while it is non-zero.
    /// </summary>
    private float fPressX = 0.0f;
    /// <summary>
    /// Card object borrowed from the card root panel and reused across Init calls; it is destroyed
    /// when Init finds no card base panel.
    /// </summary>
    private GameObject  CardObj = null;

    /// <summary>
    /// Update hides m_objLevUpEffect once the timeout started in OnCreateLevUpEffect expires, then
    /// clears this flag.
    /// </summary>
    private bool  m_bPlayEffect  = false;
    private CGameTimeout m_timer = new CGameTimeout(0, false);

    /// <summary>
    /// -1 means unset: with no character bound, Init skips unregistering; with no item, the slot
    /// click does nothing. m_nCurIndx is the position passed to the barrack panel's neighbour
    /// lookups.
    /// </summary>
    private int m_nCharID        = -1;
    private int m_nCurSoldierID  = -1;
    private int m_nCurItemID     = -1;
    private int m_nCurIndx       = -1; //当前

    /// <summary>
    /// m_bMax marks that the current soldier has no next tier. m_bVisible is applied to animations
    /// created later. m_bInit is false while Init runs.
    /// </summary>
    private bool  m_bMax         = false;
    private bool  m_bVisible     = true;
    private bool  m_bInit        = false;

    private GameObject[]  m_objSoldierAnima = new GameObject[2];

    /// <summary>
    /// Next soldier table ID stored by OnSoldierChg; OnClickOk sends a message only while it is not
    /// -1.
    /// </summary>
    private int m_nNextTBID = -1;

    /// <summary>
    /// Each handler is added with +=, so the widgets' other listeners are kept.
    /// </summary>
    void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_UIButtonOk.gameObject);
        listener.onClick += new UIEventListener.VoidDelegate(OnClickOk);

        listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        listener.onClick += new UIEventListener.VoidDelegate(OnClickClose);

        listener = UIEventListener.Get(m_UIButtonBuy.gameObject);
        listener.onClick += new UIEventListener.VoidDelegate(OnClickBuy);

        listener = UIEventListener.Get(m_UIButtonAddExp.gameObject);
        listener.onClick += new UIEventListener.VoidDelegate(OnClickAddExp);

        listener = UIEventListener.Get(m_objPress);
        listener.onPress += new UIEventListener.BoolDelegate(OnPressDrag);

        listener = UIEventListener.Get(m_slotItem.gameObject);
        listener.onClick += new UIEventListener.VoidDelegate(OnClickShowSrc);
    }

    /// <summary>
    /// Only the message send depends on m_nNextTBID; the level-up sound plays on every click.
    /// </summary>
    void OnClickOk(GameObject go)
    {
        if(m_nNextTBID != -1)
        {
            CTMsg msg = new CTMsg(@"MsgSoldierLevUp");
            msg.SetInt(@"CharID", m_nCharID);
            msg.SetInt(@"SoldierTBID", m_nNextTBID);
	        CTMsgProc.Instance.SendTMsg(msg);
        }

		CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
    }

    void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp, false, true);
        Destroy(m_objSoldierAnima[0]);
        if(m_objSoldierAnima[1] != null)
        {
            Destroy(m_objSoldierAnima[1]);
        }
    }

    /// <summary>
    /// Hides the soldier animations, then opens the soul purchase box with soul income and rice
    /// cost.
    /// </summary>
    void OnClickBuy(GameObject go)
    {
        HideAnimation(false);

        CUIMessageBoxMgr.Instance.ShowMsgBox(
            CUIMessage.EM_MessageType.BuySoul, null, null, 
            CUIMessage.EM_MessageIncomeType.Soul, CUIMessage.EM_MessageCostType.Rice);
    }

    /// <summary>
    /// The add-exp panel arrives through OnDelegateAddexp, which binds it to the current character.
    /// </summary>
    void OnClickAddExp(GameObject go)
    {
        HideAnimation(false);
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(
			CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralAddExp, OnDelegateAddexp);
    }

    /// <summary>
    /// obj must be a GameObject carrying CUIGeneralAddExp; the cast throws otherwise.
    /// </summary>
    private void OnDelegateAddexp(Object obj, object data)
    {
		GameObject objAddExp = (GameObject)obj;
		CUIGeneralAddExp ui = objAddExp.GetComponent<CUIGeneralAddExp>();
		ui.Init(m_nCharID);
    }

    /// <summary>
    /// Example: a press at x 300 and a release at x 280 give an offset of -20, which asks the
    /// barrack panel for the next character; a release at 305 gives 5 and changes nothing.
    /// </summary>
    private void OnPressDrag(GameObject go, bool isPress)
    {
        if (isPress)
        {
            fPressX = Input.mousePosition.x;
        }
        else if (fPressX != 0.0f)
        {
            if (Input.mousePosition.x != fPressX)
            {
                float offsetX = Input.mousePosition.x;
                // A drag of more than 10 px to the left moves to the next hero; a drag of 10 px
                // or less either way does nothing.
                if (offsetX - fPressX < -10.0f)
                {
                    CUIBase uibase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
                    if (uibase != null)
                    {
                        CUIBarrack barrackui = uibase.GetObj().GetComponent<CUIBarrack>();
                        
                        // A result of -1 means no neighbour, and the index and binding stay as
                        // they are.
                        if (barrackui.GetNextChar(m_nCurIndx) != -1)
                        {
                            // The pre-increment passes the new index, and Init stores it again;
                            // for example, index 2 becomes 3.
                            Init(barrackui.GetNextChar(m_nCurIndx), ++m_nCurIndx);
                        }
                    }
                }
                else if (offsetX - fPressX > 10.0f)
                {
                    CUIBase mUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
                    if (mUI != null)
                    {
                        CUIBarrack mUIBarrackUI = mUI.GetObj().GetComponent<CUIBarrack>();

                        if (mUIBarrackUI.GetFrontChar(m_nCurIndx) != -1)
                        {
                            Init(mUIBarrackUI.GetFrontChar(m_nCurIndx), --m_nCurIndx);
                        }
                    }
                }
                fPressX = 0.0f;
            }
        }
    }

    void OnClickShowSrc(GameObject go)
    {
        if(m_nCurItemID != -1)
        {
            HideAnimation(false);
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc);
            if(ui != null)
            {
                ui.GetObj().GetComponent<CUIItemSrc>().Init(m_nCurItemID);
            }
        }
    }

    /// <summary>
    /// The old character's callbacks are removed first, so it stops updating this panel after the
    /// switch.
    /// </summary>
    public void Init(int nCharID, int nCurIndx)
    {
        if(m_nCharID != -1)
        {
            CCharactorBaseData oOldChar = CCharactorMgr.Instance.GetChar(m_nCharID);
            oOldChar.UnRegistSoldireChgDlg(OnSoldierChg);
            oOldChar.UnRegistExpChgDlg(OnExpChg);
        }

        // OnSoldierChg plays the level-up effect only while this is true, so changes reported
        // during Init show no effect.
        m_bInit = false;

        m_nCharID = nCharID;
        m_nCurIndx = nCurIndx;
        m_bVisible = true;

        CCharactorBaseData oChar = CCharactorMgr.Instance.GetChar(nCharID);

        oChar.RegistSoldireChgDlg(OnSoldierChg);
        oChar.RegistExpChgDlg(OnExpChg);

        // Removing before adding keeps repeated Init calls, such as one per swipe, from stacking
        // OnSoulChg registrations.
        CPlayer.Instance.UnRegisterBaseInfoChgDel(OnSoulChg);
        CPlayer.Instance.RegisterBaseInfoChgDel(OnSoulChg);

        CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(oChar.nTBLID);
        CUIBase uibase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_CardBase);
        // Without a card base panel, the bust picture loads through FactoryManager into
        // m_UISpriteBust, and SetIcon finishes the job.
        if(uibase == null)
        {
            if(CardObj != null)
            {
                Destroy(CardObj);
                CardObj = null;
            }

            CIconData oData = new CIconData();
            oData.sprite = m_UISpriteBust;

            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(generalInfo.nBust), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, oData);
        }
        else
        {
            // Otherwise the bust sprite is hidden and the shared card is laid on its transform one
            // depth above the enclosing panel.
            UIPanel oPanel = NGUITools.FindInParents<UIPanel>(m_UISpriteBust.gameObject);
            m_UISpriteBust.enabled = false;

            if(CardObj == null)
            {
                CardObj = uibase.GetObj().GetComponent<CUICardRoot>().GetCardItem();
            }

            CardObj.SetActive(true);

            CUICardItem oCardItem = CardObj.GetComponent<CUICardItem>();
            if (oCardItem != null)
            {
                oCardItem.SetRole(oChar.nTBLID);

                oCardItem.SetCardInfo(m_UISpriteBust.transform, oPanel.depth + 1);
            }

            CardObj.transform.localPosition = Vector3.zero;
        }

        m_bInit = true;
    }

    /// <summary>
    /// Load callback: obj must be a GameObject with a UIAtlas. The target sprite and name come from
    /// the CIconData passed to LoadPictrue.
    /// </summary>
    public void SetIcon(Object obj, object data)
    {
        CIconData oData = data as CIconData;
        UISprite oSprite = oData.sprite;
        oSprite.enabled = true;
        GameObject objAtlas = (GameObject)obj;
        oSprite.atlas = objAtlas.GetComponent<UIAtlas>();
        oSprite.spriteName = oData.name;
    }

    /// <summary>
    /// Events for other characters are ignored.
    /// </summary>
    void OnExpChg(int nCharID)
    {
        if(nCharID != m_nCharID)
        {
            return;
        }

        CCharactorBaseData oChar = CCharactorMgr.Instance.GetChar(nCharID);
        // The required experience is the table entry at the current level. For example, 150 exp
        // with 300 needed shows "150/300" and sets the slider to 0.5.
        CTBLInfo.ST_TmpLevExp tmpInfo = CTBLInfo.Inst.GetTmpLevExp(2);
        int nUpNeedExp = tmpInfo.nLevExp[oChar.nLev];
        m_UILabelExp.text = oChar.nExp.ToString()+ "/" + nUpNeedExp;
        m_UILabelLev.text = oChar.nLev.ToString();

        float fSliderValue = (float)oChar.nExp / (float)nUpNeedExp;
        m_UISliderExp.value = fSliderValue;

        // OK is enabled first and then disabled if the level is too low; for example, level 18
        // against a need of Lv 20 shows the requirement in red.
        if(!m_bMax)
        {
            CTBLInfo.ST_Soldier curInfo = CTBLInfo.Inst.GetSoliderInfoByID(m_nCurSoldierID);
            CTCheck.CHECK(curInfo != null);
            CTBLInfo.ST_StepUpCost stepUpCost = CTBLInfo.Inst.GetStepUpCost(curInfo.nStepLev);
            string strNeedLev = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NeedGeneralLev);
            m_UIButtonOk.isEnabled = true;
            if(oChar.nLev < stepUpCost.nNeedLev)
            {
                strNeedLev += @"[ff0000]";
                m_UIButtonOk.isEnabled = false;
            }
            strNeedLev += @"Lv " + stepUpCost.nNeedLev;
            m_UILabelNeedLev.text = strNeedLev;
        }

        // An experience change can raise the level, so the final stats are re-read.
        int nHp = (int)oChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nAtk = (int)oChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nDef = (int)oChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final);
        m_UILabelGHp.text = nHp.ToString();
        m_UILabelGAtk.text = nAtk.ToString();
        m_UILabelGDef.text = nDef.ToString();
    }

    /// <summary>
    /// Souls are shown red when short, for example 80 owned against 100 needed gives a red 80 then
    /// a white "/100". Nothing happens at max tier, because that label was emptied there.
    /// </summary>
    void OnSoulChg()
    {
        if(m_bMax)
        {
            return;
        }
        CTBLInfo.ST_Soldier curInfo = CTBLInfo.Inst.GetSoliderInfoByID(m_nCurSoldierID);
        CTCheck.CHECK(curInfo != null);
        CTBLInfo.ST_StepUpCost stepUpCost = CTBLInfo.Inst.GetStepUpCost(curInfo.nStepLev);

        string strSouls = string.Empty;
        if(CPlayer.Instance.m_info.nSouls < stepUpCost.nSouls)
        {
            strSouls += @"[ff0000]" ;//red
        }
        strSouls += CPlayer.Instance.m_info.nSouls;
        strSouls += @"[ffffff]/" + stepUpCost.nSouls;

        m_UILabelCostSouls.text = strSouls;

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_Soldier curSoldier = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);
        CTBLInfo.ST_StepUpCost heroStepUpCost = CTBLInfo.Inst.GetStepUpCost(curSoldier.nStepLev);
        CTBLInfo.ST_BagObjInfo baseInfo = CTBLInfo.Inst.GetBagObjInfo(heroStepUpCost.nMaterial);
        CBag bag = CPlayer.Instance.GetBagByType(baseInfo.m_nBagObjType);
    }

    /// <summary>
    /// The current soldier is read from the character, then the stats, tier text and animation slot
    /// 0 are refreshed before the next tier is chosen.
    /// </summary>
    void OnSoldierChg(int nCharID, int nSoldierID)
    {
        m_bMax = false;

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);

        m_nCurSoldierID = pChar.nCurSoldier;

        int nHp = (int)pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nAtk = (int)pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nDef = (int)pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final);
        m_UILabelGHp.text = nHp.ToString();
        m_UILabelGAtk.text = nAtk.ToString();
        m_UILabelGDef.text = nDef.ToString();

        CTBLInfo.ST_Soldier curInfo = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);

        m_UILabelSHp.text = curInfo.strHpInfo;
        m_UILabelSAtk.text = curInfo.strAtkInfo;
        m_UILabelSDef.text = curInfo.strDefInfo;

        m_UILabelCurNum.text = @"部队数量: " + curInfo.nNum.ToString();
        m_UILabelCurName.text = curInfo.strName;

        InitSoliderAnimation(curInfo, 0);

        //Get Next Info

        int nStepLev = curInfo.nStepLev;

        CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID);
        // The entry at index nStepLev is the next tier. With 5 entries and nStepLev 5 there is
        // none, and the panel switches to its max state.
        List<int> nStepTypeList = CTBLInfo.Inst.GetStepTypeList(curInfo.emAdvancedType, generalInfo.arryType[0]);
        CTCheck.CHECK(nStepTypeList != null);
        if(nStepLev >= nStepTypeList.Count)
        {
            m_UILabelGHpUp.text = string.Empty;
            m_UILabelGAtkUp.text = string.Empty;
            m_UILabelGDefUp.text = string.Empty;

            m_UILabelSHpUp.text = string.Empty;
            m_UILabelSAtkUp.text = string.Empty;
            m_UILabelSDefUp.text = string.Empty;

            m_UILabelNeedLev.text = string.Empty;
            m_UILabelCostItem.text = string.Empty;
            m_UILabelCostSouls.text = string.Empty;
            m_UILabelNextNum.text = string.Empty;

            //Next
            m_nCurItemID = -1;
            // Max state: the next slot is hidden, the max marker shown, the backgrounds and effect
            // hidden, and OK disabled; the cost logic below is skipped.
            NGUITools.SetActive(m_objSoldiers[1], false);
            NGUITools.SetActive(m_objMax, true);
            NGUITools.SetActive(m_objBack01, false);
            NGUITools.SetActive(m_objBack02, false);
            NGUITools.SetActive(m_objEffect, false);
            m_UIButtonOk.isEnabled = false;

            m_bMax = true;
            return;
        }
        else
        {
            // Restores the widgets a previous max-tier character left hidden.
            m_UIButtonOk.isEnabled = true;
            NGUITools.SetActive(m_objMax, false);
            NGUITools.SetActive(m_objBack01, true);
            NGUITools.SetActive(m_objBack02, true);
            NGUITools.SetActive(m_objSoldiers[1], true);
        }

        CTBLInfo.ST_Soldier nextInfo = CTBLInfo.Inst.GetSoliderInfoByID(nStepTypeList[nStepLev]);
        CTCheck.CHECK(nextInfo != null);
        InitSoliderAnimation(nextInfo, 1);
        CaculateNextAttr(nextInfo);

        m_UILabelNextNum.text = @"部队数量: " + nextInfo.nNum.ToString();
        m_UILabelNextName.text = nextInfo.strName;

        //Should Cost
        CTBLInfo.ST_StepUpCost stepUpCost = CTBLInfo.Inst.GetStepUpCost(nStepLev);

        CTBLInfo.ST_BagObjInfo baseInfo = CTBLInfo.Inst.GetBagObjInfo(stepUpCost.nMaterial);
        CBag bag = CPlayer.Instance.GetBagByType(baseInfo.m_nBagObjType);
        int nCurItemCount = bag.GetItemCountByTBID(stepUpCost.nMaterial);
        int nNeedItem = stepUpCost.nMaterialNum;
        int nNeedSoul = stepUpCost.nSouls;

        string strText = string.Empty;
        // Example: 3 owned against 5 needed shows a red 3 then a white "/5" and hides m_objEffect.
        // Only the level check below disables OK; a shortage of material or souls only colours its
        // label.
        if(nCurItemCount < nNeedItem)
        {
            strText += @"[ff0000]";
            NGUITools.SetActive(m_objEffect, false);
        }
        else
        {
            NGUITools.SetActive(m_objEffect, true);
        }
        strText += nCurItemCount;
        strText += @"[ffffff]/" + nNeedItem;
        m_UILabelCostItem.text = strText;

        string strSouls = string.Empty;
        if(CPlayer.Instance.m_info.nSouls < nNeedSoul)
        {
            strSouls += @"[ff0000]" ;//red
        }
        strSouls += CPlayer.Instance.m_info.nSouls;
        strSouls += @"[ffffff]/" + nNeedSoul;
        m_UILabelCostSouls.text = strSouls;

        string strNeedLev = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NeedGeneralLev);
        if(pChar.nLev < stepUpCost.nNeedLev)
        {
            strNeedLev += @"[ff0000]";
            m_UIButtonOk.isEnabled = false;
        }
        strNeedLev += @"Lv " + stepUpCost.nNeedLev;
        m_UILabelNeedLev.text = strNeedLev;

        m_slotItem.SetBaseTBInfo(stepUpCost.nMaterial, 0);

        m_nCurItemID = stepUpCost.nMaterial;

        // OnClickOk sends this ID.
        m_nNextTBID = nStepTypeList[nStepLev];

        // The effect plays for soldier changes after Init completes, not during it.
        if(m_bInit)
        {
            OnCreateLevUpEffect();
        }
    }

    /// <summary>
    /// The previous object in the slot is destroyed, and Load's result is used at once as a
    /// GameObject that is parented under m_objSoldiers[nIndx], reset and put on the Barrack layer.
    /// </summary>
    private void InitSoliderAnimation(CTBLInfo.ST_Soldier pInfo, int nIndx)
    {
        if(m_objSoldierAnima[nIndx] != null)
        {
            Destroy(m_objSoldierAnima[nIndx]);
        }

        PartInfo partInfo = FactoryManager.Instance.Load(
            pInfo.strObjFilePath, pInfo.strObjName, 
            FactoryManager.FactoryType.Type_FactoryLocalRes, null, null, typeof(GameObject));

        m_objSoldierAnima[nIndx] = partInfo.data as GameObject;

        m_objSoldierAnima[nIndx].transform.parent = m_objSoldiers[nIndx].transform;
        m_objSoldierAnima[nIndx].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_objSoldierAnima[nIndx].transform.localPosition = Vector3.zero;
        m_objSoldierAnima[nIndx].layer = (int)Layer.Barrack;

        SpriteAtlas pAtals = m_objSoldierAnima[nIndx].GetComponent<SpriteAtlas>();

        CTBLInfo.ST_Animation pAnima = CTBLInfo.Inst.GetAnimationByType(pInfo.emAdvancedType);

        // Example: a move name "walk" with nAnimLev 2 and nStepType 3 plays "walk_lv2_type3".
        string strSuffix = @"_lv" + pInfo.nAnimLev + @"_type" + pInfo.nStepType;

        string strAnimation = pAnima.strMove + strSuffix;

        pAtals.PlayRoleAni(strAnimation, true, 0.5f);

        SpriteRenderer pRenderer = m_objSoldierAnima[nIndx].GetComponent<SpriteRenderer>();
        // The sorting order equals the slot index, so the next tier's sprite sorts above the
        // current one; the active state follows m_bVisible, so a rebuilt animation stays hidden if
        // it was hidden.
        pRenderer.sortingOrder = nIndx;
        NGUITools.SetActive(m_objSoldierAnima[nIndx], m_bVisible);
    }

    /// <summary>
    /// Projects the next tier's HP, attack and defence from the general's table values and shows
    /// each one's gap to the current final value.
    /// </summary>
    private void CaculateNextAttr(CTBLInfo.ST_Soldier pNextInfo)
    {
        CCharactorBaseData pCharInfo = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(pCharInfo.nTBLID);

        int nHp = (int)pCharInfo.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nAtk = (int)pCharInfo.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final);
        int nDef = (int)pCharInfo.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final);

        
        int nCurHpUp = 0;
        int nCurAtkUp = 0;
        int nCurDefUp = 0;

        int nLev = pCharInfo.nLev;
        int nSoliderStepLev = pNextInfo.nStepLev;

		// 部队天生加成
		float fSoldierValue = pCharInfo.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_BaseAttr, CMultiData.EM_DataPart.EM_DataPart_Final);
		// Example: BaseAttr 70 gives sqrt(1.4) ≈ 1.183; a next step level of 3 multiplies it by
		// 1.1, giving ≈ 1.302. With nHp 1000, fHpUp 50 and level 11, HP is (int)(1.302 × 1500) =
		// 1952.
		float fPercent = (fSoldierValue - 50) / 50.0f + 1.0f;
		fPercent = Mathf.Sqrt(fPercent);

		// 战法影响
		fPercent *= (nSoliderStepLev - 1) * 0.05f + 1;
		
		// 开始计算
		int nNextHp = (int)(fPercent * (generalInfo.nHp + generalInfo.fHpUp * (nLev - 1)));
		int nNextAtk = (int)(fPercent * (generalInfo.nAttack + generalInfo.fAtkUp * (nLev - 1)));
		// Defence uses the level formula without the percentage factor.
		int nNextDef = (int)(generalInfo.nDef + generalInfo.fDefUp * (nLev - 1));

		nCurHpUp = nNextHp - nHp;
        m_UILabelGHpUp.text = "+" + nCurHpUp.ToString();
		nCurAtkUp = nNextAtk - nAtk;
        m_UILabelGAtkUp.text = "+" + nCurAtkUp.ToString();
		nCurDefUp = nNextDef - nDef;
		m_UILabelGDefUp.text = "+" + nCurDefUp.ToString();

        m_UILabelSHpUp.text = pNextInfo.strHpInfo;
        m_UILabelSAtkUp.text = pNextInfo.strAtkInfo;
        m_UILabelSDefUp.text = pNextInfo.strDefInfo;
   }

  /// <summary>
  /// The flag is kept so that InitSoliderAnimation applies it to animations created later.
  /// </summary>
  public void HideAnimation(bool bVisible)
    {
        NGUITools.SetActive(m_objSoldierAnima[0], bVisible);
        NGUITools.SetActive(m_objSoldierAnima[1], bVisible);

        m_bVisible = bVisible;
    }

    /// <summary>
    /// Pairs with Update, which turns the effect off after the 1000 timeout.
    /// </summary>
    private void OnCreateLevUpEffect()
    {
        NGUITools.SetActiveSelf(m_objLevUpEffect, true);
        m_bPlayEffect = true;
        m_timer.Startup(1000);
    }

    void Update()
    {
        if(m_bPlayEffect)
        {
            if(m_timer.IsTimeOut())
            {
                NGUITools.SetActiveSelf(m_objLevUpEffect, false);
                m_bPlayEffect = false;
            }
        }
    }

    /// <summary>
    /// Carries the target sprite through LoadPictrue to SetIcon.
    /// </summary>
    private class CIconData : FactoryManager.PictrueBaseData
    {
        public UISprite sprite;
    }
}
