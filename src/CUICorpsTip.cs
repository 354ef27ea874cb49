/*
 * Fills a unit tip panel with hero name, level, soldier quality and three icons. For the Tower
 * formation, it also mirrors the death state of the character CharID onto a death image. Icons
 * load through FactoryManager, and the IconType stored in the load data tells SetUnitIcon which
 * sprite to fill. CharID must be set before SetFromationType, which looks the character up to
 * register OnDeathChg. Clicking the background hides the tip.
 */
using UnityEngine;
using System;

public class CUICorpsTip : MonoBehaviour {
    public enum IconType {
        General,
        Soldier,
        GeneralRank,
    }

    public UILabel txt_HeroName;
    public UILabel txt_HeroLv;
    public UISprite img_GeneralIcon;
    public UISprite img_SoldierIcon;
    public UISprite img_GeneralQuality;
    public UISprite img_GeneralDeath;
    public UILabel txt_SoldierQuality;

    public GameObject go_BG;
    public CArmy.EM_FormationType tipType;

   
	void Start () {
        if (go_BG != null)
        {
            UIEventListener listener = UIEventListener.Get(go_BG);
            listener.onClick = OnMineClick;
        }
	}

    void OnMineClick(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UICorpsTip, false);
    }

    public int CharID
    {
        get;
        set;
    }

    public bool Death {
        get {
            // With no death image assigned, reading gives false and writing does nothing.
            if(img_GeneralDeath == null)
                return false;
            return img_GeneralDeath.gameObject.activeSelf;
        }
        set {
            if(img_GeneralDeath != null)
                img_GeneralDeath.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Normal and PVP clear the death mark. Tower registers OnDeathChg with the character's death
    /// status for this formation type.
    /// </summary>
    public void SetFromationType(CArmy.EM_FormationType type)
    {
        tipType = type;
        switch(tipType) {
            case CArmy.EM_FormationType.EM_FormationType_Normal:
            case CArmy.EM_FormationType.EM_FormationType_PVP:
                Death = false;
            break;
            case CArmy.EM_FormationType.EM_FormationType_Tower:
                CCharactorBaseData data = CCharactorMgr.Instance.GetChar(CharID);
                data.RegistDeathStatus(OnDeathChg, tipType);
            break;
        }
    }

    private void OnDeathChg(int nCharID, int Type) {
        // Notifications for other characters or other formation types are ignored.
        if(nCharID == CharID && (int)tipType == Type) {
            CCharactorBaseData data = CCharactorMgr.Instance.GetChar(CharID);
            Death = data.GetDeath((int)Type);
        }
    }

    /// <summary>
    /// Undoes SetFromationType: Tower unregisters OnDeathChg from the character, and Normal and PVP
    /// clear the death mark.
    /// </summary>
    void Destory()
    {
        switch(tipType) {
            case CArmy.EM_FormationType.EM_FormationType_Normal:
            case CArmy.EM_FormationType.EM_FormationType_PVP:
                Death = false;
            break;
            case CArmy.EM_FormationType.EM_FormationType_Tower:
                CCharactorBaseData data = CCharactorMgr.Instance.GetChar(CharID);
                data.UnRegistDeathStatus(OnDeathChg);
            break;
        }
    }

    public int Quality {
        set { txt_SoldierQuality.text = value.ToString(); }
    }
    public string HeroName {
        set { txt_HeroName.text = value; }
    }
    public int HeroLv {
        set { txt_HeroLv.text = "LV "+value; }
    }

    private void SetIcon(ref CTBLInfo.PictureInfo info, IconType type) {
        FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
        // nAddi carries the icon kind through the asynchronous load so the callback can choose the
        // target sprite.
        data.nAddi = (int)type;
        FactoryManager.Instance.LoadPictrue(info, FactoryManager.FactoryType.Type_FactoryLocalRes, SetUnitIcon, data);
    }

    public void SetGeneralRank(int rank) {
        // Rank frames are consecutive global entries, so rank 2 reads entry
        // GENERAL_RANK_FRAME_BEGIN + 2.
        int path = GlobalParam.Instance.GetInt((int)(EMGLOBAL_DEF.GENERAL_RANK_FRAME_BEGIN + rank));
        CTBLInfo.PictureInfo info = CTBLInfo.Inst.GetPictureInfo(path);
        SetIcon(ref info, IconType.GeneralRank);
    }

    public void SetSoldierIcon(int iconID) {
        CTBLInfo.PictureInfo info = CTBLInfo.Inst.GetPictureInfo(iconID);
        SetIcon(ref info, IconType.Soldier);
    }

    public void SetGeneralIcon(int iconID, bool mirror) {
        if(mirror) {
            // Mirroring flips the icon horizontally with a negative x scale.
            img_GeneralIcon.transform.localScale = new Vector3(-1, 1, 1);
        }
        else {
            img_GeneralIcon.transform.localScale = Vector3.one;
        }
        CTBLInfo.PictureInfo info = CTBLInfo.Inst.GetPictureInfo(iconID);
        SetIcon(ref info, IconType.General);
    }

    void SetUnitIcon(UnityEngine.Object obj, System.Object data) {
	    FactoryManager.PictrueBaseData iconPathData = (FactoryManager.PictrueBaseData)data;
		// A default picture type is treated as a failed load, and the sprites are left unchanged.
		if(iconPathData.Type != default(CTBLInfo.PictureType)) {
			switch((IconType)iconPathData.nAddi) {
				case IconType.General:
					// The loaded object is expected to be a GameObject carrying the atlas, and the
					// sprite name comes from the load data.
					img_GeneralIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
					img_GeneralIcon.spriteName = iconPathData.name;
					break;
				case IconType.GeneralRank:
					img_GeneralQuality.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
					img_GeneralQuality.spriteName = iconPathData.name;
					break;
				case IconType.Soldier:
					img_SoldierIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
					img_SoldierIcon.spriteName = iconPathData.name;
					break;
			}
		}
	}
}
