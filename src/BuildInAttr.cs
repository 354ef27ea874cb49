/*
 * Holds up to 93 extra attribute values loaded from a packed array of 32-bit words. Attribute ids
 * of 50 and above map to slot id minus 50, and ids below 50 are ignored on write and read as 0.
 */
using System;
using UnityEngine;

public class BuildInAttr
{
    public uint[] m_addiAttr = new uint[93];

    public BuildInAttr()
    {

    }

    /// <summary>
    /// The first word is the entry count, and the words after it fill slots 1 onward until the
    /// count is reached. For example, count 3 in 12 bytes reads slots 1 and 2 and returns true,
    /// since curpos ends at 12.
    /// </summary>
    public bool LoadData(byte[] data, int dataSize)
    {
        int curpos = 0;
        int tofill = 4;
        uint count = 0;

        for (int i=0; i<m_addiAttr.Length; ++i)
        {
            if (i == 0)
            {
                count = BitConverter.ToUInt32(data, curpos);
            }
            else
            {
                if (i >= count)
                {
                    break;
                }

                m_addiAttr[i] = BitConverter.ToUInt32(data, curpos);
            }

            curpos += tofill;
        }

        return (curpos == dataSize);
    }

    public void SetValue(EM_ATTR_DEFINE emAttr, uint val)
    {
        if ((int)emAttr < 50) return;
        int index = ((int)emAttr - 50);
        m_addiAttr[index] = val;
    }

    public uint GetValue(EM_ATTR_DEFINE emAttr)
    {
        if ((int)emAttr < 50) return 0;
        int index = ((int)emAttr - 50);
        return m_addiAttr[index];
    }
}
