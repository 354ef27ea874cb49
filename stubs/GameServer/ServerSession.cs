// One connection to the game server stand-in (see GameServer.cs): reads the client's frames, hands
// each message to the server's dispatch and sends the answers, framed as ITMsgProc frames them:
// 9-byte MsgCommonHeader {stLength, stNoCLength, cMsgFlag 0x11} + LZO1X of (16-byte MsgHeader
// {1001, 0, 0, size} + the CTMsg bytes + int size+4), every byte mapped b -> 254-b (CTEncrypt).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class ServerSession
{
    const int HEADER = 9;
    const int MSGHEADER = 16;

    public GameServer m_server;
    public ServerAccount m_account;
    public bool m_bEntered; // the character has entered the game (MsgClientInit): the client has built its player
    TcpClient m_client;
    NetworkStream m_stream;
    // a compressor of its own: CTEncrypt's dictionary is per instance and the client's is in use
    CTEncrypt m_encrypt = (CTEncrypt)Activator.CreateInstance(typeof(CTEncrypt), true);

    public ServerSession(GameServer server, TcpClient client)
    {
        m_server = server;
        m_client = client;
        m_stream = client.GetStream();
    }

    // the character of the account this connection serves
    public ServerCharacter Char
    {
        get { return m_account == null ? null : m_account.m_char; }
    }

    public void Start()
    {
        Thread thread = new Thread(Read);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Close()
    {
        m_client.Close();
    }

    void Read()
    {
        try
        {
            byte[] byHeader = new byte[HEADER];
            while (ReadAll(byHeader, 0, HEADER))
            {
                m_encrypt.Decode_ShiftByte(ref byHeader, 0, HEADER);
                int nLength = BitConverter.ToInt32(byHeader, 0);
                int nRawLength = BitConverter.ToInt32(byHeader, 4);
                byte[] byFrame = new byte[nLength];
                Array.Copy(byHeader, byFrame, HEADER);
                if (!ReadAll(byFrame, HEADER, nLength - HEADER))
                {
                    break;
                }
                m_encrypt.Decode_ShiftByte(ref byFrame, HEADER, nLength - HEADER);
                byte[] byRaw = new byte[nRawLength * 2];
                if ((byHeader[8] & 1) != 0)
                {
                    m_encrypt.lzo_decompress(ref byFrame, HEADER, ref byRaw);
                }
                else
                {
                    Array.Copy(byFrame, HEADER, byRaw, 0, nLength - HEADER);
                }
                // MsgHeader, then the message, then an int
                byte[] byBody = new byte[nRawLength - HEADER - MSGHEADER - sizeof(int)];
                Array.Copy(byRaw, MSGHEADER, byBody, 0, byBody.Length);
                CTMsg msg = CTMsg.BuildFrom(byBody);
                if (msg == null)
                {
                    continue;
                }
                lock (m_server.m_lock)
                {
                    try
                    {
                        m_server.Dispatch(this, msg);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (!(e is IOException || e is ObjectDisposedException))
            {
                Debug.LogError(e.ToString());
            }
        }
        m_client.Close();
        m_server.OnClosed(this);
    }

    bool ReadAll(byte[] buf, int nStart, int nCount)
    {
        while (nCount > 0)
        {
            int n = m_stream.Read(buf, nStart, nCount);
            if (n <= 0)
            {
                return false;
            }
            nStart += n;
            nCount -= n;
        }
        return true;
    }

    public void Send(CTMsg msg)
    {
        int nUsed = msg.GetUsedSize();
        byte[] byRaw = new byte[MSGHEADER + nUsed + sizeof(int)];
        BitConverter.GetBytes(MsgCommDef.DWTYPE).CopyTo(byRaw, 0);
        BitConverter.GetBytes(nUsed).CopyTo(byRaw, 12);
        Array.Copy(msg.GetBuff(), 0, byRaw, MSGHEADER, nUsed);
        BitConverter.GetBytes(nUsed + sizeof(int)).CopyTo(byRaw, MSGHEADER + nUsed);

        byte[] byComp = new byte[byRaw.Length * 2 + 64];
        int nComp = m_encrypt.lzo_compress(ref byRaw, byRaw.Length, ref byComp);
        byte[] byFrame = new byte[HEADER + nComp];
        BitConverter.GetBytes(HEADER + nComp).CopyTo(byFrame, 0);
        BitConverter.GetBytes(HEADER + byRaw.Length).CopyTo(byFrame, 4);
        byFrame[8] = 0x11;
        Array.Copy(byComp, 0, byFrame, HEADER, nComp);
        m_encrypt.Code_ShiftByte(ref byFrame, byFrame.Length);
        try
        {
            m_stream.Write(byFrame, 0, byFrame.Length);
        }
        catch (Exception e)
        {
            if (!(e is IOException || e is ObjectDisposedException))
            {
                throw;
            }
        }
    }

    // Sends a component tree as MsgSynSAtomBuff {nRTTI, id, nCount, buff} (CSynSysBottom.ProcTopBuff).
    public void SendSAtom(SAtomNode top)
    {
        byte[] buff = top.Build();
        CTMsg msg = new CTMsg("MsgSynSAtomBuff");
        msg.SetInt("nRTTI", top.m_nRTTI);
        msg.SetInt("id", top.m_nID);
        msg.SetInt("nCount", buff.Length);
        msg.SetBuff("buff", buff);
        Send(msg);
    }
}
