/*
 * A message subclass that carries an integer id. LoadData checks that id against a serialized
 * record, then copies the record's parameters into the base message storage. A record is an int
 * id, a short parameter count, then for each parameter a one-byte id followed by its bytes. The
 * byte count and the destination offset come from the definition's info for that parameter.
 */
using System;
using UnityEngine;

public class CTData:CTMsg
{

	// 用于区分不同的数据类型
	// 主要配置表格使用
    private int m_id;
	
	public CTData(CTMsgDef pDef,int id):base(pDef, true)
	{
		Construct(id);
	}

    public CTData(string szName, int id) : base(szName)
	{
		Construct(id);
	}

    public CTData(int nTypeID, int id): base(nTypeID)
	{
		Construct(id);
	}

    public int GetID()
    {
        return m_id;
    }

	~CTData()
	{
	}

    private void Construct(int id)
    {
        m_id = id;
    }

    // 加载数据
    public virtual int LoadData(byte[] pData, int nSize)
    {
        CTCheck.CHECK(pData != null);
        CTCheck.CHECK(nSize > 0);

        int nOff = 0;

        int off = nOff;
        nOff += sizeof(int); CTCheck.CHECK(nOff < nSize);
        int id = BitConverter.ToInt32(pData, off);
        off = nOff;
        // A record written for another id fails the check.
        CTCheck.CHECK(id == GetID());

        nOff += sizeof(short); CTCheck.CHECK(nOff < nSize);
        int nParamNum = BitConverter.ToInt16(pData, off);
        off = nOff;
        // 读取参数
        int nBaseByteOff = m_defHeader == null ? 0 : m_defHeader.nSize;

        for (int i = 0; i < nParamNum; ++i)
        {
            ++nOff; CTCheck.CHECK(nOff < nSize);
            int nParamID = pData[off];
            off = nOff;

            CTMsgParamInfo pParamInfo = m_def.GetParamInfo(nParamID);
            CTCheck.CHECK(!(pParamInfo == null));

            // A parameter takes its element size times its array length in bytes; a 4-byte field
            // with 3 elements reads 12.
            int nDataSize = pParamInfo.nSize * pParamInfo.nArrySize;
            nOff += nDataSize; CTCheck.CHECK(nOff <= nSize);
            SetValue(pData, off, nBaseByteOff + pParamInfo.nByteOff, nDataSize);

            off = nOff;
        }
        // Returns the number of bytes consumed from the start of pData.
        return nOff;
    }
}
