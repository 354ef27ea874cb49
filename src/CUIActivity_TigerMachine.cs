/*
 * Runs a three-reel slot machine panel. It builds one icon per table entry, shuffles each reel's
 * order, and sends a spin request paid either by attempt count or by rice. When Refresh receives
 * the three result item ids, Update animates the reels frame by frame and stops reel 1 first and
 * reel 3 last. ShowReward then opens the reward list, with counts based on how many ids match.
 * Start must run before Refresh, because the reel tables it fills are read there.
 */
using UnityEngine;
using System.Collections.Generic;
public class CUIActivity_TigerMachine : MonoBehaviour {
    /// <summary>
    /// Three sprites per reel: top, middle and bottom at indices 0, 1 and 2. Loop shifts images
    /// down through them.
    /// </summary>
    public UISprite[] item1;
    public UISprite[] item2;
    public UISprite[] item3;
    public UIImageButton imgbtn_submit;
    public UIImageButton imgbtn_submitRice;
    public UIButton close;
    /// <summary>
    /// Hidden copies of item1[0], one per table entry, holding each item's icon and id. The reels
    /// copy their images from here.
    /// </summary>
    UISprite[] itemList;
    private int[] reelItemIDs1;
    private int[] reelItemIDs2;
    private int[] reelItemIDs3;
    private int[] reelOrder1;
    private int[] reelOrder2;
    private int[] reelOrder3;
    public UILabel lb_leftCount;
    public UILabel lb_riceCost;
    public GameObject showItem;
    public UIGrid grid_showItem;
    public UIButton left;
    public UIButton right;
    public UIScrollView scroll;

    // Use this for initialization
    void Start()
    {
        // One reel item per table entry. Reel order lists hold item positions 0..count-1;
        // reelItemIDs1/2/3 map each reel position to an item id so the server's ids can be found on
        // each reel.
        scroll.changeScrollBar = ChangeScrollBar;
        int count = CTBLInfo.Inst.GetActivTigerCount();
        itemList = new UISprite[count];
        grid_showItem.ClearUp();
        // Uses the field nLoadIdx as the loop counter on purpose: OnLoadIconComplete writes into
        // itemList[nLoadIdx]. If the load finishes later, nLoadIdx is already count and the write
        // goes out of range.
        for (nLoadIdx = 0; nLoadIdx < count; nLoadIdx++)
        {
            itemList[nLoadIdx] = (UISprite)Instantiate(item1[0]);
            NGUITools.SetActiveSelf(itemList[nLoadIdx].gameObject, false);
            // Table entries use 1-based ids, so entry nLoadIdx + 1 goes into the 0-based itemList
            // slot nLoadIdx.
            CTBLInfo.CActivTiger tiger = CTBLInfo.Inst.getAcitvTiger(nLoadIdx + 1);
            itemList[nLoadIdx].GetComponent<SelectItem>().Index = tiger.nObjID;
            CTBLInfo.ST_BagObjInfo st = CTBLInfo.Inst.GetBagObjInfo(tiger.nObjID);
            Debug.Log(tiger.nObjID);
            FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(st.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadIconComplete);
            // A separate item slot per entry fills the scrollable preview grid. Reposition lays
            // them all out once the loop ends.
            GameObject eleLeft = (GameObject)Instantiate(showItem);
            NGUITools.SetActiveSelf(eleLeft, true);
            eleLeft.GetComponent<CUIBaseItemSlot>().SetBaseTBInfo(tiger.nObjID, 0);
            grid_showItem.AddEle(nLoadIdx, eleLeft);
        }
        grid_showItem.Reposition();
        reelOrder1 = new int[itemList.Length];
        for (int i = 0; i < itemList.Length; i++)
        {
            reelOrder1[i] = i;
        }
        // Reel 3 is shuffled from reel 2, which is shuffled from the identity order, so all three
        // remain permutations of 0..count-1.
        reelOrder2 = RandListIndex(reelOrder1);
        reelOrder3 = RandListIndex(reelOrder2);
        reelItemIDs1 = new int[itemList.Length];
        for (int index = 0; index < itemList.Length; index++)
        {
            reelItemIDs1[index] = itemList[reelOrder1[index]].GetComponent<SelectItem>().Index;
        }

        reelItemIDs2 = new int[itemList.Length];
        for (int index = 0; index < itemList.Length; index++)
        {
            reelItemIDs2[index] = itemList[reelOrder2[index]].GetComponent<SelectItem>().Index;
        }
        reelItemIDs3 = new int[itemList.Length];
        for (int index = 0; index < itemList.Length; index++)
        {
            reelItemIDs3[index] = itemList[reelOrder3[index]].GetComponent<SelectItem>().Index;
        }
        UIEventListener.Get(imgbtn_submit.gameObject).onClick = OnSubmit;
        UIEventListener.Get(close.gameObject).onClick = OnClose;
        UIEventListener.Get(imgbtn_submitRice.gameObject).onClick = OnSubmitRice;
        Init();
    }

    public void Init()
    {
        // nParam of the tiger-count VIP module is the attempt cap. A used count at or above it
        // shows 0 left and disables the count button.
        CTBLInfo.ST_VipConfig vip = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_TIGERCOUNT);
        int count = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_tiger);
        if (count < vip.nParam)
        {
            lb_leftCount.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivTigerCount), vip.nParam - count);
            imgbtn_submit.isEnabled = true;
        }
        else
        {
            lb_leftCount.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivTigerCount), 0);
            imgbtn_submit.isEnabled = false;
        }

        CTBLInfo.ST_VipConfig vipBaseCost = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_TIGERDEFAULTRICE);
        CTBLInfo.ST_VipConfig vipCostStep = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_TIGERRICEADT);
        int paidCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.activity_count_tiger_cash);
        // Rice cost grows linearly with paid spins. For example, base 10, step 5 and 2 paid spins
        // give 10 + 5 * 2 = 20.
        lb_riceCost.text = (vipBaseCost.nParam + vipCostStep.nParam * paidCount).ToString();
    }

    void ChangeScrollBar(float horizontalVal, float verticalVal)
    {
        // Nine or fewer preview items need no scrolling, so both arrows hide and the scroll bar
        // flag is cleared.
        if (grid_showItem.GetEleCount() <= 9)
        {
            NGUITools.SetActiveSelf(left.gameObject, false);
            NGUITools.SetActiveSelf(right.gameObject, false);
            scroll.ScrollBarVal = false;
        }
        else
        {
            // Each arrow shows only when away from its end, with a small margin. For example,
            // 0.995 hides the right arrow and 0.005 hides the left one.
            NGUITools.SetActiveSelf(left.gameObject, horizontalVal > 0.007f);
            NGUITools.SetActiveSelf(right.gameObject, horizontalVal < 0.992f);
        }
    }
    public void Refresh(int objID1, int objID2, int objID3)
    {
        Init();
        // Position of each result id on its own reel. searchList returns 0 when the id is absent.
        index1 = searchList(reelItemIDs1, objID1);
        index2 = searchList(reelItemIDs2, objID2);
        index3 = searchList(reelItemIDs3, objID3);
        bLoop1 = true;
        bLoop2 = true;
        bLoop3 = true;
        // Init runs first so the counts are current after a spin. nFrame is reset so the timing in
        // Update restarts from frame 1.
        bShowReward = true;
        nFrame = 0;
        itemID1 = objID1;
        itemID2 = objID2;
        itemID3 = objID3;
    }
    bool bLoop1 = false;
    bool bLoop2 = false;
    bool bLoop3 = false;
    bool bShowReward = false;
    int nFrame = 0;
    int nStep = 0;
    int nLoadIdx = 0;
    int index1 = 0;
    int index2 = 0;
    int index3 = 0;
    /// <summary>
    /// Result item ids, kept for ShowReward once all reels have stopped.
    /// </summary>
    int itemID1;
    int itemID2;
    int itemID3;
    void Update()
    {
        // nFrame counts frames and nStep is the reel step. Steps advance every 5 frames, then every
        // 3, then every 5 again; a reel moves only on frames where nStep changes.
        if (bLoop1 || bLoop2 || bLoop3)
        {
            nFrame++;
            int nPrevStep = nStep;
            // Timeline: frames 1-9 give steps 0-1, frames 10-29 give 3-9, and frames 30-39 give
            // 6-7. From frame 40 the step is nFrame / 5, starting at 8. The stop checks below use
            // this raw value before the wrap.
            if (nFrame < 10)
            {
                nStep = nFrame / 5;
            }
            else if(nFrame < 30)
            {
                nStep = nFrame / 3;
            }
            else if (nFrame < 40)
            {
                nStep = nFrame / 5;
            }
            else
            {
                nStep = nFrame / 5;
                // The reel stops once the step is two past its target. Because Loop shifts the top
                // image down two slots, the target then sits in the bottom sprite. Reel 1 stops on
                // the first match; reel 2 needs (nStep - 8) / length == 1 and reel 3 == 2, so they
                // turn one and two more rounds.
                if (nStep % itemList.Length == (index1 + 2) % itemList.Length)
                {
                    bLoop1 = false;
                }
                // Example with 6 items and every index 1, so the target remainder is 3. Reel 1
                // stops at step 9 (frame 45). Reel 2 needs a step from 14 to 19 and stops at 15.
                // Reel 3 needs 20 to 25 and stops at 21.
                if (nStep % itemList.Length == (index2 + 2) % itemList.Length && (nStep - 8) / itemList.Length == 1)
                {
                    bLoop2 = false;
                }

                if (nStep % itemList.Length == (index3 + 2) % itemList.Length && (nStep - 8) / itemList.Length == 2)
                {
                    bLoop3 = false;
                }
                // Once all reels have stopped, the outer check fails on the next frame, so
                // ShowReward runs only once per spin.
                if (!bLoop1 && !bLoop2 && !bLoop3 && bShowReward)
                {
                    ShowReward();
                }
            }
            // The wrap applies only to the value passed to Loop and compared with nPrevStep. nStep
            // is recomputed from nFrame on the next frame.
            if (nStep >= itemList.Length)
            {
                nStep = nStep % itemList.Length;
            }
            if (nPrevStep != nStep)
            {
                if (bLoop1)
                {
                    Loop(nStep, item1);
                }
                if (bLoop2)
                {
                    Loop(nStep, item2);
                }
                if (bLoop3)
                {
                    Loop(nStep, item3);
                }
            }
        }
    }

    private void ShowReward()
    {
        Dictionary<int, int> rewards = new Dictionary<int, int>();
        // Each branch adds distinct keys, so Add never meets a duplicate. For example, ids 7, 7, 3
        // give 4 of item 7 and 1 of item 3, and three equal ids give 9 of that item.
        if ((itemID1 == itemID2) && (itemID1 == itemID3))
        {
            rewards.Add(itemID1, 9);
        }
        else if (itemID1 == itemID2)
        {
            rewards.Add(itemID1, 4);
            rewards.Add(itemID3, 1);
        }
        else if (itemID1 == itemID3)
        {
            rewards.Add(itemID1, 4);
            rewards.Add(itemID2, 1);
        }
        else if (itemID2 == itemID3)
        {
            rewards.Add(itemID1, 1);
            rewards.Add(itemID2, 4);
        }
        else
        {
            rewards.Add(itemID1, 1);
            rewards.Add(itemID2, 1);
            rewards.Add(itemID3, 1);
        }

        // The reward list is opened first so that GetUI can return it. The null check skips
        // InitAll if it is still unavailable.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
        if (ui != null)
        {
            ui.GetObj().GetComponent<CUIReward>().InitAll(rewards);
        }
    }

    void Loop(int i, UISprite[] items)
    {
        // Saves the top and middle images before overwriting, then shifts them down one slot, so
        // the old bottom image is dropped.
        UIAtlas topAtlas = items[0].atlas;
        string topName = items[0].spriteName;
        UIAtlas midAtlas = items[1].atlas;
        string midName = items[1].spriteName;
        // A reference comparison picks which reel's order supplies the new top image at position
        // i.
        if (items == item1)
        {
            items[0].atlas = itemList[reelOrder1[i]].atlas;
            items[0].spriteName = itemList[reelOrder1[i]].spriteName;
        }
        else if (items == item2)
        {
            items[0].atlas = itemList[reelOrder2[i]].atlas;
            items[0].spriteName = itemList[reelOrder2[i]].spriteName;
        }
        else if (items == item3)
        {
            items[0].atlas = itemList[reelOrder3[i]].atlas;
            items[0].spriteName = itemList[reelOrder3[i]].spriteName;
        }

        items[1].atlas = topAtlas;
        items[1].spriteName = topName;
        items[2].atlas = midAtlas;
        items[2].spriteName = midName;
    }

    void OnSubmit(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivTigerUse);
        // Value 0 is sent by the count button and 1 by the rice button, whose cost Init shows.
        // Both send the same message type.
        msg.SetInt("Value", 0);
        CTMsgProc.Instance.SendTMsg(msg);
    }
    void OnSubmitRice(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ActivTigerUse);
        msg.SetInt("Value", 1);
        CTMsgProc.Instance.SendTMsg(msg);
    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_TigerMachine, false);
    }

    private void OnLoadIconComplete(UnityEngine.Object obj, object data)
    {
        FactoryManager.PictrueBaseData info = (FactoryManager.PictrueBaseData)data;
        // Applies the loaded atlas and the picture's name to the sprite at nLoadIdx.
        itemList[nLoadIdx].atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        itemList[nLoadIdx].spriteName = info.name;
    }


    UISprite[] RandList(UISprite[] list)
    {
        UISprite[] cpList = new UISprite[list.Length];
        cpList = (UISprite[])list.Clone();
        for (int i = 0; i < cpList.Length / 2; i++)
        {
            int n = Random.Range(0, cpList.Length - 1);
            UIAtlas tempAtlas = cpList[n].atlas;
            string tempName = cpList[n].spriteName;
            int tempIndex = cpList[n].GetComponent<SelectItem>().Index;
            UIAtlas temp2Atlas = cpList[cpList.Length - 1 - n].atlas;
            string temp2Name = cpList[cpList.Length - 1 - n].spriteName;
            int temp2Index = cpList[cpList.Length - 1 - n].GetComponent<SelectItem>().Index;
            cpList[n].atlas = temp2Atlas;
            cpList[n].spriteName = temp2Name;
            cpList[n].GetComponent<SelectItem>().Index = temp2Index;
            cpList[cpList.Length - 1 - n].atlas = tempAtlas;
            cpList[cpList.Length - 1 - n].spriteName = tempName;
            cpList[cpList.Length - 1 - n].GetComponent<SelectItem>().Index = tempIndex;
        }
        return cpList;
    }
    int searchList(int[] list, int value)
    {
        // Linear search that returns the first matching position.
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] == value)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Random swaps of mirrored positions nSwap and length - 1 - nSwap, repeated length times. The
    /// result is a permutation of the input, so every item still appears once per reel.
    /// </summary>
    int[] RandListIndex(int[] list)
    {
        int[] cpList = (int[])list.Clone();
        int nSwap = 0;
        int nHeld;
        for (int i = 0; i < cpList.Length; i++)
        {
            nSwap = Random.Range(0, cpList.Length - 1);
            nHeld = cpList[nSwap];
            cpList[nSwap] = cpList[cpList.Length - 1 - nSwap];
            cpList[cpList.Length - 1 - nSwap] = nHeld;
        }
        return cpList;
    }

}
