// Stands in for NGUI's UIGrid with the project's element list: keeps id-keyed elements and lays them out in cells in list order.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public class ST_GridItem
    {
        public int nId;
        public GameObject objEle;
    }

    public delegate void OnReposition();

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Cells per row; 0 keeps every element on one row.
    public int maxPerLine;
    public bool repositionNow;
    public OnReposition onReposition;
    public List<ST_GridItem> m_listElement = new List<ST_GridItem>();

    public void AddEle(int nId, GameObject go)
    {
        ST_GridItem item = new ST_GridItem();
        item.nId = nId;
        item.objEle = go;
        m_listElement.Add(item);
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
    }

    // Callers rebuild after ClearUp and RemoveEle, so the elements still in the grid go with their entries.
    public void ClearUp()
    {
        foreach (ST_GridItem item in m_listElement)
        {
            DestroyEle(item);
        }
        m_listElement.Clear();
    }

    public void RemoveEle(ST_GridItem item)
    {
        if (m_listElement.Remove(item))
        {
            DestroyEle(item);
        }
    }

    void DestroyEle(ST_GridItem item)
    {
        // An element that its caller has already moved out of the grid (CUILayout parks it) is kept.
        if (item.objEle != null && item.objEle.transform.parent == transform)
        {
            item.objEle.transform.parent = null;
            Destroy(item.objEle);
        }
    }

    public ST_GridItem GetEle(int nId)
    {
        return m_listElement.Find(delegate(ST_GridItem item) { return item.nId == nId; });
    }

    public ST_GridItem GetEleByIdx(int nIdx)
    {
        return nIdx >= 0 && nIdx < m_listElement.Count ? m_listElement[nIdx] : null;
    }

    public int GetIdxByID(int nId)
    {
        return m_listElement.FindIndex(delegate(ST_GridItem item) { return item.nId == nId; });
    }

    public int GetEleCount()
    {
        return m_listElement.Count;
    }

    // Places the active elements in m_listElement order (or the active children when the list is empty), left to right, then downward.
    public void Reposition()
    {
        List<Transform> listCell = new List<Transform>();
        if (m_listElement.Count > 0)
        {
            foreach (ST_GridItem item in m_listElement)
            {
                if (item.objEle != null && item.objEle.activeSelf)
                {
                    listCell.Add(item.objEle.transform);
                }
            }
        }
        else
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    listCell.Add(child);
                }
            }
        }
        for (int i = 0; i < listCell.Count; i++)
        {
            int nX = maxPerLine > 0 ? i % maxPerLine : i;
            int nY = maxPerLine > 0 ? i / maxPerLine : 0;
            listCell[i].localPosition = new Vector3(cellWidth * nX, -cellHeight * nY, listCell[i].localPosition.z);
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }

    // Some windows (CUIServerList) fill the grid in their Start and never reposition it, so the first Update lays it out.
    protected void Start()
    {
        repositionNow = true;
    }

    protected void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }
}
