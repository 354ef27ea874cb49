/*
 * Runs the bag's sell panel. A slot click hands a CUIPackSlot to SetSellObj, the slider picks how
 * many of that stack to sell, and OnClickSell sends the sale message and resets the panel. Only
 * one slot is held at a time because SetSellObj clears the list before adding. Count and money go
 * through the nCurCount and nCurMoney properties so their labels stay in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIPackSell : MonoBehaviour 
{
    public UILabel          m_uiLabelMoney;
    public UILabel          m_uiLabelSellCount;
    public UIImageButton    m_uiButtonDoSell;
    public Transform        m_tranSelectBoard;
    public UISlider         m_uiSliderSellNum;

    /// <summary>
    /// Grid index of the slot picked for selling, or -1 when none is picked. CUIPackSlot sets and
    /// clears it.
    /// </summary>
    public static int               nSelectGridIdx = -1;

    protected CBag                  m_pCurBag       = null;
    protected int                   m_nCurMoney     = 0;
    protected int                   m_nCurCount     = 0;
    protected List<CUIPackSlot>     m_listSellObj   = new List<CUIPackSlot>();
    /// <summary>
    /// Setting the count also rewrites the count label, so assign the property rather than the
    /// field.
    /// </summary>
    protected int nCurCount
    {
        get
        {
            return m_nCurCount;
        }
        set
        {
            m_nCurCount = value;
            m_uiLabelSellCount.text = string.Empty + m_nCurCount;
        }
    }

    protected int nCurMoney
    {
        get
        {
            return m_nCurMoney;
        }
        set
        {
            m_nCurMoney = value;
            m_uiLabelMoney.text = string.Empty + m_nCurMoney;
        }
    }

	// Use this for initialization
	void Start () 
    {
        UIEventListener lis = null;
        lis = UIEventListener.Get(m_uiButtonDoSell.gameObject);
        lis.onClick = OnClickSell;


        // Slider moves recompute the count and money in OnSellNumChg.
        m_uiSliderSellNum.onChange.Add(new EventDelegate(OnSellNumChg));
	}

    /// <summary>
    /// 添加一个货物槽
    /// </summary>
    /// <param name="slotInfo"></param>
    public void SetSellObj(CUIPackSlot slotInfo)
    {
        CSGMediaPlayer.Click();
        // Clears the selected flag on the previous slot so that only the new one reads as
        // selected.
        for (int i = 0; i < m_listSellObj.Count; ++i)
        {
            m_listSellObj[i].bSelected = false;
        }
        m_listSellObj.Clear();
        m_listSellObj.Add(slotInfo);

        // Uses nSellNum, which the slot sets to its full stack before calling here.
        nCurMoney = CalBagObjMoney(slotInfo.m_Slotinfo.nID, slotInfo.m_Slotinfo.nSellNum);

        IBagObj pBagObj = CBagObjMgr.Instance.GetBagObj(slotInfo.m_Slotinfo.nID);
        nCurCount = pBagObj.nNum;
        NGUITools.SetActive(m_uiSliderSellNum.gameObject, true);
        // One more step than the stack size gives positions for 0 through the whole stack. For
        // example, 4 items make 5 steps at 0, 0.25, 0.5, 0.75 and 1, and a value of 1 selects all
        // of them.
        m_uiSliderSellNum.numberOfSteps = nCurCount + 1;
        m_uiSliderSellNum.value = 1;

        NGUITools.SetActive(m_tranSelectBoard.gameObject, true);
        // Only x follows the slot, while y and z keep the board's own position.
        m_tranSelectBoard.position = new Vector3(slotInfo.transform.position.x, m_tranSelectBoard.position.y, m_tranSelectBoard.position.z);

        m_uiButtonDoSell.isEnabled = true;
    }

    public void RemoveSellObj(CUIPackSlot slotInfo)
    {
        CSGMediaPlayer.Invalid();

        m_listSellObj.Remove(slotInfo);
        NGUITools.SetActive(m_uiSliderSellNum.gameObject, false);
        // Subtracts the slot's current sale value, based on its nSellNum at this moment.
        nCurMoney -= CalBagObjMoney(slotInfo.m_Slotinfo.nID, slotInfo.m_Slotinfo.nSellNum);
        nCurCount = 0;
        m_uiLabelMoney.text = string.Empty + m_nCurMoney;

        NGUITools.SetActive(m_tranSelectBoard.gameObject, false);
        if (m_nCurCount <= 0)
        {
            m_uiButtonDoSell.isEnabled = false;
        }
    }

    public void InitSellInfo(CBag target)
    {
        // Writes the backing fields directly and sets both labels to "0" itself, so no property
        // setter runs.
        m_pCurBag = target;
        m_nCurMoney = 0;
        m_nCurCount = 0;
        m_listSellObj.Clear();

        m_uiLabelMoney.text = "0";
        m_uiLabelSellCount.text = "0";

        m_uiButtonDoSell.isEnabled = false;

        NGUITools.SetActive(m_tranSelectBoard.gameObject, false);
        NGUITools.SetActive(m_uiSliderSellNum.gameObject, false);
    }

    /// <summary>
    /// Returns the sale value of nNum units of bag object nID. Equipment adds 80% (truncated) of
    /// the strengthening costs for levels 0 to nEquipLev-1 to the table sell price, per unit. For
    /// example, level 2 with costs 100 and 150 gives 250, times 0.8 is 200, and with sell money 50
    /// and nNum 3 the result is (200+50)*3 = 750. Other objects return sell money times nNum. A
    /// zero nNum returns 0.
    /// </summary>
    public static int CalBagObjMoney(int nID, int nNum)
    {
        int nMoney = 0;
        IBagObj objInfo     = CBagObjMgr.Instance.GetBagObj(nID);
        CTBLInfo.ST_BagObjInfo pTBLInfo      = CTBLInfo.Inst.GetBagObjInfo(objInfo.nTBID);
        if (pTBLInfo.m_nBagObjType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag)
        {
            CEquip equip = (CEquip)objInfo;
            int equipEmMoney = 0;
            int nStrengthLev = equip.nEquipLev;
            for (int index = 0; index < nStrengthLev; index++)
            {
                equipEmMoney += equip.GetStrengthCostByLev(index);
            }
            equipEmMoney = (int)(equipEmMoney * 0.8f);
            nMoney += (equipEmMoney + pTBLInfo.m_nSellMoney) * nNum;
        }
        else
        {
            nMoney = pTBLInfo.m_nSellMoney * nNum;
        }
        return nMoney;
    }

    public void OnClickSell(GameObject go)
    {
        CSGMediaPlayer.Click();
        if (m_listSellObj.Count > 0)
        {
            // nCount carries the list size, which is at most one because SetSellObj keeps a single
            // entry. Only index 0 is written.
            int nSellNum = m_listSellObj.Count;
            CTMsg msg = new CTMsg("MsgSellBagItem");
            msg.SetInt("nBagType", m_pCurBag.nType);
            string str = string.Format("nPos[{0}]", 0);
            msg.SetInt(str, m_listSellObj[0].m_Slotinfo.nIdx);
            str = string.Format("nNum[{0}]", 0);
            msg.SetInt(str, m_listSellObj[0].m_Slotinfo.nSellNum);
            msg.SetInt("nCount", nSellNum);

            CTMsgProc.Instance.SendTMsg(msg);

            m_listSellObj[0].bSelected = false;

            InitSellInfo(m_pCurBag);
        }
    }

    void OnSellNumChg()
    {
        if (m_listSellObj.Count > 0)
        {
            IBagObj pBagObj = CBagObjMgr.Instance.GetBagObj(m_listSellObj[0].m_Slotinfo.nID);
            // The slider value times the stack size is truncated, so 4 items at value 0.5 give 2.
            // The result is written back to the slot's nSellNum, which OnClickSell then sends.
            nCurCount = (int)(m_uiSliderSellNum.value * pBagObj.nNum);
            m_listSellObj[0].m_Slotinfo.nSellNum = nCurCount;
            nCurMoney = CalBagObjMoney(m_listSellObj[0].m_Slotinfo.nID, m_listSellObj[0].m_Slotinfo.nSellNum);

            // Selling is allowed only when at least one unit is chosen.
            if (nCurCount > 0)
            {
                m_uiButtonDoSell.isEnabled = true;
            }
            else if (nCurCount <= 0)
            {
                m_uiButtonDoSell.isEnabled = false;
            }
        }
    }

}
