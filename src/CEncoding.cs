/*
 * Builds and parses an XML-like tree of elements and attributes on top of CDataChunk, and adds
 * helpers for converting string encodings and counting display width. On the writing side,
 * CBinXmlW owns a CBinXmlWBase that owns one CDataChunk, and every element and attribute writer
 * shares that base, so their calls append to one buffer in call order. Elements are chunks with
 * positive IDs. An attribute is a chunk nested in its element whose ID is the element's ID
 * negated, and values can be pushed only inside an attribute. On the reading side, each reader
 * wraps its own CDataChunk over a slice of the same array, and values carry no type tags, so they
 * must be popped with the types and order used when pushing.
 */
using System;
using System.Text;

/// <summary>
/// Enforces the element and attribute rules over one CDataChunk writer: elements nest under
/// elements, attributes sit directly inside an element, and values go only into attributes.
/// </summary>
public class CBinXmlWBase
{
    public CBinXmlWBase()
    {
        m_bCanAttr = false;
    }
    public bool Init(int nBufferSize)
    {
        return m_chunk.Init(nBufferSize);
    }
    public bool Init(byte[] pbyBuffer, int nBufferSize)
    {
        // The caller's array is written from index 0 and never grows, so a push past nBufferSize
        // returns 0.
        return m_chunk.Init(pbyBuffer, 0, nBufferSize, CDataChunk.emChunk.Write);
    }
    public bool BeginEl(int nID)
    {
        // Element IDs must be positive, and an element cannot begin while an attribute (negative
        // current ID) is open.
        CTCheck.CHECK(GetID() >= 0 && nID > 0);
        bool bRet = m_chunk.StartWriteChunk(nID);
        if (bRet)
            m_bCanAttr = true;
        return bRet;
    }
    public bool EndEl()
    {
         // Ends whatever chunk is innermost, element or attribute, because it passes the current
         // ID back.
         bool bRet = m_chunk.EndWriteChunk(GetID());
         if (bRet)
            m_bCanAttr = false;
         return bRet;
    }
    public bool BeginAttr()
    {
        // Needs an open element on top with m_bCanAttr still set. The attribute's ID is that
        // element's ID negated, so element 7 gets attribute -7.
        CTCheck.CHECK(GetID() > 0 && GetDeep() >= 1 && m_bCanAttr);
        return m_chunk.StartWriteChunk(-1 * GetID());
    }
    public bool EndAttr()
    {
        return m_chunk.EndWriteChunk(GetID());
    }
    public int PushInt(int i)
    {
        // Values are accepted only inside an attribute, which always sits at depth 2 or more.
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushInt(i);
    }
    public int PushFloat(float f)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushFloat(f);
    }
    public int PushShort(short s)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushShort(s);
    }
    public int PushByte(byte b)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushByte(b);
    }
    public int PushString(string str)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushString(str);
    }
    public int PushInt64(Int64 nInt)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushInt64(nInt);
    }
    public int PushBuffer(byte[] pbyBuffer)
    {
        CTCheck.CHECK(GetID() < 0 && GetDeep() > 1);
        return m_chunk.PushBuffer(pbyBuffer);
    }
    public int GetID()
    { 
        return m_chunk.GetID(); 
    }
    public int GetDeep()
    {
        return m_chunk.GetDeep(); 
    }
    public int GetStartPos()
    {
        return m_chunk.GetStartPos();
    }
    public int GetSize() 
    { 
        return m_chunk.GetSize(); 
    }
    public byte[] GetBuffer() 
    { 
        return m_chunk.GetBuffer(); 
    }
    /// <summary>
    /// Set when an element begins and cleared whenever EndEl closes a chunk, so once a child
    /// element has ended, its parent takes no more attributes. EndAttr leaves the flag set, which
    /// lets one element hold several attributes.
    /// </summary>
    private bool m_bCanAttr;
    private CDataChunk m_chunk = new CDataChunk();
}
/// <summary>
/// Xml打包器
/// </summary>
public class CBinXmlW
{
    public CBinXmlW()
    {
    }
    /// <summary>
    /// 初始化缓冲区
    /// </summary>
    /// <param name="nBufferSize">缓冲区大小</param>
    /// <returns></returns>
    public bool Init(int nBufferSize)
    {
        return m_Base.Init(nBufferSize);
    }
    /// <summary>
    /// 使用一个给定的字节缓冲区
    /// </summary>
    /// <param name="pbyBuffer">指定的字节缓冲区</param>
    /// <param name="nBufferSize">缓冲区长度</param>
    /// <returns></returns>
    public bool Init(byte[] pbyBuffer, int nBufferSize)
    {
        return m_Base.Init(pbyBuffer, nBufferSize);
    }
    /// <summary>
    /// The root element wraps the base at top level without writing a chunk, so its children become
    /// top-level chunks.
    /// </summary>
    public bool CreateRoot(CBinXmlElW pElement)
    {
        pElement.m_bRoot = true;
        return pElement.Init(m_Base);
    }
    /// <summary>
    /// CDataChunk reports the size only when no chunk is open, so call GetBuffer first if elements
    /// may still be open.
    /// </summary>
    public int GetSize()
    {
        return m_Base.GetSize();
    }
    public byte[] GetBuffer()
    {
        // Closes every open element and attribute so each header has its final length. With an
        // owned buffer the returned array can be longer than GetSize, and only its first GetSize
        // bytes are data.
        while (m_Base.GetDeep() != 0)
        {
            CTCheck.CHECK(m_Base.EndEl());
        }
        return m_Base.GetBuffer();
    }
    protected CBinXmlWBase m_Base = new CBinXmlWBase();
}
/// <summary>
/// 元素标签的打包类
/// </summary>
public class CBinXmlElW
{
    public CBinXmlElW() {}
    /// <summary>
    /// 在当前元素节点下创建元素属性Attr
    /// </summary>
    /// <param name="pElement">Attr</param>
    /// <returns></returns>
    public bool CreateAttr(CBinAttrW pElement)
    {
        CTCheck.CHECK(!m_bRoot);  // root 无Attr
        CTCheck.CHECK(m_XmlID > 0);
        // The element must still be the innermost open chunk, matched by its ID, depth and start
        // offset. While a child or another attribute is open, it is not.
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return pElement.Init(m_Base);
    }
    /// <summary>
    /// 创建当前元素的子元素
    /// </summary>
    /// <param name="nID">ID</param>
    /// <param name="pElement">子元素</param>
    /// <returns></returns>
    public bool CreateChild(int nID, CBinXmlElW pElement)
    {
        // Closes the chunks above this element, such as an unfinished attribute or earlier
        // children and their descendants, until this element is innermost again. For the root, all
        // three recorded values are 0, which matches the top level because the writer always
        // starts at index 0, so the loop closes everything.
        while (m_Base.GetDeep() != m_nDeep || m_Base.GetStartPos() != m_nDeepPos || m_Base.GetID() != m_XmlID)
        {
            CTCheck.CHECK(m_Base.EndEl());
        }
        return pElement.Init(nID, m_Base);
    }
    /// <summary>
    /// 返回当前元素的ID
    /// </summary>
    /// <returns></returns>
    public int GetID()
    {
        return m_XmlID;
    }
    /// <summary>
    /// 从根节点向子节点初始化
    /// </summary>
    /// <param name="nID">元素节点ID</param>
    /// <param name="pBase">根节点</param>
    /// <returns></returns>
    public bool Init(int nID, CBinXmlWBase pBase)
    {
        m_Base = pBase;
        // Writes the element's chunk header. The depth, start offset and ID recorded next let
        // later calls check that this element is still innermost.
        CTCheck.CHECK(m_Base.BeginEl(nID));
        m_nDeep = m_Base.GetDeep();
        m_nDeepPos = m_Base.GetStartPos();
        m_XmlID = m_Base.GetID();
        return true;
    }
    /// <summary>
    /// 从指定的XML打包文件初始化
    /// </summary>
    /// <param name="pBase">XML打包文件</param>
    /// <returns></returns>
    public bool Init(CBinXmlWBase pBase)
    {
        m_Base = pBase;
        // A root is recognised by the writer being at top level. Its depth, start offset and ID
        // stay 0.
        m_bRoot = (m_Base.GetDeep() == 0);
        return true;
    }
    protected int m_nDeep;     // 深度
    protected int m_nDeepPos;  // 块起始位置
    protected int m_XmlID;            // XMLID
    protected CBinXmlWBase m_Base; // 文件
    public bool m_bRoot;       // 是否是根节点
}
/// <summary>
/// 元素属性的打包类
/// </summary>
public class CBinAttrW
{
    public CBinAttrW() {}
    public int PushInt(int i)
    {
        // Each push requires this attribute to still be the innermost open chunk, so no value can
        // be added once the attribute has been closed.
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushInt(i);
    }
    public int PushFloat(float f)
    {
        CTCheck.CHECK( m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushFloat(f); 
    }
    public int PushShort(Int16 s)
    {
        CTCheck.CHECK( m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushShort(s); 
    }
    public int PushByte(byte b)
    {
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushByte(b) ;
    }
    public int PushString(string str)
    {
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushString(str);
    }
    public int PushInt64(Int64 nInt)
    {
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushInt64(nInt);
    }
    public int PushBuffer(byte[] pbyBuffer)
    {
        CTCheck.CHECK(m_Base.GetID() == m_XmlID && m_Base.GetDeep() == m_nDeep && m_Base.GetStartPos() == m_nDeepPos);
        return m_Base.PushBuffer(pbyBuffer);
    }
    /// <summary>
    /// 初始化属性文件
    /// </summary>
    /// <param name="pBase">属性文件</param>
    /// <returns></returns>
    public bool Init(CBinXmlWBase pBase)
    {
        m_Base = pBase;
        // Begins the attribute chunk under the current element, with the element's ID negated.
        CTCheck.CHECK(m_Base.BeginAttr());
        m_nDeep = m_Base.GetDeep();
        m_nDeepPos = m_Base.GetStartPos();
        m_XmlID = m_Base.GetID();
        return true;
    }
    protected int m_nDeep;     // 深度
    protected int m_nDeepPos;  // 块起始位置
    protected int m_XmlID;     // 属性文件ID
    protected CBinXmlWBase m_Base; // 属性文件
}

public class CBinXmlR
{
    public CBinXmlR()
    { 
    }
    public CBinXmlR(byte[] pbyBuffer, int nStartIdx, int nBufferSize)
    {
        Init(pbyBuffer, nStartIdx, nBufferSize);
    }
    public bool Init(byte[] pbyBuffer, int nStartIdx, int nBufferSize)
    {
        // Reads the given slice of the array in place without copying it.
        return m_Base.Init(pbyBuffer, nStartIdx, nBufferSize, CDataChunk.emChunk.Read);
    }
    public bool GetRoot(CBinXmlElR pElement)
    {
        // Returns a reader over everything from the cursor to the range end, still at top level,
        // so its children are the top-level chunks. The cursor is not advanced, so repeated calls
        // give the same root, and an empty range gives false.
        if (!m_Base.IsEndOfMemory() && !m_Base.IsEndOfChunk())
        {
            pElement.Init(m_Base.GetBuffer(), m_Base.GetCurIdx(), m_Base.GetSize(), CDataChunk.emChunk.Read);
            return true;
        }
        return false;
    }
    public int GetStartPos()
    {
        return m_Base.GetStartPos();
    }
	public byte[] GetBuffer()
	{
		return m_Base.GetBuffer();
	}
	public int GetSize()
	{
		return m_Base.GetSize();
	}
    protected CDataChunk m_Base = new CDataChunk();
}
public class CBinXmlElR
{
    public CBinXmlElR() {}
    public bool StartReadChunk()
    {
        return m_Base.StartReadChunk();
    }
    public bool Init(byte[] pbyBuffer, int nStartIdx, int nBufferSize, CDataChunk.emChunk emState)
    {
        return m_Base.Init(pbyBuffer, nStartIdx, nBufferSize, emState);
    }
    public bool PopAttr(CBinAttrR pElement)
    {
        int nLen = 0;
        int nID = 0;
        // Peeks at the next chunk without moving and returns false when none is left. When one
        // exists, the attribute reader gets a view of exactly that chunk and enters it.
        if (!m_Base.IsEndOfMemory() && !m_Base.IsEndOfChunk() && m_Base.TryChunk(out nLen, out nID))
        {
            pElement.Init(m_Base.GetBuffer(), m_Base.GetCurIdx(), nLen, CDataChunk.emChunk.Read);
            CTCheck.CHECK(pElement.StartReadChunk());
            // 属性ID与元素ID取反匹配
            CTCheck.CHECK(pElement.GetID() + GetID() == 0);
            // A following child element fails the negated-ID check, so attributes must be popped
            // before children. The element's cursor then moves past the attribute, so the next
            // call sees the following chunk.
            CTCheck.CHECK(m_Base.SkipChunk());
            return true;
        }
        return false;
    }
    public bool PopChild(CBinXmlElR pElement)
    {
        int nLen = 0;
        int nID = 0;
        while (!m_Base.IsEndOfMemory() && !m_Base.IsEndOfChunk() && m_Base.TryChunk(out nLen, out nID))
        {
            // Attributes met along the way are skipped, so calling PopChild before PopAttr loses
            // them.
            if (nID < 0) // 属性节点
            {
                CTCheck.CHECK(m_Base.SkipChunk());	// 不读取Attr
            }
            else
            {
                // The child reader covers this chunk's header and payload and enters it, which
                // leaves it positioned at the child's first attribute or child.
                pElement.Init(m_Base.GetBuffer(), m_Base.GetCurIdx(), nLen, CDataChunk.emChunk.Read);
                CTCheck.CHECK(pElement.StartReadChunk());
                CTCheck.CHECK(pElement.GetID() > 0);
                CTCheck.CHECK(m_Base.SkipChunk());
                return true;
            }
        }
        return false;
    }
    public bool PopR(CBinXmlR pRead)
    {
        int nLen = 0;
        int nID = 0;
        while (!m_Base.IsEndOfMemory() && !m_Base.IsEndOfChunk() && m_Base.TryChunk(out nLen, out nID))
        {
            if (nID < 0) // 属性节点
            {
                CTCheck.CHECK(m_Base.SkipChunk());	// 不读取Attr
            }
            else
            {
                // Unlike PopChild, this does not enter the chunk. The new CBinXmlR starts at top
                // level over the whole child chunk, so its GetRoot yields an element whose only
                // child is this one.
                pRead.Init(m_Base.GetBuffer(), m_Base.GetCurIdx(), nLen);
                CTCheck.CHECK(m_Base.SkipChunk());
                return true;
            }
        }
        return false;
    }
    public int GetID()
    {
        return m_Base.GetID();
    }
    protected CDataChunk m_Base = new CDataChunk();
}
public class CBinAttrR
{
    public CBinAttrR() {}
    public bool StartReadChunk() 
    {
        // Must be called once before popping when the reader was set up by hand, so that reads
        // stay within the attribute payload. PopAttr already does this.
        return m_Base.StartReadChunk();
    }
    public bool Init(byte[] pbyBuffer, int nStartIdx, int nBufferSize, CDataChunk.emChunk emState)
    {
        return m_Base.Init(pbyBuffer, nStartIdx, nBufferSize, emState);
    }
    public int GetID()
    {
        return m_Base.GetID();
    }
    public int PopInt(out int i)
    {
        // Values come back in push order. A mismatched type reads the wrong bytes and is checked
        // only against the attribute's bounds.
        return m_Base.PopInt(out i);
    }
    public int PopFloat(out float f)
    {
        return m_Base.PopFloat(out f); 
    }
    public int PopShort(out Int16 s)
    {
        return m_Base.PopShort(out s); 
    }
    public int PopByte(out byte b)
    {
        return m_Base.PopByte(out b); 
    }
    public int PopString(out string str)
    {
        return m_Base.PopString(out str);
    }
    public int PopInt64(out Int64 nInt)
    {
        return m_Base.PopInt64(out nInt);
    }
    public int PopBuffer(out byte[] pBuffer)
    {
        return m_Base.PopBuffer(out pBuffer);
    }
    protected CDataChunk m_Base = new CDataChunk();
}
/// <summary>
/// 字符串编码解码方法
/// </summary>
public class CEncoding
{

    /// <summary>
    /// 字符串编码互转
    /// </summary>
    /// <example>
    /// 假设当前字符串是以UTF8编码, 将其转化为Unicode编码
    /// <code>
    ///   string srcString = "Your UTF-8 string";
    ///   string unicodeString = CEncoding.Convert(srcString, Encoding.UTF8, Encoding.Unicode);
    /// </code>
    /// </example>
    /// <param name="text">当前文本</param>
    /// <param name="from">当前文本的编码</param>
    /// <param name="to">目标文本的编码</param>
    /// <returns>目标文本</returns>
    public static string Convert(string text, System.Text.Encoding from, System.Text.Encoding to)
    {
        // 获取原编码句柄
        byte[] srcByte = from.GetBytes(text);
        // A string is held as UTF-16, so encoding with from, converting the bytes and decoding
        // with to gives back the same text. The exception is any character one of the two
        // encodings cannot represent, which comes back as that encoding's fallback output.
        byte[] dstByte = new byte[(srcByte.Length)];

        // 调用系统进行字符转码
        dstByte = System.Text.Encoding.Convert(from, to, srcByte);

        // 返回目标编码
        return to.GetString(dstByte);
    }

    /// <summary>
    /// 字符串编码互转
    /// </summary>
    /// <example>
    /// 假设当前字符串是以UTF8编码, 将其转化为Unicode编码
    /// <code>
    ///   string srcString = "Your UTF-8 string";
    ///   string unicodeString = CEncoding.Convert(srcString, "UTF-8", "unICoDE");
    /// </code>
    /// </example>
    /// <param name="text">当前文本</param>
    /// <param name="from">当前文本的编码</param>
    /// <param name="to">目标文本的编码</param>
    /// <returns>目标文本</returns>
    public static string Convert(string text, string from, string to)
    {
        // Names are looked up without regard to case, which the example's mixed-case name relies
        // on. An unknown name makes GetEncoding throw before any conversion happens.
        return Convert(
            text,
            System.Text.Encoding.GetEncoding(from),
            System.Text.Encoding.GetEncoding(to));
    }

    /// <summary>
    /// 字符串编码互转
    /// </summary>
    /// <param name="text">当前文本</param>
    /// <param name="from">当前文本的编码代码页</param>
    /// <param name="to">目标文本的编码代码页</param>
    /// <returns>目标文本</returns>
    public static string Convert(string text, int from, int to)
    {
        // Code page numbers are resolved the same way, and an unsupported number throws.
        return Convert(
            text,
            System.Text.Encoding.GetEncoding(from),
            System.Text.Encoding.GetEncoding(to));
    }

    /// <summary>
    /// 获取字符串在指定编码下的字节数
    /// </summary>
    /// <param name="text">当前文本</param>
    /// <param name="encode">当前文本的编码方式</param>
    /// <returns>字符串的字节数</returns>
    public static int GetStringByteCount(string text, System.Text.Encoding encode)
    {
        // Counts bytes without producing them: "ab" counts 2 in UTF-8 and 4 in Encoding.Unicode.
        return encode.GetByteCount(text);
    }
    /// <summary>
    /// 获取字符串在指定编码下的字节数
    /// </summary>
    /// <param name="text">当前文本</param>
    /// <param name="encode">当前文本的编码方式</param>
    /// <returns></returns>
    public static int GetStringByteCount(string text, string encode)
    {
        return GetStringByteCount(text, System.Text.Encoding.GetEncoding(encode));
    }


    public static int StringDigitCount(string str)
    {
        // Null or empty input counts 0.
        if (string.IsNullOrEmpty(str))
            return 0;

        char[] ch = str.ToCharArray();
        int count = 0;

        foreach (char c in ch)
        {
            if (isWord(c))    
                count += 2;
            else
                count++;
        }        
        return count;
    }


    /// <summary>
    /// 采用字符编码值判定字符类型,大于255为宽字符.
    /// (只保证了对双字节汉字的识别,不保证所有的双字节字符都能识别)
    /// </summary>
    /// <param name="charData"></param>
    /// <returns></returns>
    public static bool isWord(char charData)
    {
        // A char converts to a value from 0 to 65535, so only the upper bound decides: codes up to
        // 255 are narrow and everything above is wide.
        int ascii = charData;
        if (-127 <= ascii && ascii <= 255)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// 检查字符串经过编码后的字符长度是否在范围内
    /// </summary>
    /// <param name="str">待检查的字符串</param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static bool CheckStringDigitCountRange(string str, int min, int max)
    {
        // Null or empty input fails even when min is 0 or below.
        if (string.IsNullOrEmpty(str))
            return false;

        if (min > max)
        {
            // The XOR swap puts the bounds in order: min 10, max 2 becomes min 2, max 10.
            min ^= max;
            max = min ^ max;
            min ^= max;

        }            
        char[] ch = str.ToCharArray();
        int count = 0;

        foreach (char c in ch)
        {
            if (isWord(c))
                count += 2;
            else
                count++;

            if (count > max)
                return false;
        }
            
        // Both bounds are inclusive, so a width equal to min or to max passes.
        if (count < min)
            return false;
        else
            return true;
    }
}
