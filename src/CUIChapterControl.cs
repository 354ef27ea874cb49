/*
 * Coordinates a row of chapter items with the bookmarks panel. Each item reports selection through
 * onSelectChapter, which hides the bookmarks and disables input on the other items and extra
 * colliders while a chapter is open. The refresh step reads lock status and normal plus elite star
 * totals for each item, and GetChapterStatus decides a chapter is unlocked if any of its levels
 * is.
 */
using UnityEngine;

public class CUIChapterControl : MonoBehaviour
{
    public CUIChapterItem[] arry_Chapter;
    public CUIBookmarks   bookMarks;
    public Collider[]     col_Other;

    void Start()
    {
        // Wiring happens in Start, so items clicked before this point have no handler.
        foreach (CUIChapterItem item in arry_Chapter)
            item.onSelectChapter = OnSelectChapter;
    }

    private void UIManagerOpenRefresh()
    {
        foreach (CUIChapterItem item in arry_Chapter)
        {
            CTBLInfo.ChapterInfo info = CTBLInfo.Inst.GetChapterInfo(item.ChapterID);
            CLevelQuest.EM_QuestStatus status = GetChapterStatus(info.LevelList);

            int nomVar = CLevelQuest.GetLeveChapterStar(info.ID);
            int eltVar = CLevelQuest.GetLeveChapterStar(item.GetEliteQuestVarIdx());
            // Normal and elite star totals are summed, e.g. 25 normal plus 10 elite shows "35/60".
            // The item keeps both, so a later change to one half keeps the other.
            item.nNomVal = nomVar;
            item.nEltVal = eltVar;
            item.txt_Rank.text = nomVar + eltVar + "/60";
            item.Lock = (status == CLevelQuest.EM_QuestStatus.Lock);
        }
    }

    public void OnGoHome()
    {
        foreach (CUIChapterItem item in arry_Chapter)
        {
            if (item.bSelect)
                item.OnClick();
        }
    }

    public void OnSelectChapter(int chapterID, bool select)
    {
        // Both bookmarks and item marks are hidden while a chapter is selected and restored when
        // it is deselected.
        bookMarks.ShowBookMarksAll(!select);
        foreach (CUIChapterItem item in arry_Chapter)
        {
            item.HideMark = !select;
            // The selected item's own collider is left to the item, which disables it during its
            // tween and re-enables it in TweenOver.
            if (item.ChapterID == chapterID)
                continue;
            item.Collide = !select;
        }
        foreach (Collider col in col_Other)
        {
            col.enabled = !select;
        }
    }

    public static CLevelQuest.EM_QuestStatus GetChapterStatus(int[] levelList)
    {
        // A null or empty level list counts as locked; one level that is not locked unlocks the
        // chapter.
        if (levelList == null) return CLevelQuest.EM_QuestStatus.Lock;
        foreach (int stage in levelList)
        {
            if (CLevelQuest.GetLevelStatusByLvID(stage) != CLevelQuest.EM_QuestStatus.Lock) return CLevelQuest.EM_QuestStatus.UnLock;
        }
        return CLevelQuest.EM_QuestStatus.Lock;
    }

    public bool BeSelect()
    {
        foreach (CUIChapterItem item in arry_Chapter)
        {
            if (item.bSelect)
                return true;
        }
        return false;
    }
}
