/*
 * Drives a trials tower screen whose floors are shown four to a layer, and each layer has a scroll
 * position in posFloor. Start wires the four buttons and registers ChgFloor and ChgDareCount
 * against the player's trialsFloor and trialsReset attributes. UIManagerOpenRefresh pushes both
 * current values through those same two methods. ChgFloor works out which layer holds the current
 * floor, restyles that layer's four floors as done, current or locked, and shows a goto button
 * when the layer changes. OnGotolayer then tweens the panel to that layer.
 */
using UnityEngine;


public class CUITrials : MonoBehaviour
{
    public UIImageButton imgBtn_Synopsis;
    public UIImageButtonEX imgBtn_Reset;
    public UIButton imgBtn_Close;

    public UIButton Btn_GotoLayer;
    public UILabel txtDareCount;

    public Transform virtualPanel;

    /// <summary>
    /// Floor widgets in floor order: index n is floor n+1, which ChgFloor relies on when it indexes
    /// by floor number.
    /// </summary>
    public CUIFloor[] floors;

    /// <summary>
    /// Panel position for each layer of four floors; its length caps the layer that ChgFloor and
    /// UIManagerOpenRefresh will scroll to.
    /// </summary>
    public Vector3[] posFloor;

    /// <summary>
    /// Only the first open snaps the panel to the player's layer; later opens leave it where it
    /// was.
    /// </summary>
    bool isFirstOpen = true;

    /// <summary>
    /// Set on open and whenever layer 0 is reached; ChgFloor clears it after its relock pass.
    /// </summary>
    bool bRefresh = true;

    int currLayer = -1;
    int gotoLayer = -1;

    /// <summary>
    /// find all floors in children
    /// </summary>
    [ContextMenu("Find Floor")]
    void FindFloor()
    {
        // Runs from the Inspector context menu; passing true also collects inactive children, and
        // hierarchy order becomes the floor order.
        floors = virtualPanel.GetComponentsInChildren<CUIFloor>(true);
    }

    void Start()
    {
        UIEventListener listener = null;

        listener = UIEventListener.Get(imgBtn_Synopsis.gameObject);
        if (listener != null)
        {
            listener.onClick = Synopsis;
        }
        listener = UIEventListener.Get(imgBtn_Reset.gameObject);
        if (listener != null)
        {
            listener.onClick = ResetFloor;
        }
        listener = UIEventListener.Get(imgBtn_Close.gameObject);
        if (listener != null)
        {
            listener.onClick = Close;
        }

        listener = UIEventListener.Get(Btn_GotoLayer.gameObject);
        if (listener != null)
        {
            listener.onClick = OnGotolayer;
        }

        // Both handlers take the attribute's value as a double.
        CPlayer.Instance.AttachDlg(EM_ATTR_DEFINE.trialsFloor, ChgFloor);
        CPlayer.Instance.AttachDlg(EM_ATTR_DEFINE.trialsReset, ChgDareCount);
    }

    public void ChgDareCount(double fCurValue)
    {
        CTBLInfo.ST_VipConfig Vip = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_RESETTRIALS);
        // Remaining resets are the VIP level's allowance minus resets used, never below zero; an
        // allowance of 3 with 1 used leaves 2, and 0 left disables the reset button.
        int nRemain = Mathf.Max(0, Vip.nParam - (int)fCurValue);
        imgBtn_Reset.isEnabled = (nRemain == 0) ? false : true;
        txtDareCount.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_DareCount), nRemain);
    }

    public void ChgFloor(double fCurValue)
    {

        // The cast applies before the integer division, so floors 1 to 4 give layer 0, floor 5
        // gives layer 1 and floor 9 gives layer 2.
        gotoLayer = (int)(fCurValue - 1) / 4;
        if (gotoLayer == 0)
        {
            bRefresh = true;
            Btn_GotoLayer.gameObject.SetActive(false);
            // Layer 0 has no goto button; the panel is placed at the first position directly.
            virtualPanel.localPosition = posFloor[0];
        }
        else
            if (currLayer != gotoLayer && gotoLayer < posFloor.Length)
            {
                // A new layer only reveals the goto button; the panel stays put until the player
                // presses it.
                Btn_GotoLayer.gameObject.SetActive(true);
                currLayer = gotoLayer;
            }
            else
                if (gotoLayer >= posFloor.Length)
                {
                    // Beyond the last stored position both layers are held at the last one, so the
                    // loop below restyles that layer's floors.
                    gotoLayer = currLayer = posFloor.Length - 1;
                }
        for (int i = 0; i < 4; ++i)
        {
            int idx = gotoLayer * 4 + i;
            int nTrailFloor = idx + 1;
            // 数值表数据
            CTBLInfo.Trials trails = CTBLInfo.Inst.GetTrials(nTrailFloor);

            // 更新界面
            floors[idx].Floor = nTrailFloor;
            floors[idx].Soul = trails.Soul;

            // The current floor becomes Curr, later floors Lock and earlier ones Succ; the
            // animated change runs only when the status actually differs.
            if ((int)fCurValue == nTrailFloor)
            {
                if (floors[idx].mFloorStatus != CUIFloor.Status.Curr) { floors[idx].PlayAniChangeStatus(CUIFloor.Status.Curr); } //当前第几层
                else { floors[idx].ChangeStatus(CUIFloor.Status.Curr); }
            }
            else if ((int)fCurValue < nTrailFloor)
            {
                if (floors[idx].mFloorStatus != CUIFloor.Status.Lock) { floors[idx].PlayAniChangeStatus(CUIFloor.Status.Lock); }
                else { floors[idx].ChangeStatus(CUIFloor.Status.Lock); }
            }
            else{ //小于当前层
                if (floors[idx].mFloorStatus != CUIFloor.Status.Succ) { floors[idx].PlayAniChangeStatus(CUIFloor.Status.Succ); } //已经完成的关卡
                else { floors[idx].ChangeStatus(CUIFloor.Status.Succ); }
            }
        }

        if (fCurValue - 2 > 0)
        {
            // Index fCurValue-2 is the floor just below the current one, which may sit in the
            // previous layer; on floor 5 this marks floor 4 done.
            floors[(int)(fCurValue - 2)].ChangeStatus(CUIFloor.Status.Succ);
        }

        #region 如果跳转到下一层,后面层数全部锁定
        if(bRefresh)
        {
            // Starts at the first floor of the next layer, so only floors above the shown layer
            // are locked.
            for (int i = (gotoLayer + 1) * 4; i < floors.Length; i++)
            {
                floors[i].ChangeStatus(CUIFloor.Status.Lock);
            }
            bRefresh = false;
        }
        #endregion
    }

    private void UIManagerOpenRefresh()
    {
        ChgDareCount(CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.trialsReset));
        int nTrailFloor = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.trialsFloor);
        if (isFirstOpen)
        {
            Btn_GotoLayer.gameObject.SetActive(false);
            // Clamped so a floor beyond the stored positions still opens on the last layer.
            currLayer = (nTrailFloor - 1) / 4;
            currLayer = Mathf.Min(currLayer, posFloor.Length - 1);
            virtualPanel.localPosition = posFloor[currLayer];
            isFirstOpen = false;
        }
        // Forces the following ChgFloor to relock the floors above the shown layer.
        bRefresh = true;
        ChgFloor(nTrailFloor);
    }

    void Close(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMenuTrials, false, true);
    }

    void OnGotolayer(GameObject go)
    {
        // Moves over 0.4 seconds to the layer last computed by ChgFloor.
        CUITweenPos.Begin(virtualPanel.gameObject, posFloor[gotoLayer], 0.4f);
        Btn_GotoLayer.gameObject.SetActive(false);
    }

    void ResetFloor(GameObject go)
    {
        // The enabled state set by ChgDareCount picks the message: a reset prompt, or a notice
        // that no resets are left.
        if (imgBtn_Reset.isEnabled)
        {
            CSGMediaPlayer.Click();
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.FloorReset);
        }
        else
        {
            CSGMediaPlayer.Invalid();
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.FloorResetCount);
        }
    }

    void Synopsis(GameObject go)
    {
        CSGMediaPlayer.Click();
        // UI界面
        var mailTipDlg = CUIManager.Instance.EnforceOpenUI<CUIMailTip>(CClientPreload_UI.UIIdentity.UIIdentity_UIMailTip, null, null, false);
        // Shows a fixed entry from the string container in the tip dialog.
        mailTipDlg.SetText(CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)239));
    }
}
