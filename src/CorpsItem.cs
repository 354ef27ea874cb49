/*
 * One cell of a formation grid that shows a general icon and a soldier icon. CorpsBaseData stores
 * the ids and loads the icons asynchronously, or loads a default icon when the general id is 0;
 * setting Active to false resets the cell to that empty state. On cells of camp Mine the player
 * can drag the icon onto another Mine cell, which sends a message with the source and target grid
 * positions; the cell does not move any icons itself. Clicking opens a tip panel filled from the
 * stored ids.
 */
using UnityEngine;

public class CorpsItem : MonoBehaviour
{
    public int X;
    public int Y;
	public UISprite	img_Icon;
	public UISprite img_Soldier;
	public UISprite	img_DragIcon;

	private UIRoot mRoot;

    public enum Camp
    {
        Mine,
        Monster,
        Player,
    }

    public Camp currCamp = Camp.Mine;

    private int nLv = 0;
	
	private bool bActive;
	public int m_charID;
	public int m_GeneralID;
    public int m_SoldierID;
	
	/// <summary>
	/// True from OnDragStart until the press is released; OnDrag and OnPress act only while it is
	/// set.
	/// </summary>
	private bool bDragStage = false;

    void Start()
    {
        // OnDrag needs this root to convert screen deltas into UI units.
        mRoot = NGUITools.FindInParents<UIRoot>(transform.parent);
    }

    public int LV
    {
        get { return nLv; }
        set { nLv = value; }
    }

    /// <summary>
    /// Row-major index, with the row width taken from GlobalParam key 139: with width 5, X 2 and Y
    /// 1 give 7, and setting 12 gives X 2 and Y 2.
    /// </summary>
    public int Pos
    {
        get    { return Y * GlobalParam.Instance.GetInt(139) + X;           }
        set    
        {
            X = value % GlobalParam.Instance.GetInt(139);
            Y = value / GlobalParam.Instance.GetInt(139);
        }
    }
    
	public string Icon
	{ 
		get { return img_Icon.spriteName; } 
		set { img_Icon.spriteName = value;} 
	}

    public string SoldierIcon
    {
        get { return img_Soldier.spriteName; }
        set { img_Soldier.spriteName = value; }
    }
	
	public void CorpsBaseData(int generalID, int lv, int soldierID)
	{
		m_GeneralID = generalID;
		LV	      = lv;
        m_SoldierID = soldierID;

		// A general id of 0 marks an empty cell, which hides the soldier sprite and loads the
		// default icon from GlobalParam key 140.
		if(generalID != 0)
		{
			CTBLInfo.ST_General gen = CTBLInfo.Inst.GetGeneralInfo(m_GeneralID);
            CTBLInfo.ST_Soldier sol = CTBLInfo.Inst.GetSoliderInfoByID(soldierID);
            SetIcon(gen.nIconSID, sol.nIconSID);

		}
		else
		{
            SetIcon(GlobalParam.Instance.GetInt(140));
		}
	}

    public bool Active
    {
        get { return bActive; }
        set { bActive = value;
			// 重置 Unit 数据
			if(!bActive)
			{
		
				// Deactivating clears the ids and level and switches the cell to the empty icon.
				CorpsBaseData(0, 0, 0);
			}

            NGUITools.SetActiveSelf(img_Icon.gameObject, value);
        }
    }

    void OnPress(bool press)
    {
        // 松开手指
        if (!press && bDragStage && currCamp == Camp.Mine)
        {
            GameObject target = UICamera.currentTouch.current;

            CorpsItem corps = target != null ? target.GetComponent<CorpsItem>() : null;
            // Only a drop onto another own-camp cell sends the message; a drop anywhere else just
            // ends the drag.
            if (target != null && corps != null && corps.currCamp == Camp.Mine)
            {
                // 服务器通讯
                CArmy army = CArmyMgr.Instance.GetArmy(CPlayer.Instance.m_info.nArmyID);

                // The dragged cell's Pos goes out as formPos and the target cell's Pos as toPos.
                CTMsg tmsg = new CTMsg(CTMsg.EMMsg.MsgArmyCharChg.ToString());
                tmsg.SetInt("PlayerID", CPlayer.Instance.GetID());
                tmsg.SetInt("TeamID", CPlayer.Instance.m_info.nArmyID);
                tmsg.SetInt("formPos", Pos);
                tmsg.SetInt("toPos", corps.Pos);

                CTMsgProc.Instance.SendTMsg(tmsg);
            }

            if (bDragStage)
            {
                img_DragIcon.gameObject.SetActive(false);
                bDragStage = false;
            }
        }
    }

    void OnComplate( Object obj, object data )
    {
        GameObject go = (GameObject)obj;
        CUICorpsTip script = go.GetComponent<CUICorpsTip>();

        CTBLInfo.ST_General gen = CTBLInfo.Inst.GetGeneralInfo(m_GeneralID);
        CTBLInfo.ST_Soldier sol = CTBLInfo.Inst.GetSoliderInfoByID(m_SoldierID);
        
        script.HeroName = gen.strName;
        script.HeroLv = nLv;

        script.Quality = sol.nStepLev;
        // data is the camp passed in OnClick; Mine is the enum's first value, 0, so it maps to
        // false and the other camps map to true.
        script.SetGeneralIcon(gen.nIconMID, ((int)data == 0 ? false : true ));        
        script.SetGeneralRank(gen.nStars);
        script.SetSoldierIcon(sol.nIconSID);
    }

    void OnClick()
    {

        // Own cells need a character id and other camps need a general id; otherwise the click
        // does nothing.
        if (currCamp == Camp.Mine && m_charID <= 0)
            return;
        else if( currCamp != Camp.Mine && m_GeneralID <= 0)
            return;

		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UICorpsTip, 
                                          OnComplate, currCamp);
    }

	
	void OnDragStart()
    {
        if (Active && currCamp == Camp.Mine)
        {
            img_DragIcon.gameObject.SetActive(true);
            img_DragIcon.atlas = img_Icon.atlas;
            img_DragIcon.spriteName = img_Icon.spriteName;
            // The drag sprite starts over this cell, and OnDrag then moves it.
            img_DragIcon.transform.localPosition = transform.localPosition;

            bDragStage = true;
        }
	}
	
	void OnDrag(Vector2 delta)
 	{
		if(bDragStage)
		{
			// Scales the screen delta by the root's pixel size adjustment so the sprite follows
			// the finger in local units.
			Vector3 pos = delta * mRoot.pixelSizeAdjustment;
			img_DragIcon.transform.localPosition += pos;
		}
	}
	
	
	public void SetIcon(int iconID)
	{
        if (img_Soldier != null)
        {
            img_Soldier.gameObject.SetActive(false);
        }
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(iconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetUnitIcon, null);        
	}

    /// <summary>
    /// The two loads complete independently, and each callback sets only its own sprite.
    /// </summary>
    public void SetIcon(int iconID, int soldierIconID)
    {
        if (img_Soldier != null)
        {
            img_Soldier.gameObject.SetActive(true);
        }
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(iconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetUnitIcon, null);
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(soldierIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, SetSoldierIcon, null);
	}

    void SetUnitIcon(Object obj, object data)
    {
        FactoryManager.PictrueBaseData PicData = (FactoryManager.PictrueBaseData)data;

        // Only atlas pictures are applied; other picture types leave the icon unchanged.
        if (PicData.Type == CTBLInfo.PictureType.Atlas)
        {
            img_Icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            Icon = PicData.name;
        }
    }

    void SetSoldierIcon(Object obj, object data)
    {
        if (img_Soldier == null)
            return;

        FactoryManager.PictrueBaseData PicData = (FactoryManager.PictrueBaseData)data;

        if (PicData.Type == CTBLInfo.PictureType.Atlas)
        {
            img_Soldier.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            SoldierIcon = PicData.name;
        }
    }
}
