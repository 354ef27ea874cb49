/*
 * Runs a formation screen where heroes are dragged between a scrollable list of unplaced heroes
 * and a fixed array of troop slots. On open, UIManagerOpenRefresh reads the player's saved Normal
 * formation: heroes not in it go into the list, and the placed ones fill the slots. Drags from the
 * list go through DragDropStart, DragDropMove and DragDropRelease. Drags from a slot go through
 * OnCorpDragStart, OnCorpDrag and OnCorpPress. Both kinds of drag share bDragStage and the single
 * floating img_DragIcon. Every move keeps nBattleNum and the running fighting-force total in step.
 * Closing compares the slots with the saved formation and sends a layout message only when they
 * differ.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CUILayout : MonoBehaviour
{
    public GameObject           btn_Enter;
    public GameObject           btn_Close; 

    // Battle Unit Info
    public UILabel              txt_Combat;
    public UILabel              txt_HeroMaxNum;
    public UILabel              txt_BattleNum;  

    // Bag
    public UIScrollView         scroll_View;
    public UIGrid               grid_HeroList;
    public UIBarrackRoot        barrackRoot;

    // Troops
    public CUILayoutItem[]    corps;

    // Root
    public UIRoot               mRoot;

    // Drag
    public UISprite             img_DragIcon;
    public Transform            tranf_FreeGameObj;
    public Vector3              initViewPos;

    /// <summary>
    /// True from the start of a drag (from the list or from a slot) until its release, so move and
    /// release handlers ignore touches that never began a drag.
    /// </summary>
    bool                        bDragStage;
    /// <summary>
    /// Count of occupied slots. It is checked against CPlayer.Instance.BattleMaxHeros before an
    /// empty slot may be filled, and it is kept at one or more when heroes are removed.
    /// </summary>
    int                         nBattleNum;
    /// <summary>
    /// Set by any slot change, so Reset only reloads the saved formation after the player has
    /// edited something.
    /// </summary>
    bool                        bModify;
    /// <summary>
    /// Displayed fighting force. Zero means not yet computed: SetLeftCombat then recomputes it from
    /// the saved formation, which is why OnClose and Reset zero it.
    /// </summary>
    int                         m_fightingForce;
    /// <summary>
    /// Pool of hero-list entries that were hidden by DelHeroList and are reused by AddHeroList
    /// instead of instantiating new ones.
    /// </summary>
    List<GameObject>            freeGameObj = new List<GameObject>();
    /// <summary>
    /// Far off-screen local position where pooled entries are parked while unused.
    /// </summary>
    readonly Vector3            hidePos = new Vector3(-10000, -10000, 0);
    /// <summary>
    /// Copy of the formation last pushed into the slots by SynCorpsRefresh, one entry per slot
    /// index.
    /// </summary>
    int[]						aramData = new int[20];

    bool OpenUIRefresh;

    // Next behavior
    public delegate void NextBehavior();

    // 阵型
    public enum EventTypeEX
    {
        ENUM_Layout = 0,
        ENUM_LayoutToPVE,
        ENUM_LayoutToPVP,
        ENUM_LayoutToTrials,
        ENUM_LayoutToGuildRaid,
        ENUM_LayoutToActiv,
    }

    void Start()
    {
        UIEventListener lister = null;

        // Battle
        lister = UIEventListener.Get(btn_Enter.gameObject);
        // The enter button is wired to Reset, which discards unsaved edits and reloads the saved
        // formation.
        lister.onClick = Reset;

        // Close
        lister = UIEventListener.Get(btn_Close.gameObject);
        lister.onClick = SaveAndClose;

        // Armys
        for (int i = 0; i < corps.Length; ++i)
        {
            lister = UIEventListener.Get(corps[i].gameObject);
            lister.onPress = OnCorpPress;
            lister.onDragStart = OnCorpDragStart;
            lister.onDrag = OnCorpDrag;
        }

        grid_HeroList.repositionNow = true;
    }

    #region Drag&Drop
    void OnHeroPress(GameObject go, bool press)
    {
        // When every battle place is taken, pressing a list hero flags all slots Invalid. Only
        // empty slots react, showing a blocked icon, and releasing clears the flag again.
        if (nBattleNum >= CPlayer.Instance.BattleMaxHeros)
        {
            foreach (var item in corps)
            {
                item.Invalid = press;
            }
        }

        // A release that was not handled as a drop still has to end the drag and hide the floating
        // icon.
        if (!press && bDragStage)
        {
            bDragStage = false;
            img_DragIcon.gameObject.SetActive(false);
        }
    }

    void SetIcon(UnityEngine.Object obj, object data)
    {
        // Callback for the asynchronous picture load started in DragDropStart. Only atlas pictures
        // are applied to the drag icon.
        var tmpdata = (FactoryManager.PictrueBaseData)data;
        if (tmpdata.Type == CTBLInfo.PictureType.Atlas)
        {
            UIAtlas atl = ((GameObject)obj).GetComponent<UIAtlas>();
            img_DragIcon.atlas = atl;
            img_DragIcon.spriteName = tmpdata.name;
        }
    }

    public void DragDropStart(GameObject go)
    {
        CUICorpsTip tip = go.GetComponent<CUICorpsTip>();
        // A list entry with character ID zero holds no hero, so no drag begins.
        if (tip.CharID == 0)
            return;

        go.transform.localScale = Vector3.one * 0.95f;
        img_DragIcon.gameObject.SetActive(true);
        CCharactorBaseData data = CCharactorMgr.Instance.GetChar(tip.CharID);
        CTBLInfo.ST_General tblinfo = CTBLInfo.Inst.GetGeneralInfo(data.nTBLID);
        // The icon sprite arrives later through the SetIcon callback, so the drag icon may show
        // its previous sprite for a moment.
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(tblinfo.nIconSID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetIcon));

        // Converts the touch position from screen to viewport to world space using the UI camera,
        // so the icon starts under the finger.
        Vector3 screenPos = UICamera.currentTouch.pos;
        Vector3 viewport = UICamera.currentCamera.ScreenToViewportPoint(screenPos);
        Vector3 targetPos = UICamera.currentCamera.ViewportToWorldPoint(viewport);
        img_DragIcon.transform.position = targetPos;

        bDragStage = true;

        // Lets the help system react when a drag starts during its guided steps.
        if (CHelpMgr.Instance.BeHold())
        {
            CHelpMgr.Instance.PreDrag();
        }
    }

    public void DragDropMove(Vector3 delta)
    {
        if (bDragStage)
        {
            // Applies the drag delta directly in local units. The slot drag path scales its delta
            // by pixelSizeAdjustment instead.
            img_DragIcon.transform.localPosition += delta;
        }
    }

    /// <summary>
    /// Ends a drag from the hero list. The drop counts only on a CUILayoutItem other than the
    /// dragged object. An empty target slot is refused while the battle count is at its maximum. An
    /// occupied target is always allowed, because swapping keeps the count unchanged.
    /// </summary>
    public void DragDropRelease(GameObject drop, GameObject surface)
    {
        img_DragIcon.gameObject.SetActive(false);
        drop.transform.localScale = Vector3.one;

        foreach (var item in corps)
        {
            item.Invalid = false;
        }

        bool results = false;

		// Jump this
		if (surface == null)
		{
            results = false;
		}
        else if (drop != surface)
        {
            CUICorpsTip tip = drop.GetComponent<CUICorpsTip>();

            CUILayoutItem to = surface.GetComponent<CUILayoutItem>();
            if (to != null)
            {
                if (nBattleNum >= CPlayer.Instance.BattleMaxHeros &&
                    to.m_charID == 0)
                {
                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BattleMax));
                }
                else
                {
                    HeroListToCorp(tip, to);
                    results = true;
                } 
            }
        }

        // Reports to the help system whether the drop changed the formation.
        CHelpMgr.Instance.DragComplete(results);
    }

    /// <summary>
    /// Handles the release of a drag that began on a slot. The object under the touch decides what
    /// happens: an entry with UIDragScrollView sends the slot's hero back to the list, and another
    /// slot swaps contents with this one.
    /// </summary>
    void OnCorpPress(GameObject go, bool press)
    {
        // Just do drop action
        if (!press && bDragStage)
        {
            GameObject release = UICamera.currentTouch.current;
            bool upDatePos = false;

            // Should be browse other item and fit the item
            if (release != null && go != release)
            {   
                // From
                CUILayoutItem from = go.GetComponent<CUILayoutItem>();

                // Sort to ready list
                UIDragScrollView dr = release.GetComponent<UIDragScrollView>();
                if (dr != null)
                {
                    // corp to ready list
                    CorpToHeroList(from);
                    grid_HeroList.repositionNow = true;
                    upDatePos = true;
                    
                }

                // Swap
                CUILayoutItem to = release.GetComponent<CUILayoutItem>();
                if (to != null)
                {
                    from.Change(ref to);

                    upDatePos = true;
                }
            }
            // The drag state is cleared whether or not the release landed on a valid target.
            bDragStage = false;
            img_DragIcon.gameObject.SetActive(false);

            CHelpMgr.Instance.DragComplete(upDatePos);
        }
    }

    void OnCorpDragStart(GameObject go)
    {
        CUILayoutItem tip = go.GetComponent<CUILayoutItem>();
        // An empty slot has general ID zero and cannot be dragged.
        if (tip.m_GeneralID == 0)
            return;

        img_DragIcon.gameObject.SetActive(true);
        img_DragIcon.atlas = tip.img_Icon.atlas;
        img_DragIcon.spriteName = tip.img_Icon.spriteName;
        // The icon starts at the slot's local position, so both are assumed to share the same
        // parent space.
        img_DragIcon.transform.localPosition = tip.transform.localPosition;

        bDragStage = true;

        if (CHelpMgr.Instance.BeHold())
        {
            CHelpMgr.Instance.PreDrag();
        }
    }

    void OnCorpDrag(GameObject go, Vector2 delta)
    {
        if (bDragStage)
        {
            // NGUI drag deltas are in screen pixels. Multiplying by the root's pixelSizeAdjustment
            // converts them to UI local units so the icon tracks the finger at any resolution.
            Vector3 movedelta = (Vector3)delta * mRoot.pixelSizeAdjustment;
            img_DragIcon.transform.localPosition += movedelta;
        }
    }
#endregion

    #region Method
    /// <summary>
    /// Places a list hero into a slot. The dragged hero leaves the list. If the slot was empty the
    /// battle count grows; otherwise the previous occupant returns to the list and its force is
    /// subtracted. The new hero's force is then added. Example: force 1000, occupant worth 200
    /// replaced by a hero worth 300 gives 1000 − 200 + 300 = 1100.
    /// </summary>
    void HeroListToCorp(CUICorpsTip frome, CUILayoutItem to)
    {
        // Refresh view
        DelHeroList(frome.CharID);
        if (to.m_charID == 0)
        {
            nBattleNum++;
        }
        else
        {
            AddHeroList(to.m_charID);

            SetLeftCombat(true, to.m_charID);
        }

        // Add From
        CCharactorBaseData fromdata = CCharactorMgr.Instance.GetChar(frome.CharID);

        CTBLInfo.ST_General genral = CTBLInfo.Inst.GetGeneralInfo(fromdata.nTBLID);
        CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)genral.nAudio);

        to.m_charID			= frome.CharID;
        to.CorpsBaseData(fromdata.nTBLID, fromdata.nLev, fromdata.nCurSoldier);
        SetLeftCombat(false, frome.CharID);

        bModify				= true;
    }

    void CorpToHeroList(CUILayoutItem frome)
    {
        // At least one hero must stay in the formation, so removing the last one only shows a
        // message.
        if (nBattleNum == 1)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
            return;
        }

        // The ID is kept before the slot is cleared, so its force can still be subtracted below.
        int outWarID = frome.m_charID;
        
        // Add to hero list
        AddHeroList(frome.m_charID);

        frome.m_charID = 0;
        frome.CorpsBaseData(0, 0, 0);
        nBattleNum--;

        SetLeftCombat(true, outWarID);

        bModify = true;
    }

    void OnClose()
    {
        DelHeroListAll();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuLayout, false, true);
		m_fightingForce = 0;
    }

    /// <summary>
    /// Returns the character IDs in slot order, with zero for empty slots, in the shape
    /// AnalyzeDifferences expects as dest.
    /// </summary>
    int[] GetCurrCorps()
    {
        int[] retValue = new int[corps.Length];
        for (int i = 0; i < corps.Length; ++i)
        {
            retValue[i] = corps[i].m_charID;
        }

        return retValue;
    }

    void SaveAndClose(GameObject go)
    {
        // Sound
        if (go != null){	CSGMediaPlayer.Close(); }

        // The wait is started with OnClose before the comparison. UIWaitMgr.Cancel is passed as
        // the follow-up, which AnalyzeDifferences calls when no layout message is sent.
        UIWaitMgr.WaitTime(OnClose, 1f, 20f);
        AnalyzeDifferences(CArmy.EM_FormationType.EM_FormationType_Normal, GetCurrCorps(), true, EventTypeEX.ENUM_Layout, UIWaitMgr.Cancel);
    }

    /// <summary>
    /// Rebuilds the screen from the saved army: it resets the battle count, fills the list with
    /// unplaced heroes, fills the slots with placed ones and refreshes the labels.
    /// </summary>
    void UIManagerOpenRefresh()
    {
        nBattleNum = 0;
        OpenUIRefresh = true;

        // Load bag hero
        int[] rest = FilterRest(CArmy.EM_FormationType.EM_FormationType_Normal);

        // Drag add in
        if (rest != null && rest.Length != 0)
        {
            foreach (int item in rest)
            {
                Debug.LogWarning("Char ID = " + item);
                // Entries are added without sorting, and the list is sorted once after the loop.
                AddHeroList(item, false);
            }

            // Sort list
            grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
            grid_HeroList.repositionNow = true;
        }

        // Load troops
        CArmy curarmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        // Each non-zero ID in the saved Normal formation counts toward nBattleNum.
        int[] corpData = curarmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);
        for (int i = 0; i < corpData.Length; ++i)
        {
            if (corpData[i] != 0)
                nBattleNum++;
        }
        SynCorpsRefresh(corpData);

        // Battle info

        txt_HeroMaxNum.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HeroNum) + curarmy.GetCollectCharCount();
        // A character ID of zero skips the force adjustment, so this only computes the total if
        // needed and refreshes the labels.
        SetLeftCombat(false, 0);
    }

    void AddHeroList(int charID, bool flush = true)
    {
        UIEventListener lister = null;

        CUForwardDragDropItem drag = null;

        GameObject addObj = null;
        // Takes entries from the end of the pool. Pool entries that Unity has destroyed compare
        // equal to null and are skipped.
        while (addObj == null && freeGameObj.Count > 0)
        {
            addObj = freeGameObj[freeGameObj.Count - 1];
            freeGameObj.RemoveAt(freeGameObj.Count - 1);
        }
        if (addObj == null)
            addObj = Instantiate(barrackRoot.target) as GameObject;
        CUICorpsTip corpscarray = addObj.GetComponent<CUICorpsTip>();
        corpscarray.CharID = charID;
        CCharactorBaseData data = CCharactorMgr.Instance.GetChar(charID);
        CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(data.nTBLID);
        CTBLInfo.ST_Soldier soldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(data.nCurSoldier);
        corpscarray.HeroLv = data.nLev;
        corpscarray.HeroName = generalInfo.strName;
        corpscarray.Quality = soldierInfo.nStepLev;
        corpscarray.SetGeneralIcon(generalInfo.nIconMID, false);
        corpscarray.SetGeneralRank(generalInfo.nStars);
        corpscarray.SetSoldierIcon(soldierInfo.nIconSID);

        lister = UIEventListener.Get(addObj);
        lister.onPress = OnHeroPress;

        // Accept touch
        UIDragScrollView.Get(addObj);

        // Drag
        drag = CUForwardDragDropItem.Get(addObj);
        // Dragging is restricted to horizontal movement. The handlers forward drag events to this
        // layout's drag methods.
        drag.restriction = UIDragDropItem.Restriction.Horizontal;
        drag.ForwardDragDropStart = DragDropStart;
        drag.ForwardDragDropRelease = DragDropRelease;
        drag.ForwardDragDropMove = DragDropMove;

        // The grid entry is keyed by character ID, which is how DelHeroList finds it again.
        grid_HeroList.AddEle(charID, addObj);
        if (flush)
        {
            grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
            grid_HeroList.repositionNow = true;
        }
    }

    /// <summary>
    /// Returns the list entry for this character to the pool: it is reparented, parked at hidePos
    /// and its press handler is removed before it leaves the grid.
    /// </summary>
    void DelHeroList(int charId)
    {
        UIGrid.ST_GridItem item = grid_HeroList.GetEle(charId);
        item.objEle.gameObject.transform.parent = tranf_FreeGameObj;
        item.objEle.gameObject.transform.localPosition = hidePos;
        freeGameObj.Add(item.objEle.gameObject);
        UIEventListener lister = UIEventListener.Get(item.objEle);
        lister.onPress = null;
        CUForwardDragDropItem drag = null;

        drag = CUForwardDragDropItem.Get(item.objEle);
        drag.ForwardDragDropStart = DragDropStart;
        drag.ForwardDragDropRelease = DragDropRelease;
        drag.ForwardDragDropMove = DragDropMove;
        grid_HeroList.RemoveEle(item);
        grid_HeroList.repositionNow = true;
    }

    void DelHeroListAll()
    {
        // The grid list is copied first because DelHeroList removes elements from it, and changing
        // a List during foreach over it throws.
        UIGrid.ST_GridItem[] gridItem = grid_HeroList.m_listElement.ToArray();
        foreach (var item in gridItem)
        {
            DelHeroList((int)item.nId);
        }
    }

    /// <summary>
    /// Writes a formation into the slots by index. Each slot gets its position, ID and the Mine
    /// camp. Zero IDs deactivate the slot, which also clears its display.
    /// </summary>
    void SynCorpsRefresh(int[] data)
    {
        for (int i = 0; i < data.Length; ++i)
        {
			aramData[i] = data[i];
            corps[i].Pos = i;
            corps[i].m_charID = data[i];
            corps[i].currCamp = CUILayoutItem.Camp.Mine;
            if (data[i] == 0)
                corps[i].Active = false;
            else
            {
                corps[i].Active = true;
                CCharactorBaseData charactorData = CCharactorMgr.Instance.GetChar(data[i]);
                corps[i].CorpsBaseData(charactorData.nTBLID, charactorData.nLev, charactorData.nCurSoldier);
            }
        }
    }

    /// <summary>
    /// Keeps the fighting-force label incremental. The total is computed once from the saved
    /// formation, then corpToList true subtracts the given hero's general force and false adds it.
    /// </summary>
    void SetLeftCombat(bool corpToList, int charId)
    {
		if (m_fightingForce == 0)
		{
			int[] herosIds = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID).GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);			
			m_fightingForce = (int)CFightingForce.GetInstance().CalcFightingForce(herosIds);
		}

		// changed
		if(charId != 0)
		{
			CCharactorBaseData fighter = CCharactorMgr.Instance.GetChar(charId);
			if (corpToList)
			{
				m_fightingForce -= (int)CFightingForce.GetInstance().CalcGeneralFightingForce(fighter, true);
			}
			else
			{
				m_fightingForce += (int)CFightingForce.GetInstance().CalcGeneralFightingForce(fighter, true);
			}
		}		
		
        txt_Combat.text = m_fightingForce.ToString("D");	

		// Shows placed heroes against the maximum, for example "3/5".
		txt_BattleNum.text = nBattleNum + "/" + CPlayer.Instance.BattleMaxHeros;		
    }

    #endregion

    #region Interface
    void Reset(GameObject go)
    {
        // Sound 
        if(!bModify)
        {
            CSGMediaPlayer.Invalid();
            return;
        }
        CSGMediaPlayer.Click();

        for (int i = 0; i < 20; ++i)
        {
            corps[i].m_charID = 0;
            corps[i].CorpsBaseData(0, 0, 0);
        }
        grid_HeroList.ClearUp();


        m_fightingForce = 0;
        // UIManagerOpenRefresh also resets nBattleNum and recomputes the force, because
        // m_fightingForce is now zero.
        UIManagerOpenRefresh();
    }

    /// <summary>
    /// 代表阵型之间的统一排布
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="dest">Destination.</param>
    /// <param name="sendMsg">Judge or not send Msg.</param>
    public static void AnalyzeDifferences(CArmy.EM_FormationType type, int[] dest, bool sendMsg, EventTypeEX typeEx, NextBehavior nextBehavior)
    {
        // Filter same and send formation
        int heroNum = 0;
        // Compares dest with the saved formation of the given type, index by index over the saved
        // array's length. It also counts the non-zero entries of dest. A count above
        // BattleMaxHeros is reported through a fixed return code and stops the call, even when
        // sendMsg is false. Otherwise a MsgLayout message carrying every dest entry is sent only
        // if some index differs. When nothing differs, nextBehavior runs instead.
        CArmy curarmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        int[] src = curarmy.GetHeroIDArryByType((int)type);
        bool bExitsDiff = false;


        for (int k = 0; k < src.Length; ++k)
        {
            if (!bExitsDiff && src[k] != dest[k])
            {
                bExitsDiff = true;
            }

            if (dest[k] != 0)
            {
                ++heroNum;
            }
        }

        if (heroNum > CPlayer.Instance.BattleMaxHeros)
        {
            CReturnCode.Instance.AnalyseCode(65540);
            return;
        }

        // With sendMsg false the call only validates the hero count.
        if (!sendMsg)
            return;

        if (bExitsDiff)
        {
            Debug.Log(type);

            Debug.LogWarning("Send Msg");
            CTMsg msg = new CTMsg("MsgLayout");
            msg.SetInt("Type", (int)type);
            msg.SetInt("Count", dest.Length);
            for (int i = 0; i < dest.Length; ++i)
            {
                msg.SetInt("Corp[" + i + "]", dest[i]);
            }

            msg.SetInt("EventEx", (int)typeEx);

            CTMsgProc.Instance.SendTMsg(msg);
        }
        else
        {
            Debug.LogWarning("No Msg");
            if (nextBehavior != null)
            {
                nextBehavior();
            }
        }
    }

    /// <summary>
    /// Filter the remaining characters
    /// </summary>
    /// <returns>Remaining characters.</returns>
    /// <param name="type">Type.</param>
    public static int[] FilterRest(CArmy.EM_FormationType type)
    {
        // Collects every owned character whose ID appears nowhere in the saved formation of the
        // given type, in collection order, as the heroes to show in the list.
        CArmy curarmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        int[] src = curarmy.GetHeroIDArryByType((int)type);
        // bNotPlaced is reset after each hero so a match on one hero does not carry over to the next.
        bool bNotPlaced = true;
        List<int> rest = new List<int>();

        for (int i = 0; i < curarmy.GetCollectCharCount(); ++i)
        {
            // charid
            for (int j = 0; j < src.Length; ++j)
            {
                if (curarmy.GetCollectCharID(i) == src[j])
                {
                    bNotPlaced = false;
                    break;
                }
            }

            if (bNotPlaced)
                rest.Add(curarmy.GetCollectCharID(i));

            bNotPlaced = true;
        }

        return rest.ToArray();
    }
    #endregion
}
