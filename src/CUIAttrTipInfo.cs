/*
 * Fills and positions a one-line attribute tooltip. The label strings are fetched from
 * CStringContainer when the component is constructed, and Awake maps attribute type numbers to
 * them. Init sets the text for a type, then either moves the tooltip next to a given object or
 * places it at a fixed spot.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIAttrTipInfo : MonoBehaviour {

    /// <summary>
    /// EM_AttrType_Other equals 5, the same key as the Ord text, so Init with that value shows the
    /// Ord string.
    /// </summary>
    public enum EM_AttrType
    {
        EM_AttrType_Other = 5,
        EM_AttrType_Money,
        EM_AttrType_Rice,
        EM_AttrType_Soul,
        EM_AttrType_Exploit,
        EM_AttrType_Num
    }
    public UILabel m_UILabelInfo;
    public GameObject m_obj;
    public int m_nOffsetX = -100;
    public int m_nOffsetY = 30;

    string m_strHp = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_HpInfo);
    string m_strAtk = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AtkInfo);
    string m_strDef = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_DefInfo);
    string m_strStr = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_StrInfo);
    string m_strInt = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_IntInfo);
    string m_strOrd = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_OrdInfo);

    string m_strMoney = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AttrMoney);
    string m_strRice = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AttrRice);
    string m_strSoul = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AttrSoul);
    string m_strExploit = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AttrExploit);
    string m_strNum = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AttrNum);

    /// <summary>
    /// Keys 0 to 5 hold the stat texts and keys 6 to 10 come from EM_AttrType. Init indexes the
    /// dictionary directly, so any other type throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, string> m_mAttrInfo = new Dictionary<int, string>();

    void Awake()
    {
        m_mAttrInfo.Add(2, m_strHp);
        m_mAttrInfo.Add(0, m_strAtk);
        m_mAttrInfo.Add(1, m_strDef);
        m_mAttrInfo.Add(3, m_strStr);
        m_mAttrInfo.Add(4, m_strInt);
        m_mAttrInfo.Add(5, m_strOrd);
        m_mAttrInfo.Add((int)EM_AttrType.EM_AttrType_Money, m_strMoney);
        m_mAttrInfo.Add((int)EM_AttrType.EM_AttrType_Rice, m_strRice);
        m_mAttrInfo.Add((int)EM_AttrType.EM_AttrType_Soul, m_strSoul);
        m_mAttrInfo.Add((int)EM_AttrType.EM_AttrType_Exploit, m_strExploit);
        m_mAttrInfo.Add((int)EM_AttrType.EM_AttrType_Num, m_strNum);
    }

	public void Init(int nType, GameObject obj, bool bMove = false)
    {
        m_UILabelInfo.text = m_mAttrInfo[nType];

        if (bMove)
        {
            // Copies the world position first, then shifts in local space. With the default
            // offsets of -100 and 30, the tip sits 100 units left of obj and 30 units up.
            m_obj.transform.position = obj.transform.position;

            Vector3 vPos = m_obj.transform.localPosition;
            vPos = new Vector3(vPos.x += m_nOffsetX, vPos.y += m_nOffsetY, vPos.z);
            m_obj.transform.localPosition = vPos;
        }
        else
        {
            // Without bMove, the tip goes to a fixed local point 270 units above the parent's
            // origin.
            m_obj.transform.localPosition = new Vector3(0, 270.0f, 0.0f);
        }
    }
}
