/*
 * One row of a chapter reward list. SetReward fills the line number and reward slots from an award
 * pack. Setting status changes the button text and whether the button can be pressed. A click on
 * the button passes the row's data object to onMineClick, which the owner sets along with data;
 * Start wires the button.
 */
using UnityEngine;

public class CUIChapterReward : MonoBehaviour {

    public enum Status
    {
        Lack,      // 条件不足
        Receive,   // 可领取
        Fulfill,   // 已领取
    }

    public UILabel txtLine;
    public CUIBaseItemSlot[] rewardPkg;
    public UILabel txtBtnDes;
    public UIImageButton btn_Reward;

    public object data;
    public delegate void OnMineClick(object data);
    public OnMineClick onMineClick;

    private Status mStatus;

    public int Line                         
    {
        // Parses the label text back, so the read throws if the label does not hold a number.
        get { return int.Parse(txtLine.text); }
        set { txtLine.text = value.ToString(); }
    }

    public Status status
    {
        get { return mStatus; }
        set
        {
            // The button stays enabled for both Lack and Receive; only Fulfill disables it.
            switch(value){
                case Status.Lack:
                    btn_Reward.isEnabled = true;
                    txtBtnDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Lack);
                    break;
                case Status.Receive:
                    btn_Reward.isEnabled = true;
                    txtBtnDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuestSucc);
                    break;
                case Status.Fulfill:
                    btn_Reward.isEnabled = false;
                    txtBtnDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HaveReceived);
                    break;
            }
            mStatus = value;
        }
    }


    void Start()
    {
        // Assigning, rather than adding, replaces any click handler already on the button's
        // listener.
        UIEventListener.Get(btn_Reward.gameObject).onClick = OnReward;
    }

    void OnReward(GameObject go)
    {
        if (onMineClick != null)
        {
            onMineClick(data);
        }
    }

    public void SetReward(CTBLInfo.AwardPack pack)
    {
        if (pack == null)
        {
            // A null pack hides the whole row.
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            Line = pack.m_Line;
            for (int i = 0; i < rewardPkg.Length; i++)
            {
                // Slots past the pack's award count, or holding a null award, are hidden; for
                // example, 4 slots and 2 awards shows only slots 0 and 1.
                if (i >= pack.m_Awards.Count || pack.m_Awards[i] == null)
                {
                    rewardPkg[i].gameObject.SetActive(false);
                }
                else
                {
                    rewardPkg[i].gameObject.SetActive(true);
                    rewardPkg[i].SetBaseTBInfo(pack.m_Awards[i].BagID, pack.m_Awards[i].BagNum);
                }
            }
        }
    }
}
