/*
 * Shows one bag item slot. Refresh makes the slot visible and loads the icon picture for the bag
 * ID, or the picture named by global parameter 302 when the ID has no table entry. It shows the
 * count label only for items that stack. The icon is applied later in SetRewar when the loader
 * calls back, and Number writes the count into the label.
 */
using UnityEngine;
using System;
public class CUIBaseBag : MonoBehaviour
{
    public UISprite img_BagIcon;
    public UILabel txt_BagNum;

    int nNum;
    public void Refresh(int bagID)
    {
        Active = true;
        CTBLInfo.ST_BagObjInfo bagInfo = CTBLInfo.Inst.GetBagObjInfo(bagID);
        if(bagInfo != null)
        {
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(bagInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes,
                new Factory.BaseCallBack(SetRewar), null);
            // The count label shows only when the item's max stack is above 1; for example, a max
            // of 1 hides it.
            NGUITools.SetActiveSelf(txt_BagNum.gameObject, bagInfo.m_nMaxNum > 1);
        }
        else
        {
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(GlobalParam.Instance.GetInt(302)), FactoryManager.FactoryType.Type_FactoryLocalRes,
               new Factory.BaseCallBack(SetRewar), null);
            NGUITools.SetActiveSelf(txt_BagNum.gameObject, false);
        }
    }

    private void SetRewar(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData pictrueData = (FactoryManager.PictrueBaseData)data;
        // Only atlas pictures are applied; a picture of any other type leaves the previous icon in
        // place.
        if (pictrueData.Type == CTBLInfo.PictureType.Atlas)
        {
            img_BagIcon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            img_BagIcon.spriteName = pictrueData.name;
        }
    }

    public int Number
    {
        get { return nNum; }
        set
        {
            nNum = value;
            txt_BagNum.text = nNum.ToString();
        }
    }

    /// <summary>
    /// Write-only; it shows or hides this slot's whole game object.
    /// </summary>
    public bool Active 
    { 
        set
        {
            NGUITools.SetActiveSelf(this.gameObject, value);
        }
    }

}
