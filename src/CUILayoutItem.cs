/*
 * Represents one troop slot: its grid position, the general, level and soldier shown in it, and
 * the icons for them. The layout screen fills and swaps slots through CorpsBaseData and Change.
 * The Active and Invalid setters switch empty slots between a normal icon and a blocked icon.
 * Icons are loaded asynchronously and applied in callbacks. Clicking an occupied slot opens a hero
 * tip.
 */
using UnityEngine;

public class CUILayoutItem : MonoBehaviour
{
    // Array
    public int                  X;
    public int                  Y;

    public UISprite             img_Icon;
    public UISprite             img_Soldier;

    // Properties
    int                         nLv;
    bool                        bActive;
    bool                        bInvalid;

    public int                  m_charID;
    public int                  m_GeneralID;
    public int                  m_SoldierID;

    // campType
    public enum Camp
    {
        Mine = 0,
        Monster,
        Player,
    }

    // currCamp
    public Camp currCamp;

    // Click
    public bool bMineClick;

    #region Properties
    public int LV
    {
        get { return nLv; }
        set { nLv = value; }
    }

    /// <summary>
    /// Maps grid coordinates on a five-wide grid to a linear index and back. For example, Pos 7
    /// gives X = 2 and Y = 1, and X = 2, Y = 1 gives 7 again.
    /// </summary>
    public int Pos
    {
        get { return Y * 5 + X; }
        set
        {
            X = value % 5;
            Y = value / 5;
        }
    }

    public string Icon
    {
        get { return img_Icon.spriteName; }
        set { img_Icon.spriteName = value; }
    }

    public string SoldierIcon
    {
        get { return img_Soldier.spriteName; }
        set { img_Soldier.spriteName = value; }
    }
    #endregion

    #region Method
    /// <summary>
    /// Sets the slot's general, level and soldier. A general ID of zero marks the slot empty and
    /// loads only the empty-slot icon from GlobalParam key 140, which also hides the soldier
    /// sprite.
    /// </summary>
    public void CorpsBaseData(int generalID, int lv, int soldierID)
    {
        m_GeneralID		= generalID;
        LV			= lv;
        m_SoldierID			= soldierID;
        if (generalID != 0)
        {
            CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(m_GeneralID);
            CTBLInfo.ST_Soldier soldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(soldierID);
            SetIcon(generalInfo.nIconSID, soldierInfo.nIconSID);
        }
        else
        {
            SetIcon(GlobalParam.Instance.GetInt(140));
        }
    }

    public bool Active
    {
        get { return bActive; }
        set
        {
            bActive = value;
            if (!bActive)
                CorpsBaseData(0, 0, 0);
        }
    }

    /// <summary>
    /// Setting true only affects empty slots, which switch to the GlobalParam key 141 icon.
    /// Occupied slots ignore it. Setting false restores the empty icon where needed and clears the
    /// flag.
    /// </summary>
    public bool Invalid
    {
        get { return bInvalid; }
        set
        {
            if (value && m_GeneralID == 0)
            {
                bInvalid = true;
                SetIcon(GlobalParam.Instance.GetInt(141));
            }
            else if (!value)
            {
                if (m_GeneralID == 0)
                {
                    SetIcon(GlobalParam.Instance.GetInt(140));
                }
                bInvalid = false;
            }
        }
    }

    public void SetIcon(int iconID)
    {
        img_Soldier.gameObject.SetActive(false);
        // The single-icon overload hides the soldier sprite, so it is used for empty or blocked
        // slots.
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(iconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon));
    }

    public void SetIcon(int iconID, int soldierIconID)
    {
        img_Soldier.gameObject.SetActive(true);
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(iconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetUnitIcon));
        FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(soldierIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, new Factory.BaseCallBack(SetSoldierIcon));
    }

    /// <summary>
    /// The picture-load callbacks apply only atlas pictures. Other picture types leave the sprite
    /// unchanged.
    /// </summary>
    void SetUnitIcon(UnityEngine.Object obj, object data)
    {
        var tmpdata = (FactoryManager.PictrueBaseData)data;

        if (tmpdata.Type == CTBLInfo.PictureType.Atlas)
        {
            img_Icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            Icon = tmpdata.name;
        }
    }

    void SetSoldierIcon(UnityEngine.Object obj, object data)
    {
        var tmpdata = (FactoryManager.PictrueBaseData)data;

        if (tmpdata.Type == CTBLInfo.PictureType.Atlas)
        {
            img_Soldier.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            SoldierIcon = tmpdata.name;
        }
    }

    /// <summary>
    /// Swaps the character, general, level and soldier between the two slots. The other slot's
    /// values are copied first because they are overwritten before this slot is rewritten.
    /// </summary>
    public void Change(ref CUILayoutItem other)
    {
        int _charID = other.m_charID;
        int _lv = other.LV;
        int _generalID = other.m_GeneralID;
        int _soldier = other.m_SoldierID;

        other.m_charID = m_charID;
        other.CorpsBaseData(m_GeneralID, LV, m_SoldierID);

        m_charID = _charID;
        CorpsBaseData(_generalID, _lv, _soldier);
    }
    #endregion

    #region IO
    void OnClick()
    {
        if (bMineClick)
        {
            // Own slots need a character to open a tip, while slots of other camps need only a
            // general.
            if (currCamp == Camp.Mine && m_charID <= 0)
                return;

            if (currCamp != Camp.Mine && m_GeneralID <= 0)
                return;

            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UICorpsTip, OnComplate, currCamp);


        }
    }

    void OnComplate(UnityEngine.Object obj, object data)
    {
        CUICorpsTip tip = ((GameObject)obj).GetComponent<CUICorpsTip>();
        CTBLInfo.ST_General generalInfo = CTBLInfo.Inst.GetGeneralInfo(m_GeneralID);
        CTBLInfo.ST_Soldier soldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(m_SoldierID);
        tip.HeroName = generalInfo.strName;
        tip.HeroLv = nLv;
        tip.Quality = soldierInfo.nStepLev;
        // The camp passed when opening the tip comes back as data. Mine, whose value is 0, passes
        // false and every other camp passes true.
        tip.SetGeneralIcon(generalInfo.nIconMID, (int)data == 0 ? false : true);
        tip.SetGeneralRank(generalInfo.nStars);
        tip.SetSoldierIcon(soldierInfo.nIconSID);
    }
    #endregion
}
