/*
 * Confirmation panel for sweeping a level once or several times. SweepLevel must be called first:
 * it stores the level, enables or disables the two buttons from star rating, stamina, remaining
 * attempts and VIP config, and computes how many runs the multi button will request. Clicking a
 * button rechecks the VIP config; if locked it plays the invalid sound and opens an unlock message
 * box, otherwise it asks the sweep manager to start with the stored level and count.
 */
using UnityEngine;

public class CUISweepTip : MonoBehaviour {
    public UIImageButton go_SingleSweep;
    public UIImageButton go_MultiSweep;
    public GameObject go_Close;
    public UILabel txt_multiSweep;

    /// <summary>
    /// Stays -1 until SweepLevel runs.
    /// </summary>
    private int currSweepLevel = -1;

    /// <summary>
    /// Run count for the multi button; 0 when that button is disabled.
    /// </summary>
    private int realCount = -1;

    // Use this for initialization
    void Start()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(go_Close);
        listener.onClick = Close;

        listener = UIEventListener.Get(go_SingleSweep.gameObject);
        listener.onClick = SingleSweep;

        listener = UIEventListener.Get(go_MultiSweep.gameObject);
        listener.onClick = MultiSweep;
    }

    private void SingleSweep(GameObject go)
    {
        CTBLInfo.ST_VipConfig config = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
        // The button is only turned on or off by SweepLevel, so this click handler repeats the VIP
        // check.
        if (config.nParam != 1)
        {
            CSGMediaPlayer.Invalid();
            string strTitle = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweep), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweep));
            string strBtn = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnLockSweep, strTitle, strBtn);
        }
        else
        {
            CSGMediaPlayer.Click();
            CSweepMgr.Instance.SweepStart(currSweepLevel, 1);
        }
    }

    private void MultiSweep(GameObject go)
    {
        CTBLInfo.ST_VipConfig config = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPMULTIOPEN);
        if (config.nParam != 1)
        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Invalid);
            string strTitle = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_UnlockSweepAll), GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.OpenSweepAll));
            string strBtn = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.UnlockSweepAll, strTitle, strBtn);
        }
        else
        {
            CSGMediaPlayer.Click();
            CSweepMgr.Instance.SweepStart(currSweepLevel, realCount);
        }
    }

    private void Close(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISweepTip, false, true);
        CSGMediaPlayer.Close();
    }

    public void SweepLevel(int level)
    {
        currSweepLevel = level;
        CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(currSweepLevel);
        int curStar = CLevelQuest.GetLevelStar(levelInfo.nQuestIdx);
        // Attempts left today: allowed joins minus joins already used.
        int levelCount = levelInfo.nJoinCount - CLevelQuest.GetLevelCount(levelInfo.nQuestIdx);

        go_SingleSweep.isEnabled = true;
        go_MultiSweep.isEnabled = true;

        // Both buttons need a 3-star clear, enough stamina for one run and at least one attempt
        // left.
        if (CLevelQuest.GetLevelStar(levelInfo.nQuestIdx) != 3 ||
            CPlayer.Instance.m_info.nStamina < levelInfo.nStamina ||
            levelCount <= 0)
        {
            go_SingleSweep.isEnabled = false;
            go_MultiSweep.isEnabled = false;
        }

        CTBLInfo.ST_VipConfig config = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
        if (config.nParam != 1)
        {
            go_SingleSweep.isEnabled = false;
        }
        config = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPMULTIOPEN);
        if (config.nParam != 1)
        {
            go_MultiSweep.isEnabled = false;
        }

        // A level that costs no stamina is not limited by stamina.
        int maxCount = levelInfo.nStamina > 0 ? CPlayer.Instance.m_info.nStamina / levelInfo.nStamina : int.MaxValue;
        // Smallest of stamina runs, attempts left and 20: 50 stamina at 6 per run gives 8, with 5
        // attempts left the count is 5.
        realCount = go_MultiSweep.isEnabled ? Mathf.Min(new int[] { maxCount, levelCount, 20 }) : 0;
        txt_multiSweep.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_SweepCount), realCount);
    }
   
}
