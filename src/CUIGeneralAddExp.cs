/*
 * Experience-item dialog for one general. Init loads the general's name, level, experience and
 * icon, plus three experience items whose table IDs and experience values come from GlobalParam.
 * Each item click adds one pending use, and Refresh previews the result locally: it carries
 * experience over level thresholds, caps at the player's level or 99, and shows an effect on
 * level-up. Nothing is sent until close, when OnClickClose reports the pending counts per slot in
 * MsgAddHeroExp and asks the general info and step-up windows to run HideAnimation(true).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIGeneralAddExp : MonoBehaviour
{
    public UIButton m_UIButtonClose;
    public UISprite m_UISpriteGeneralIcon;
    public UILabel m_UILabelName;
    public UILabel m_UILabelLev;
    public UILabel m_UILabelExp;
    public UISlider m_UISliderExp;
    public UILabel m_UILabelStars;

    public List<UILabel> m_listItemName;
    public List<UILabel> m_listInfo;

    public List<UIImageButton> m_listButton;
    public List<UISprite> m_listItemIcon;

    public List<UILabel> m_listItemNum;
	public GameObject m_objEffect;

    /// <summary>
    /// Previewed level and experience. They start from the general's real values in Init and are
    /// advanced by Refresh.
    /// </summary>
    int m_nLev = 0;
    int m_nExp = 0;

   
    /// <summary>
    /// Stays -1 until Init sets the general being fed.
    /// </summary>
    int m_nCharID = -1;

    /// <summary>
    /// Per-slot arrays indexed 0 to 2, in the same order as the three buttons: pending use counts,
    /// item table IDs and experience per use.
    /// </summary>
    int[] m_arryNum = new int[3];
    int[] m_arryTBID = new int[3];
    int[] m_arryExp = new int[3];

    /// <summary>
    /// Carries the target sprite through the asynchronous picture load to SetIcon.
    /// </summary>
    private class CIconData : FactoryManager.PictrueBaseData
    {
        public UISprite uisprite;
    }
     
    private void Awake()
    {
        UIEventListener listener = null;
        listener = UIEventListener.Get(m_UIButtonClose.gameObject);
        listener.onClick += OnClickClose;
        listener = UIEventListener.Get(m_listButton[0].gameObject);
        listener.onClick += OnClickItem01;
        listener = UIEventListener.Get(m_listButton[1].gameObject);
        listener.onClick += OnClickItem02;
        listener = UIEventListener.Get(m_listButton[2].gameObject);
        listener.onClick += OnClickItem03;
    }

    void OnClickClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralAddExp, false, true);
        //发送包 增加武将经验
        int count = 0;
        CTMsg tmsg = new CTMsg("MsgAddHeroExp");
        tmsg.SetInt("CharID", m_nCharID);
        // Only slots with pending uses are written, packed in order. The ID sent is the slot index
        // 0 to 2, not the item table ID. With counts 2, 0, 1 the message holds (0, 2) and (2, 1)
        // with Count 2.
        for (int i = 0; i < m_arryNum.Length; ++i)
        {
            if (m_arryNum[i] != 0)
            {
                tmsg.SetInt("stExpPill[" + count + "].ID", i);
                tmsg.SetInt("stExpPill[" + count + "].Value", m_arryNum[i]);
                ++count;
            }
        }
        // Closing with no pending uses sends nothing, but the windows below are still told to hide
        // their animation.
        if (count > 0)
        {
            tmsg.SetInt("Count", count);
            CTMsgProc.Instance.SendTMsg(tmsg);
        }

        CUIBase uiBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (uiBase != null && uiBase.GetVisiable())
        {
            CUIGeneralInfo ui = uiBase.GetObj().GetComponent<CUIGeneralInfo>();
            ui.HideAnimation(true);
        }

        uiBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
        if (uiBase != null && uiBase.GetVisiable())
        {
            CUIRoleModel_StepUp ui = uiBase.GetObj().GetComponent<CUIRoleModel_StepUp>();
            ui.HideAnimation(true);
        }
    }

    void OnClickItem01(GameObject go)
    {
        // Blocks further uses once the preview has reached the player's level.
        if (m_nLev >= CPlayer.Instance.m_info.nLev)
        {
            CUIScreenTextMgr.Instance.AddLog("武将等级不能超过玩家等级");
            return;
        }
        m_arryNum[0]++;
        Refresh(0);
    }

    void OnClickItem02(GameObject go)
    {
        if (m_nLev >= CPlayer.Instance.m_info.nLev)
        {
            CUIScreenTextMgr.Instance.AddLog("武将等级不能超过玩家等级");
            return;
        }
        m_arryNum[1]++;
        Refresh(1);
    }

    void OnClickItem03(GameObject go)
    {
        if (m_nLev >= CPlayer.Instance.m_info.nLev)
        {
            CUIScreenTextMgr.Instance.AddLog("武将等级不能超过玩家等级");
            return;
        }
        m_arryNum[2]++;
        Refresh(2);
    }

    public void Init(int nCharID)
    {
        m_nCharID = nCharID;
        // Counts are reset so a reopened dialog starts with no pending uses.
        for (int i = 0; i < m_arryNum.Length; ++i)
        {
            m_arryNum[i] = 0;
        }
        CCharactorBaseData charData = CCharactorMgr.Instance.GetChar(nCharID);
        CTCheck.CHECK(charData != null);

        CTBLInfo.ST_General general = CTBLInfo.Inst.GetGeneralInfo(charData.nTBLID);
        m_UILabelName.text = general.strName;
        m_UILabelLev.text = "Lv " + charData.nLev;

        // Level thresholds come from template 2, indexed by level.
        CTBLInfo.ST_TmpLevExp tmpLevExp = CTBLInfo.Inst.GetTmpLevExp(2);

        int levexp = tmpLevExp.nLevExp[charData.nLev];
        m_UILabelExp.text = charData.nExp + "/" + levexp;
        float exp = (float)charData.nExp / (float)levexp;
        m_UISliderExp.value = exp;
        CIconData cData = new CIconData();
        cData.uisprite = m_UISpriteGeneralIcon;
        FactoryManager.Instance.LoadPictrue(
            CTBLInfo.Inst.GetPictureInfo(general.nIconMID), FactoryManager.FactoryType.Type_FactoryLocalRes,
            SetIcon, cData);

        CTBLInfo.ST_Soldier soldierInfo = CTBLInfo.Inst.GetSoliderInfoByID(charData.nCurSoldier);
        m_UILabelStars.text = soldierInfo.nStepLev.ToString();

        m_arryTBID[0] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHARITEMID);
        m_arryTBID[1] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHARITEMID);
        m_arryTBID[2] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHARITEMID);
        m_arryExp[0] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_SMALLCHAREXP);
        m_arryExp[1] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_MIDDLECHAREXP);
        m_arryExp[2] = GlobalParam.Instance.GetInt(GlobalParam.EMDATA.EMDATA_BIGCHAREXP);
        SetItemInfo(0);
        SetItemInfo(1);
        SetItemInfo(2);

        // Set after the slots are filled. Refresh builds on these values.
        m_nLev = charData.nLev;
        m_nExp = charData.nExp;
    }

    void Refresh(int nIndx)
    {
        int levOld = m_nLev;
        CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(m_arryTBID[nIndx]);
        CBag bag = CPlayer.Instance.GetBagByType(objInfo.m_nBagObjType);
        int itemNum = bag.GetItemCountByTBID(m_arryTBID[nIndx]);

        // Remaining stock is the bag count minus pending uses. At zero the label turns red and the
        // button is disabled, so pending uses cannot exceed the stock.
        itemNum -= m_arryNum[nIndx];

        if (itemNum <= 0)
        {
            itemNum = 0;
            m_listItemNum[nIndx].text = "[ff0000]" + itemNum;
            m_listButton[nIndx].isEnabled = false;
        }
        else
        {
            m_listItemNum[nIndx].text = "[ffffff]" + itemNum;
            m_listButton[nIndx].isEnabled = true;
        }

        m_nExp += m_arryExp[nIndx];

        CTBLInfo.ST_TmpLevExp tmpLevExp = CTBLInfo.Inst.GetTmpLevExp(2);

        int levexp = tmpLevExp.nLevExp[m_nLev];

        // Overflow rolls into the following levels. At level 10 with 80 of 100, a 50-point item
        // gives 130, which drops to 30 at level 11; the loop then continues against level 11's
        // threshold.
        while (m_nExp >= levexp)
        {
            m_nExp -= levexp;
            ++m_nLev;
            levexp = tmpLevExp.nLevExp[m_nLev];
        }
        // The player-level cap is checked before the 99 cap. The preview is clamped to the
        // player's level with zero experience, and the click handlers then refuse further uses.
        if (m_nLev >= CPlayer.Instance.m_info.nLev)
        {
            m_nLev = CPlayer.Instance.m_info.nLev;
            m_nExp = 0;

            m_UILabelLev.text = m_nLev.ToString();
            m_UILabelExp.text = "0/" + levexp;
            m_UISliderExp.value = 0f;
        }
        else if (m_nLev >= 99)
        {
            // The 99 cap shows MAX with a full bar and disables this slot's button.
            m_nLev = 99;
            m_nExp = 0;
            m_listButton[nIndx].isEnabled = false;
            m_UILabelExp.text = "MAX";
            m_UISliderExp.value = 1f;
        }
        else
        {
            m_UILabelExp.text = m_nExp.ToString() + "/" + levexp;
            m_UILabelLev.text = m_nLev.ToString();
            float exp = (float)m_nExp / (float)levexp;
            m_UISliderExp.value = exp;
        }
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.LvUp);
		// Compared with the level before this click, so the effect appears once for each click
		// that raised the level. It is parented to the general icon at double scale.
		if(m_nLev>levOld)
		{
			GameObject objEffect = GameObject.Instantiate(m_objEffect) as GameObject;
			NGUITools.SetActive(objEffect,true);
			objEffect.transform.parent = m_UISpriteGeneralIcon.transform;
			objEffect.transform.localPosition = Vector3.zero;
			objEffect.transform.localScale = new Vector3(2f,2f,2f);
		}
    }


    void SetItemInfo(int nIndx)
    {
        CTBLInfo.ST_BagObjInfo objInfo = CTBLInfo.Inst.GetBagObjInfo(m_arryTBID[nIndx]);
        CBag bag = CPlayer.Instance.GetBagByType(objInfo.m_nBagObjType);
        int itemNum = bag.GetItemCountByTBID(m_arryTBID[nIndx]);

        if (itemNum <= 0)
        {
            itemNum = 0;
            m_listItemNum[nIndx].text = "[ff0000]" + itemNum;
            m_listButton[nIndx].isEnabled = false;
        }
        else
        {
            m_listItemNum[nIndx].text = "[ffffff]" + itemNum;
            m_listButton[nIndx].isEnabled = true;
        }
        m_listInfo[nIndx].text = "EXP+" + m_arryExp[nIndx];
        m_listItemName[nIndx].text = objInfo.m_strName;
        CIconData cData = new CIconData();
        cData.uisprite = m_listItemIcon[nIndx];
        FactoryManager.Instance.LoadPictrue(
            CTBLInfo.Inst.GetPictureInfo(objInfo.m_nIconID), FactoryManager.FactoryType.Type_FactoryLocalRes,
            SetIcon, cData);
    }

    /// <summary>
    /// The atlas comes from the loaded GameObject, and the sprite name from the picture data handed
    /// to LoadPictrue.
    /// </summary>
    public void SetIcon(UnityEngine.Object obj, System.Object data)
    {
        CIconData cData = data as CIconData;
        UISprite uiSprite = cData.uisprite;
        uiSprite.atlas = ((GameObject)obj).GetComponent<UIAtlas>();
        uiSprite.spriteName = cData.name;
    }
}
