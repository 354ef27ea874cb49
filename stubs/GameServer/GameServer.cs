// Stands in for the game's server, which is not part of the scripts: one login server and its gate on
// 127.0.0.1, speaking the game's own framing and message layouts (CTMsg, CTMsgDefMgr, CTEncrypt,
// MsgCommonHeader) and answering each request with the messages that CTMsgProc's handlers read.
// Its accounts and characters live in memory, per instance.
//
// How it is built (for the handlers of later jobs):
// - GameServer (this file): the listeners, the state (accounts, characters, ids) and the dispatch of
//   each received message by its layout name to a static method marked [MsgHandler("MsgName")],
//   found by reflection in this assembly, so a job adds a file of handlers and touches nothing else.
//   Handlers run one at a time under the server's lock; they answer through the session.
// - ServerSession: one connection; Send(CTMsg), SendSAtom(tree), the account and character it serves.
// - ServerState: the account and the character (a partial class: a job adds its own fields in its
//   own file), generals, bags and items.
// - ServerSync: the synced records (CTData) and the MsgSynSAtomBuff component trees that
//   CSynSysBottom/ISynAtomComp read, and the trees of the player and the army.
// - LoginHandlers: the login chain and the burst after MsgClientInit; a job adds to that burst with a
//   static method marked [InitSync(order)].
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class MsgHandlerAttribute : Attribute
{
    public string m_strName;

    public MsgHandlerAttribute(string strName)
    {
        m_strName = strName;
    }
}

// Marks a static void M(ServerSession) that sends its part of the burst after MsgClientInit; lower
// orders go first, and MsgPostEnterGameEnd follows them all.
[AttributeUsage(AttributeTargets.Method)]
public class InitSyncAttribute : Attribute
{
    public int m_nOrder;

    public InitSyncAttribute(int nOrder)
    {
        m_nOrder = nOrder;
    }
}

public partial class GameServer
{
    public delegate void MsgHandler(ServerSession session, CTMsg msg);
    public delegate void InitSync(ServerSession session);

    static Dictionary<string, MsgHandler> s_mHandler;
    static List<InitSync> s_listInitSync;

    public readonly object m_lock = new object();
    public string m_strVersion = CVersionFile.Instance.m_Version;
    public string m_strHost = "127.0.0.1";

    // accounts by platform and name ("0:name" for the game's own, "1:name" for the sign-in service's)
    public Dictionary<string, ServerAccount> m_mAccount = new Dictionary<string, ServerAccount>();
    public Dictionary<int, ServerCharacter> m_mChar = new Dictionary<int, ServerCharacter>();

    int m_nLoginPort;
    int m_nGatePort;
    int m_nNextID = 1000;
    System.Random m_random = new System.Random();
    TcpListener m_login;
    TcpListener m_gate;
    List<ServerSession> m_listSession = new List<ServerSession>();
    bool m_bStopped;

    public GameServer(int nLoginPort, int nGatePort)
    {
        m_nLoginPort = nLoginPort;
        m_nGatePort = nGatePort;
    }

    public int LoginPort
    {
        get { return m_nLoginPort; }
    }

    public int GatePort
    {
        get { return m_nGatePort; }
    }

    // ids are unique within the server, whatever they name
    public int NewID()
    {
        return ++m_nNextID;
    }

    public int NewSession()
    {
        return m_random.Next(1, int.MaxValue);
    }

    // Port 0 takes a free port; LoginPort and GatePort tell which.
    public void Start()
    {
        FindHandlers();
        PreloadDefs();
        m_login = Listen(ref m_nLoginPort);
        m_gate = Listen(ref m_nGatePort);
        Debug.Log("[GameServer] login server at " + m_strHost + ":" + m_nLoginPort + ", gate at " + m_strHost + ":" + m_nGatePort);
    }

    public void Stop()
    {
        lock (m_lock)
        {
            m_bStopped = true;
            m_login.Stop();
            m_gate.Stop();
            foreach (ServerSession session in m_listSession.ToArray())
            {
                session.Close();
            }
        }
    }

    TcpListener Listen(ref int nPort)
    {
        TcpListener listener = new TcpListener(IPAddress.Parse(m_strHost), nPort);
        listener.Start();
        nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        Thread thread = new Thread(delegate() { Accept(listener); });
        thread.IsBackground = true;
        thread.Start();
        return listener;
    }

    void Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (m_lock)
            {
                if (m_bStopped)
                {
                    client.Close();
                    return;
                }
                ServerSession session = new ServerSession(this, client);
                m_listSession.Add(session);
                session.Start();
            }
        }
    }

    internal void OnClosed(ServerSession session)
    {
        lock (m_lock)
        {
            m_listSession.Remove(session);
        }
    }

    internal void Dispatch(ServerSession session, CTMsg msg)
    {
        MsgHandler handler;
        if (s_mHandler.TryGetValue(msg.GetName(), out handler))
        {
            handler(session, msg);
        }
        else
        {
            Debug.LogWarning("[GameServer] no handler for " + msg.GetName());
        }
    }

    internal void RunInitSync(ServerSession session)
    {
        foreach (InitSync sync in s_listInitSync)
        {
            sync(session);
        }
    }

    static void FindHandlers()
    {
        if (s_mHandler != null)
        {
            return;
        }
        Dictionary<string, MsgHandler> mHandler = new Dictionary<string, MsgHandler>();
        SortedList<int, InitSync> listSync = new SortedList<int, InitSync>();
        foreach (Type type in typeof(GameServer).Assembly.GetTypes())
        {
            foreach (MethodInfo mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (MsgHandlerAttribute attr in mi.GetCustomAttributes(typeof(MsgHandlerAttribute), false))
                {
                    mHandler.Add(attr.m_strName, (MsgHandler)Delegate.CreateDelegate(typeof(MsgHandler), mi));
                }
                foreach (InitSyncAttribute attr in mi.GetCustomAttributes(typeof(InitSyncAttribute), false))
                {
                    listSync.Add(attr.m_nOrder, (InitSync)Delegate.CreateDelegate(typeof(InitSync), mi));
                }
            }
        }
        s_listInitSync = new List<InitSync>(listSync.Values);
        s_mHandler = mHandler;
    }

    // Every layout is read once here, so that the definitions are only looked up afterwards (the
    // client shares them when the server runs in its process).
    static void PreloadDefs()
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/MsgDef");
        for (int i = 1; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            string strName;
            tbl.GetStringByName("Name", out strName);
            if (Resources.Load("config/MsgDef/" + strName, typeof(TextAsset)) != null)
            {
                CTMsgDefMgr.Instance.GetDef(strName);
            }
        }
        CTMsgDefMgr.Instance.GetDefHeader();
    }

    // usage: GameServer PORT [PORT...] [GMLIST]: a server (login server and gate, with its own accounts)
    // for each login port that ServerList.ini names, its GM accounts those of that ServerList.ini's
    // [GMList] (GMLIST, its path); runs until stopped.
    public static int Main(string[] args)
    {
        EngineHost.DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameServer");
        CTBLInfo.Inst.Init();
        foreach (string strPort in args)
        {
            if (char.IsDigit(strPort[0]))
            {
                GameServer server = new GameServer(int.Parse(strPort), 0);
                server.m_strGMList = char.IsDigit(args[args.Length - 1][0]) ? null : args[args.Length - 1];
                server.Start();
            }
        }
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
