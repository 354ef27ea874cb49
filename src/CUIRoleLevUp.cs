/*
 * Fills the level-up popup by comparing the player's old and new levels. Level and stamina always
 * show the old value followed by the new one. Each cap read from the level table shows its new
 * value only when it differs between the two levels. Calling Init with a new level of 1 or less
 * leaves every label as it was. Closing hides the popup through the UI manager.
 */
using UnityEngine;

public class CUIRoleLevUp : MonoBehaviour 
{
    public UILabel label_lev;
    public UILabel label_stamina;
    public UILabel label_generalLev;
    public UILabel label_generalNum;
    public UILabel label_skillLev;
    public UILabel label_soldierStep;
    /// <summary>
    /// Hidden by every Init call whose new level is above 1.
    /// </summary>
    public UILabel[] label_newSys;
    public UIImageButton imageButton_close;

	// Use this for initialization
	void Start ()
    {
        UIEventListener.Get(imageButton_close.gameObject).onClick += OnClose;
	}

    public void Init(int oldLev, int nowLev, int preStamina, int nowStamina)
    {
        // Each label is built from format strings: the base string takes the old value, and the
        // Addition string is appended with the new value. For example, a general count going from
        // 3 to 4 gives base(3) followed by Addition(4).
        if (nowLev > 1)
        {
            // Both rows are read below without a null check, so both levels must exist in the
            // level table.
            CTBLInfo.CRoleLevUp OldLev = CTBLInfo.Inst.GetRoleLevUpInfo(oldLev);
            CTBLInfo.CRoleLevUp NowLev = CTBLInfo.Inst.GetRoleLevUpInfo(nowLev);
            //第几级名将
            label_lev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUp), oldLev) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), nowLev);
            //体力值
            label_stamina.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpStamina), preStamina) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), nowStamina);
            //通率上限
            if (OldLev.nGeneralLev == NowLev.nGeneralLev)
                label_generalLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpGeneralLev), OldLev.nGeneralLev);
            else
                label_generalLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpGeneralLev), OldLev.nGeneralLev) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), NowLev.nGeneralLev);
            //武将数量
            if (OldLev.nGeneralNum == NowLev.nGeneralNum)
                label_generalNum.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpGeneralNum), OldLev.nGeneralNum);
            else
                label_generalNum.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpGeneralNum), OldLev.nGeneralNum) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), NowLev.nGeneralNum);
            //武将技能等级上限
            if (OldLev.nSkillLev == NowLev.nSkillLev)
                label_skillLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpSkillLev), OldLev.nSkillLev);
            else
                label_skillLev.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpSkillLev), OldLev.nSkillLev) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), NowLev.nSkillLev);
            //兵等级上限
            if (OldLev.nSoldierStep == NowLev.nSoldierStep)
                label_soldierStep.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpSoldierStep), OldLev.nSoldierStep);
            else
                label_soldierStep.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpSoldierStep), OldLev.nSoldierStep) + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RoleLevUpAddition), NowLev.nSoldierStep);

            // Every new-system label is hidden; nothing in Init turns any of them back on.
            for (int i = 0; i < label_newSys.Length;i++ )
                NGUITools.SetActiveSelf(label_newSys[i].gameObject, false);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRoleLevUp, false, true);
    }
}
