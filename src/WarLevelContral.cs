/*
 * Level button in a level list, built on SelectItem, whose properties drive its visuals. Select
 * and Boss toggle marker sprites. Lock swaps the background sprite and position, hides the number
 * and score, and disables clicks. Active shows img_Active only while inactive and blocks clicks
 * while active. Serial writes Index, the value SelectItem passes to OnSelect.
 */
using UnityEngine;

public class WarLevelContral : SelectItem
{
    public UILabel txt_Name;
    public UILabel txt_Serial;
    public UILabel txt_Count;
    /// <summary>
    /// new hides the inherited Component.collider; it must be assigned, because Lock and Active
    /// both set its enabled flag.
    /// </summary>
    public new Collider collider;
    public UILabel txt_Number;
    public UISprite img_Active;
    public UISprite img_Select;
    public UISprite img_Boss;
    public UIResultScore score;
    public UISprite img_stageBg;
    bool bSelect;
    bool bBoss;
    bool bLock;
    bool bActive;
    public string str_Score = string.Empty;
    public string str_Lock = string.Empty;
    public Vector3 pos_Score = Vector3.zero;
    public Vector3 pos_Lock = Vector3.zero;
    void Start()
    {

    }

    void Update()
    {

    }

    public bool Select
    {
        get { return bSelect; }
        set
        {
            // Only Select skips unchanged values; the other setters reapply their visuals every
            // time.
            if (bSelect != value)
            {
                bSelect = value;
                NGUITools.SetActiveSelf(img_Select.gameObject, bSelect);
            }
        }
    }

    public bool Boss
    {
        get { return bBoss; }
        set
        {
            bBoss = value;
            NGUITools.SetActiveSelf(img_Boss.gameObject, bBoss);
        }
    }

    public bool Lock
    {
        get { return bLock; }
        set
        {
            bLock = value;
            if (bLock)
            {
                img_stageBg.spriteName = str_Lock;
                img_stageBg.MakePixelPerfect();
                img_stageBg.transform.localPosition = pos_Lock;
            }
            else
            {
                img_stageBg.spriteName = str_Score;
                img_stageBg.MakePixelPerfect();
                img_stageBg.transform.localPosition = pos_Score;
            }


            NGUITools.SetActiveSelf(txt_Number.gameObject, !bLock);
            NGUITools.SetActiveChildren(score.gameObject, !bLock);
            // Lock and Active both write collider.enabled, so whichever is set last decides
            // whether the level can be clicked.
            collider.enabled = !bLock;
        }
    }

    public bool Active
    {
        get { return bActive; }
        set
        {
            bActive = value;
            // Inverted: img_Active is visible while bActive is false.
            NGUITools.SetActiveSelf(img_Active.gameObject, !bActive);
            collider.enabled = !bActive;
        }
    }

    public string Name
    {
        get { return txt_Name.text; }
        set { txt_Name.text = value; }
    }

    public int Serial
    {
        get { return Index; }
        set
        {
            Index = value;
            txt_Serial.text = Index.ToString();
        }
    }

    public int Score
    {
        get { return score.Score; }
        set { score.Score = value; }
    }

    /// <summary>
    /// QuestID and LevelID are plain storage and change no visuals.
    /// </summary>
    public int QuestID
    {
        get;
        set;
    }

    public int LevelID
    {
        get;
        set;
    }
}
