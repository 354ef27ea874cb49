/*
 * Shows one character's detail panel: combat stats, experience bar, bust or card art, general and
 * soldier animations, equipment slots and skill slots. InitGeneralInfo fills the panel and
 * subscribes to the character's soldier, experience and equipment change events; the handlers
 * ignore events for any other character and redraw only their own part. Buttons open sub-panels
 * through CUIManager, pass them m_nCharID in the open callback, and hide the sprite animations
 * first. A horizontal swipe asks the open barrack UI for the previous or next character and
 * re-runs InitGeneralInfo with it. Closing the panel destroys the card and the animation objects
 * it created.
 */
using UnityEngine;
using System.Collections.Generic;


public class CUIGeneralInfo : MonoBehaviour
{
    public UIButton m_UIButtonClose;
    public UIButton m_UIButtonAddExp;
    public UISprite m_UISpriteBust;
    public List<CUIGeneralEquipSlot> m_uiEquipList;
    public UILabel m_UILabelExp;
    public UILabel m_UILabelLev;
    public UILabel m_UILabelGeneralAtk;
    public UILabel m_UILabelGeneralDef;
    public UILabel m_UILabelGeneralHp;
    public UILabel m_UILabelForce;
    public UILabel m_UILabelWit;
    public UILabel m_UILabelCommander;
    public UISlider m_UISliderExp;
    public GameObject m_objDischarge;

    public UILabel m_UILabelStars;

    public GameObject m_objGeneral;
    public List<GameObject> m_objSoldiers;

    /// <summary>
    /// Holds two soldier animation instances, one per entry 0 and 1 of m_objSoldiers;
    /// InitSoliderAnimation fills both slots from the same soldier data.
    /// </summary>
    private GameObject[] m_objSoldierAnima = new GameObject[2];

    public UISprite m_UISpriteQual;
    public UISprite m_UISpriteSoldierIcon;
    public UIImageButton m_UIButtonSoldier;
    public UILabel m_UILabelSoldierName;
    public UILabel m_UILabelSoldierLev;

    /// <summary>
    /// Card item taken from the card root UI when that UI exists; it is reused across
    /// InitGeneralInfo calls and destroyed on close or when the plain bust sprite is used instead.
    /// </summary>
    private GameObject CardObj;

    public List<UISprite> m_listSkillIcon;
    public List<UILabel> m_listSkillNmae;
    public List<UILabel> m_listSkillLev;
    public List<UISprite> m_listSkillUnlock;
    public GameObject m_objClickSkill;

    public UIButton m_objLeftArrow;
    public UIButton m_objRightArrow;

    public GameObject m_objPress;
    /// <summary>
    /// Character currently shown; every change handler compares its incoming ID with this and
    /// returns early on a mismatch.
    /// </summary>
    int m_nCharID;
    /// <summary>
    /// Skill IDs kept after OnSkillChg filters them; the skill info panel receives this list, and
    /// only OnSkillChg rebuilds it.
    /// </summary>
    List<int> m_listSkills;

    private GameObject m_objAnimation;


    /// <summary>
    /// Mouse x at press start; 0 marks that no press is pending, and a release with movement resets
    /// it to 0.
    /// </summary>
    float fPressX;
    /// <summary>
    /// Position of the shown character in the barrack list, used to ask for the previous or next
    /// character on swipe.
    /// </summary>
    int m_nCurIndx;
    /// <summary>
    /// Callback payload for SetAtlas, telling it which animation target the loaded atlas belongs
    /// to.
    /// </summary>
    class CAnimaData : FactoryManager.PictrueBaseData
    {
        public EM_AnimationType emType;
    }
    /// <summary>
    /// Callback payload for SetIcon, carrying the sprite that should receive the loaded picture.
    /// </summary>
    class CIconData : FactoryManager.PictrueBaseData
    {
        public UISprite sprite;
    }

    enum EM_AnimationType
    {
        EM_AnimationType_Hero,
        EM_AnimationType_Soldier,
        EM_AnimationType_Stars,
    }
    private GameObject m_objGeneralAnima;
    /// <summary>
    /// Whether the sprite animations should be active; newly built animations take this value, so
    /// they stay hidden while a sub-panel is open.
    /// </summary>
    bool m_bVisible;



    /// <summary>
    /// Hooks every button and the drag area once per instance; UIEventListener.Get returns the
    /// listener on the object, and each handler is added to its event.
    /// </summary>
    void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        listener.onClick += this.OnClickClose;

        listener = UIEventListener.Get(m_UIButtonAddExp.gameObject);
        listener.onClick += this.OnClickAddExp;


        listener = UIEventListener.Get(m_objClickSkill);
        listener.onClick += this.OnClickSkill;

        listener = UIEventListener.Get(m_objPress);
        listener.onPress += OnPressDrag;

        listener = UIEventListener.Get(m_UIButtonSoldier.gameObject);
        listener.onClick += this.OnClickSoldier;

        listener = UIEventListener.Get(m_objDischarge);
        listener.onClick += this.OnClickDischarge;
    }

    /// <summary>
    /// Hides this panel and destroys the objects it created so the next InitGeneralInfo starts from
    /// empty slots; CardObj is also nulled, because InitGeneralInfo fetches a new card only when
    /// the field is null.
    /// </summary>
    void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo, false);



        if (CardObj != null)
        {
            Destroy(CardObj);
            CardObj = null;
        }
        Destroy(m_objAnimation);

        Destroy(m_objGeneralAnima);

        Destroy(m_objSoldierAnima[0]);
        Destroy(m_objSoldierAnima[1]);
    }


    /// <summary>
    /// Opens the add-experience panel; its Init runs in OnDelegateAddexp once the panel object
    /// exists.
    /// </summary>
    void OnClickAddExp(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralAddExp, OnDelegateAddexp);
        // Hiding also sets m_bVisible to false, so animations rebuilt while the sub-panel is open
        // stay hidden.
        HideAnimation(false);
    }
    /// <summary>
    /// Open callback: obj is the opened UI's GameObject, and the panel is bound to the character
    /// shown here.
    /// </summary>
    void OnDelegateAddexp(Object obj, object data)
    {
        GameObject goUIInfo = (GameObject)obj;

        CUIGeneralAddExp ui_info = goUIInfo.GetComponent<CUIGeneralAddExp>();
        ui_info.Init(m_nCharID);
    }


    /// <summary>
    /// Discharge is allowed only from level 20 up; a level 19 character gets the invalid sound and
    /// an on-screen message instead.
    /// </summary>
    void OnClickDischarge(GameObject go)
    {
        CCharactorBaseData pCID = CCharactorMgr.Instance.GetChar(m_nCharID);
        if (pCID.nLev >= 20)
        {
            HideAnimation(false);
            CSGMediaPlayer.Click();
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIDischarge, OnDelegateDischarge);
        }
        else
        {
            CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_DischargeLev));
        }
    }

    void OnDelegateDischarge(Object obj, object data)
    {
        GameObject goUIInfo = (GameObject)obj;

        CUIGeneralInfo_Discharge ui_info = goUIInfo.GetComponent<CUIGeneralInfo_Discharge>();
        ui_info.Init(m_nCharID, false);
    }



    /// <summary>
    /// Opens the soldier info panel for the shown character, hiding the animations as the other
    /// sub-panels do.
    /// </summary>
    void OnClickSoldier(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierInfo, OnDelegateSoldierInfo);
        HideAnimation(false);
    }
    void OnDelegateSoldierInfo(Object obj, object data)
    {
        GameObject goUIInfo = (GameObject)obj;

        CUIGeneralInfo_SoldierInfo ui_info = goUIInfo.GetComponent<CUIGeneralInfo_SoldierInfo>();
        ui_info.Init(m_nCharID);
    }

    /// <summary>
    /// Notifies the help manager of the click before opening the skill info panel.
    /// </summary>
    void OnClickSkill(GameObject go)
    {
        CSGMediaPlayer.Click();
        CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo, go);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISkillInfo, OnDelegateSkillInfo);
        HideAnimation(false);
    }
    /// <summary>
    /// Hands the skill panel the filtered m_listSkills, so it shows the same skills as the slots on
    /// this panel.
    /// </summary>
    void OnDelegateSkillInfo(Object obj, object data)
    {
        GameObject goUISkillInfo = (GameObject)obj;

        CUIGeneralInfo_SkillInfo ui_equipStrength = goUISkillInfo.GetComponent<CUIGeneralInfo_SkillInfo>();
        ui_equipStrength.Init(m_listSkills, m_nCharID);
    }

    /// <summary>
    /// Decides the swipe direction on release from the distance moved since the press; a move of 10
    /// pixels or less either way changes nothing.
    /// </summary>
    void OnPressDrag(GameObject go, bool isPress)
    {
        if (isPress)
        {
            fPressX = Input.mousePosition.x;
        }
        else
        {
            if (fPressX != 0)
            {
                if (Input.mousePosition.x != fPressX)
                {

                    // Example: press at x=300, release at x=250 gives fDlt=-50, a leftward swipe
                    // that moves to the next character; release at 350 gives +50 and moves to the
                    // previous one.
                    float fDlt = Input.mousePosition.x - fPressX;
                    if ((fDlt) < -10)
                    {
                        CUIBase pBarrackUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
                        if (pBarrackUI != null)
                        {
                            CUIBarrack pUIBarrack = pBarrackUI.GetObj().GetComponent<CUIBarrack>();
                            if (pUIBarrack.GetNextChar(m_nCurIndx) != -1)
                            {
                                // The pre-increment updates m_nCurIndx before it is passed, so
                                // InitGeneralInfo stores the new position.
                                InitGeneralInfo(pUIBarrack.GetNextChar(m_nCurIndx), ++m_nCurIndx);
                            }
                        }
                    }
                    else if ((fDlt) > 10)
                    {
                        CUIBase pBarrackUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
                        if (pBarrackUI != null)
                        {
                            CUIBarrack pUIBarrack = pBarrackUI.GetObj().GetComponent<CUIBarrack>();
                            if (pUIBarrack.GetFrontChar(m_nCurIndx) != -1)
                            {
                                // The pre-decrement moves m_nCurIndx back one before
                                // InitGeneralInfo stores it; GetFrontChar returning -1 means there
                                // is no earlier character.
                                InitGeneralInfo(pUIBarrack.GetFrontChar(m_nCurIndx), --m_nCurIndx);
                            }
                        }
                    }

                    fPressX = 0;
                }
            }
        }
    }

    /// <summary>
    /// Fills the whole panel for one character at one barrack index and can be called again to
    /// switch characters in place. m_bVisible is set true first so the animations built below start
    /// visible.
    /// </summary>
    public void InitGeneralInfo(int nCharID, int nIndx)
    {
        m_nCharID = nCharID;
        m_nCurIndx = nIndx;
        m_bVisible = true;

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
        CTBLInfo.ST_General pGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID);
        CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)pGeneralInfo.nAudio);

        // Stat labels are filled from the character's final fight data before any art is loaded.
        RefreshCharPro(pChar);
        CUIBase pBaseUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_CardBase);
        // Without the card base UI the bust is loaded as a picture into m_UISpriteBust; any card
        // left over from an earlier call is destroyed first.
        if (pBaseUI == null)
        {
            if (CardObj != null)
            {
                Destroy(CardObj);
                CardObj = null;
            }
            CIconData icondt = new CIconData();
            icondt.sprite = m_UISpriteBust;
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pGeneralInfo.nBust)
                                , FactoryManager.FactoryType.Type_FactoryLocalRes
                                , new Factory.BaseCallBack(SetIcon)
                                , icondt);
        }
        else
        {
            // With the card base UI a card item is placed under the bust sprite instead; the bust
            // sprite is disabled, and the card is drawn one depth above the bust's panel.
            UIPanel uiPanel = NGUITools.FindInParents<UIPanel>(m_UISpriteBust.gameObject);
            m_UISpriteBust.enabled = false;

            if (CardObj == null)
            {
                CardObj = pBaseUI.GetObj().GetComponent<CUICardRoot>().GetCardItem();
            }
            CardObj.SetActive(true);

            CUICardItem pCards = CardObj.GetComponent<CUICardItem>();

            if (pCards != null)
            {
                pCards.SetRole(pChar.nTBLID);
                pCards.SetCardInfo(m_UISpriteBust.transform, uiPanel.depth + 1, 1.7f);
            }
            CardObj.transform.localPosition = Vector3.zero;
        }



        CTBLInfo.ST_Soldier pSoliderInfo = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);

        // Rebuilds the general animation and both soldier animations; each build destroys the
        // previous instance in its slot first.
        InitGeneralAnimation(pGeneralInfo);
        InitSoliderAnimation(pSoliderInfo, 0);
        InitSoliderAnimation(pSoliderInfo, 1);

        // The soldier and experience handlers are registered on each call; their ID checks make
        // them ignore characters no longer shown.
        pChar.RegistSoldireChgDlg(OnSoldierChg);
        pChar.RegistExpChgDlg(OnExpChg);

        RefreshEquipBag(pChar);


        // Arrow visibility follows the barrack list: the left arrow shows when a previous
        // character exists and the right arrow when a next one exists. A single-character list
        // hides both.
        pBaseUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
        if (pBaseUI != null)
        {
            CUIBarrack pUIBarrack = pBaseUI.GetObj().GetComponent<CUIBarrack>();
            if (pUIBarrack.GetFrontChar(nIndx) != -1 && pUIBarrack.GetNextChar(nIndx) != -1)
            {
                NGUITools.SetActive(m_objLeftArrow.gameObject, true);
                NGUITools.SetActive(m_objRightArrow.gameObject, true);
            }
            else if (pUIBarrack.GetFrontChar(nIndx) != -1)
            {
                NGUITools.SetActive(m_objLeftArrow.gameObject, true);
                NGUITools.SetActive(m_objRightArrow.gameObject, false);
            }
            else if (pUIBarrack.GetNextChar(nIndx) != -1)
            {
                NGUITools.SetActive(m_objLeftArrow.gameObject, false);
                NGUITools.SetActive(m_objRightArrow.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(m_objLeftArrow.gameObject, false);
                NGUITools.SetActive(m_objRightArrow.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Loads the general's animated object, parents it under m_objGeneral at unit scale and zero
    /// offset, loops its walk clip and applies m_bVisible.
    /// </summary>
    void InitGeneralAnimation(CTBLInfo.ST_General pInfo)
    {
        if (m_objGeneralAnima != null)
        {
            Destroy(m_objGeneralAnima);
        }
        PartInfo pInfo2 = FactoryManager.Instance.Load(pInfo.strObjFilePath, pInfo.strObjName,
            FactoryManager.FactoryType.Type_FactoryLocalRes);
        m_objGeneralAnima = (GameObject)pInfo2.data;
        m_objGeneralAnima.transform.parent = m_objGeneral.transform;
        m_objGeneralAnima.transform.localScale = new Vector3(1, 1, 1);
        m_objGeneralAnima.transform.localPosition = Vector3.zero;
        m_objGeneralAnima.layer = 9;

        SpriteAtlas pAtlas = m_objGeneralAnima.GetComponent<SpriteAtlas>();
        pAtlas.PlayRoleAni(pInfo.strWalk, true, 0.5f);

        NGUITools.SetActive(m_objGeneralAnima, m_bVisible);
    }



    /// <summary>
    /// Builds soldier animation slot nIndx (0 or 1) under m_objSoldiers[nIndx], replacing any
    /// earlier instance in that slot.
    /// </summary>
    void InitSoliderAnimation(CTBLInfo.ST_Soldier pInfo, int nIndx)
    {
        if (m_objSoldierAnima[nIndx] != null)
        {
            Destroy(m_objSoldierAnima[nIndx]);
        }

        PartInfo pInfo2 = FactoryManager.Instance.Load(pInfo.strObjFilePath, pInfo.strObjName,
            FactoryManager.FactoryType.Type_FactoryLocalRes);
        m_objSoldierAnima[nIndx] = (GameObject)pInfo2.data;
        m_objSoldierAnima[nIndx].transform.parent = m_objSoldiers[nIndx].transform;
        m_objSoldierAnima[nIndx].transform.localScale = new Vector3(1, 1, 1);
        m_objSoldierAnima[nIndx].transform.localPosition = Vector3.zero;
        m_objSoldierAnima[nIndx].layer = 9;

        SpriteAtlas pAtlas = m_objSoldierAnima[nIndx].GetComponent<SpriteAtlas>();
        CTBLInfo.ST_Animation pANI = CTBLInfo.Inst.GetAnimationByType(pInfo.emAdvancedType);
        // The clip name is the move clip of the soldier's advanced type plus level and step
        // suffixes; for example, a move clip "move" with nAnimLev 2 and nStepType 1 gives
        // "move_lv2_type1".
        string sLastName = "_lv" + pInfo.nAnimLev + "_type" + pInfo.nStepType;
        string pClip = pANI.strMove + sLastName;
        pAtlas.PlayRoleAni(pClip, true, 0.5f);

        SpriteRenderer pSpirte = m_objSoldierAnima[nIndx].GetComponent<SpriteRenderer>();
        // Sorting order follows the slot index, so slot 1 draws over slot 0.
        pSpirte.sortingOrder = nIndx;
        NGUITools.SetActive(m_objSoldierAnima[nIndx], m_bVisible);
    }

    /// <summary>
    /// Toggles the general and both soldier animations together and stores the state, so animations
    /// built later by InitGeneralAnimation or InitSoliderAnimation match it.
    /// </summary>
    public void HideAnimation(bool bVisible)
    {
        NGUITools.SetActive(m_objGeneralAnima, bVisible);
        NGUITools.SetActive(m_objSoldierAnima[0], bVisible);
        NGUITools.SetActive(m_objSoldierAnima[1], bVisible);
        m_bVisible = bVisible;
    }

    /// <summary>
    /// Atlas-load callback: the payload's type picks the target. Hero sets the atlas and frame
    /// prefix on m_objGeneral, and Soldier sets the same pair on every object in m_objSoldiers; any
    /// other type changes nothing.
    /// </summary>
    public void SetAtlas(Object obj, object data)
    {
        
        CAnimaData dt = (CAnimaData)data;

        CCharactorBaseData pCID = CCharactorMgr.Instance.GetChar(m_nCharID);

        if (dt.emType == EM_AnimationType.EM_AnimationType_Hero)
        {
            UISprite sprid = m_objGeneral.GetComponent<UISprite>();
            sprid.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            UISpriteAnimation pAnima = m_objGeneral.GetComponent<UISpriteAnimation>();
            pAnima.namePrefix = dt.name;

        }
        else if (dt.emType == EM_AnimationType.EM_AnimationType_Soldier)
        {
            CTBLInfo.ST_Soldier pSoldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(pCID.nCurSoldier);

            for (int i = 0; i < m_objSoldiers.Count; i++)
            {
                UISprite sprid2 = m_objSoldiers[i].GetComponent<UISprite>();
                sprid2.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
                UISpriteAnimation pAnima2 = m_objSoldiers[i].GetComponent<UISpriteAnimation>();
                pAnima2.namePrefix = dt.name;
            }


        }
    }

    /// <summary>
    /// Picture-load callback: puts the loaded atlas and the payload's sprite name on the sprite
    /// carried in the payload and re-enables that sprite, which undoes the bust disabling done when
    /// a card was shown.
    /// </summary>
    public void SetIcon(Object obj, object data)
    {
        CIconData dt = data as CIconData;

        UISprite sprid = dt.sprite;
        sprid.enabled = true;
        sprid.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        sprid.spriteName = dt.name;
    }
    /// <summary>
    /// Redraws the level, experience text and bar for the shown character only.
    /// </summary>
    void OnExpChg(int nCharID)
    {
        if (nCharID != m_nCharID)
        {
            return;
        }

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);

        CTBLInfo.ST_TmpLevExp pNextLev = CTBLInfo.Inst.GetTmpLevExp(2);

        // The level table row is indexed by the current level, and its value is the experience
        // total shown for that level.
        int nTotalValue = pNextLev.nLevExp[pChar.nLev];

        m_UILabelExp.text = (pChar.nExp).ToString() + "/" + nTotalValue;
        m_UILabelLev.text = (pChar.nLev).ToString();

        // Bar fill is the experience ratio; for example, 30 of 120 shows "30/120" and sets the
        // slider to 0.25.
        float fValue = (float)pChar.nExp / (float)nTotalValue;
        m_UISliderExp.value = fValue;

    }
    /// <summary>
    /// Redraws everything that depends on the current soldier: skill slots, both soldier
    /// animations, soldier icon, name, step level and the star quality icon.
    /// </summary>
    void OnSoldierChg(int nCharID, int nSoldierID)
    {
        if (nCharID != m_nCharID)
        {
            return;
        }

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
        CTBLInfo.ST_General pGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID);
        CTBLInfo.ST_Soldier pSoliderInfo = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);

        OnSkillChg();
        InitSoliderAnimation(pSoliderInfo, 0);
        InitSoliderAnimation(pSoliderInfo, 1);

        CIconData icondt = new CIconData();
        icondt.sprite = m_UISpriteSoldierIcon;
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pSoliderInfo.nIconSID)
                            , FactoryManager.FactoryType.Type_FactoryLocalRes
                            , new Factory.BaseCallBack(SetIcon)
                            , icondt);

        m_UILabelStars.text = pSoliderInfo.nStepLev.ToString();
        m_UILabelSoldierName.text = pSoliderInfo.strName;
        m_UILabelSoldierLev.text = "部队阶级：" + pSoliderInfo.nStepLev;

        icondt = new CIconData();
        icondt.sprite = m_UISpriteQual;
        // The star icon key is the Stars00 parameter offset by the step level, so step level 3
        // reads the parameter three entries after Stars00.
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_Stars00 + pSoliderInfo.nStepLev))
                            , FactoryManager.FactoryType.Type_FactoryLocalRes
                            , new Factory.BaseCallBack(SetIcon)
                            , icondt);
    }


    /// <summary>
    /// Unregistering before registering lets repeated InitGeneralInfo calls end with one
    /// subscription of this handler on the character's equipment bag.
    /// </summary>
    public void RefreshEquipBag(CCharactorBaseData pChar)
    {
        pChar.m_objEquip.UnRegistChgDlg(OnEquipBagChg);
        pChar.m_objEquip.RegistChgDlg(OnEquipBagChg, true);
    }

    /// <summary>
    /// Each label shows the final value of one fight attribute read from the character's fight
    /// data.
    /// </summary>
    public void RefreshCharPro(CCharactorBaseData pChar)
    {
        m_UILabelGeneralAtk.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Att, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
        m_UILabelGeneralDef.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Def, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
        m_UILabelGeneralHp.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_HPMax, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
        m_UILabelForce.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_BaseAttr, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
        m_UILabelWit.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Int, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
        m_UILabelCommander.text = pChar.GetFightData().GetData(CMultiData.EM_DataType.EM_DataType_Ord, CMultiData.EM_DataPart.EM_DataPart_Final).ToString();
    }
    /// <summary>
    /// Equipment change handler: nPos selects the equip slot to redraw, and an open, visible
    /// strengthen panel is given the same item details.
    /// </summary>
    public void OnEquipBagChg(int nBagType, int nOwnerID, int nSubID, int nPos, int nItemID)
    {
        m_uiEquipList[nPos].SetEquip(nItemID, m_nCharID);
        CUIBase pEquipStrengthUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength);
        if (pEquipStrengthUI != null)
        {
            if (pEquipStrengthUI.GetVisiable() == true)
            {
                CUIEquipStrength pUIStrength = pEquipStrengthUI.GetObj().GetComponent<CUIEquipStrength>();
                pUIStrength.SetEquipInfo(nItemID, nPos, nSubID, nBagType);
            }
        }

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(m_nCharID);
        // Item properties are refreshed before final properties and only then shown, so the labels
        // read values that include the new equipment.
        pChar.RefreshItemPro();
        pChar.RefreshFinalPro();
        RefreshCharPro(pChar);
    }


    /// <summary>
    /// Rebuilds the skill list and the skill slots from the current character and soldier.
    /// </summary>
    public void OnSkillChg()
    {
        CCharactorBaseData pCharData = CCharactorMgr.Instance.GetChar(m_nCharID);
        CTBLInfo.ST_Soldier pSoliderInfo = CTBLInfo.Inst.GetSoliderInfoByID(pCharData.nCurSoldier);

        m_listSkills = new List<int>();
        for (int i = 0; i < pCharData.m_listSkill.Count; i++)
        {

            CSkill pSkillSBData = CSkillMgr.Instance.GetSkill(pCharData.m_listSkill[i]);
            CTBLInfo.CSkillInfo pSkillInfo = CTBLInfo.Inst.GetSkillInfo(pSkillSBData.nTBID, 1);
            // Only skills whose level-1 data has both soldier level and soldier step at 0 are
            // kept; the rest are left out of the slots and out of the skill panel.
            if (pSkillInfo.nSoldierLev == 0 && pSkillInfo.nSoldierStep == 0)
            {
                m_listSkills.Add(pCharData.m_listSkill[i]);
            }
        }

        //技能数量
        CTCheck.CHECK(m_listSkills.Count <= 4);
        // nIndx ends as the count of skills filled; the loop after this one hides every slot from
        // there to the end.
        int nIndx = 0;
        for (int i = 0; i < m_listSkills.Count; i++)
        {
            CTBLInfo.CSkillInfo pSkillInfo = CTBLInfo.Inst.GetSkillInfo(CSkillMgr.Instance.GetSkill(m_listSkills[i]).nTBID, 1);
            Debug.Log(pSkillInfo.nUnlockStep <= pSoliderInfo.nStepLev);
            // A skill is unlocked once the soldier's step level reaches its unlock step; unlocked
            // skills show their level, while locked ones show the lock marker and hide the level.
            if (pSkillInfo.nUnlockStep <= pSoliderInfo.nStepLev)
            {
                m_listSkillIcon[i].spriteName = pSkillInfo.strIcon;
                m_listSkillNmae[i].text = pSkillInfo.strName;
                m_listSkillLev[i].text = "Lv " + CSkillMgr.Instance.GetSkill(m_listSkills[i]).nLev;

                NGUITools.SetActiveByEnable(m_listSkillIcon[i].gameObject, true);
                NGUITools.SetActiveByEnable(m_listSkillNmae[i].gameObject, true);
                NGUITools.SetActiveByEnable(m_listSkillLev[i].gameObject, true);

                NGUITools.SetActiveByEnable(m_listSkillUnlock[i].gameObject, false);
            }
            else
            {
                m_listSkillIcon[i].spriteName = pSkillInfo.strIcon;
                m_listSkillNmae[i].text = pSkillInfo.strName;

                NGUITools.SetActiveByEnable(m_listSkillIcon[i].gameObject, true);
                NGUITools.SetActiveByEnable(m_listSkillNmae[i].gameObject, true);

                NGUITools.SetActiveByEnable(m_listSkillLev[i].gameObject, false);
                NGUITools.SetActiveByEnable(m_listSkillUnlock[i].gameObject, true);
            }
            nIndx = i + 1;
        }

        // Clears the unused slots; for example, with 2 skills and 4 slots, slots 2 and 3 have
        // their icon, name, level and lock marker hidden.
        for (int i = nIndx; i < m_listSkillIcon.Count; i++)
        {
            NGUITools.SetActiveByEnable(m_listSkillIcon[i].gameObject, false);
            NGUITools.SetActiveByEnable(m_listSkillNmae[i].gameObject, false);
            NGUITools.SetActiveByEnable(m_listSkillLev[i].gameObject, false);

            NGUITools.SetActiveByEnable(m_listSkillUnlock[i].gameObject, false);
        }

    }
}
