/*
 * Lets the player swap a character's active soldier for another one the character owns. Init is
 * called with a character ID and fills up to four buttons with the character's other non-empty
 * soldier slots, loading each icon asynchronously. Each button's handler maps its position to the
 * soldier ID stored in m_arryCharID. A click sends a change request message for that character,
 * plays a sound and hides the panel. The close button hides the panel without sending anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUISoliderChg : MonoBehaviour
{
    public UIButton m_UIButtonClose;
    public List<UIImageButton> m_listButton;
    public List<UISprite> m_listIcon;
    private int m_nCharID;
    /// <summary>
    /// Compacted soldier IDs behind the four buttons; entries past the count filled by the last
    /// Init keep old values, but their buttons are hidden.
    /// </summary>
    private int[] m_arryCharID = new int[4];

    void Awake()
    {
        UIEventListener Listener;
        Listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        Listener.onClick += OnClickClose;

        // Requires at least four entries in m_listButton, one per fixed handler below.
        Listener = UIEventListener.Get(m_listButton[0].gameObject);
        Listener.onClick += OnClickChgButton01;

        Listener = UIEventListener.Get(m_listButton[1].gameObject);
        Listener.onClick += OnClickChgButton02;

        Listener = UIEventListener.Get(m_listButton[2].gameObject);
        Listener.onClick += OnClickChgButton03;

        Listener = UIEventListener.Get(m_listButton[3].gameObject);
        Listener.onClick += OnClickChgButton04;
    }

    void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierChg, false, true);
    }

    void OnClickChgButton01(GameObject go)
    {
        OnClickChgButton(m_arryCharID[0]);
    }
    void OnClickChgButton02(GameObject go)
    {
        OnClickChgButton(m_arryCharID[1]);
    }
    void OnClickChgButton03(GameObject go)
    {
        OnClickChgButton(m_arryCharID[2]);
    }
    void OnClickChgButton04(GameObject go)
    {
        OnClickChgButton(m_arryCharID[3]);
    }

    void OnClickChgButton(int nSoldierID)
    {
        // With m_nCharID still 0 (Init never called or called with 0), no message is sent, but the
        // panel still closes.
        if (m_nCharID != 0)
        {
            CTMsg msg = new CTMsg("MsgChgSoldier");
            msg.SetInt("CharID", m_nCharID);
            msg.SetInt("SoldierID", nSoldierID);
            CTMsgProc.Instance.SendTMsg(msg);
			
			CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierChg, false, true);
    }

    public void Init(int nCharID)
    {
        m_nCharID = nCharID;
        CCharactorBaseData pCharInfo = CCharactorMgr.Instance.GetChar(nCharID);

        // Counts filled buttons; it only advances for owned, non-current soldiers, so button slots
        // stay packed from index 0.
        int j = 0;

        for (int i = 0; i < pCharInfo.m_arrySoldierTBID.Length; i++)
        {
            // Empty slots (0) and the soldier already in use are skipped. A character with more
            // than four other soldiers would exceed the four-entry array.
            if (pCharInfo.m_arrySoldierTBID[i] != 0 && pCharInfo.m_arrySoldierTBID[i] != pCharInfo.nCurSoldier)
            {
                m_arryCharID[j] = pCharInfo.m_arrySoldierTBID[i];

                // The slot index travels with the load request so the callback, which may arrive
                // later, paints the right icon.
                CIconData Data = new CIconData();
                Data.nIndx = j;
                CTBLInfo.ST_Soldier pSoldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(pCharInfo.m_arrySoldierTBID[i]);

                FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(pSoldierInfo.nIconSID),
                    FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, Data);

                ++j;
            }
        }

        for (int i = 0; i < j; ++i)
        {
            NGUITools.SetActiveByEnable(m_listIcon[i].gameObject, true, false);
            NGUITools.SetActiveByEnable(m_listButton[i].gameObject, true, false);
        }

        // Buttons and icons past j are hidden, so m_listIcon must be at least as long as
        // m_listButton.
        for (int i = j; i < m_listButton.Count; ++i)
        {
            NGUITools.SetActiveByEnable(m_listIcon[i].gameObject, false, false);
            NGUITools.SetActiveByEnable(m_listButton[i].gameObject, false, false);
        }
    }

    /// <summary>
    /// Load payload that adds the target icon slot to the picture data whose name becomes the
    /// sprite name.
    /// </summary>
    class CIconData : FactoryManager.PictrueBaseData
    {
        public int nIndx;
    }

    public void SetIcon(UnityEngine.Object obj, object data)
    {
        CIconData Data = data as CIconData;
        m_listIcon[Data.nIndx].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        m_listIcon[Data.nIndx].spriteName = Data.name;
    }
}
