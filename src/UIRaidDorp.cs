/*
 * Shows one raid drop and the player's roll state. DropItem fills the item slot and labels, stores
 * the raid and drop ids, and colours a status line by the player's roll rank. The roll button then
 * sends those ids in a MsgRollDropItem message. IsEnabled only enables or disables the button.
 */
using UnityEngine;

public class UIRaidDorp : MonoBehaviour {

    public CUIBaseItemSlot Item;
    public UIImageButton m_goRoll;
    public UILabel m_txtDes;
    public UILabel m_txtGroup;
    public UILabel m_txtMaxRoll;
    public UILabel m_txtMineRollRank;

    int RaidID;
    int DropID;

    /// <summary>
    /// Components are 0–255 and go through RGB2Color where they are used: green when obtained, red
    /// otherwise.
    /// </summary>
    Vector3 hasColor = new Vector3(52f, 214f, 0f);
    Vector3 notcolor = new Vector3(255f, 14f, 0f);
	// Use this for initialization
    void Start()
    {
        UIEventListener l = null;
        l = UIEventListener.Get(m_goRoll.gameObject);
        // Assigning with = replaces any click handlers already on the button.
        l.onClick = OnRoll;
    }

    void OnRoll(GameObject go)
    {
        CSGMediaPlayer.Click();
        CTMsg msg = new CTMsg("MsgRollDropItem");
        // Sends the ids DropItem stored most recently; before any DropItem call both are 0.
        msg.SetInt("RaidDesID", RaidID);
        msg.SetInt("ItemID", DropID);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    public void DropItem(int raidID, int dropID, CGuildDropItem.DropItem item)
    {
        Item.SetBaseTBInfo(item.m_nItemID, item.m_nItemNum);
        m_txtGroup.text = item.m_nGroup.ToString();
        m_txtMaxRoll.text = item.MaxRoll.ToString();
        m_txtMineRollRank.text = item.m_nRollRank.ToString();

        RaidID = raidID;
        DropID = dropID;
        
        // A negative rank means no roll and is shown as 0. A rank above m_nGroup means not
        // obtained; any other rank means obtained. For example, with group 3, rank 3 is obtained
        // and rank 4 is not.
        if (item.m_nRollRank < 0)
        {
            m_txtMineRollRank.text = "0";
            m_txtDes.color = UIHelpVars.RGB2Color((int)notcolor.x,(int)notcolor.y, (int)notcolor.z);
            m_txtDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoRoll);
        }
        else
        {
            if (item.m_nRollRank > item.m_nGroup)
            {
                m_txtDes.color = UIHelpVars.RGB2Color((int)notcolor.x, (int)notcolor.y, (int)notcolor.z);
                m_txtDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoGet);
            }
            else
            {
                m_txtDes.color = UIHelpVars.RGB2Color((int)hasColor.x, (int)hasColor.y, (int)hasColor.z);
                m_txtDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HasGet);
            }
        }
    }

    public bool IsEnabled 
    {
        set {
            m_goRoll.isEnabled = value;
        }
    }
}
