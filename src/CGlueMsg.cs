/*
 * Gathers bytes into a fixed-size buffer over repeated Fill calls, each appending what fits at the
 * fill position; IsFull reports completion and GetBuff hands the buffer out.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 数据包
/// </summary>
public class CGlueMsg
{
    private byte[] m_buff;
    //数据填充位置
    private int m_nPoint;

    public CGlueMsg(int nSize)
    {
        m_buff = new byte[nSize];
        m_nPoint = 0;
    }

    ~CGlueMsg()
	{
		this.m_buff=null;
	}

    /// <summary>
    /// Returns the count copied. Example: data of 10 bytes, start 4, nSize 0 (take all), 3 bytes
    /// free here: 6 remain, clamped to 3, point advances by 3.
    /// </summary>
    public int Fill(byte[] data, int nStartIndex, int nSize)
    {
        if (nStartIndex >= data.Length)
            return 0;

        //将nSize限制在data的剩余空间内
        int nLeft = data.Length - nStartIndex;

        //将nSize限制在需求大小和data剩余大小较小值
        if (nSize > 0)
            nSize = Mathf.Min(nLeft, nSize);
        else
            nSize = nLeft;

        //将nSize限制在CGlueMsg剩余大小
        nSize = Mathf.Min(nSize, m_buff.Length - m_nPoint);

        //开始copy
        CComFunc.CopyByte(data, nStartIndex, nSize, m_buff, m_nPoint);
        //记录插入点
        m_nPoint += nSize;

        return nSize;   		
    }

    public bool IsFull()
    {
        return m_buff.Length == m_nPoint;
    }

    public byte[] GetBuff()
    {
        return m_buff;
    }
}
