/*
 * Drives the activity screen from a dictionary of activity records keyed by ID. Start sends an
 * activity list request and wires the close button. Init builds one tab for each record that has
 * children, then shows a remembered or default activity. SwitchMode stores the chosen activity in
 * nowActivity and fills one of three layout panels with that activity's children. Each child's
 * picture loads asynchronously, and OnLoadPicComplete reads nowActivity again to decide which
 * panel receives the texture. Init must run before any switch, because SwitchMode and OnSwitch
 * look up children in dic.
 */
using System.Collections.Generic;
using UnityEngine;
public class CUIActivity : MonoBehaviour
{
    public UIButton close;
    public GameObject[] activities;
    public GameObject go_activ;
    public UIGrid grid_activ;
    public UIPanel activDetail;
    public GameObject activGo_One;
    public GameObject activGo_Two;
    public GameObject activGo_Four;
    public UILabel label_name;

    public enum ActivMode
    {
        ActivMode_Default = 0,
        ActivMode_One,
        ActivMode_Two,
        ActivMode_Three,
        ActivMode_Four
    }

    private CTBLInfo.CActivity nowActivity = null;


    /// <summary>
    /// Holds the dictionary passed to Init. SwitchMode indexes it directly with child IDs, so a
    /// child ID that is missing from it throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, CTBLInfo.CActivity> dic;
    // Use this for initialization
	void Start ()
    {
        InitData();
        // Uses += so any click handlers already on the close button keep running.
        UIEventListener.Get(close.gameObject).onClick += OnClose;
	}

    // Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Rebuilds the tab grid from activDic. Only records with nHasChild == 1 get a tab, and index
    /// counts only the tabs actually added, so grid slots stay contiguous when records are skipped.
    /// </summary>
    public void Init(Dictionary<int, CTBLInfo.CActivity> activDic)
    {
        this.dic = activDic;
        int index = 0;
        grid_activ.ClearUp();
        foreach (int key in activDic.Keys)
        {
            if(activDic[key].nHasChild == 1)
            {
                GameObject activObj = (GameObject)GameObject.Instantiate(go_activ);
                NGUITools.SetActiveSelf(activObj,true);
                UILabel label = activObj.GetComponentInChildren<UILabel>();
                label.text = activDic[key].strName;

                // Relies on the prefab's child sprite order: slot 1 takes the icon, and slots 3
                // and 4 are shown only while the activity is closed (nIsOpen == 0).
                UISprite[] sprites = activObj.GetComponentsInChildren<UISprite>();
                sprites[1].spriteName = activDic[key].strIcon;
                if (activDic[key].nIsOpen == 0)
                {
                    NGUITools.SetActiveSelf(sprites[3].gameObject, true);
                    NGUITools.SetActiveSelf(sprites[4].gameObject, true);
                }
                else
                {
                    NGUITools.SetActiveSelf(sprites[3].gameObject, false);
                    NGUITools.SetActiveSelf(sprites[4].gameObject, false);
                }

                // The tab stores the activity ID rather than its grid position, so OnSwitchMode
                // can look the record up directly.
                activObj.GetComponent<SelectItem>().Index = activDic[key].nID;
                UIEventListener.Get(activObj).onClick = OnSwitchMode;
                grid_activ.AddEle(index, activObj);
                ++index;
            }
            
        }

        grid_activ.Reposition();
        // Falls back to activity ID 7 when CurrActivShowID is -1. If the chosen ID is not in dic,
        // no panel is switched in.
        int showID = 7;
        if (CMNGlobalUpdate.BattleValueEx.CurrActivShowID != -1)
        {
            showID = CMNGlobalUpdate.BattleValueEx.CurrActivShowID;
        }
        CTBLInfo.CActivity activInfo = new CTBLInfo.CActivity();
        if (dic.TryGetValue(showID, out activInfo))
        {
            SwitchMode(activInfo);
        }  

    }

    /// <summary>
    /// Handles a click on a child button inside a panel. Nothing happens unless the button's ID is
    /// in dic. IDs 9 and 10 open their own dedicated screens, and any other ID opens the detail
    /// screen with the record passed through as callback data.
    /// </summary>
    private void OnSwitch(GameObject go)
    {
        int activID = go.GetComponent<SelectItem>().Index;

        CTBLInfo.CActivity activInfo = new CTBLInfo.CActivity();
        
        if (dic.TryGetValue(activID, out activInfo))
        {
            if(activID == 9)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_Buy);
            }
            else if (activID == 10)
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_TigerMachine);
            }
            else
            {
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_Detail, OnDelegateComplete, activInfo);
            }
            
        }
        
    }
    /// <summary>
    /// Callback for the detail screen. obj is the opened UI object and data is the record handed to
    /// EnforceOpenUI, which it forwards to CUIActivityDetail.Init.
    /// </summary>
    void OnDelegateComplete(Object obj, object data)
    {
        GameObject activObj = (GameObject)obj;
        CUIActivityDetail ad = activObj.GetComponent<CUIActivityDetail>();
        ad.Init((CTBLInfo.CActivity)data);
    }
    
    private void OnClose(GameObject go)
    {
        // Closes the media player before hiding the screen, so playback does not continue after
        // the activity UI is hidden.
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIActivitiy, false);
    }

    /// <summary>
    /// Only sends the list request. Init is not called from this class, so the dictionary reaches
    /// it from outside.
    /// </summary>
    void InitData()
    {
      CTMsg ctmsg = new CTMsg("MsgActivityListReq");


      CTMsgProc.Instance.SendTMsg(ctmsg);
    }

    /// <summary>
    /// Remembers the chosen ID in the shared CurrActivShowID, so the next Init reopens this tab.
    /// The record is fetched from CTBLInfo here, not from dic.
    /// </summary>
    void OnSwitchMode(GameObject go)
    {
        int index = go.GetComponent<SelectItem>().Index;
        CMNGlobalUpdate.BattleValueEx.CurrActivShowID = index;
        CTBLInfo.CActivity activInfo = CTBLInfo.Inst.GetActivityInfo(index);
        SwitchMode(activInfo);
    }

    /// <summary>
    /// Shows the panel that matches nShowMode and fills it with the children in listChildren. Modes
    /// Default and Three match no case, so only the title and nowActivity change. listPic must be
    /// at least as long as listChildren.
    /// </summary>
    void SwitchMode(CTBLInfo.CActivity activInfo)
    {
        label_name.text = activInfo.strName;
        nowActivity = activInfo;
        ActivMode activMode = (ActivMode)(activInfo.nShowMode);
        switch (activMode)
        {
            case ActivMode.ActivMode_One:
                NGUITools.SetActiveSelf(activGo_One, true);
                NGUITools.SetActiveSelf(activGo_Two, false);
                NGUITools.SetActiveSelf(activGo_Four, false);
                // Labels come in pairs for each child: for child i, labels[2i+1] gets the name and
                // labels[2i] gets the formatted open-days text. For example, child 1 uses
                // labels[3] and labels[2]. This depends on GetComponentsInChildren returning the
                // children in layout order.
                UILabel[] labels = activGo_One.GetComponentsInChildren<UILabel>();
                UIImageButton[] iBtns = activGo_One.GetComponentsInChildren<UIImageButton>();
                for (int i = 0; i < activInfo.listChildren.Count; ++i)
                {
                    labels[i * 2 + 1].text = CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strName;
                    labels[i * 2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivOpenDays), CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strOpenDays);
                    iBtns[i].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    iBtns[i].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    UIEventListener.Get(iBtns[i].gameObject).onClick = OnSwitch;

                    // A child whose nIsOpen is 0 keeps its button visible but disabled, so
                    // OnSwitch never fires for it.
                    if (dic[activInfo.listChildren[i]].nIsOpen == 0)
                    {
                        iBtns[i].isEnabled = false;
                    }
                    else
                    {
                        iBtns[i].isEnabled = true;
                    }


                    FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
                    // nAddi carries the child's position, so OnLoadPicComplete can pick the
                    // matching texture slot when the load finishes.
                    data.nAddi = i;
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(activInfo.listPic[i]), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadPicComplete, data);
                }
                break;
            case ActivMode.ActivMode_Two:
                NGUITools.SetActiveSelf(activGo_One, false);
                NGUITools.SetActiveSelf(activGo_Two, true);
                NGUITools.SetActiveSelf(activGo_Four, false);
                UILabel[] labelsTwo = activGo_Two.GetComponentsInChildren<UILabel>();
                UIImageButton[] iBtnsTwo = activGo_Two.GetComponentsInChildren<UIImageButton>();
                for (int i = 0; i < activInfo.listChildren.Count; ++i)
                {
                    labelsTwo[i * 2 + 1].text = CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strName;
                    labelsTwo[i * 2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivOpenDays), CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strOpenDays);
                    iBtnsTwo[i].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    iBtnsTwo[i].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    UIEventListener.Get(iBtnsTwo[i].gameObject).onClick = OnSwitch;

                    if (dic[activInfo.listChildren[i]].nIsOpen == 0)
                    {
                        iBtnsTwo[i].isEnabled = false;
                    }
                    else
                    {
                        iBtnsTwo[i].isEnabled = true;
                    }

                    FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
                    data.nAddi = i;
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(activInfo.listPic[i]), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadPicComplete, data);
                }
                break;
            case ActivMode.ActivMode_Four:
                NGUITools.SetActiveSelf(activGo_One, false);
                NGUITools.SetActiveSelf(activGo_Two, false);
                NGUITools.SetActiveSelf(activGo_Four, true);
                UILabel[] labelsFour = activGo_Four.GetComponentsInChildren<UILabel>();
                UIImageButton[] iBtnsFour = activGo_Four.GetComponentsInChildren<UIImageButton>();
                for (int i = 0; i < activInfo.listChildren.Count; ++i)
                {
                    int index = 0;
                    // Maps the list position to a layout slot: 0→2, 1→1, 2→3, 3→0. For example,
                    // child 0 writes labelsFour[5] (name), labelsFour[4] (open days) and
                    // iBtnsFour[2]. A fifth child would fall through with index 0.
                    switch (i)
                    {
                        case 0:
                            index = 2;
                            break;
                        case 1:
                            index = 1;
                            break;
                        case 2:
                            index = 3;
                            break;
                        case 3:
                            index = 0;
                            break;
                    }
                    labelsFour[index * 2 + 1].text = CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strName;
                    labelsFour[index * 2].text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivOpenDays), CTBLInfo.Inst.GetActivityInfo(activInfo.listChildren[i]).strOpenDays);
                    iBtnsFour[index].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    iBtnsFour[index].GetComponent<SelectItem>().Index = activInfo.listChildren[i];
                    UIEventListener.Get(iBtnsFour[index].gameObject).onClick = OnSwitch;

                    if (dic[activInfo.listChildren[i]].nIsOpen == 0)
                    {
                        iBtnsFour[index].isEnabled = false;
                    }
                    else
                    {
                        iBtnsFour[index].isEnabled = true;
                    }
                    FactoryManager.PictrueBaseData data = new FactoryManager.PictrueBaseData();
                    // Unlike the labels and buttons, the texture slot is taken from i as is,
                    // without the slot mapping above.
                    data.nAddi = i;
                    FactoryManager.Instance.LoadPictrue(CTBLInfo.Inst.GetPictureInfo(activInfo.listPic[i]), FactoryManager.FactoryType.Type_FactoryLocalRes, OnLoadPicComplete, data);
                }
                break;
        }
    }

    /// <summary>
    /// Runs when a picture load completes. The panel is chosen from nowActivity at completion time,
    /// not from the mode that started the load, and pic.nAddi selects the UITexture within that
    /// panel.
    /// </summary>
    void OnLoadPicComplete(Object obj, object data)
    {
        FactoryManager.PictrueBaseData pic = (FactoryManager.PictrueBaseData)data;
        ActivMode activMode = (ActivMode)(nowActivity.nShowMode);
        switch (activMode)
        {
            case ActivMode.ActivMode_One:
                UITexture[] textures = activGo_One.GetComponentsInChildren<UITexture>();
                textures[pic.nAddi].mainTexture = (Texture2D)obj;
                break;
            case ActivMode.ActivMode_Two:
                UITexture[] texturesTwo = activGo_Two.GetComponentsInChildren<UITexture>();
                texturesTwo[pic.nAddi].mainTexture = (Texture2D)obj;
                break;
            case ActivMode.ActivMode_Four:
                UITexture[] texturesFour = activGo_Four.GetComponentsInChildren<UITexture>();
                texturesFour[pic.nAddi].mainTexture = (Texture2D)obj;
                break;
        }
    }
}
