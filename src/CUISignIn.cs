/*
 * Drives the monthly sign-in panel. Start asks the server for sign-in details and wires the
 * buttons. Init builds one CUISignInItem per day from CSignInMgr data, and UpdateInit applies a
 * confirmed sign-in by showing rewards and marking days. Init reads nMonth, nDate, nLastSign and
 * totalCount, so these public fields need their values before it runs. lastSelected holds the past
 * day picked for re-signing, and signInType records whether the last request was a normal sign-in
 * (1) or a re-sign (2).
 */
using UnityEngine;
using System.Collections.Generic;

public class CUISignIn : MonoBehaviour {
    public UIGrid grid_grids;
    public GameObject item;
    public UIButton close;
    public UIImageButton signIn;
    public UIImageButton resignIn;
    public UILabel month;
    public UILabel signInCount;
    public UILabel resignInCount;
    public UILabel note;

    /// <summary>
    /// Day number of the latest sign-in. Days up to it are marked re-signed, and at -1 none are.
    /// </summary>
    public int nLastSign = -1;
    /// <summary>
    /// Index in seleteItems of the highlighted past day, or -1 when none. OnResignIn sends
    /// lastSelected + 1 as the day.
    /// </summary>
    private int lastSelected = -1;

    public int nMonth;
    public int nDate;
    public int nSignCount;
    public int nResignCount;

    /// <summary>
    /// Index i holds day i+1. It stays null until Init runs, which Update checks.
    /// </summary>
    CUISignInItem[] seleteItems;

    private int signInType;

    public int totalCount;

    /// <summary>
    /// 初始化
    /// </summary>
    void Start () {
        InitData ();

        UIEventListener.Get (close.gameObject).onClick += OnClose;
        UIEventListener.Get (signIn.gameObject).onClick += OnSignIn;
        UIEventListener.Get (resignIn.gameObject).onClick += OnResignIn;
        UIEventListener.Get (note.gameObject).onClick += OnNote;

        // The content string holds literal backslash-n pairs, and these are turned into real line
        // breaks for the label.
        note.text = CStringContainer.Instance.GetStringContent (CStringContainer.EMCONTENT.EMCONTENT_UI_SignNote).Replace("\\n","\n");
    }

    /// <summary>
    /// 初始化签到界面显示
    /// </summary>
    public void Init() {
        grid_grids.ClearUp ();

        seleteItems = new CUISignInItem[totalCount];
        for (int i = 0; i < totalCount; i++) {
            // Each day is a copy of the item template. It is activated, registered with the grid
            // under its index, parented, and reset to unit scale.
            GameObject obj = (GameObject)Object.Instantiate (item);

            NGUITools.SetActiveSelf (obj,true);
            grid_grids.GetComponent<UIGrid>().AddEle(i,obj);

            obj.transform.parent = grid_grids.transform;
            obj.transform.localScale = Vector3.one;

            seleteItems[i] = obj.gameObject.GetComponent<CUISignInItem> ();
            seleteItems[i].Index = i;
            seleteItems[i].Date = i+1;
            seleteItems[i].OnSelect = OnSelectItem;
            CSignInMgr.CSignInData data = CSignInMgr.Instance.getSignInDetail(i);
            // Days up to today are past-due and take their state from the data: signed when
            // nSignState is 1, and re-signed when the day is at or before nLastSign. Signed is set
            // first because the Resigned setter only swaps in the re-sign mark for unsigned days.
            // With nDate 10 and nLastSign 7, unsigned days 1–7 show as re-signed and days 11
            // onward are shaded.
            if(i+1 <= nDate ){
                seleteItems[i].OverDue = true;
                seleteItems[i].Signed = data.nSignState == 1 ? true : false;
                seleteItems[i].Resigned = (i+1 <= nLastSign) ? true : false;
            }else
                seleteItems[i].OverDue = false;
            // Type is assigned before ItemID because the ItemID setter loads an icon only when the
            // stored type is 1 or 2. Any other type uses the data's item id, fills the item slot
            // and opens item info on click.
            seleteItems[i].Type = data.nType;
            if(seleteItems[i].Type == 1){
                seleteItems[i].ItemID = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_MoneyIcon);
            }else if(seleteItems[i].Type == 2){
                seleteItems[i].ItemID = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_RiceIcon);
            }else{
                seleteItems[i].ItemID = data.nItem;
                seleteItems[i].GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(data.nItem, 0);
                UIEventListener.Get(seleteItems[i].gameObject).onClick += OnShow;
            }
            seleteItems[i].Num = data.nNum;
            seleteItems[i].VipLev = data.nVipLevel;
            // Today's sign mark stays visible only once it is signed. This overrides the Signed
            // setter, which always activates it.
            if(i+1 == nDate){
                seleteItems[i].IsToday = true;
				NGUITools.SetActive (seleteItems [i].signable.gameObject, seleteItems [i].Signed);
            }
        }

        grid_grids.Reposition ();

        month.text = string.Format(CStringContainer.Instance.GetStringContent (CStringContainer.EMCONTENT.EMCONTENT_UI_SignInMonth),nMonth);
    }
    /// <summary>
    /// The parameter nDate hides the field of the same name. For a normal sign-in, type 3 rewards
    /// go in as a dictionary, and the count is doubled when the day has a VIP level the player
    /// reaches: Num 5, VipLev 3, player level 4 gives 10. Type 2 puts Num into the pack's gold
    /// field, and type 1 puts it into the money field.
    /// </summary>
    public void UpdateInit(int nDate){
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.ReceiveAwards);
        if (this.signInType == 1) {
            Dictionary<int,int> dic = new Dictionary<int,int>();
            if(seleteItems[nDate-1].VipLev != 0 && CPlayer.Instance.m_info.nVipLevel >= seleteItems[nDate-1].VipLev){
                dic.Add(seleteItems[nDate-1].ItemID,seleteItems[nDate-1].Num*2);
            }else{
                dic.Add(seleteItems[nDate-1].ItemID,seleteItems[nDate-1].Num);
            }
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList,null,null);

            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
            
            // If the reward window is still missing after the first forced open, it is opened and
            // looked up once more.
            if(ui == null)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList,null,null);
                ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
            }
            if(seleteItems[nDate-1].Type == 3){
                ui.GetObj().GetComponent<CUIReward>().InitItem(dic);
            }else if(seleteItems[nDate-1].Type == 2){
                CUIReward.ST_RewardPack reward = new CUIReward.ST_RewardPack();
                reward.nGold = seleteItems[nDate-1].Num;
                ui.GetObj ().GetComponent<CUIReward> ().InitItem (reward.dicItems);
                ui.GetObj ().GetComponent<CUIReward> ().SetMoneyGold (reward);
            }else if(seleteItems[nDate-1].Type == 1){
                CUIReward.ST_RewardPack reward = new CUIReward.ST_RewardPack();
                reward.nMoney = seleteItems[nDate-1].Num;
                ui.GetObj ().GetComponent<CUIReward> ().InitItem (reward.dicItems);
                ui.GetObj ().GetComponent<CUIReward> ().SetMoneyGold (reward);
            }
        }
        CSignInMgr.CSignInData data = CSignInMgr.Instance.getSignInDetail(nDate-1);
        // Every day before nLastSign becomes re-signed and day nLastSign becomes signed. With
        // nLastSign 5, indices 0–3 are re-signed and index 4 is signed. nLastSign must be at least
        // 1 here.
        for (int i = 0; i <= nLastSign - 2; i++) {
            seleteItems[i].Resigned = true;
        }

		seleteItems [nLastSign - 1].Signed = true;
    }

    private void OnSelectItem(int index){
        // Only past-due days become the remembered selection, and the previous highlight is
        // cleared. The clicked cell still gets Selected set, but its setter shows the highlight
        // only for past-due days.
        if (lastSelected != index && seleteItems[index].OverDue) {
            if (lastSelected >= 0){
                seleteItems[lastSelected].Selected = false;
            }
            lastSelected = index;
        }

        seleteItems[index].Selected = true;
    }

    void Update () {
        // Keeps the sign-in button enabled only while today's cell is unsigned. nDate must lie
        // between 1 and totalCount.
        if(seleteItems != null)
            signIn.isEnabled = !seleteItems[nDate-1].Signed;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitData() {
        CTMsg msg = new CTMsg ("MsgSignDetailReq");
        CTMsgProc.Instance.SendTMsg (msg);
    }
    /// <summary>
    /// 签到方法
    /// </summary>
    /// <param name="go">Go.</param>
	private void OnSignIn(GameObject go) {
        
        CSGMediaPlayer.Click();

        CTMsg msg = new CTMsg ("MsgSignInReq");
        msg.SetInt ("nDate", this.nDate);
        msg.SetInt ("nType", 1);
        CTMsgProc.Instance.SendTMsg (msg);
        // Recorded so that UpdateInit shows the reward list for this request.
        this.signInType = 1;
    }

    /// <summary>
    /// 补签方法
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnResignIn(GameObject go) {
        // A past day can be re-signed only when it is day 1 or the day before it is signed. With
        // no selection (-1) the request is refused. The count drops locally when a request is
        // sent, and nothing is sent at zero.
        if(lastSelected == 0 || (lastSelected > 0 && seleteItems[lastSelected - 1].Signed)){
            if(nResignCount > 0){

                CSGMediaPlayer.Click();

                CTMsg msg = new CTMsg ("MsgSignInReq");
                msg.SetInt ("nDate", this.lastSelected + 1);
                msg.SetInt ("nType", 2);
                CTMsgProc.Instance.SendTMsg (msg);
				nResignCount--;
				setCountText(2,nResignCount);
                this.signInType = 2;
            }
        }else {

            CSGMediaPlayer.Invalid();

            CUIScreenTextMgr.Instance.AddLog (CStringContainer.Instance.GetStringContent (
                CStringContainer.EMCONTENT.EMCONTENT_UI_SignNotFinish));
        }
    }
    /// <summary>
    /// 设置文本信息
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="count">Count.</param>
	private void setCountText(int type,int count){
        // Only type 1 writes a label. A count of zero or less is wrapped in NGUI colour tags so it
        // shows red-orange, and the text after it returns to white.
        if (type == 1) {
            if (count > 0)
                this.signInCount.text = string.Format (CStringContainer.Instance.GetStringContent (CStringContainer.EMCONTENT.EMCONTENT_UI_SignCounts),count);
            else
                this.signInCount.text = string.Format (CStringContainer.Instance.GetStringContent (CStringContainer.EMCONTENT.EMCONTENT_UI_SignCounts), "[ff3300]"+count+"[ffffff]");
		}
	}

    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnClose(GameObject go) {
        
        // With a null sender the close sound is skipped, but the panel is hidden either way.
        if(go != null)
            CSGMediaPlayer.Close();

        CUIManager.Instance.SetUIVisiable (CClientPreload_UI.UIIdentity.UIIdentity_UISignIn, false, true);
    }

    /// <summary>
    /// 打开说明页面
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnNote(GameObject go) {
        CUIManager.Instance.EnforceOpenUI (CClientPreload_UI.UIIdentity.UIIdentity_UINote, null, null);
        
        CUIBase ui = CUIManager.Instance.GetUI (CClientPreload_UI.UIIdentity.UIIdentity_UINote);
        if (ui != null) {
            string content = "签到说明"+"\n"+"暂无";
            ui.GetObj ().GetComponent<CUINote> ().Init (content);
        }
    }
    /// <summary>
    /// 显示物品浮动窗
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnShow(GameObject go) {

        CUIManager.Instance.EnforceOpenUI (CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo, null, null);
        
		CUIBase ui = CUIManager.Instance.GetUI (CClientPreload_UI.UIIdentity.UIIdentity_UIItemInfo);
        if( ui != null )
		{
            // The clicked cell's own ItemID selects the item to describe.
            ui.GetObj ().GetComponent<CUIItemInfo> ().SetItemInfo (go.GetComponent<CUISignInItem> ().ItemID);
		}
    }

}
