/*
 * One cell of the barrack grid. Init binds the cell to a character ID and its list index, loading
 * the general and quality icons and setting the name and the deployed label; the -1 padding ID
 * shows a back cover instead. Init also registers soldier and experience change callbacks on the
 * character, which update the level, step level and soldier icon, and OnDestroy unregisters them.
 * A click reads the barrack's current mode and opens the matching screen, whose load callback
 * passes m_nCharID and m_nCurIndx on. SetIcon finishes each asynchronous icon load, using a
 * CIconData to know which sprite to fill.
 */
using UnityEngine;

public class CUIBarrackItem : MonoBehaviour
{
    public UISprite m_UISpriteGeneralIcon;
    public UISprite m_UISpriteSoldierIcon;
    public UILabel m_UILabelGeneralName;
    public UILabel m_UILabelGeneralLev;
    public UILabel m_UILabelGeneralStars;
    public UILabel m_UILabelFight;   //显示出战、未出战等文字
    public UISprite m_UIspriteQual;
    public GameObject m_objBack;
    /// <summary>
    /// -1 marks a padding cell: clicks do nothing and the back cover is shown.
    /// </summary>
    private int m_nCharID;
    private int m_nLv;
    /// <summary>
    /// Position in CUIBarrack's character list, passed on to the screens opened from this cell.
    /// </summary>
    private int m_nCurIndx;

    /// <summary>
    /// Loader data that also carries the target sprite, so one SetIcon handler can fill several
    /// different sprites.
    /// </summary>
    private class CIconData : FactoryManager.PictrueBaseData
    {
        public UISprite sprite;
    }

    //初始化
    public void Init(int nCharID,int nIndx)
    {
        m_nCharID = nCharID;
        m_nCurIndx = nIndx;
        
        if (nCharID != -1)
        {
            CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
            Debug.Log(nCharID + "   " + (pChar == null));
            CTBLInfo.ST_General pGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(pChar.nTBLID);
            m_UILabelGeneralName.text = pGeneralInfo.strName;
            CIconData pIconData = new CIconData();
            pIconData.sprite = m_UISpriteGeneralIcon;
            // Each load gets its own icon data object, so each callback sets its own sprite.
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pGeneralInfo.nIconMID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, pIconData);
            pIconData = new CIconData();
            pIconData.sprite = m_UIspriteQual;
            // The quality icon's picture ID comes from GlobalParam at the HeroQualIcon slot offset
            // by the star count. For example, 3 stars reads the entry three places past that slot.
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_HeroQualIcon + pGeneralInfo.nStars)), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, pIconData);

            if (m_UILabelFight != null)
            {
                m_UILabelFight.gameObject.SetActive(true);
                // The character counts as deployed when its ID appears in the army's Normal
                // formation hero array.
                int[] nHeroList = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID).GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);
                bool bIsFight = false;
                for (int i = 0; i < nHeroList.Length; i++)
                {
                    if (nCharID == nHeroList[i])
                    {
                        bIsFight = true;
                        break;
                    }
                }
                if (bIsFight)
                {
                    m_UILabelFight.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GeneralBeFight);
                    m_UILabelFight.color = Color.green;
                }
                else
                {
                    m_UILabelFight.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GeneralNotFight);
                    m_UILabelFight.color = Color.red;
                }
            }
            // The level label, step-level label and soldier icon are set only when these callbacks
            // fire, not by Init itself.
            pChar.RegistSoldireChgDlg(OnSoldierChg);
            pChar.RegistExpChgDlg(OnExpChg);
            NGUITools.SetActive(m_objBack, false);
        }
        else
        {
            NGUITools.SetActive(m_objBack, true);
        }

        
    }

    //经验变化回调
    void OnExpChg(int nCharID)
    {
        // Drops calls whose ID differs from the one this cell currently shows.
        if (nCharID != m_nCharID)
        {
            return;
        }

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);
        m_nLv = pChar.nLev;
        m_UILabelGeneralLev.text = "Lv " + m_nLv;
    }

    public void OnClickOnObj(GameObject go)
    {
        if (m_nCharID != -1)
        {
            // The barrack is found through CUIManager rather than a stored reference, and the mode
            // comes from its GetCurType.
            CUIBase pUI = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
            if (pUI != null)
            {
                CUIBarrack pUIBarrack = pUI.GetObj().GetComponent<CUIBarrack>();
                if (pUIBarrack.GetCurType() == CUIBarrack.EM_BarrackType.EM_BarrackType_Info)
                {
                    CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, go);
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo, OnDelegateComplete, null, false);
                }
                else if (pUIBarrack.GetCurType() == CUIBarrack.EM_BarrackType.EM_BarrackType_StepUp)
                {
                    CHelpMgr.Instance.OnProcClick(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, go);
                    CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp, OnDelegateSetUp, null, false);
                }
                else if (pUIBarrack.GetCurType() == CUIBarrack.EM_BarrackType.EM_BarrackType_DisCharge)
                {
                    CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(m_nCharID);  
                    // Discharge needs level 20 or higher; a lower level plays
                    // CSGMediaPlayer.Invalid and shows the level message instead of opening the
                    // screen.
                    if (pChar.nLev >= 20)
                    {
                        CSGMediaPlayer.Click();
                        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIDischarge, OnDelegateDischarge, null, false);
                    }
                    else
                    {
                        CSGMediaPlayer.Invalid();
                        CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_DischargeLev));
                    }
                }
            }
        }
    }
    void OnDelegateComplete(UnityEngine.Object obj, System.Object data)
    {
        // Reads m_nCharID and m_nCurIndx when the screen finishes loading, so if Init rebinds this
        // cell first, the new character is used.
        GameObject objSource = (GameObject)obj;
        CUIGeneralInfo pGeneralInfo = objSource.GetComponent<CUIGeneralInfo>();
        pGeneralInfo.InitGeneralInfo(m_nCharID, m_nCurIndx);
    }
    void OnDelegateSetUp(UnityEngine.Object obj, System.Object data)
    {
        GameObject objSource = (GameObject)obj;
        CUIRoleModel_StepUp pGeneralInfo = objSource.GetComponent<CUIRoleModel_StepUp>();
        pGeneralInfo.Init(m_nCharID, m_nCurIndx);
    }
    void OnDelegateDischarge(UnityEngine.Object obj, System.Object data)
    {
        GameObject objSource = (GameObject)obj;
        CUIGeneralInfo_Discharge pGeneralInfo = objSource.GetComponent<CUIGeneralInfo_Discharge>();
        pGeneralInfo.Init(m_nCharID, false);
    }

    //士兵变化回调
    void OnSoldierChg(int nCharID, int nSoldierID)
    {
        if (nCharID != m_nCharID)
        {
            return;
        }

        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(nCharID);        

        // Looks up the character's current soldier rather than the nSoldierID argument; the stars
        // label shows that soldier's step level.
        CTBLInfo.ST_Soldier pSoldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(pChar.nCurSoldier);
        Debug.LogWarning(pChar.nCurSoldier + " " + pSoldierInfo);
        Debug.Log("CUIBarrackItem.OnSoldierChg pChar.nCurSoldier=" + pChar.nCurSoldier + " pSoldierInfo.nStepLev=" + pSoldierInfo.nStepLev);
        m_UILabelGeneralStars.text = pSoldierInfo.nStepLev.ToString();
        CIconData pIconData = new CIconData();
        pIconData.sprite = m_UISpriteSoldierIcon;

        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pSoldierInfo.nIconSID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, pIconData);
    }
    public void SetIcon(UnityEngine.Object obj, System.Object data)
    {
        CIconData pIconData = data as CIconData;
        UISprite pImage = pIconData.sprite;
        // The loaded object's UIAtlas becomes the sprite's atlas, and the name carried in the data
        // becomes the sprite name.
        pImage.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        pImage.spriteName = pIconData.name;
    }

    void OnDestroy()
    {
        CCharactorBaseData pChar = CCharactorMgr.Instance.GetChar(m_nCharID);
        // Unregisters only when the lookup finds a character.
        if (pChar != null)
        {
            pChar.UnRegistSoldireChgDlg(OnSoldierChg);
            pChar.UnRegistExpChgDlg(OnExpChg);
        }
    }
}
