/*
 * Displays one chapter entry: number, name, icon and a star count out of 60, with the locked and
 * unlocked looks switched by the Lock property. Setters write straight into the NGUI widgets, so
 * they take effect at once.
 */
using UnityEngine;

public class CUIChapter : SelectItem 
{
    public UILabel  txt_Chapter;     
    public UILabel  txt_ChapterName;
    public UILabel  txt_Rank;

    public UISprite img_Icon;
    public UISprite img_Active;
    public UISprite img_Lock;
    public UISprite img_Star;

    private bool bLock;
    private int  nRank;
    #region Data
    public bool Lock 
    {
        get { return bLock; }
        set 
        {
            bLock = value;

            // Locked shows the active and lock images, while unlocked shows the name, star and
            // rank; each pair is set from the same flag so both looks never appear together.
            NGUITools.SetActiveSelf(img_Active.gameObject, bLock);
            NGUITools.SetActiveSelf(img_Lock.gameObject, bLock);
            NGUITools.SetActiveSelf(txt_ChapterName.gameObject, !bLock);
            NGUITools.SetActiveSelf(img_Star.gameObject, !bLock);
            NGUITools.SetActiveSelf(txt_Rank.gameObject, !bLock);
        }
    }
    public string ICON
    {
        set 
        { 
            img_Icon.spriteName = value;
            // The icon is resized to its sprite's native size, so icons of different sizes keep
            // their proportions.
            img_Icon.MakePixelPerfect();
        }
    }
    public int Rank
    {
        get { return nRank; }
        set 
        {
            nRank = value;
            // The total is fixed at 60, e.g. Rank = 12 shows "12/60".
            txt_Rank.text = nRank + "/60";
        }
    }
    public string Chapter
    {
        set
        {
            txt_Chapter.text = value;
        }
    }
    public string ChapterName
    {
        set
        {
            txt_ChapterName.text = value;
        }
    }
    #endregion

}
