// Starts the game as the engine would: chooses the data folder, loads the first scene and runs frames, taking typed
// commands (HostInput) from the standard input between frames.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Program
{
    static Queue<string> s_queLine = new Queue<string>();

    // usage: Host [data folder] [frames; 0 runs until stopped] [gf] [offline]
    //   gf: the build's channel is the game's own accounts (AndroidSdk.m_Platform GF), not the sign-in service (UC)
    //   offline: "Main"'s isNet is 0, the login builds a local player
    public static int Main(string[] args)
    {
        EngineHost.DataFolder = System.IO.Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        int nFrames = args.Length > 1 ? int.Parse(args[1]) : 0;
        for (int a = 2; a < args.Length; a++)
        {
            if (args[a] == "gf")
            {
                AndroidSdk.m_Platform = GameDef.emPlatformType.emPlatformType_GF;
            }
            else if (args[a] == "offline")
            {
                HostScenes.IsNet = 0;
            }
        }
        Thread reader = new Thread(ReadInput);
        reader.IsBackground = true;
        reader.Start();

        HostScenes.Register();
        EngineHost.LoadScene(HostScenes.FirstScene);
        int nWait = 0;
        int i = 0;
        for (; (nFrames == 0 || i < nFrames || nWait > 0 || Pending()) && !EngineHost.HasQuit; i++)
        {
            string line;
            while (nWait == 0 && (line = Next()) != null)
            {
                Console.Write(HostInput.Run(line, ref nWait));
            }
            EngineHost.RunFrame();
            if (nWait > 0)
            {
                nWait--;
            }
            Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
        Debug.Log("[Host] " + i + " frames: scene " + CSceneMgr.Instance.m_objCurScene.szSceneName + ", " + CServerList.Instance.GetServerCount()
            + " servers, ad \"" + GameDef.gameAD + "\"");
        return 0;
    }

    static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            lock (s_queLine)
            {
                s_queLine.Enqueue(line);
            }
        }
    }

    static string Next()
    {
        lock (s_queLine)
        {
            return s_queLine.Count > 0 ? s_queLine.Dequeue() : null;
        }
    }

    // Typed commands still to run keep the host going past its frame count.
    static bool Pending()
    {
        lock (s_queLine)
        {
            return s_queLine.Count > 0;
        }
    }
}
