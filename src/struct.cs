/*
 * Defines fixed-layout headers for messages and message chunks, plus plain records for chat lines
 * and chunk positions. The Pack=1 structs have no padding, so MsgCommonHeader marshals to 9 bytes,
 * MsgHeader to 16 and ChunkHdr to 8, with field order setting the byte layout.
 */
using UnityEngine;
using System;
    using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct MsgCommonHeader
{
	public int			stLength;				// 数据长度
	public int			stNoCLength;
	public byte			cMsgFlag;				// 数据压缩等的方式
};

public struct ChatMsg
{
	// 聊天信息内容;
	public string strMsg;                       
	public string strName;                      //名字
	public string strTime;                      //时间
	public int nVipLevel;                       //vip等级
	public string strFinal;
	// 玩家聊天频道;
	public emChatChannel emChannel;
	
	//是否系统发送的标识;
	public bool isSystem;
};


//消息块描述
public struct ChunkDesc
{
	public ChunkHdr header;						// 块头
	public int nOffset;							// 块相对总消息头的偏移; 
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct MsgHeader
{
	public uint				dwType;							// 32 位消息类型标识
	public Int32			MsgCounter;						// 包序列号
	public Int32			pExtBuff;						// 扩展数据内存地址; 可能是一个内存地址;也可能是一个信箱ID;
	public Int32			nExtSize;						// 扩展数据长度; 用于广播时确定消息中附加 RawMsg 长度等;	
};

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct ChunkHdr
{
	public int		    nID;								// 块ID
	public int		    dwSize;							// 块大小
};
