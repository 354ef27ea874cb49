/*
 * Shows where an item can be obtained: its icon, its description, a shop button and a scrolling
 * list of levels. Init rebuilds one row per entry in the item's source table. Clicking a row opens
 * the chapter and pre-battle UIs for that level, or plays an invalid sound when the level is
 * locked. The chosen level's name and ID wait in fields for ReadyLevel, and CurrItemSrcID holds
 * the item ID until the dialog closes.
 */
using System;
using UnityEngine;

public class CUIItemSrc : MonoBehaviour
{
	public GameObject roundItem;
	public UIGrid roundGrid;
	public UIPanel roundPanel;
	public UIImageButton shopButton;
	public UISprite itemIcon;
	public UILabel itemComment;
	public UIButton close;

	/// <summary>
	/// Filled by OnClickRound and passed to the pre-battle UI in ReadyLevel.
	/// </summary>
	private string name;
	private int level;
	private int ID;

	void Start()
	{
		UIEventListener.Get(shopButton.gameObject).onClick += OnClickShop;
		UIEventListener.Get(close.gameObject).onClick += OnClose;
	}

	public void Init(int itemID)
	{
		roundPanel.GetComponent<UIScrollView>().ResetPosition();
		ID = itemID;
		CTBLInfo.CItemSrc _itemScr = CTBLInfo.Inst.GetItemSrcInfo(itemID);
		CTBLInfo.ST_BagObjInfo item = CTBLInfo.Inst.GetBagObjInfo(itemID);
		itemIcon.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(itemID, 0);
		itemComment.text = item.m_strDesc;

		// Removes the previous item's rows before new ones are added.
		roundGrid.ClearUp();

		for (int i = 0; i < _itemScr.listRoundID.Count; i ++)
		{
			GameObject round = (GameObject)GameObject.Instantiate(roundItem);
			NGUITools.SetActiveSelf(round.gameObject, true);
			roundGrid.AddEle(i, round);
			round.transform.parent = roundGrid.transform;
			round.transform.localScale = Vector3.one;

			CTBLInfo.LevelInfo _level = CTBLInfo.Inst.GetLevelInfoByQuestID(_itemScr.listRoundID[i]);
			// The round ID plus 1 is also stored in SelectItem.Index and later passed to
			// GetLevelInfo and GetChapter.
			CTBLInfo.ChapterInfo chapter = CTBLInfo.Inst.GetChapterInfo(CTBLInfo.Inst.GetChapter(_itemScr.listRoundID[i] + 1));
			// Depends on the prefab's child order: label 0 is the level name, while label 1 and
			// sprite 1 show the difficulty.
			UILabel[] round_Label = round.GetComponentsInChildren<UILabel>();
			UISprite[] round_Icon = round.GetComponentsInChildren<UISprite>();
			round_Label[0].text = chapter.Chapter + " " + _level.strLevelName;

			// 1 is normal and 2 is hard; any other value keeps the prefab's text and sprite.
			if (_itemScr.listRoundDifficulty[i] == 1)
			{
                round_Label[1].text = "[00FF00]" + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ItemSrcNormalRound);
				round_Icon[1].spriteName = "SGPIC-020";
			}
			else if (_itemScr.listRoundDifficulty[i] == 2)
			{
                round_Label[1].text = "[00FFFF]" + CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ItemSrcHardRound);
				round_Icon[1].spriteName = "SGPIC-021";
			}

			round.GetComponent<SelectItem>().Index = _itemScr.listRoundID[i] + 1;
			UIEventListener.Get(round.gameObject).onClick += OnClickRound;
		}
		roundGrid.Reposition();
	}
	
	private void Update()
	{

	}

	private void OnClickShop(GameObject go)
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop, null, null);
	}

	private void OnClickRound(GameObject go)
	{
		CTBLInfo.LevelInfo _level = CTBLInfo.Inst.GetLevelInfo(go.GetComponent<SelectItem>().Index);
		name = _level.strLevelName;
		level = _level.nID;
		// A locked level only shows a message; otherwise the chapter UI opens with the chapter
		// number as data, then the pre-battle UI opens.
		CLevelQuest.EM_QuestStatus status = CLevelQuest.GetLevelStatus(_level.nQuestIdx);

		if (status == CLevelQuest.EM_QuestStatus.Lock)
		{
			CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_InvalidClickStart));
		}
		else
		{
			CSGMediaPlayer.Click();
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, this.SetChapter, CTBLInfo.Inst.GetChapter(go.GetComponent<SelectItem>().Index));
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve, this.ReadyLevel);
		}
	}

	private void ReadyLevel(UnityEngine.Object obj, object data)
	{
		if (obj != null)
		{
			GameObject objSrc = obj as GameObject;
			
			if (objSrc != null)
			{
				CUIReadyWarPve objScript = objSrc.GetComponent<CUIReadyWarPve>();
				
				if (objScript != null)
				{
					objScript.ChangeUIStatus();
                    objScript.RefreshLevel(name, level);
				}		
			}
		}
	}

	/// <summary>
	/// Sets the chapter on the loaded chapter UI, hides that UI again and records the item ID.
	/// </summary>
	private void SetChapter(UnityEngine.Object obj, object data)
	{
		if (obj != null)
		{
			GameObject objSrc = obj as GameObject;
			
			if (objSrc != null)
			{
				CUIChapterNew objScript = objSrc.GetComponent<CUIChapterNew>();
				
				if (objScript != null)
				{
					objScript.SetChapterInfo((int)data);
				}		
			}
		}
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, false);
		CMNGlobalUpdate.BattleValueEx.CurrItemSrcID = ID;
	}

	private void OnClose(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIItemSrc, false);
		CMNGlobalUpdate.BattleValueEx.CurrItemSrcID = -1;
		
		CUIBase _baseStep = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);

		if(_baseStep != null && _baseStep.GetVisiable())
		{
			CUIRoleModel_StepUp objModel_StepUp = _baseStep.GetObj().GetComponent<CUIRoleModel_StepUp>();
			objModel_StepUp.HideAnimation(true);

		}
	}
}
