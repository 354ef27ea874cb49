/*
 * Fills one hero row: it looks up the character, its general table entry and its icon picture,
 * then shows the name, the icon sprite and the experience text formatted from a localized string.
 */
using UnityEngine;

public class CUIHeroItem : MonoBehaviour
{
    public UILabel heroName;
    public UILabel heroRewards;

    public UISprite icon;

    public void Set(int CharID, int exp)
    {
        CCharactorBaseData data = CCharactorMgr.Instance.GetChar(CharID);
        CTBLInfo.ST_General gen = CTBLInfo.Inst.GetGeneralInfo(data.nTBLID);
        CTBLInfo.PictureInfo pic = CTBLInfo.Inst.GetPictureInfo(gen.nIconMID);
        heroRewards.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GetExp), exp);
        heroName.text = gen.strName;
        icon.spriteName = pic.Name;
    }
}
