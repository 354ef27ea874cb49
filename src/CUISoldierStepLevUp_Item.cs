/*
 * Drives one selectable soldier entry in the step-upgrade list. Init resolves the soldier's table
 * row, requests its icon asynchronously (SetIcon applies it when loaded), and sets the mask,
 * activate and select sprites by comparing that row with the currently used soldier's row. A click
 * forwards the entry's table ID to the delegate given to Init, turns on this entry's select sprite
 * and fires a help trigger. HideSelect lets the owning list clear the selection on entries that
 * were not clicked.
 */
using System;
using UnityEngine;

//Item
public class CUISoldierStepLevUp_Item : MonoBehaviour
{
    public UISprite m_UISpriteIcon;
    public UISprite m_UISpriteSelect;
    public UISprite m_UISpriteMask;
    public UILabel m_UILabelName;
    public UISprite m_UISpriteActivate;

    private OnDelegateClick m_dgClick;
    /// <summary>
    /// Stays -1 until Init runs, so a click before Init reports -1 to the delegate.
    /// </summary>
    private int m_nTBID = -1;

    void Awake()
    {
        UIEventListener Listener;
        Listener = UIEventListener.Get(gameObject);
        Listener.onClick += OnClickOwner;
    }

    /// <summary>
    /// The delegate's bool result is ignored; the select sprite is turned on whatever it returns.
    /// </summary>
    void OnClickOwner(GameObject go)
    {
        if (m_dgClick != null)
        {
            m_dgClick(m_nTBID, true);
        }
        NGUITools.SetActive(m_UISpriteSelect.gameObject, true);

        CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.Click, CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp, go);
    }

    public void Init(int nTBID, CTBLInfo.ST_Soldier pCurInfo, OnDelegateClick dlgClick)
    {
        // Only the first non-null delegate is kept, so later Init calls on a reused entry keep
        // calling the original handler.
        if (m_dgClick == null)
        {
            m_dgClick += dlgClick;
        }

        m_nTBID = nTBID;
        CTBLInfo.ST_Soldier pInfo = CTBLInfo.Inst.GetSoliderInfoByID(nTBID);
        CTCheck.CHECK(pInfo != null);

        m_UILabelName.text = pInfo.strName;

        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pInfo.nIconSID),
            FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, null);

        // The current soldier is shown selected and unmasked.
        if (nTBID == pCurInfo.nID)
        {
            NGUITools.SetActive(m_UISpriteMask.gameObject, false);
            NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
            NGUITools.SetActive(m_UISpriteSelect.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(m_UISpriteSelect.gameObject, false);
            // Lower step levels stay unmasked when their step type is 0 or matches the current
            // soldier's type; otherwise they are masked.
            if (pInfo.nStepLev < pCurInfo.nStepLev)
            {
                if (pInfo.nStepType == 0 || pInfo.nStepType == pCurInfo.nStepType)
                {
                    NGUITools.SetActive(m_UISpriteMask.gameObject, false);
                    NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(m_UISpriteMask.gameObject, true);
                    NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
                }
            }
            else if (pInfo.nStepLev == pCurInfo.nStepLev)
            {
                NGUITools.SetActive(m_UISpriteMask.gameObject, true);
                NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
            }
            else if (pInfo.nStepLev - pCurInfo.nStepLev == 1)
            {
                if (pCurInfo.nStepType == 0 || pInfo.nStepType == pCurInfo.nStepType)
                {
                    NGUITools.SetActive(m_UISpriteMask.gameObject, true);
                    NGUITools.SetActive(m_UISpriteActivate.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(m_UISpriteMask.gameObject, true);
                    NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
                }
            }
            else
            {
                NGUITools.SetActive(m_UISpriteMask.gameObject, true);
                NGUITools.SetActive(m_UISpriteActivate.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Load callback: obj must be a GameObject carrying a UIAtlas, and data's name is used as the
    /// sprite name inside that atlas.
    /// </summary>
    public void SetIcon(UnityEngine.Object obj, object data)
    {
        var Data = (FactoryManager.PictrueBaseData)data;
        m_UISpriteIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_UISpriteIcon.spriteName = Data.name;
    }

    public void HideSelect()
    {
        NGUITools.SetActive(m_UISpriteSelect.gameObject, false);
    }

    /// <summary>
    /// nTBID is the clicked entry's table ID; Init and OnClickOwner always pass true for bHide.
    /// </summary>
    public delegate bool OnDelegateClick(int nTBID, bool bHide);
}
