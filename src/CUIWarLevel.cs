/*
 * Shows one campaign level button. Lock controls the look: when locked, the name and extra sprites
 * are tinted, the score and join count are hidden and the lock icon is shown. LogicLock separately
 * turns the click collider off. A click on an unlocked button opens the ready-for-battle UI, and
 * ReadyLevel then passes it this button's label text and level id. While the button is unlocked,
 * Update rewrites the remaining join count every frame.
 */
using UnityEngine;




public class CUIWarLevel : MonoBehaviour {

    public int nLevelID;
    public UILabel txt_LevelName;
    public UILabel txt_JoinCout;
    public UISprite img_Lock;
    public UISprite[] img_other;

    public UnityEngine.Collider collider;
    public UIResultScore score;

    private bool bLock;
    private bool bLogicLock;

    public Color col_Lock = Color.gray;
    /// <summary>
    /// Reads back from the label, so the ready UI gets whatever text was last shown.
    /// </summary>
    public string Name
    {
        get { return txt_LevelName.text;  }
        set { txt_LevelName.text = value; }
    }

    public int ResultScore
    {
        get { return score.Score;         }
        set { score.Score = value;        }
    }

    void ReadyLevel(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject uiObj = obj as GameObject;

            if (uiObj != null)
            {
                CUIReadyWarPve armyCTRL = uiObj.GetComponent<CUIReadyWarPve>();

                if (armyCTRL != null)
                {
                    armyCTRL.ChangeUIStatus();
                    armyCTRL.RefreshLevel(Name, nLevelID);
                }
            }
        }
    }

    void OnClick()
    {
        // A visually locked button still takes clicks unless LogicLock is set; a click then plays
        // the invalid sound and shows a message.
        if (Lock)
        {
            CSGMediaPlayer.Invalid();
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_InvalidClickStart));
        }
        else
        {
            CSGMediaPlayer.Click();
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPve, ReadyLevel);
        }
    }

    public bool Lock
    {
        get	{ return bLock;	}
        set
        {
            bLock = value;

            

            if (bLock)
            {
                txt_LevelName.color = col_Lock;
                foreach (UISprite sprite in img_other)
                {
                    sprite.color = col_Lock;
                }

                if (score != null)
                    score.gameObject.SetActive(false);

                if (txt_JoinCout != null)
                    txt_JoinCout.gameObject.SetActive(false);
            }
            else
            {
                // Unlocking resets the tints to white rather than to their earlier colours.
                txt_LevelName.color = Color.white;
                foreach (UISprite sprite in img_other)
                {
                    sprite.color = Color.white;
                }

                if (score != null)
                    score.gameObject.SetActive(true);

                if (txt_JoinCout != null)
                    txt_JoinCout.gameObject.SetActive(true);
            }

            if (img_Lock != null)
                img_Lock.gameObject.SetActive(bLock);
        }
    }

    public bool LogicLock
    {
        get { return bLogicLock; }
        set {
            bLogicLock = value;
            // Independent of Lock: only this setting stops clicks from reaching OnClick.
            collider.enabled = !bLogicLock;
        }
    }

    void Update()
    {
        if (!Lock)
        {
            CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(nLevelID);
            
            if( levelInfo != null )
            {
                // Remaining joins over the limit: 5 allowed with 2 used shows "3/5".
                txt_JoinCout.text = (levelInfo.nJoinCount - CLevelQuest.GetLevelCount(levelInfo.nQuestIdx)) + "/" + levelInfo.nJoinCount;
            }
        }

    }

}
