/*
 * Holds the item objects shown by one page slot. AddSlot reparents each object here, zeroes its x
 * and y, resets its scale and records it with the caller's key; items beyond nMaxSlots are
 * ignored. ClearSlot destroys every held object and empties the list. nIdx is the slot's role, and
 * nPageNum the page it shows, with 0 for none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageSlot : UIWidgetContainer
{
    public int nIdx;
    public int nPageNum;
    public int nMaxSlots;


    public List<ST_SlotInfo> m_listSlots = new List<ST_SlotInfo>();
    public class ST_SlotInfo
    {
        public object nIdx = (object)0;
        public GameObject objSlot;
    }

    public void AddSlot(object nIdx, GameObject objSlot)
    {
        if (m_listSlots.Count < nMaxSlots)
        {
            objSlot.transform.parent = this.transform;
            objSlot.transform.localPosition = new Vector3(0, 0, objSlot.transform.localPosition.z);
            objSlot.transform.localScale = Vector3.one;

            ST_SlotInfo stSlotInfo = new ST_SlotInfo();
            stSlotInfo.nIdx = nIdx;
            stSlotInfo.objSlot = objSlot;
            m_listSlots.Add(stSlotInfo);
        }
    }

    public void ClearSlot()
    {
        for (int i = m_listSlots.Count - 1; i >= 0; i--)
        {
            GameObject.Destroy(m_listSlots[i].objSlot);
            m_listSlots[i] = null as ST_SlotInfo;
        }
        m_listSlots.Clear();
    }
}
