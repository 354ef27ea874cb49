/*
 * Builds a fixed-depth quadtree over a rectangle, splitting each node into four equal quarters
 * down to leaf level, with one data slot per node. The tree is complete after construction;
 * callers walk it through the four child properties and store values with SetData.
 */
using UnityEngine;

public class CQuadSpacePartition<T> where T : class
{
    private bool m_bIsLeaf = false; // is child node
    #region child node
    //左下
    CQuadSpacePartition<T> m_ld = null;
    //右下
    CQuadSpacePartition<T> m_rd = null;
    //左上
    CQuadSpacePartition<T> m_lu = null;
    //右上
    CQuadSpacePartition<T> m_ru = null;
    #endregion

    //根结点的数据 也就是说 应该是个Root
    T m_tData = null;
    Rect m_rc;

    /// <summary>
    /// nLayer counts the levels below this node: layer 2 over a 100×100 rect at the origin gives
    /// four 50×50 children, each with four 25×25 leaves, 16 leaves in all. Only leaves record their
    /// rect, inner nodes keep the default Rect, and a negative layer leaves an empty non-leaf node.
    /// </summary>
    public CQuadSpacePartition(int nLayer, Rect rc)
    {
        if (nLayer < 0)
        {
            return;
        }
        if (nLayer == 0)
        {
            IsLeaf = true;
            m_rc = rc;
        }
        else
        {
            int nNextLayer = nLayer - 1;

            //已左下角为原点设坐标系 百分比去取Rect
            Rect rcLeftDown = new Rect(rc.x, rc.y, rc.width / 2, rc.height / 2);
            LeftDown = new CQuadSpacePartition<T>(nNextLayer, rcLeftDown);

            // The upper quarters start half a height above rc.y.
            Rect rcLeftUp = new Rect(rc.x, rc.y + rc.height / 2, rc.width / 2, rc.height / 2);
            LeftUp = new CQuadSpacePartition<T>(nNextLayer, rcLeftUp);

            Rect rcRightDown = new Rect(rc.x + rc.width / 2, rc.y, rc.width / 2, rc.height / 2);
            RightDown = new CQuadSpacePartition<T>(nNextLayer, rcRightDown);

            Rect rcRightUp = new Rect(rc.x + rc.width / 2, rc.y + rc.height / 2, rc.width / 2, rc.height / 2);
            RightUp = new CQuadSpacePartition<T>(nNextLayer, rcRightUp);
        }
    }

    public bool IsLeaf
    {
        get
        {
            return m_bIsLeaf;
        }
        set
        {
            m_bIsLeaf = value;
        }
    }
    #region leaf node set and get
    public CQuadSpacePartition<T> LeftDown
    {
        get
        {
            return m_ld;
        }
        set
        {
            m_ld = value;
        }
    }

    public CQuadSpacePartition<T> RightDown
    {
        get
        {
            return m_rd;
        }
        set
        {
            m_rd = value;
        }
    }

    public CQuadSpacePartition<T> LeftUp
    {
        get
        {
            return m_lu;
        }
        set
        {
            m_lu = value;
        }
    }

    public CQuadSpacePartition<T> RightUp
    {
        get
        {
            return m_ru;
        }
        set
        {
            m_ru = value;
        }
    }
    #endregion

    public void SetData(T data)
    {
        m_tData = data;
    }

    public T GetData()
    {
        return m_tData;
    }

    public Rect GetRect()
    {
        return m_rc;
    }
}
