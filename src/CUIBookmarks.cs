/*
 * Slides a set of bookmark widgets between their laid-out positions and one hidden position,
 * toggled by a control button or driven from outside through ShowBookMarksAll. Awake records each
 * widget's starting local position as its unfolded target, so Fold and Unfold only need the shared
 * vec3_hidePos plus those saved values. bUnfold is the single state flag; Fold and Unfold act only
 * when it differs from the requested state, and both start position tweens that call HideMask when
 * the first vertical tween ends. HideMask then sets every widget's active state from bUnfold and,
 * after unfolding, fires help triggers.
 */
using UnityEngine;

public class CUIBookmarks : MonoBehaviour
{
    public string FoldName = "SGPIC-005";
    public string UnFoldName = "SGPIC-004";
    public Vector3 vec3_hidePos;
    public GameObject go_Top;
    public GameObject go_Left;
    public GameObject[] go_Horizontal;
    public GameObject[] go_Vertical;
    public GameObject[] go_Other;
    public Vector3 vec3_FoldT;
    public Vector3 vec3_FoldL;

    private Vector3[] vec3_UnfoldH;
    private Vector3[] vec3_UnfoldV;
    private Vector3 vec3_UnfoldT;
    private Vector3 vec3_UnfoldL;

    public UIButton btn_Control;
    /// <summary>
    /// Starts true, so the scene must lay the widgets out unfolded; Awake saves those positions as
    /// the unfold targets.
    /// </summary>
    private bool bUnfold = true;

    public UISprite imgBG;

    #region private API

    private void Awake()
    {
        // With no control button assigned, folding can still be driven through ShowBookMarksAll.
        if (btn_Control != null)
        {
            UIEventListener eventListener = UIEventListener.Get(btn_Control.gameObject);
            eventListener.onClick = OnFold;
        }
        
        // Saved positions are matched to widgets by array index, so the arrays must not be
        // reordered after Awake or Unfold sends widgets to each other's places.
        vec3_UnfoldH = new Vector3[go_Horizontal.Length];
        for (int i = 0; i < go_Horizontal.Length; ++i)
        {
            vec3_UnfoldH[i] = go_Horizontal[i].transform.localPosition;
        }
        
        vec3_UnfoldV = new Vector3[go_Vertical.Length];
        for (int i = 0; i < go_Vertical.Length; ++i)
        {
            vec3_UnfoldV[i] = go_Vertical[i].transform.localPosition;
        }

        vec3_UnfoldT = go_Top.transform.localPosition;
        vec3_UnfoldL = go_Left.transform.localPosition;
    }

    /// <summary>
    /// The handler name is built from the clicked object's name, e.g. an object named "Mail" runs
    /// Invoke_OnMail, so renaming an object or one of those methods silently breaks the link.
    /// </summary>
    private void OnClick(GameObject go)
    {
        CSGMediaPlayer.Click();
        
        Invoke("Invoke_On" + go.name, 0f);
    }

    private void OnFold(GameObject go)
    {
        // Instance IDs are compared so that only the control button toggles the panel.
        if (go.GetInstanceID() == btn_Control.gameObject.GetInstanceID())
        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Fold);
            if (bUnfold)
                Fold();
            else
                Unfold();
        }
    }

    /// <summary>
    /// Runs as the completion callback of the first vertical tween, so widgets are hidden only
    /// after they have slid away, and shown, along with go_Other, only once unfolding has finished.
    /// </summary>
    private void HideMask()
    {
        for (int i = 0; i < go_Horizontal.Length; ++i)
        {
            go_Horizontal[i].SetActive(bUnfold);
        }
        for (int i = 0; i < go_Vertical.Length; ++i)
        {
            go_Vertical[i].SetActive(bUnfold);
        }
        for (int i = 0; i < go_Other.Length; ++i)
        {
            go_Other[i].SetActive(bUnfold);
        }

        // Help triggers fire only when the unfold animation completes, not when folding.
        if (bUnfold)
        {
            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.EnterWorld, null, null);
            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.LevelUp, null, null);
            CHelpMgr.Instance.OnTrigger(CHelpMgr.EM_HelpTrigger.ChapterStar, null, null);
        }
    }

    private void Fold()
    {
        if(bUnfold)
        {
            for(int i=0;i<go_Horizontal.Length;++i)
            {
                CUITweenPos.Begin(go_Horizontal[i], vec3_hidePos, 0.3f);
            }

            for (int i = 0; i < go_Vertical.Length; ++i)
            {
                // Only one tween carries the callback so HideMask runs once per fold; with an
                // empty go_Vertical no callback is registered and HideMask does not run.
                if (i == 0)
                {
                    CUITweenPos.Begin(go_Vertical[i], vec3_hidePos, 0.3f, HideMask);
                }
                else
                {
                    CUITweenPos.Begin(go_Vertical[i], vec3_hidePos, 0.3f);
                }
            }

            foreach (GameObject gameObj in go_Other)
            {
                gameObj.SetActive(false);
            }

            bUnfold = false;
        }

        // The sprite is set outside the guard, so a repeated Fold call still refreshes the
        // background.
        imgBG.spriteName = FoldName;
    }

    private void Unfold()
    {
        if (bUnfold == false)
        {
            for (int i = 0; i < go_Horizontal.Length; ++i)
            {
                // Widgets are reactivated before tweening because HideMask deactivated them at the
                // end of the fold.
                go_Horizontal[i].SetActive(true);
                CUITweenPos.Begin(go_Horizontal[i], vec3_UnfoldH[i], 0.3f);
            }

            for (int i = 0; i < go_Vertical.Length; ++i)
            {
                go_Vertical[i].SetActive(true);
                if (i == 0)
                {
                    CUITweenPos.Begin(go_Vertical[i], vec3_UnfoldV[i], 0.3f, HideMask);
                }
                else
                {
                    CUITweenPos.Begin(go_Vertical[i], vec3_UnfoldV[i], 0.3f);
                }
            }

            foreach (GameObject gameObj in go_Other)
            {
                // go_Other stays hidden during the slide and is reactivated by HideMask when the
                // first vertical tween finishes.
                gameObj.SetActive(false);
            }

            bUnfold = true;
        }

        imgBG.spriteName = UnFoldName;
    }

    #endregion

    public void ShowBookMarksAll(bool show)
    {
        // Disabling the button's collider while hidden stops the user toggling the bookmarks back
        // in.
        btn_Control.collider.enabled = show;
        
        if (show)
        {
            //open
            Unfold();
            // Top and left bars are tweened only here: they use their saved positions when showing
            // and the fixed vec3_FoldT and vec3_FoldL when hiding.
            CUITweenPos.Begin(go_Top, vec3_UnfoldT, 0.3f);
            CUITweenPos.Begin(go_Left, vec3_UnfoldL, 0.3f);
        }
        else
        {
            //close
            Fold();
            CUITweenPos.Begin(go_Top, vec3_FoldT, 0.3f);
            CUITweenPos.Begin(go_Left, vec3_FoldL, 0.3f);
        }
    }

    private void Invoke_OnConfig()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIConfig);
    }

    private void Invoke_OnEvents()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEvent);
    }

    private void Invoke_OnMail()
    {
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIMail);
    }
}
