/*
 * Shows one hero's name, experience and icon in a result list. SetIcon asks FactoryManager for the
 * picture, and OnComplate applies it when it arrives.
 */
using UnityEngine;

public class ResultHeroItem : MonoBehaviour
{
    public UISprite img_Icon;
    public UILabel txt_Name;
    public UILabel txt_Exp;

    public string Name
    {
        set { txt_Name.text = value; }
    }
    public string Exp
    {
        set { txt_Exp.text = value; }
    }

    public void SetIcon(int iconID)
    {
        FactoryManager.Instance.LoadPictrue(
    CTBLInfo.Inst.GetPictureInfo(iconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnComplate, null);
    }

    void OnComplate(UnityEngine.Object obj, System.Object data)
    {
        // The callback data is cast to PictrueBaseData; only atlas pictures are applied, and any
        // other type leaves the icon unchanged.
        FactoryManager.PictrueBaseData p = (FactoryManager.PictrueBaseData)data;
        if (p.Type == CTBLInfo.PictureType.Atlas)
        {
            img_Icon.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
            img_Icon.spriteName = p.name;
        }
    }
}
