/*
 * Runs a pre-battle formation screen. Slot items (item_LeftCorps) are filled from the player's
 * army formation for ReadyWarType, heroes outside the formation appear as draggable entries in
 * grid_HeroList, and the enemy army's fighting force is shown on the right. Dragging a list entry
 * goes through DragDropStart, DragDropMove and DragDropRelease into HeroListToCorp. Dragging a
 * slot goes through OnCorpDragStart, OnCorpDrag and OnCorpPress, which either returns the hero to
 * the list or swaps two slots. Both paths share bDragStage and img_DragIcon, nBattleNum counts
 * filled slots, and m_fightingForce caches the left total that SetLeftCombat adjusts on each move.
 * Subclasses assign the protected delegates to replace or extend the default handlers.
 */
#define ENABLE_DEBUG
using UnityEngine;
using System.Linq;

/// <summary>
/// UI RaidWar 跳转逻辑
/// </summary>
public class CUIReadyWarBase : MonoBehaviour 
{ 
	public UIButton btn_Close;
	public UIImageButton imgBtn_BattleStart;
	public UIImageButtonEX imgBtn_Sweep;
	public UILabel txtSweepDes;
	public UIImageButton imgBtn_Layout;
	public UILabel txtLayoutDes;
	public Transform transfReadyWar;
	public UILabel txt_LeftCombat;
	public UILabel txt_RightCombat;
	public UIGrid grid_HeroList;
	public UIBarrackRoot barrackRoot;
	public CUILayoutItem[] item_LeftCorps;
	public CorpsItem[] item_RightCorps;
	public UIRoot mRoot;
	public UISprite img_DragIcon;
	public Vector3 posLayout;
	public Vector3 posInspect;

	/// <summary>
	/// Hook types a subclass can assign. The press and drag-start handlers forward to a set hook
	/// and then skip their own logic, while click hooks are only forwarded.
	/// </summary>
	protected delegate void ForwardClick();
	protected delegate void CorpDragStart(GameObject go);
	protected delegate void CorpPress(GameObject go, bool state);
	protected delegate bool CheckDragDropStart(GameObject go);

	protected ForwardClick ForwardBattleStart;
	protected ForwardClick ForwardSweep;
	protected CorpPress ForwardCorpPress;
	protected CorpPress ForwardHeroPress;
	protected CorpDragStart ForwardDragStart;
	protected CorpDragStart ForwardHeroClick;
	/// <summary>
	/// When set and returning false, DragDropStart cancels the drag from the hero list.
	/// </summary>
	protected CheckDragDropStart onCheckDragDropStart;
	/// <summary>
	/// Called after every formation change (SynRefresh, HeroListToCorp, CorpToHeroList) so a
	/// subclass can refresh its hero counter.
	/// </summary>
	protected ForwardClick ChangeUnit;

	protected string strPrefixCombat_L = string.Empty;
	protected string strPrefixCombat_R = string.Empty;
	protected CArmy.EM_FormationType ReadyWarType;
	/// <summary>
	/// Number of non-zero slots. SynRefresh recounts it and each move adjusts it.
	/// </summary>
	protected int nBattleNum;
	protected int realCount;
	protected bool isOpen;
	/// <summary>
	/// A value of 0 means "not yet computed", which makes SetLeftCombat rebuild the total from the
	/// slots.
	/// </summary>
	protected int m_fightingForce = 0;
	/// <summary>
	/// True while img_DragIcon is shown for a drag in progress; releases are ignored when it is
	/// false.
	/// </summary>
	protected bool bDragStage;
	/// <summary>
	/// Target of the next layout-toggle tween. OnFinished alternates it between posLayout and
	/// posInspect.
	/// </summary>
	protected Vector3 currMoveTo = Vector3.zero;


	private void Awake()
	{
		// The combat label prefixes are looked up once and prepended by SetLeftCombat and
		// SetRightCombat.
		strPrefixCombat_L = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_MineCombat);
		strPrefixCombat_R = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EnemyCombat);
	}

	/// <summary>
	/// Detaches the handlers attached by RegDelegate, ends any drag, and puts the panel back at
	/// posInspect with the next toggle aimed at posLayout.
	/// </summary>
	protected void UnRegDelegate()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(btn_Close.gameObject);
		listener.onClick = null;

		listener = UIEventListener.Get(imgBtn_BattleStart.gameObject);
		listener.onClick = null;

		listener = UIEventListener.Get(imgBtn_Sweep.gameObject);
		listener.onClick = null;

		listener = UIEventListener.Get(imgBtn_Layout.gameObject);
		listener.onClick = null;

		for (int i = 0; i < item_LeftCorps.Length; i++)
		{
			listener = UIEventListener.Get(item_LeftCorps[i].gameObject);
			listener.onPress = null;
			listener.onDragStart = null;
			listener.onDrag = null;
		}
		
		this.bDragStage = false;
		this.currMoveTo = posLayout;
		transfReadyWar.localPosition = posInspect;
	}

	/// <summary>
	/// Attaches button and slot handlers and applies the same position reset as UnRegDelegate, so
	/// every opening starts at posInspect and the first layout press moves to posLayout.
	/// </summary>
	protected void RegDelegate()
	{
		UIEventListener listener = null;

		listener = UIEventListener.Get(btn_Close.gameObject);
		listener.onClick = OnClose;

		listener = UIEventListener.Get(imgBtn_BattleStart.gameObject);
		listener.onClick = OnBattleStart;

		listener = UIEventListener.Get(imgBtn_Sweep.gameObject);
		listener.onClick = this.OnSweepOnce;

		listener = UIEventListener.Get(imgBtn_Layout.gameObject);
		listener.onClick = ChangeMode;

		for (int i = 0; i < item_LeftCorps.Length; i++)
		{
			listener = UIEventListener.Get(item_LeftCorps[i].gameObject);
			listener.onPress = OnCorpPress;
			listener.onDragStart = OnCorpDragStart;
			listener.onDrag = OnCorpDrag;
		}

		bDragStage = false;
		this.currMoveTo = posLayout;
		transfReadyWar.localPosition = posInspect;
		txtLayoutDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ReviseLayout);
	}

	protected void SynRefresh()
	{
        CArmy HeroArmy = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);
        // Formation index i maps to slot i, and an ID of 0 marks an empty slot, which is hidden.
        int[] currCorps = HeroArmy.GetHeroIDArryByType((int)ReadyWarType);
		nBattleNum = 0;

		for (int i = 0; i < currCorps.Length; ++i)
		{
			item_LeftCorps[i].m_charID = currCorps[i];
			item_LeftCorps[i].currCamp = CUILayoutItem.Camp.Mine;
			if (currCorps[i] == 0)
			{
				item_LeftCorps[i].Active = false;
			}
			else
			{
				nBattleNum++;
				item_LeftCorps[i].Active = true;
				CCharactorBaseData charactorBaseData = CCharactorMgr.Instance.GetChar(currCorps[i]);
				item_LeftCorps[i].CorpsBaseData(charactorBaseData.nTBLID, charactorBaseData.nLev, charactorBaseData.nCurSoldier);
			}
		}
         // With charId 0 no per-hero delta is applied. The total is rebuilt from the slots only
         // while m_fightingForce is 0, for example after OnClose.
         SetLeftCombat(false, 0);

        // The enemy is the army named by CTMsgProc.ArmyID. If it is absent, the right label keeps
        // its previous text.
        CArmy EnemyArmy = CArmyMgr.Instance.GetArmy(CTMsgProc.ArmyID);
        if (EnemyArmy != null)
		{
			int[] enemyArry = EnemyArmy.GetHeroIDArryByType((int)CArmy.EM_FormationType.EM_FormationType_Normal);
			string combat = ((int)CFightingForce.GetInstance().CalcFightingForce(enemyArry)).ToString("D");
			SetRightCombat(combat);
		}

		if (ChangeUnit != null)
		{
			ChangeUnit();
		}
	}

	/// <summary>
	/// On release after a slot drag, a drop onto a list entry (it has a UIDragScrollView) returns
	/// the hero to the list, and a drop onto another slot swaps the two through Change.
	/// </summary>
	private void OnCorpPress(GameObject go, bool state)
	{
		if (ForwardCorpPress != null)
		{
			ForwardCorpPress(go, state);
			return;
		}

		if (!state && bDragStage)
		{
			bDragStage = false;
			img_DragIcon.gameObject.SetActive(false);
			// The object under the touch at release is the drop target. Releasing over the dragged
			// slot itself does nothing.
			GameObject touch = UICamera.currentTouch.current;
		
			if (touch != null && go != touch)
			{
				CUILayoutItem item = go.GetComponent<CUILayoutItem>();
				if (item.m_charID == 0)
				{ return; }
				
				UIDragScrollView dragScroll = touch.GetComponent<UIDragScrollView>();
			
				if (dragScroll != null)
				{
					CorpToHeroList(item);
				}
				
				CUILayoutItem changeItem = touch.GetComponent<CUILayoutItem>();
				if (changeItem != null)
				{
					item.Change(ref changeItem);
				}
			}
		}
	}
	
	/// <summary>
	/// Copies the slot's icon into img_DragIcon at the slot's position and enters drag state. Empty
	/// slots (ID 0) cannot be dragged.
	/// </summary>
	private void OnCorpDragStart(GameObject go)
	{
		if (ForwardDragStart != null)
		{
			ForwardDragStart(go);
			return;
		}

		CUILayoutItem item = go.GetComponent<CUILayoutItem>();
		if (item.m_charID == 0)
		{ return; }

		Debug.Log("OnCorpDragStart :" + item.m_charID);
		img_DragIcon.gameObject.SetActive(true);
		img_DragIcon.atlas = item.img_Icon.atlas;
		img_DragIcon.spriteName = item.img_Icon.spriteName;
		img_DragIcon.transform.position = item.transform.position;
		bDragStage = true;
	}
	
	/// <summary>
	/// Starts a drag from a list entry. The entry shrinks to 0.95 scale as feedback, and
	/// DragDropRelease restores it. The icon is loaded asynchronously and applied by SetIcon.
	/// </summary>
	public void DragDropStart(GameObject go)
	{
		if (onCheckDragDropStart != null && !onCheckDragDropStart(go))
		{ return; }

		CUICorpsTip corpTip = go.GetComponent<CUICorpsTip>();
		if (corpTip.CharID == 0)
		{ return; }

		go.transform.localScale = Vector3.one * 0.95f;
		img_DragIcon.gameObject.SetActive(true);
		CCharactorBaseData charInfo = CCharactorMgr.Instance.GetChar(corpTip.CharID);
		CTBLInfo.ST_General stGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(charInfo.nTBLID);
		FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(stGeneralInfo.nIconSID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetIcon, null);

		Debug.Log("DragDropStart :" + corpTip.CharID);
		// Converts the touch position from screen to viewport to world space so the icon appears
		// under the finger.
		Vector3 posScreen = (Vector3)UICamera.currentTouch.pos;
		Vector3 posViewport= UICamera.currentCamera.ScreenToViewportPoint(posScreen);
		Vector3 posWorld = UICamera.currentCamera.ViewportToWorldPoint(posViewport);
		img_DragIcon.transform.position = posWorld;
		bDragStage = true;
	}
	
	/// <summary>
	/// Puts a list hero into a slot. If the slot was occupied, its hero goes back to the list and
	/// its force is subtracted. For example, dropping hero 12 on a slot holding hero 7 removes 12
	/// from the grid, adds 7 and subtracts its force, then adds 12's force, leaving nBattleNum
	/// unchanged.
	/// </summary>
	private void HeroListToCorp(CUICorpsTip frome, CUILayoutItem to)
	{
		DelHeroList(frome.CharID);
		if (to.m_charID == 0)
		{ nBattleNum++; }
		else
		{
			AddHeroList(to.m_charID);
			SetLeftCombat(true, to.m_charID);
		}

		CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(frome.CharID);
		CTBLInfo.ST_General stGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(charData.nTBLID);
		CSGMediaPlayer.Instance.PlaySoundMulti((CSGMediaPlayer.AudioID)stGeneralInfo.nAudio);

		to.m_charID = frome.CharID;
		to.CorpsBaseData(charData.nTBLID, charData.nLev, charData.nCurSoldier);
		SetLeftCombat(false, frome.CharID);
		if (ChangeUnit != null)
		{
			ChangeUnit();
		}
	}
	
	private void CorpToHeroList(CUILayoutItem frome)
	{
		// Refuses to remove the last hero in the formation and shows a message instead.
		if (nBattleNum == 1)
		{
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_LackHero));
			return;
		}

		// The ID is kept before the slot is cleared because SetLeftCombat needs it to subtract
		// that hero's force.
		int curCharID = frome.m_charID;
		
		AddHeroList(frome.m_charID);
		frome.m_charID = 0;
		frome.CorpsBaseData(0, 0, 0);
		nBattleNum--;
		SetLeftCombat(true, curCharID);
		
		if (ChangeUnit != null)
		{
			ChangeUnit();
		}
	}

	/// <summary>
	/// Builds a grid entry by cloning barrackRoot.target, fills it from character and table data,
	/// and wires press, click and forwarded drag events, restricted to horizontal drags. Passing
	/// flush false lets callers add many entries and sort once.
	/// </summary>
	protected void AddHeroList(int charID, bool flush = true)
	{
		UIEventListener listener = null;
		CUForwardDragDropItem item = null;

		GameObject obj = Instantiate(barrackRoot.target) as GameObject;
		CUICorpsTip corpTip = obj.GetComponent<CUICorpsTip>();
		corpTip.CharID = charID;

		CCharactorBaseData charInfo = CCharactorMgr.Instance.GetChar(charID);
		CTBLInfo.ST_General stGeneralInfo = CTBLInfo.Inst.GetGeneralInfo(charInfo.nTBLID);
		CTBLInfo.ST_Soldier stSoldier = CTBLInfo.Inst.GetSoliderInfoByID(charInfo.nCurSoldier);
		corpTip.HeroLv = charInfo.nLev;
		corpTip.HeroName = stGeneralInfo.strName;
		corpTip.Quality = stSoldier.nStepLev;
		corpTip.SetGeneralIcon(stGeneralInfo.nIconMID, false);
		corpTip.SetGeneralRank(stGeneralInfo.nStars);
		corpTip.SetSoldierIcon(stSoldier.nIconSID);
		corpTip.SetFromationType(this.ReadyWarType);

		listener = UIEventListener.Get(obj);
		listener.onPress = OnHeroPress;
		listener.onClick = OnHeroClick;

		// OnCorpPress uses this component to recognise a drop onto the list.
		UIDragScrollView.Get(obj);

		item = CUForwardDragDropItem.Get(obj);
		item.restriction = UIDragDropItem.Restriction.Horizontal;
		item.ForwardDragDropStart = DragDropStart;
		item.ForwardDragDropRelease = DragDropRelease;
		item.ForwardDragDropMove = DragDropMove;
		grid_HeroList.AddEle(charID, obj);

		if (flush)
		{
			grid_HeroList.m_listElement.Sort(UIHelpVars.CompareHeroList);
			grid_HeroList.repositionNow = true;
		}
	}

	private void OnHeroClick(GameObject go)
	{
		if (ForwardHeroClick != null)
		{
			ForwardHeroClick(go);
		}
	}

	/// <summary>
	/// Finishes a list drag. Scale and slot interactivity are restored before the surface checks,
	/// so they are reset even when the drop lands nowhere.
	/// </summary>
	private void DragDropRelease(GameObject drop, GameObject surface)
	{
		if (!bDragStage)
		{ return; }

		img_DragIcon.gameObject.SetActive(false);
		InvalidPress(false);
		drop.transform.localScale = Vector3.one;

		if (surface == null)
		{ return; }

		if (drop != surface)
		{
			CUICorpsTip frome = drop.GetComponent<CUICorpsTip>();
			CUILayoutItem to = surface.GetComponent<CUILayoutItem>();

			if (to != null)
			{
				// At BattleMaxHeros, filling an empty slot is refused, but dropping onto an
				// occupied slot is allowed because it only swaps heroes.
				if (nBattleNum >= CPlayer.Instance.BattleMaxHeros && to.m_charID == 0)
				{
					CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BattleMax));
					return;
				}
				HeroListToCorp(frome, to);
			}
		}
	}

	private void OnHeroPress(GameObject go, bool press)
	{
		if (ForwardHeroPress != null)
		{
			ForwardHeroPress(go, press);
			return;
		}

		// While the formation is full, holding a list entry marks every slot Invalid, and
		// releasing clears the mark.
		if (nBattleNum >= CPlayer.Instance.BattleMaxHeros)
		{
			InvalidPress(press);
		}

		if (!press && bDragStage == true)
		{
			this.bDragStage = false;
			img_DragIcon.gameObject.SetActive(false);
		}
	}

	private void OnCorpDrag(GameObject go, Vector2 delta)
	{
		if (bDragStage == true)
		{
			// The drag delta is in screen pixels and is scaled by pixelSizeAdjustment into UIRoot
			// local units.
			Vector3 offset = (Vector3)delta * mRoot.pixelSizeAdjustment;
			img_DragIcon.transform.localPosition += offset;
		}
	}

	private void DragDropMove(Vector3 delta)
	{
		if (bDragStage == true)
		{
			img_DragIcon.transform.localPosition += delta;
		}
	}

	/// <summary>
	/// Fills the slots from data as SynRefresh does, and also sets each slot's Pos. It does not
	/// touch nBattleNum or the combat labels.
	/// </summary>
	private void SynCorpsRefresh(int[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            item_LeftCorps[i].Pos = i;
            item_LeftCorps[i].m_charID = data[i];
            item_LeftCorps[i].currCamp = CUILayoutItem.Camp.Mine;
            if (data[i] == 0)
            {
                item_LeftCorps[i].Active = false;
            }
            else
            {
                item_LeftCorps[i].Active = true;
                CCharactorBaseData charactorBaseData = CCharactorMgr.Instance.GetChar(data[i]);
                item_LeftCorps[i].CorpsBaseData(charactorBaseData.nTBLID, charactorBaseData.nLev, charactorBaseData.nCurSoldier);
            }
        }
    }

    protected void InvalidPress(bool press)
	{
		foreach (CUILayoutItem item in item_LeftCorps)
		{
			item.Invalid = press;
		}
	}

	/// <summary>
	/// Empty in the base class. Subclasses hide their panel here.
	/// </summary>
	protected virtual void Close()
	{
	}

	private void OnClose(GameObject go)
	{
		// Only a call with a GameObject, as from the close button, closes CSGMediaPlayer.
		if (go != null)
		{
			CSGMediaPlayer.Close();
		}
		
		ClearEnemyArmy();
		Close();
		CUITweenPos tween = transfReadyWar.gameObject.GetComponent<CUITweenPos>();
		if (tween != null)
		{
			tween.m_dlgFinished = null;
		}
		// Resetting to 0 makes the next SetLeftCombat rebuild the total from the slots.
		m_fightingForce = 0;
	}

	/// <summary>
	/// Tweens the panel to currMoveTo over 0.3 s. For example, after RegDelegate the panel is at
	/// posInspect: a press tweens to posLayout, and OnFinished then aims the next press at
	/// posInspect and shows the InspectEnemy label.
	/// </summary>
	private void ChangeMode(GameObject go)
	{
		Debug.Log("Curr Move To " + currMoveTo);
		CUITweenPos.Begin(transfReadyWar.gameObject, currMoveTo, 0.3f, OnFinished);
	}
	
	private void OnFinished()
	{
		if (this.currMoveTo == posInspect)
		{
			currMoveTo = posLayout;
			txtLayoutDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ReviseLayout);
		}
		else
		{
			currMoveTo = posInspect;
			txtLayoutDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_InspectEnemy);
		}
		Debug.Log("Change Move To " + currMoveTo);
	}


	private void OnSweepOnce(GameObject go)
	{
		if (ForwardSweep != null)
		{
			ForwardSweep();
		}
	}

	private void OnBattleStart(GameObject go)
	{
		if (ForwardBattleStart != null)
		{
			ForwardBattleStart();
		}
	}

	/// <summary>
	/// Callback for LoadPictrue, which passes a FactoryManager.PictrueBaseData. Only atlas pictures
	/// are applied to the drag icon.
	/// </summary>
	protected void SetIcon(UnityEngine.Object obj, object data)
	{
		FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;
		if (pictrueData.Type == CTBLInfo.PictureType.Atlas)
		{
			UIAtlas atlas = ((GameObject)obj).GetComponent<UIAtlas>();
			img_DragIcon.atlas = atlas;
			img_DragIcon.spriteName = pictrueData.name;
		}
	}

	/// <summary>
	/// Detaches the entry's press, click and drag hooks before removing it from the grid.
	/// </summary>
	protected void DelHeroList(int charId)
	{
		UIGrid.ST_GridItem stItem = grid_HeroList.GetEle(charId);
		UIEventListener listener = UIEventListener.Get(stItem.objEle);
		listener.onPress = null;
		listener.onClick = null;
		CUForwardDragDropItem item = null;
		item = CUForwardDragDropItem.Get(stItem.objEle);
		item.ForwardDragDropStart = null;
		item.ForwardDragDropRelease = null;
		item.ForwardDragDropMove = null;
		grid_HeroList.RemoveEle(stItem);

		grid_HeroList.repositionNow = true;
	}

    protected void DelHeroListAll()
    {
        // Iterates over a copy because DelHeroList removes elements from m_listElement.
        UIGrid.ST_GridItem[] items = grid_HeroList.m_listElement.ToArray();
        foreach (var item in items)
        {
            DelHeroList((int)item.nId);
        }
    }

    /// <summary>
    /// Returns slot IDs in slot order, including zeros for empty slots.
    /// </summary>
    protected int[] GetCurrCorps()
    {
        int[] newData = new int[item_LeftCorps.Length];
        for (int i = 0; i < item_LeftCorps.Length; i++)
        {
            newData[i] = item_LeftCorps[i].m_charID;
        }

        return newData;
    }

	/// <summary>
	/// corpToList true subtracts that hero's force and false adds it. For example, a cached 1000
	/// minus a hero worth 150 shows prefix plus "850".
	/// </summary>
	protected void SetLeftCombat(bool corpToList, int charId)
	{
		if (m_fightingForce == 0 && item_LeftCorps != null)
		{
			var heroIds = from r in item_LeftCorps select r.m_charID;
			m_fightingForce = (int)CFightingForce.GetInstance().CalcFightingForce(heroIds);
		}

		if (charId != 0)
		{
			CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(charId);
			if (corpToList)
			{
				m_fightingForce -= (int)CFightingForce.GetInstance().CalcGeneralFightingForce(charData, true);
			}
			else
			{
				m_fightingForce += (int)CFightingForce.GetInstance().CalcGeneralFightingForce(charData, true);
			}
		}

		txt_LeftCombat.text = strPrefixCombat_L + m_fightingForce.ToString("D");
	}

	protected void SetRightCombat(string combat)
	{
		txt_RightCombat.text = strPrefixCombat_R + combat;
	}

	protected void ClearEnemyArmy()
	{
		// Clears the enemy army held under CTMsgProc.ArmyID so the next opening starts without its
		// data.
		CArmy army = CArmyMgr.Instance.GetArmy(CTMsgProc.ArmyID);
		if (army != null)
		{
			army.Clear();
		}
	}
}
