/*
 * Handles one chapter button: pressing it tweens a visual parent to a selected position and scale,
 * opens the chapter UI and notifies the control; pressing again closes the chapter and tweens
 * back. Star totals are kept as two halves, normal and elite, updated from a quest callback
 * registered in Start and removed in OnDestroy. Colliders and the drag-scroll component are read
 * in Start, so Collide and the scroll toggling depend on Start having run.
 */
using UnityEngine;

public class CUIChapterItem : MonoBehaviour 
{
    public delegate void OnSelectChapter(int ChapterID, bool Select);

    public int              ChapterID;
    public Transform        transf_Panel;
	public GameObject   	transf_VirParent;
    public Vector3          vec3_Normal_Pos;
    public Vector3          vec3_Normal_Sca;
    public Vector3          vec3_Select_Pos;
    public Vector3          vec3_Select_Sca;
    public OnSelectChapter  onSelectChapter;
    public bool             bSelect;
    public CUIRoute         mRoute;
    public UILabel txt_Rank;
    public GameObject go_ChapterMark;
    public GameObject go_LockStaus;
    public GameObject go_onPress;

    private TweenPosition    tween_Position;
    private TweenScale       tween_Scale;
    private Collider[]       colliders;
    private CUIChapterNew    chapter;
    private UIDragScrollView scrollView;
    public int nNomVal;
    public int nEltVal;

    private bool             bLock;
    private bool             bEnabled;

    void Start()
    {
        scrollView = this.gameObject.GetComponent<UIDragScrollView>();
        colliders = this.gameObject.GetComponentsInChildren<Collider>();
        CLevelQuest.Instance.RegQuestChapterStarDlg(ChapterStarChg);
    }

    void OnDestroy()
    {
        CLevelQuest.Instance.UnregQuestChapterStarDlg(ChapterStarChg);
    }

    /// <summary>
    /// Elite stars are stored in the second half of the quest's variables, e.g. a size of 20 and
    /// ChapterID 3 gives index 13.
    /// </summary>
    public int GetEliteQuestVarIdx() { return ChapterID + CRoleQuest.QuestSet.GetQuest((int)QuestType.QuestChapterStar).GetVarSize() / 2; }


    void ChapterStarChg(int nIdx, int nValue)
    {
        // One callback can update either half, so the display always shows the sum of the latest
        // normal and elite values.
        if (ChapterID == nIdx) nNomVal = nValue;
        if (GetEliteQuestVarIdx() == nIdx) nEltVal = nValue;
        txt_Rank.text = (nNomVal + nEltVal) + "/60"; 
    }

    [ContextMenu("Reset Select Curr Data")]
    void SetSelect()
    {
        vec3_Select_Pos = transf_VirParent.transform.localPosition;
        vec3_Select_Sca = transf_VirParent.transform.localScale;
    }

    /// <summary>
    /// Runs when the scale tween ends: input is restored, and a deselect is reported to the control
    /// only after the return animation.
    /// </summary>
    void TweenOver()
    {
        Collide = true;
        if (!bSelect)
            onSelectChapter(ChapterID, false);

        if (scrollView != null)
            scrollView.enabled = !bSelect;
    }

    void OnComplate(Object obj, object data)
    {
        if (chapter == null)
        {
            GameObject go = obj as GameObject;
            if (go != null)
                chapter = go.GetComponent<CUIChapterNew>();
        }

        // The chapter component is looked up once from the loaded object and reused for
        // CloseChapter on the next click.
        chapter.OpenChapter(this);
    }

    void OnPress(bool press)
    {
        if (!Lock)
            go_onPress.SetActive(press);
    }

    public void OnClick()
    {

        if (Lock == true)
        {
            CSGMediaPlayer.Invalid();
            return;
        }

        if (!bSelect)
        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.SelectChapter);
            // The current transform is saved so deselecting returns exactly to where the item was.
            vec3_Normal_Pos = transf_VirParent.transform.localPosition;
            vec3_Normal_Sca = transf_VirParent.transform.localScale;
            // The target is offset by the panel's position, e.g. select position (0,0) with the
            // panel at (-300,0) gives (300,0).
            TweenPosition.Begin(transf_VirParent, 0.2f, (vec3_Select_Pos - transf_Panel.localPosition));
            tween_Scale = TweenScale.Begin(transf_VirParent, 0.2f, vec3_Select_Sca);
            // Clearing first keeps a single TweenOver handler however often the item is selected.
            tween_Scale.onFinished.Clear();
            tween_Scale.onFinished.Add(new EventDelegate(TweenOver));
            onSelectChapter(ChapterID, true);

            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIChapter, OnComplate);

            // Colliders stay off until TweenOver, so clicks during the animation are ignored.
            Collide = false;
            bSelect = true;


            if (scrollView != null)
                scrollView.enabled = !bSelect;
        }
        else
        {
            // The deselect path depends on chapter having been set by OnComplate during the
            // earlier select.
            chapter.CloseChapter();
            TweenPosition.Begin(transf_VirParent, 0.2f, vec3_Normal_Pos);
            TweenScale.Begin(transf_VirParent.gameObject, 0.2f, vec3_Normal_Sca);
            Collide = false;
            bSelect = false;
        }
    }

    #region Data

    public bool Lock 
    {
        get { return bLock; }
        set
        {
            bLock = value;
            go_LockStaus.SetActive(bLock);
            txt_Rank.gameObject.SetActive(!bLock);
        }
    }
    public bool Collide 
    {
        get { return bEnabled; }
        set
        {
            bEnabled = value;
            // Colliders come from GetComponentsInChildren in Start, so children added later are
            // not affected.
            foreach(Collider collider in colliders) 
            {
                collider.enabled = bEnabled;
            }
        }
    }
    public bool HideMark
    {
        set 
        { 
            go_ChapterMark.SetActive(value);
        }
    }
    #endregion
}
