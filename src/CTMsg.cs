/*
 * Holds one binary message as a byte buffer laid out by a CTMsgDef, optionally preceded by a
 * header laid out by the header definition from CTMsgDefMgr. Constructors resolve the definitions,
 * and Init sizes the buffer and stamps the header's id and size. BuildFrom works the other way for
 * received bytes: it reads the header id first, then builds the matching message. Fields are
 * addressed by dotted paths with optional indexes such as a[2].b. SplitParamString breaks a path
 * into one segment at a time, while SetValue and GetValue walk nested definitions and add up byte
 * offsets. Typed setters and getters convert values to and from those raw slices, and m_nUsedSize
 * tracks how far the buffer has been written.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class CTMsg
{
    // 消息名，ToString()即消息定义名
    public enum EMMsg
    {
        MsgValue,
        MsgArmyCharChg,
    }

    /// <summary>
    /// Header bytes come first when m_defHeader is set and body bytes follow, so every body offset
    /// is shifted by the header size.
    /// </summary>
    protected byte[] m_buff;
    protected CTMsgDef m_def;
    /// <summary>
    /// Null when the message was built without a header; SetValue and GetValue then start body
    /// offsets at 0.
    /// </summary>
    protected CTMsgDef m_defHeader;
    /// <summary>
    /// Highest written end position, kept within limits by SetUsedSize.
    /// </summary>
    protected int m_nUsedSize;//使用字节
    /// <summary>
    /// Defaults to including the header; pass false to lay the buffer out as the body alone, as
    /// GetSubMsg does.
    /// </summary>
    public CTMsg(CTMsgDef def, bool bHeader = true)
    {
        CTMsgDef defHeader = null;
        if (bHeader)
        {
            defHeader = CTMsgDefMgr.Instance.GetDefHeader();
        }
        Init(def, defHeader);
    }
    public CTMsg(string strName, bool bHeader)
    {
        CTMsgDef def = CTMsgDefMgr.Instance.GetDef(strName);
        CTMsgDef defHeader = null;
        if (bHeader)
        {
            defHeader = CTMsgDefMgr.Instance.GetDefHeader();
        }
        Init(def, defHeader);
    }
    /// <summary>
    /// The name and id overloads without a flag always include the header.
    /// </summary>
    public CTMsg(string strName)
    {
        Init(CTMsgDefMgr.Instance.GetDef(strName), CTMsgDefMgr.Instance.GetDefHeader());
    }
    public CTMsg(int id, bool bHeader)
    {
        CTMsgDef def = CTMsgDefMgr.Instance.GetDef(id);
        CTMsgDef defHeader = null;
        if (bHeader)
        {
            defHeader = CTMsgDefMgr.Instance.GetDefHeader();
        }
        Init(def, defHeader);
    }
    public CTMsg(int id)
    {
        Init(CTMsgDefMgr.Instance.GetDef(id), CTMsgDefMgr.Instance.GetDefHeader());
    }

    void Init(CTMsgDef def, CTMsgDef defHeader)
    {
        if (def == null)
        {
            Debug.LogWarning("CTMsg.Init(CTMsgDef def,CTMsgDef defHeader) failed! :" + (defHeader == null ? string.Empty : defHeader.strName));
            // With no definition, m_def and m_buff stay unset.
            return;
        }
        // Buffer length is body size plus header size, e.g. a 16-byte body with an 8-byte header
        // gives 24 bytes.
        int nHeaderDefSize = def.nSize;
        m_def = def;
        if (defHeader != null)
        {
            nHeaderDefSize += defHeader.nSize;
            m_defHeader = defHeader;
        }
        m_buff = new byte[nHeaderDefSize];
        if (defHeader != null)
        {
            // Stamps the header through the normal path lookup; size records the body size only.
            SetInt(CTMsgDefMgr.s_strMsgHeaderName + ".id", def.id);
            SetInt(CTMsgDefMgr.s_strMsgHeaderName + ".size", def.nSize);
        }
    }

    /// <summary>
    /// Two-step decode: a header-only message reads the id from the leading bytes, then the full
    /// message for that id is built and filled from the same data.
    /// </summary>
    public static CTMsg BuildFrom(byte[] pData)
    {
        CTCheck.CHECK(pData.Length >= CTMsgDefMgr.Instance.GetDefHeader().nSize);
        CTMsg headMsg = new CTMsg(CTMsgDefMgr.s_strMsgHeaderName, false);
        headMsg.Fill(pData, CTMsgDefMgr.Instance.GetDefHeader().nSize);
        // Plain id with no header prefix, because this message's main definition is the header
        // itself.
        int id = headMsg.GetInt("id");
        CTMsgDef def = CTMsgDefMgr.Instance.GetDef(id);
        if (def == null)
        {
            Debug.LogWarning("CTMsg.BuildFrom(byte[] pData) unknown msg id:" + id);
            // An unknown id yields null rather than a message.
            return null;
        }
        // Init stamps id and size here, but the following Fill copies from byte 0 and replaces
        // them with the received header bytes.
        CTMsg retMsg = new CTMsg(def);
        retMsg.Fill(pData, pData.Length);
        return retMsg;
    }

    //strParamName[x]
    static string SplitParamString(string strParam, out string strParamName, out int nIdx)
    {
        // Example: a[3].b.c gives name a and index 3 and returns b.c; a path with no dot returns
        // null, which ends the callers' loops.
        string str = strParam;
        string strNext = null;
        int nPos = strParam.IndexOf('.');
        if (nPos != -1)
        {
            strNext = str.Substring(nPos + 1);
            str = str.Substring(0, nPos);
        }
        strParamName = str;
        // Segments without brackets use index 0.
        nIdx = 0;

        int nIdxPos = str.IndexOf('[');
        if (nIdxPos != -1)
        {
            strParamName = str.Substring(0, nIdxPos);
            string szIdx = str.Substring(nIdxPos);
            // Splitting on both brackets leaves the number at position 1; int.Parse throws if it
            // is not an integer.
            string strIdx = szIdx.Split('[', ']')[1];
            nIdx = int.Parse(strIdx);
        }
        return strNext;
    }

    /// <summary>
    /// Copies from byte 0, so data must include the header bytes when this message has a header.
    /// </summary>
    public bool Fill(byte[] data, int nSize)
    {
        int size = data.Length;
        // An nSize of zero or less means copy all of data.
        if (nSize > 0)
        {
            size = Mathf.Min(data.Length, nSize);
        }
        CComFunc.CopyByte(data, 0, size, m_buff, 0);
        // Used size grows to nSize at most, capped by the buffer length; Fill(data) passes 0,
        // which leaves the used size unchanged apart from the header minimum.
        SetUsedSize(Math.Min(m_buff.Length, Math.Max(GetUsedSize(), nSize)));

        return true;
    }

    public bool Fill(byte[] data)
    {
        return Fill(data, 0);
    }

    /// <summary>
    /// Writes at absolute buffer offset nByteOff; nStartPos only affects the length when nSize is
    /// not positive.
    /// </summary>
    protected bool SetValue(byte[] value, int nStartPos, int nByteOff, int nSize)
    {
        int size = value.Length - nStartPos;
        if (nSize > 0)
        {
            // A value shorter than the field copies only its own bytes and leaves the rest of the
            // field as it was; a longer one is cut to nSize, e.g. a 10-byte string into an 8-byte
            // field writes 8 bytes.
            size = Mathf.Min(nSize, value.Length);
        }
        // Rejects writes that would run past the buffer, returning false with nothing written.
        if (m_buff.Length < nByteOff + size)
        {
            return false;
        }

        CComFunc.CopyByte(value, nStartPos, size, m_buff, nByteOff);
        // Used size advances by the field size nSize, not by the number of bytes actually copied.
        SetUsedSize(Math.Max(GetUsedSize(), nByteOff + nSize));
        return true;
    }

    /// <summary>
    /// Walks the path one segment at a time, adding each sub-message's offset plus index times
    /// element size. Example: with an 8-byte header, items at offset 8 with element size 12, and
    /// count at offset 4 in its sub-definition, items[2].count resolves to 8 + (8 + 2*12) + 4 = 44.
    /// </summary>
    bool SetValue(string strParam, byte[] value)
    {
        string str = strParam;
        int nByteOff = 0;

        int nStartPos = (m_defHeader == null ? 0 : m_defHeader.nSize);
        CTMsgDef curDef = m_def;
        
        int i = 0;
        do
        {
            string strParamName;
            int nIdx = 0;
            str = SplitParamString(str, out strParamName, out nIdx);
            
            if (i == 0)
            {
                // Only the first segment may name the header; offsets then restart at 0 because
                // the header sits at the start of the buffer.
                if (CTMsgDefMgr.s_strMsgHeaderName == strParamName)
                {
                    curDef = m_defHeader; //内置header特判【暂时】
                    nStartPos = 0;
                    nByteOff = 0;
                    // continue jumps to the while test and skips ++i, so the next segment is also
                    // checked at i == 0.
                    continue;
                }
            }

            CTMsgParamInfo info = curDef.GetParamInfo(strParamName);
            // A segment not found in curDef is skipped and the next segment is looked up in the
            // same definition; if it was the last segment, the loop ends and false is returned.
            if (null != info)
            {
                if (info.emType == EM_MsgParamType.EM_otherMsg)
                {    //设置的是msg(recursion)
                    // An intermediate sub-message descends into its definition; as the last
                    // segment, the whole sub-message slice is written.
                    if (str != null)
                    {
                        nByteOff += info.nByteOff + nIdx * info.nSize;
                        curDef = info.subDef;
                    }
                    else
                    {
                        return SetValue(value, 0, nStartPos + nByteOff + info.nByteOff + nIdx * info.nSize, info.nSize);
                    }

                }
                else
                {
                    // The index is limited only by the buffer-length check in the byte-level
                    // SetValue.
                    return SetValue(value, 0, nStartPos + nByteOff + info.nByteOff + nIdx * info.nSize, info.nSize);
                }
            }

            ++i;
        } while (null != str);
        return false;
    }

    public virtual bool SetInt(string strParam, int value)
    {
        // Four bytes in the machine's byte order.
        byte[] pData = System.BitConverter.GetBytes(value);
        return SetValue(strParam, pData);
    }

    public virtual bool SetFloat(string strParam, float value)
    {
        byte[] pData = System.BitConverter.GetBytes(value);
        return SetValue(strParam, pData);
    }

    public virtual bool SetString(string strParam, string value)
    {
        // UTF-16 little-endian at 2 bytes per character, e.g. 3 characters become 6 bytes; no
        // terminator is added, so GetString depends on the field's leftover zero bytes to trim.
        byte[] pData = System.Text.Encoding.Unicode.GetBytes(value);
        return SetValue(strParam, pData);
    }

    //if value is header , set by code outside
    public virtual bool SetBuff(string strParam, byte[] value)
    {
        return SetValue(strParam, value);
    }

    /// <summary>
    /// Same path walk as SetValue but returns a slice of the field's size; when infos is given,
    /// each resolved segment's info is appended in order.
    /// </summary>
    byte[] GetValue(string strParam, List<CTMsgParamInfo> infos)
    {
        string str = strParam;
        int nByteOff = 0;

        int nStartPos = (m_defHeader == null ? 0 : m_defHeader.nSize);
        CTMsgDef curDef = m_def;
        int i = 0;
        do
        {
            string strParamName;
            int nIdx = 0;
            str = SplitParamString(str, out strParamName, out nIdx);

            if (i == 0)
            {
                if (CTMsgDefMgr.s_strMsgHeaderName == strParamName)
                {
                    curDef = m_defHeader; //内置header特判【暂时】
                    nStartPos = 0;
                    nByteOff = 0;
                    continue;
                }
            }

            CTMsgParamInfo info = curDef.GetParamInfo(strParamName);
            if (null != info)
            {
                if (infos != null)
                {
                    infos.Add(info);
                }
                if (info.emType == EM_MsgParamType.EM_otherMsg)
                {    //设置的是msg(recursion)
                    if (str != null)
                    {
                        nByteOff += info.nByteOff + nIdx * info.nSize;
                        curDef = info.subDef;
                    }
                    else
                    {
                        return CComFunc.SubByte(m_buff, nStartPos + nByteOff + info.nByteOff+nIdx*info.nSize, info.nSize);
                    }
                }
                else
                {
                    return CComFunc.SubByte(m_buff, nStartPos+nByteOff+info.nByteOff + nIdx * info.nSize, info.nSize);
                }

            }

            ++i;
        } while (null != str);
        // Null when no segment yields a slice, for example when the final segment is not found.
        return null;
    }

    byte[] GetValue(string strParam)
    {
        return GetValue(strParam, null);
    }

    public int GetInt(string strParam)
    {
        // An unresolved path returns 0, the same as a stored 0.
        byte[] data = GetValue(strParam);
        if (data != null)
        {
            return System.BitConverter.ToInt32(data, 0);
        }
        return 0;
    }

    public float GetFloat(string strParam)
    {
        byte[] data = GetValue(strParam);
        if (data != null)
        {
            return System.BitConverter.ToSingle(data, 0);
        }

        return 0.0f; ;
    }

    public string GetString(string strParam)
    {
        byte[] data = GetValue(strParam);
        if (data != null)
        {
            string strRet = System.Text.Encoding.Unicode.GetString(data);
            // Trim removes NULs at both ends, and the IndexOf cut drops anything after an embedded
            // NUL, e.g. ab\0cd\0\0 gives ab.
            strRet = strRet.Trim('\0');	//截尾
            int nPos = strRet.IndexOf('\0');
            if (-1 != nPos)
                strRet = strRet.Substring(0, nPos);
            return strRet;
        }
        return null;
    }

    public CTMsg GetSubMsg(string strParam)
    {
        List<CTMsgParamInfo> vInfos = new List<CTMsgParamInfo>();
        byte[] value = GetValue(strParam, vInfos);
        if (value != null)
        {
            // The last entry belongs to the segment whose slice was returned, so its subDef
            // describes that slice.
            CTMsgParamInfo info = vInfos[vInfos.Count - 1];
            // Header-less, because a sub-message slice carries no header bytes of its own.
            CTMsg retMsg = new CTMsg(info.subDef,false);
            retMsg.Fill(value);
            return retMsg;
        }
        return null;
    }

    public byte[] GetBuff(string strParam)
    {
        return GetValue(strParam);
    }

    /// <summary>
    /// Reads element nIdx of a field by rebuilding the path name[nIdx], prefixed with the header
    /// name and a dot for header fields; returns null past the array size or for an unlisted type.
    /// </summary>
    object GetValueObj(CTMsgParamInfo info, int nIdx, bool bHeader)
    {
        if (nIdx >= info.nArrySize)
        {
            return null;
        }
        string profix = string.Empty;
        if (bHeader)
        {
            profix = CTMsgDefMgr.s_strMsgHeaderName + ".";
        }
        string param = profix + info.strName + "[" + nIdx + "]";
        switch (info.emType)
        {
            case EM_MsgParamType.EM_int:
                return GetInt(param);
            case EM_MsgParamType.EM_float:
                return GetFloat(param);
            case EM_MsgParamType.EM_string:
                return GetString(param);
            case EM_MsgParamType.EM_otherMsg:
                return GetSubMsg(param);
            case EM_MsgParamType.EM_buff:
                return GetBuff(param);
            default:
                break;
        }
        return null;
    }

    public int GetDefID()
    {
        return m_def.id;
    }
    public string GetName()
    {
        return m_def.strName;
    }

    public int GetUsedSize()
    {
        return m_nUsedSize;
    }
    public void SetUsedSize(int nSize)
    {
        // Without a header the value is capped at the buffer length; with a header it becomes the
        // larger of nSize and the header size, e.g. 0 with an 8-byte header gives 8.
        int nSizeLimit = Math.Min(nSize, m_buff.Length);
        if (m_defHeader != null)
        {
            nSizeLimit = Math.Max(nSize, m_defHeader.nSize);
        }
        m_nUsedSize = nSizeLimit;
    }
    //debug用
    public override string ToString()
    {
        // Lists each header and body parameter with its type, byte offset, size and array size,
        // followed by all element values; sub-messages print through their own ToString.
        StringBuilder ret = new StringBuilder();
        ret.Append("Msg [");
        ret.Append(m_def.strName).Append("/ID:").Append(m_def.id);
        ret.Append("/SZ:").Append(m_def.nSize).Append("/PC:").Append(m_def.m_vMPInfo.Count);
        ret.Append("]");
        int nTempCount = 1;
        if (m_defHeader != null)
        {
            ret.Append("\n").Append("{Header:---").Append("\n").Append("[");
            ret.Append(m_defHeader.strName).Append("/ID:").Append(m_defHeader.id);
            ret.Append("/SZ:").Append(m_defHeader.nSize).Append("/PC:").Append(m_defHeader.m_vMPInfo.Count);
            ret.Append("]");
            foreach (CTMsgParamInfo info in m_defHeader.m_vMPInfo)
            {
                ret.Append("\n");
                ret.Append("param ").Append(nTempCount++).Append(" [").Append(info.strName);
                ret.Append("/TP:").Append(info.emType.ToString()).Append("/BO:").Append(info.nByteOff);
                ret.Append("/SZ:").Append(info.nSize).Append("/AS:").Append(info.nArrySize);
                ret.Append("]:");
                ret.Append("{");
                for (int i = 0; i < info.nArrySize; ++i)
                {
                    if (i > 0)
                        ret.Append(",");
                    // Header elements are read with the header prefix so their paths resolve
                    // against the header definition.
                    object obj = GetValueObj(info, i, true);
                    ret.Append(obj.ToString());
                }
                ret.Append("}");
            }
            ret.Append("\n---Header}");
        }
        nTempCount = 1;
        foreach (CTMsgParamInfo info in m_def.m_vMPInfo)
        {
            ret.Append("\n");
            ret.Append("param ").Append(nTempCount++).Append(" [").Append(info.strName);
            ret.Append("/TP:").Append(info.emType.ToString()).Append("/BO:").Append(info.nByteOff);
            ret.Append("/SZ:").Append(info.nSize).Append("/AS:").Append(info.nArrySize);
            //out put param info
            ret.Append("]:");
            if (info.emType == EM_MsgParamType.EM_otherMsg)
            {
                ret.Append("\n{subMsg--\n");
            }
            else
            {
                ret.Append("{");
            }
            for (int i = 0; i < info.nArrySize; ++i)
            {
                if (i > 0)
                {
                    if (info.emType == EM_MsgParamType.EM_otherMsg)
                    {
                        ret.Append(",\n");
                    }
                    else
                    {
                        ret.Append(",");
                    }
                }
                object obj = GetValueObj(info, i, false);
                if (null != obj)
                {
                    if (info.emType == EM_MsgParamType.EM_buff)
                    {
                        // Buffers print as hyphen-separated hex, e.g. 0A-FF.
                        ret.Append(System.BitConverter.ToString((byte[])obj)); //special for buffer
                    }
                    else
                    {
                        ret.Append(obj.ToString());
                    }
                }
            }
            if (info.emType == EM_MsgParamType.EM_otherMsg)
            {
                ret.Append("\n--subMsg}");
            }
            else
            {
                ret.Append("}");
            }
        }

        return ret.ToString();
    }

    /// <summary>
    /// Returns the internal array itself, header included and at full length whatever the used
    /// size, so writes through it change this message.
    /// </summary>
    public byte[] GetBuff()
    {
        return m_buff;
    }
}
