/*
 * Declares byte-packed message layouts that begin with a MsgHeader. The common message type's
 * constructor fills its header with the given type and zeroes the counter and extension fields.
 */
using System.Runtime.InteropServices;

//为了兼容而建立的一个filler，因为没有方式建立一个与lua结构相同的struct，所以把lua的定义作为一个结构，本身的结构作为扩展的数据，但真正的数据使用方式不在此类中体现
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Msg
{
	public MsgHeader header;
    private uint GetMsgType()  //用此方法去除warning
    {
        return header.dwType;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MsgCommDef
{
    ///公共消息类型，消息中包含一个xml字符串表明消息数据，格式可以参见CMsg
    public const uint DWTYPE = 1001;

    public MsgCommDef(uint type)
    {
        header.dwType = type;
        header.MsgCounter = 0;
        header.nExtSize = 0;
        header.pExtBuff = 0;
    }

    public MsgHeader header;
    private uint GetMsgType()  //用此方法去除warning
    {
        return header.dwType;
    }
}
