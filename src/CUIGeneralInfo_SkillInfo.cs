/*
 * Lists a character's skills and gathers the level-ups the player makes before the list closes.
 * Init hands each skill id to a row, hides rows that have no skill, and starts an empty
 * skillLevUpDic. Each row writes the new level for its skill into that dictionary. On close, every
 * entry with a non-zero level is packed into one MsgSkillLevUp message, and the message is sent
 * only if at least one entry was packed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIGeneralInfo_SkillInfo : MonoBehaviour
{
    public List<GameObject> skillItemList;
    public UIButton close;

    private int m_charId;

    public Dictionary<int, int> skillLevUpDic;

	void Start ()
    {
        UIEventListener.Get(close.gameObject).onClick += OnClose;	
	}

    public void Init(List<int> skillIdList,int charID)
    {
        m_charId = charID;

        // A new dictionary for each Init, so level-ups for a previous character are never sent for
        // this one.
        skillLevUpDic = new Dictionary<int, int>();

        for(int i=0;i<skillItemList.Count;i++)
        {
            if(skillIdList.Count>i)
            {
                skillItemList[i].GetComponent<CUIGeneralInfo_SkillItem>().Init(skillIdList[i], charID);
            }
            else
            {
                NGUITools.SetActiveSelf(skillItemList[i], false);
            }
        }
    }

    void Update()
    {
        
    }

    void OnClose(GameObject go)
    {
        CSGMediaPlayer.Close();
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UISkillInfo, false);

        int length = 0;
        CTMsg msg = new CTMsg("MsgSkillLevUp");
        msg.SetInt("CharID", m_charId);

        // Entries are numbered stSkill[0], stSkill[1] and so on, with no gaps; entries with value
        // 0 are skipped and do not use up an index.
        foreach(int id in skillLevUpDic.Keys)
        {
            if(skillLevUpDic[id]!=0)
            {
                Debug.Log(id + "______" + skillLevUpDic[id]);
                msg.SetInt("stSkill[" + length + "].ID", id);
                msg.SetInt("stSkill[" + length + "].Value", skillLevUpDic[id]);
                length++;
            }
        }

        if(length>0)
        {
            msg.SetInt("Count", length);
            CTMsgProc.Instance.SendTMsg(msg);
        }

        CUIBase tmpUIBase = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (tmpUIBase != null)
        {
            CUIGeneralInfo tmpUIgeneralinfo = tmpUIBase.GetObj().GetComponent<CUIGeneralInfo>();
            tmpUIgeneralinfo.HideAnimation(true);
        }
    }
}
