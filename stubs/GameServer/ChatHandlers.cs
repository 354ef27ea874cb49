// Chat of the game server stand-in (see GameServer.cs), as ChatChannel sends and takes it: the world
// channel joined at login (MsgSyncChannel); MsgChat {channel, recverName, chatString} goes to every
// character online (the world channel) or to the one named and back to the sender (the private one),
// as MsgChat {system 0, channel, chatString, senderName, time, vip}.
using System.Collections.Generic;

public partial class GameServer
{
    // the connections with a character in the world
    public List<ServerSession> InWorld()
    {
        return m_listSession.FindAll(delegate(ServerSession s) { return s.Char != null; });
    }
}

public static class ChatHandlers
{
    [InitSync(90)]
    static void SyncChannel(ServerSession s)
    {
        CTMsg msg = new CTMsg("MsgSyncChannel");
        msg.SetInt("channel", (int)emChatChannel.emChatChannel_Global);
        msg.SetInt("action", (int)emColonyAction.EM_Req_Join);
        s.Send(msg);
    }

    [MsgHandler("MsgChat")]
    static void OnChat(ServerSession s, CTMsg msg)
    {
        emChatChannel emChannel = (emChatChannel)msg.GetInt("channel");
        string strTo = msg.GetString("recverName");
        CTMsg chat = new CTMsg("MsgChat");
        chat.SetInt("channel", (int)emChannel);
        chat.SetString("chatString", msg.GetString("chatString"));
        chat.SetString("senderName", s.Char.m_strName);
        chat.SetString("time", System.DateTime.Now.ToString("HH:mm"));
        chat.SetInt("vip", s.Char.m_nVipLev);
        foreach (ServerSession to in s.m_server.InWorld())
        {
            if (emChannel == emChatChannel.emChatChannel_Global || to == s
                || (emChannel == emChatChannel.emChatChannel_Private && to.Char.m_strName == strTo))
            {
                to.Send(chat);
            }
        }
    }
}
