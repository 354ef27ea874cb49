/*
 * Keeps the client's chat state: which channels are enabled, a bounded message queue per channel,
 * and a lazily built context per channel holding its cooldown and colours. Incoming server
 * messages pass from RecvMsg to Print, which filters and formats them through AssemChatMsg and
 * hands them to AddMsg to store and announce through the public delegates. Outgoing text goes
 * through SendMsg, which checks the current channel's cooldown with GetCDRemain, sends, then
 * stamps the send time. OnAction enables or disables channels, and the current channel can only be
 * set to an enabled one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ChatChannel
{
	/// <summary>
	/// s_byMaxItems caps each channel's queue in AddMsg, and s_usMaxChannel sizes the
	/// enabled-channel bit array.
	/// </summary>
	public const byte s_byMaxItems = 20;
	public const byte s_byMaxChars = 30;
	public const UInt16 s_usMaxChannel = 128;

	#region static params

	/// <summary>
	/// Loaded once from GlobalParam by LoadStaticInfo and shared by every context built afterwards.
	/// </summary>
	private static float s_fChatGlobalCD;
	private static float s_fChatPrivateCD;

	private static string s_strGlobalPrefixColor;
	private static string s_strGlobalContentColor;
	private static string s_strGlobalPostfixColor;
	private static string s_strPrivatePrefixColor;
	private static string s_strPrivateContentColor;
	private static string s_strPrivatePostfixColor;

	#endregion

	public delegate void DlgOnMsg(ChatMsg msg);
	public delegate void DlgRecvMsg(emChatChannel chn);
	public delegate void DlgStateChg(emChatChannel chn, bool bEnable);

	/// <summary>
	/// On a fresh instance the Channel assignment does nothing, because every bit in m_btaChannel
	/// starts false; only the private channel is then enabled.
	/// </summary>
	private ChatChannel()
	{
		Channel = emChatChannel.emChatChannel_Null;
		this[emChatChannel.emChatChannel_Private] = true;
	}

	#region public methods

	private static bool s_isStaticLoaded = false;

	public static ChatChannel Instance
	{
		get
		{
			if (s_chatChannel == null)
			{
				s_chatChannel = new ChatChannel();
			}

			return s_chatChannel;
		}
	}

	/// <summary>
	/// Returns null while the current channel has no stored message yet, or after OnAction has
	/// disabled it.
	/// </summary>
	public Queue<ChatMsg> GetCurChatQue()
	{
		Queue<ChatMsg> que = null;

		m_dicChatMsg.TryGetValue(Channel, out que);

		return que;
	}

	/// <summary>
	/// 当前频道
	/// </summary>
	public emChatChannel Channel
	{
		get { return m_curChannel; }
		// Silently ignores a channel that is not enabled, so SetChannel to a disabled channel
		// leaves the current one unchanged.
		private set
		{
			if (this[value])
			{
				m_curChannel = value;
			}
		}
	}

	/// <summary>
	/// 注意此属性的 Key, 使用的是 emChatChannel, 而非 m_nPrivateId 
	/// </summary>
	public bool this[emChatChannel chn]
	{
		// The enum value is the bit index, so it must stay below 128 or BitArray throws
		// ArgumentOutOfRangeException.
		get { return m_btaChannel[(int)chn]; }
		set { m_btaChannel[(int)chn] = value; }
	}

	private static void LoadStaticInfo()
	{
		if (s_isStaticLoaded)
		{
			return;
		}

		s_fChatGlobalCD = GlobalParam.Instance.GetFloat(GlobalParam.EM.CHAT_GLOBAL_CD);
		s_fChatPrivateCD = GlobalParam.Instance.GetFloat(GlobalParam.EM.CHAT_PRIVATE_CD);

		s_strGlobalPrefixColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_GLOBAL_PREFIX_COLOR);
		s_strGlobalContentColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_GLOBAL_CONTENT_COLOR);
		s_strGlobalPostfixColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_GLOBAL_POSTFIX_COLOR);
		s_strPrivatePrefixColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_PRIVATE_PREFIX_COLOR);
		s_strPrivateContentColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_PRIVATE_CONTENT_COLOR);
		s_strPrivatePostfixColor = GlobalParam.Instance.GetString(GlobalParam.EM.CHAT_PRIVATE_POSTFIX_COLOR);

		s_isStaticLoaded = true;
	}

	/// <summary>
	/// 当前聊天频道是否激活
	/// </summary>
	public bool IsActive()
	{
		return this[Channel];
	}

	/// <summary>
	/// Only Global and Private get a context, built on first request and cached; any other channel
	/// returns null and nothing is cached.
	/// </summary>
	public ChatContext GetChatContext(emChatChannel chn)
	{
		if (!s_isStaticLoaded)
		{
			LoadStaticInfo();
		}

		ChatContext pContext;

		if (m_dicChatContext.TryGetValue(chn, out pContext))
		{
			return pContext;
		}
		else if (chn == emChatChannel.emChatChannel_Global)
		{
			pContext = new ChatContext(
				s_fChatGlobalCD,
				s_strGlobalPrefixColor,
				s_strGlobalContentColor,
				s_strGlobalPostfixColor);
		}
		else if (chn == emChatChannel.emChatChannel_Private)
		{
			pContext = new ChatContext(
				s_fChatPrivateCD,
				s_strPrivatePrefixColor,
				s_strPrivateContentColor,
				s_strPrivatePostfixColor);
		}
		else
		{
			return null;
		}

		m_dicChatContext.Add(chn, pContext);

		return pContext;
	}

	public void SetChannel(emChatChannel chn)
	{
		if (Channel == chn)
		{
			return;
		}

		Channel = chn;
	}

	public void AddMsg(ref ChatMsg msg)
	{
		// Receivers are told before the queue changes.
		if (m_dlgRecvMsg != null)
		{
			m_dlgRecvMsg(msg.emChannel);
		}

		Queue<ChatMsg> que = null;

		if (!m_dicChatMsg.ContainsKey(msg.emChannel))
		{
			que = new Queue<ChatMsg>();

			m_dicChatMsg.Add(msg.emChannel, que);
		}
		else
		{
			que = m_dicChatMsg[msg.emChannel];

			// Keeps at most 20 messages per channel: the 21st drops the oldest first, and the
			// removal delegate fires only when that channel is the current one.
			if (que.Count >= s_byMaxItems)
			{
				if (que.Dequeue().emChannel == Channel
					&& m_dlgRemoveChannelMsg != null)
				{
					m_dlgRemoveChannelMsg(msg);
				}
			}
		}

		que.Enqueue(msg);

		if (msg.emChannel == Channel && m_dlgAddChannelMsg != null)
		{
			m_dlgAddChannelMsg(msg);
		}
	}

	/// <summary>
	/// True only for an enabled channel that is not the current one.
	/// </summary>
	public bool IsSwitchable(emChatChannel chn)
	{
		if (this[chn] && Channel != chn)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Colours come from the message's channel context; channels without a context take the global
	/// colours.
	/// </summary>
	private void AssemChatMsg(ref ChatMsg msg)
	{
		ChatContext pContext = GetChatContext(msg.emChannel) ?? GetChatContext(emChatChannel.emChatChannel_Global);
		if (pContext == null)
		{
			return;
		}

		// The VIP tag appears from level 5, so level 4 gives no tag and level 7 gives (VIP7); each
		// part sits between a colour tag and [-].
		string strVip = msg.nVipLevel < 5 ? string.Empty : String.Format("(VIP{0})", msg.nVipLevel);

		msg.strFinal = String.Format("[{0}]{1}{2}[-] : [{3}]{4}[-] [{5}]({6})[-]",
			                        pContext.m_strPrefixColor,
			                        msg.strName,
									strVip,
			                        pContext.m_strContentColor,
			                        msg.strMsg,
			                        pContext.m_strPostfixColor,
			                        msg.strTime);
	}

	/// <summary>
	/// 指定聊天频道 CD 剩余时间
	/// </summary>
	/// <returns>返回 0 代表当前可以发送聊天</returns>
	public float GetCDRemain()
	{
		ChatContext pContext = GetChatContext(Channel);
		if (pContext == null)
		{
			return 0.0f;
		}

		// A stamp of 0 means nothing has been sent yet or the cooldown has already expired.
		if (pContext.m_fLastSendingTime == 0.0f)
		{
			return 0.0f;
		}

		float tCurTime = Time.time;

		float tDiffTime = tCurTime - pContext.m_fLastSendingTime;
		// For example, with a cooldown of 10 and a last send at 100, it returns 6 at 104; from 110
		// on it clears the stamp and returns 0.
		if (tDiffTime >= pContext.m_fChatCD)
		{
			pContext.m_fLastSendingTime = 0.0f;

			return 0.0f;
		}
		else
		{
			return pContext.m_fChatCD - tDiffTime;
		}
	}

	/// <summary>
	/// 发送聊天
	/// </summary>
	/// <returns>返回 true 代表本地发送成功.</returns>
	public bool SendMsg(string strMsg, string recvName = "")
	{
		// Checks run in this order: whisper to oneself, empty text, cooldown, then channel; text
		// starting with / skips the channel check.
		if (recvName != string.Empty && recvName == CPlayer.Instance.m_info.szName)
		{
			Debug.Log("That chat to oneself is invalid!");
			return false;
		}

		if (string.IsNullOrEmpty(strMsg))
		{
			Debug.Log("chat content is empty!");
			return false;
		}

		if (GetCDRemain() != 0.0f)
		{
			Debug.Log("chat sys is in CD!");
			return false;
		}

		if (!strMsg.StartsWith("/") && (!this[Channel]))
		{
			Debug.Log("No channel assigned!");
			return false;
		}
			
		CTMsg msg = new CTMsg("MsgChat");
		msg.SetInt("channel", (int)Channel);
		msg.SetString("recverName", recvName);
		msg.SetString("chatString", strMsg);
		CTMsgProc.Instance.SendTMsg(msg);

		// Null when the current channel has no context; such channels have no cooldown to record.
		ChatContext pContext = GetChatContext(Channel);
		if (pContext != null)
			pContext.m_fLastSendingTime = Time.time;

		return true;
	}

	/// <summary>
	/// 接收聊天
	/// </summary>
	public void RecvMsg(CTMsg msgChat)
	{
		int nIsSystem = msgChat.GetInt("system");

		// -1 shows a screen notice instead of a chat line; any other non-zero value marks the
		// message as system and 0 marks it as normal.
		if (nIsSystem == -1)
		{
			CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CHAT_HUAB));
			return;
		}

		emChatChannel chn = (emChatChannel)msgChat.GetInt("channel");
		string str = msgChat.GetString("chatString");
		string strname = msgChat.GetString("senderName");
		string strtime = msgChat.GetString("time");
		int vip = msgChat.GetInt("vip");
		bool issys = Convert.ToBoolean(nIsSystem);
		Print(chn, str, strname, strtime, vip, issys);
	}

	/// <summary>
	/// 打印指定频道一条消息
	/// </summary>
	private void Print(emChatChannel chn, string strChat, string strName, string strTime, int nVipLevel, bool isSystem)
	{
		// Messages for disabled channels are dropped before any filtering or storing.
		if (!this[chn])
		{
			Debug.LogWarning("频道[" + chn + "]不存在!");
			return;
		}

		if (string.IsNullOrEmpty(strChat))
		{
			Debug.LogWarning("聊天内容为空!");
			return;
		}

		//过滤词语
		string _str = CTBLInfo.Inst.ReplaceUndueWord(strChat, '*');

		// The built message carries the filtered text, where unwanted words have become *.
		var msg = new ChatMsg();
		msg.emChannel = chn;
		msg.strMsg = _str;
		msg.strName = strName;
		msg.strTime = strTime;
		msg.nVipLevel = nVipLevel;
		msg.isSystem = isSystem;

		AssemChatMsg(ref msg);

		Debug.Log(msg.strFinal);

		AddMsg(ref msg);
	}

	public void PrintDebug(string strChat)
	{
		// Local lines use the current time, VIP level 0 and the system flag.
		Print(emChatChannel.emChatChannel_Global, 
			strChat,
			CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_CHAT_0),
			System.DateTime.Now.ToString(),0,true);
	}

	public void PrintLocal(emChatChannel chn, string strChat,string strName)
	{
		Print(chn, strChat, strName,System.DateTime.Now.ToString(),0,true);
	}

	public void OnAction(emChatChannel chn, emColonyAction action)
	{
		Debug.Log("聊天频道[" + chn + "]触发了一个行动[" + action + "]");
		if (chn == emChatChannel.emChatChannel_Null)
		{
			Debug.LogError("接收到空的聊天频道!");
			return;
		}

		bool bEnable = true;

		// Create and Join enable the channel, Remove and Exit disable it; any other action is
		// logged and changes nothing.
		switch (action)
		{
			case emColonyAction.EM_Req_Create:
			case emColonyAction.EM_Req_Join:
				bEnable = true;
				break;
			case emColonyAction.EM_Req_Remove:
			case emColonyAction.EM_Req_Exit:
				bEnable = false;
				break;
			default:
				Debug.LogError("无效的频道事件");
				return;
		}

		this[chn] = bEnable;

		if (m_dlgStateChg != null)
		{
			m_dlgStateChg(chn, bEnable);
		}

		// A disabled channel loses its stored messages and context after listeners are told; the
		// current channel is not switched away.
		if (!this[chn])
		{
			m_dicChatMsg.Remove(chn);
			m_dicChatContext.Remove(chn);
		}
	}

	#endregion

	private emChatChannel m_curChannel;
	private Dictionary<emChatChannel, Queue<ChatMsg>> m_dicChatMsg
		= new Dictionary<emChatChannel, Queue<ChatMsg>>();
	private Dictionary<emChatChannel, ChatContext> m_dicChatContext
		= new Dictionary<emChatChannel, ChatContext>();
	/// <summary>
	/// One bit per channel value, all false at start.
	/// </summary>
	private System.Collections.BitArray m_btaChannel
		= new System.Collections.BitArray((int)s_usMaxChannel, false);

	private int m_nPrivateId;

	#region singleton var

	private static ChatChannel s_chatChannel;
	
	#endregion

	#region close care event

	public DlgOnMsg m_dlgAddChannelMsg;
	public DlgOnMsg m_dlgRemoveChannelMsg;
	public DlgRecvMsg m_dlgRecvMsg;
	public DlgStateChg m_dlgStateChg;

	#endregion
}
