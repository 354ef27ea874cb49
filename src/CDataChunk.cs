/*
 * Serializes primitive values into a byte array as nested chunks, each a header with an ID and a
 * payload length followed by the payload, and reads them back in the same order. Init picks the
 * mode: the size-only overload owns a growable buffer for writing, and the other wraps a caller's
 * array range for reading or writing. Writers pair StartWriteChunk and EndWriteChunk around Push
 * calls, and EndWriteChunk patches the length into the header once the payload is known. Readers
 * enter a chunk with StartReadChunk, consume values with the Pop methods, and leave with
 * EndReadChunk. A stack of open-chunk descriptors tracks nesting in both modes, and the current
 * ID, size and start position mirror its top.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;

/// <summary>
/// 数组分块协议
/// </summary>
public class CDataChunk
{
    ~CDataChunk()
    {
    }
    /// <summary>
    /// Mode of the instance: Null until an Init call, then Read or Write. Most methods require one
    /// specific mode.
    /// </summary>
    public enum emChunk
    { 
        Null = 0,
        Read,
        Write
    };
    /// <summary>
    /// 构造函数
    /// </summary>
    public CDataChunk()
    {
        m_nChunkID = 0;
        m_nChunkSize = 0;
        m_nChunkStartPos = 0;
        m_dwOffset = 0;
        m_pbyBuffer = null;
        m_emChunkState = emChunk.Null;
        m_bExternalMemory = false;
        m_CurIdx = 0;
        m_BuffSize = 0;
        m_nStartIdx = 0;

        // The header size comes from marshaling ChunkHdr, so the headers read and written follow
        // that struct's marshaled byte layout.
        m_HeadSize = Marshal.SizeOf(new ChunkHdr());
    }
    /// <summary>
    /// 初始化缓冲区
    /// </summary>
    /// <param name="nBufferSize">缓冲区大小</param>
    /// <returns></returns>
    public bool Init(int nBufferSize)
    {
        // Resets every cursor to zero and allocates a fresh owned buffer in Write mode. WriteBuff
        // may later replace this array with a larger one, so a reference taken from GetBuffer
        // before writing can go stale.
        m_stackChunkDesc.Clear();
        m_nChunkID = 0; 
        m_nChunkSize = 0; 
        m_dwOffset = 0;
        m_CurIdx = 0;
        m_emChunkState = emChunk.Write;
        m_pbyBuffer = new byte[nBufferSize];
        m_bExternalMemory = false;
        m_BuffSize = nBufferSize;
        m_nStartIdx = 0;
        m_nChunkStartPos = 0;
        return true;
    }
    /// <summary>
    /// 使用外部缓冲
    /// </summary>
    /// <param name="pbyBuffer">缓冲</param>
    /// <param name="nStartIdx">起始位置</param>
    /// <param name="nBufferSize">缓冲区大小</param>
    /// <param name="emState"></param>
    /// <returns></returns>
    public bool Init(byte[] pbyBuffer, int nStartIdx, int nBufferSize, emChunk emState = emChunk.Write)
    {
		// The range from nStartIdx for nBufferSize bytes must lie inside pbyBuffer. All later
		// bounds are measured against this range, not against the array's length.
		CTCheck.CHECK(nStartIdx + nBufferSize <= pbyBuffer.Length);
        m_stackChunkDesc.Clear();
        m_nChunkID = 0; 
        m_nChunkSize = 0; 
        // In Read mode the whole range is the current top-level extent, so m_nChunkSize is the
        // range length. In Write mode it counts the bytes written so far, starting at zero.
        if (emState == emChunk.Read)
            m_nChunkSize = nBufferSize;

        m_pbyBuffer = pbyBuffer;
        m_emChunkState = emState;
        m_bExternalMemory = true;
        m_BuffSize = nBufferSize;

        m_nStartIdx = nStartIdx;
        // Offset, read cursor and chunk start all begin at the range start. IsEndOfChunk and
        // IsOutOfChunk recognise this exact state (ID 0, offset at the start, empty stack) as top
        // level.
        m_dwOffset = m_nStartIdx;
        m_CurIdx = m_nStartIdx;
        m_nChunkStartPos = m_nStartIdx;
        return true;
    }
    private void Destroy()
    {
        m_pbyBuffer = null;
    }
    /// <summary>
    /// 返回当前块编号
    /// </summary>
    /// <returns></returns>
    public int GetID() {return m_nChunkID;}
    /// <summary>
    /// 返回当前的读取下标
    /// </summary>
    /// <returns></returns>
    public int GetCurIdx() {return m_CurIdx;}
    /// <summary>
    /// 返回当前块嵌套层次
    /// </summary>
    /// <returns></returns>
    public int GetDeep() {return m_stackChunkDesc.Count;}
    /// <summary>
    /// 返回当前块起始位置
    /// </summary>
    /// <returns></returns>
    public int GetStartPos() {return m_nChunkStartPos;}
    /// <summary>
    /// 返回缓冲区
    /// </summary>
    /// <returns></returns>
    public byte[] GetBuffer() {return m_pbyBuffer;}
    /// <summary>
    /// 返回当前块大小
    /// </summary>
    /// <returns></returns>
    public int GetSize()
    {
        // In Write mode the size is reported only when no chunk is open, because open chunks still
        // hold a zero length in their headers.
        if (m_emChunkState == emChunk.Write)
            CTCheck.CHECK(m_stackChunkDesc.Count == 0);
        return m_nChunkSize;
    }
    /// <summary>
    /// 开始写块
    /// </summary>
    /// <param name="nID"></param>
    /// <returns></returns>
    public bool StartWriteChunk(int nID)
    {
        CTCheck.CHECK(emChunk.Write == m_emChunkState);
        // 压栈
        ChunkDesc pDesc = new ChunkDesc();
        pDesc.header.nID = nID;
        pDesc.header.dwSize = 0;
        // Records where the header begins so EndWriteChunk can come back and patch it. The header
        // is then written as two ints, the ID and a placeholder length of zero.
        pDesc.nOffset = m_dwOffset;
        m_stackChunkDesc.Push(pDesc);

        // The new chunk becomes current for GetID and GetStartPos, which the element and attribute
        // writers compare to find out which of them is innermost.
        m_nChunkID = pDesc.header.nID;
        m_nChunkStartPos = pDesc.nOffset;
        PushInt(pDesc.header.nID);
        PushInt(pDesc.header.dwSize);

        return true;
    }
    /// <summary>
    /// 结束写块
    /// </summary>
    /// <param name="nID"></param>
    /// <returns></returns>
    public bool EndWriteChunk(int nID)
    {
        CTCheck.CHECK(m_emChunkState == emChunk.Write && m_stackChunkDesc.Count > 0);
        // 弹栈
        ChunkDesc pDesc = m_stackChunkDesc.Pop();
        // Chunks must be closed innermost first, so the ID passed in must match the one on top of
        // the stack.
        CTCheck.CHECK(pDesc.header.nID == nID);
        CTCheck.CHECK(m_nStartIdx + m_BuffSize >= pDesc.nOffset + m_HeadSize);
        // 写长度
        ChunkHdr header = new ChunkHdr();
        header.nID = nID;
        // The payload length is everything written after the header. Example: a chunk opened at
        // offset 20 whose payload is one int and one short ends at 20 + m_HeadSize + 6, which
        // gives dwSize 6.
        header.dwSize = m_dwOffset-(pDesc.nOffset + m_HeadSize);

        // 结构体转换为字节数组
        IntPtr HeaderPtr = Marshal.AllocHGlobal(m_HeadSize);
        Marshal.StructureToPtr(header, HeaderPtr, true);
        // 调用拷贝
        Marshal.Copy(HeaderPtr, m_pbyBuffer, pDesc.nOffset, m_HeadSize); 
        Marshal.FreeHGlobal(HeaderPtr);

        // The parent chunk becomes current again. With no parent left, the state returns to top
        // level: ID 0 at the range start.
        if (m_stackChunkDesc.Count == 0)
        {
            m_nChunkID = 0;
            m_nChunkStartPos = m_nStartIdx;
        }
        else
        {
            pDesc = m_stackChunkDesc.Peek();
            m_nChunkID = pDesc.header.nID;
            m_nChunkStartPos = pDesc.nOffset;
        }
        return true;
    }
    /// <summary>
    /// 紧缓冲内存
    /// </summary>
    /// <param name="pbyBuffer"></param>
    /// <returns></returns>
    protected int WriteBuff(byte[] pbyBuffer)
    {
        CTCheck.CHECK(emChunk.Write == m_emChunkState);
        // An external buffer never grows. A write that would pass the end of its range writes
        // nothing and returns 0, and every Push method passes that 0 back to its caller.
        if (m_bExternalMemory)	// 使用的是外部内存
        {
            if (m_dwOffset + pbyBuffer.Length > m_nStartIdx + m_BuffSize)
                return 0;
        }
        else
        {
            int nExpLen = m_pbyBuffer.Length;
            // Doubles until the write fits. For a 16-byte buffer, offset 14 and a 10-byte write,
            // it grows to 32. A zero-length owned buffer grows straight to the needed size.
            while (m_dwOffset + pbyBuffer.Length > nExpLen)
                nExpLen = nExpLen > 0 ? nExpLen * 2 : m_dwOffset + pbyBuffer.Length;
            // The owned array is replaced only when it actually grew. Its contents are copied
            // over, so offsets recorded on the chunk stack stay valid.
            if (nExpLen > m_pbyBuffer.Length)
            {
                byte[] temp = new byte[nExpLen];
                m_pbyBuffer.CopyTo(temp, 0);
                m_pbyBuffer = temp;

                m_BuffSize = m_pbyBuffer.Length;
                m_nStartIdx = 0;
            }
        }

        CComFunc.CopyByte(pbyBuffer, 0, pbyBuffer.Length, m_pbyBuffer, m_dwOffset);
        m_dwOffset += pbyBuffer.Length;
        // m_nChunkSize tracks the total written length, and the return value is the new end
        // offset.
        m_nChunkSize = m_dwOffset - m_nStartIdx;
        return m_dwOffset;
    }
    public int PushInt(int i)
    {
        // BitConverter uses the machine's byte order and the Pop methods decode with it too, so
        // values round-trip only between machines of the same endianness.
        byte[] bytes = System.BitConverter.GetBytes(i);
        return WriteBuff(bytes);
    }
    public int PushFloat(float f)
    {
        byte[] bytes = System.BitConverter.GetBytes(f);
        return WriteBuff(bytes);
    }
    public int PushShort(short s)
    {
        byte[] bytes = System.BitConverter.GetBytes(s);
        return WriteBuff(bytes);
    }
    public int PushByte(byte b)
    {
        byte[] bytes = new byte[1];
        bytes[0] = b;
        return WriteBuff(bytes);
    }
    public int PushString(string str)
    {
        // The string is stored as a 4-byte byte count followed by UTF-16 little-endian bytes, so
        // "ab" becomes a count of 4 and then 4 bytes. An empty string writes only the zero count.
        byte[] bytes = System.Text.Encoding.Unicode.GetBytes(str);
        int nRet = PushInt(bytes.Length);
        if (bytes.Length > 0)
        {
            return WriteBuff(bytes);
        }
        else {
            return nRet;
        }
    }
    public int PushInt64(Int64 nInt)
    {
        byte[] bytes = System.BitConverter.GetBytes(nInt);
        return WriteBuff(bytes);
    }
    public int PushBuffer(byte[] pbyBuffer)
    {
        // Uses the same length-prefixed layout as PushString, with the raw bytes as the payload.
        int nRet = PushInt(pbyBuffer.Length);
        if (pbyBuffer.Length > 0)
        {
            return WriteBuff(pbyBuffer);
        }
        else {
            return nRet;
        }
    }
    public bool StartReadChunk()
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(!IsEndOfMemory());	// 内存没有结束
        CTCheck.CHECK(!IsEndOfChunk());	// 块没有结束
        ChunkDesc pDesc = new ChunkDesc();
        pDesc.nOffset = m_CurIdx;
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize));	// 内存没有结束
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize));	// 块没有读完
        {
            // 字节数组转换为结构体
            IntPtr pHeader = Marshal.AllocHGlobal(m_HeadSize);
            Marshal.Copy(m_pbyBuffer, m_CurIdx, pHeader, m_HeadSize); 
            pDesc.header = (ChunkHdr)Marshal.PtrToStructure(pHeader, pDesc.header.GetType());
            Marshal.FreeHGlobal(pHeader);
        }
        // Both the header and the full chunk it announces must fit inside the memory range and
        // inside the enclosing chunk before the cursor moves.
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize + pDesc.header.dwSize));	// 内存溢出
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize + pDesc.header.dwSize));
        // The cursor lands on the first payload byte. The new chunk's ID, payload size and start
        // become current, so later reads are bounded by this chunk.
        m_CurIdx += m_HeadSize;
        m_stackChunkDesc.Push(pDesc);

        m_nChunkID = pDesc.header.nID;
        m_nChunkSize = pDesc.header.dwSize;
        m_dwOffset = pDesc.nOffset;
        m_nChunkStartPos = pDesc.nOffset;
        return true;
    }
    /// <summary>
    /// 结束读
    /// </summary>
    /// <returns></returns>
    public bool EndReadChunk()
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(m_stackChunkDesc.Count > 0);

        ChunkDesc pDesc = m_stackChunkDesc.Pop();
        CTCheck.CHECK(pDesc.header.nID == m_nChunkID);

        CTCheck.CHECK(m_nStartIdx + m_BuffSize >= pDesc.nOffset + m_HeadSize + pDesc.header.dwSize);
        // 当前读取位置等于块结束位置
        m_CurIdx = pDesc.nOffset + m_HeadSize + pDesc.header.dwSize;
        // 如果栈为空，则设置为最后
        if (m_stackChunkDesc.Count == 0)
        {
            m_nChunkID = 0;
            // Back at top level, the extent is the whole range again.
            m_nChunkSize = m_BuffSize;
            m_dwOffset = m_nStartIdx;
            m_nChunkStartPos = m_nStartIdx;
        }
        else
        {
            pDesc = m_stackChunkDesc.Peek();
            m_nChunkID = pDesc.header.nID;
            m_nChunkSize = pDesc.header.dwSize;
            m_dwOffset = pDesc.nOffset;
            m_nChunkStartPos = pDesc.nOffset;
            //pop后栈顶块的当前位置超过范围
            CTCheck.CHECK(!IsOutOfChunk(0));
        }
        return true;
    }
    /// <summary>
    /// 尝试解析当前的块
    /// </summary>
    /// <param name="nLen">块的长度</param>
    /// <param name="nID">块的ID</param>
    /// <returns></returns>
    public bool TryChunk(out int nLen, out int nID)
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(!IsEndOfMemory());	// 内存没有结束
        CTCheck.CHECK(!IsEndOfChunk());		// 块没有结束
        
        ChunkDesc pDesc = new ChunkDesc();
        pDesc.nOffset = m_CurIdx;
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize));	// 内存未溢出
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize));	// 块没有读完

        // 字节数组转换为结构体
        IntPtr pHeader = Marshal.AllocHGlobal(m_HeadSize);
        Marshal.Copy(m_pbyBuffer, m_CurIdx, pHeader, m_HeadSize); 
        pDesc.header = (ChunkHdr)Marshal.PtrToStructure(pHeader, pDesc.header.GetType());
        Marshal.FreeHGlobal(pHeader);
       
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize + pDesc.header.dwSize));	// 内存未溢出
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize + pDesc.header.dwSize));

        // nLen covers header plus payload, which is the byte count a reader over just this chunk
        // needs. The cursor stays where it was.
        nLen = m_HeadSize + pDesc.header.dwSize;
        nID = pDesc.header.nID;
        return true;
    }
    /// <summary>
    /// 跳过当前块
    /// </summary>
    /// <returns></returns>
    public bool SkipChunk()
    {
        // Reads the next header the same way TryChunk does, then moves the cursor past the whole
        // chunk without entering it.
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(!IsEndOfMemory());	// 内存没有结束
        CTCheck.CHECK(!IsEndOfChunk());		// 块没有结束
        
        ChunkDesc pDesc = new ChunkDesc();
        pDesc.nOffset = m_CurIdx;
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize));	// 内存未溢出
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize));	// 块没有读完

        // 字节数组转换为结构体
        IntPtr pHeader = Marshal.AllocHGlobal(m_HeadSize);
        Marshal.Copy(m_pbyBuffer, m_CurIdx, pHeader, m_HeadSize); 
        pDesc.header = (ChunkHdr)Marshal.PtrToStructure(pHeader, pDesc.header.GetType());
        Marshal.FreeHGlobal(pHeader);
       
        CTCheck.CHECK(!IsOutOfMemory(m_HeadSize + pDesc.header.dwSize));	// 内存溢出
        CTCheck.CHECK(!IsOutOfChunk(m_HeadSize + pDesc.header.dwSize));

        // 移动当前位置长度为头结构体+块结构体
        m_CurIdx += m_HeadSize + pDesc.header.dwSize;
        return true;
    }
    /// <summary>
    /// 是否缓冲区结束
    /// </summary>
    /// <returns></returns>
    public bool IsEndOfMemory()
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(m_CurIdx >= 0);
        // True once the cursor reaches the end of the range given to Init.
        return m_CurIdx >= m_nStartIdx + m_BuffSize;
    }
    /// <summary>
    /// 是否无块
    /// </summary>
    /// <returns></returns>
    public bool IsEndOfChunk()
    {
        // At top level there is no enclosing chunk, so only the memory checks limit reading.
        if (0 == m_nChunkID && m_dwOffset == m_nStartIdx && 0 == m_stackChunkDesc.Count)
        {
            return false;
        }
        CTCheck.CHECK(m_CurIdx >= m_nChunkStartPos + m_HeadSize);
        // The current payload runs from m_nChunkStartPos + m_HeadSize for m_nChunkSize bytes, and
        // the cursor must lie inside it or at its end.
        return m_CurIdx >= m_nChunkStartPos + m_HeadSize + m_nChunkSize;
    }
    /// <summary>
    /// 当前未读位置是否溢出指定长度
    /// </summary>
    /// <param name="nOff"></param>
    /// <returns></returns>
    public bool IsOutOfMemory(int nOff)
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        CTCheck.CHECK(m_CurIdx >= 0);
        // True when reading nOff more bytes would pass the range end. Reading up to exactly the
        // end is allowed.
        return m_CurIdx + nOff > m_nStartIdx + m_BuffSize;
    }
    /// <summary>
    /// 当前块未读位置是否溢出指定长度
    /// </summary>
    /// <param name="nOff"></param>
    /// <returns></returns>
    public bool IsOutOfChunk(int nOff)
    {
        if (0 == m_nChunkID && m_dwOffset == m_nStartIdx && 0 == m_stackChunkDesc.Count)
        {
            return false;
        }
        CTCheck.CHECK(m_CurIdx >= m_nChunkStartPos + m_HeadSize);
        // Example: for a chunk starting at 0 with a 4-byte payload, a 4-byte read is allowed with
        // the cursor at m_HeadSize but not at m_HeadSize + 1.
        return m_CurIdx + nOff > m_nChunkStartPos + m_HeadSize + m_nChunkSize;
    }
    /// <summary>
    /// 检查读取操作
    /// </summary>
    /// <param name="nOff"></param>
    /// <returns></returns>
    protected bool ReadCheck(int nOff)
    {
        CTCheck.CHECK(emChunk.Read == m_emChunkState);
        // A zero-length read, as for an empty string or buffer, is allowed even at the end of the
        // chunk or the memory. Any positive read needs data left.
        if (nOff > 0)
        {
            CTCheck.CHECK(!IsEndOfMemory());	// 内存没有结束
            CTCheck.CHECK(!IsEndOfChunk());	// 块没有结束
        }
        CTCheck.CHECK(!IsOutOfMemory(nOff));	// 内存未溢出
        CTCheck.CHECK(!IsOutOfChunk(nOff));	// 块内未溢出
        return true;
    }
    public int PopBool(out bool i)
    {
        int len = 1;
        CTCheck.CHECK(ReadCheck(len));
        // Reads one byte, and any nonzero value reads as true.
        i = BitConverter.ToBoolean(m_pbyBuffer, m_CurIdx);
        m_CurIdx += len;
        return len;
    }

    public int PopInt(out int i)
    {
        int len = 4;
        CTCheck.CHECK(ReadCheck(len));
        i = BitConverter.ToInt32(m_pbyBuffer, m_CurIdx);
        m_CurIdx += len;
        return len;
    }
    public int PopFloat(out float f)
    {
        int len = 4;
        CTCheck.CHECK(ReadCheck(len));
        f = BitConverter.ToSingle(m_pbyBuffer, m_CurIdx);
        m_CurIdx += len;
        return len;
    }
    public int PopShort(out short s)
    {
        int len = 2;
        CTCheck.CHECK(ReadCheck(len));
        s = BitConverter.ToInt16(m_pbyBuffer, m_CurIdx);
        m_CurIdx += len;
        return len;
    }
    public int PopByte(out byte b)
    {
        int len = 1;
        CTCheck.CHECK(ReadCheck(len));
        b = m_pbyBuffer[m_CurIdx];
        m_CurIdx += len;
        return len;
    }
    public int PopString(out string str)
    {
        int len = 0;
        CTCheck.CHECK(PopInt(out len) == 4);
        CTCheck.CHECK(ReadCheck(len));
        // Returns the number of characters decoded, not the bytes consumed: "ab" consumes 4
        // payload bytes but returns 2.
        str = System.Text.Encoding.Unicode.GetString(m_pbyBuffer, m_CurIdx, len);
        m_CurIdx += len;
        return str.Length;
    }
    public int PopInt64(out Int64 nInt)
    {
        int len = 8;
        CTCheck.CHECK(ReadCheck(len));
        nInt = BitConverter.ToInt64(m_pbyBuffer, m_CurIdx);
        m_CurIdx += len;
        return len;
    }
    public int PopBuffer(out byte[] pBuffer)
    {
        int len = 0;
        CTCheck.CHECK(PopInt(out len) == 4);
        CTCheck.CHECK(ReadCheck(len));
        // Copies the payload into a new array, so the result does not alias the source buffer.
        pBuffer = new byte[len];
        Array.Copy(m_pbyBuffer, m_CurIdx, pBuffer, 0, len);
        m_CurIdx += len;
        return len;
    }

    /// <summary>
    /// Byte count of one chunk header, taken from Marshal.SizeOf of ChunkHdr.
    /// </summary>
    protected int m_HeadSize;		// 块头大小定义
    protected byte[] m_pbyBuffer;		// 缓冲区
	protected int m_BuffSize;	//缓冲区长度
    /// <summary>
    /// Every other offset field is an absolute index into m_pbyBuffer, not relative to this start.
    /// </summary>
    protected int m_nStartIdx;    //m_pbyBuffer中的偏移起始位置
    protected int m_nChunkID;		// 当前块编号
	/// <summary>
	/// In Write mode, the total bytes written since m_nStartIdx. In Read mode, the payload size of
	/// the current chunk, or the whole range at top level.
	/// </summary>
	protected int m_nChunkSize;	// 当前块大小
	protected int m_nChunkStartPos;    //当前块的偏移位置
    /// <summary>
    /// In Write mode, the index just past the last written byte. In Read mode, the start of the
    /// current chunk, equal to m_nStartIdx at top level.
    /// </summary>
    protected int m_dwOffset;                           // 缓冲区结束编号
    protected int m_CurIdx;                             // 当前读取下标
    /// <summary>
    /// Holds one entry per open chunk, with its header and the offset where that header starts. Its
    /// count is the nesting depth.
    /// </summary>
    protected Stack<ChunkDesc> m_stackChunkDesc = new Stack<ChunkDesc>();    // 块栈
    protected emChunk m_emChunkState;          // 本块状态
    /// <summary>
    /// True for a caller-supplied array, which WriteBuff never grows.
    /// </summary>
    protected bool m_bExternalMemory;		// 是否使用外部内存
}
