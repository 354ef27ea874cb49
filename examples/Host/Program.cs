// Starts the game as the engine would: chooses the data folder, loads the first scene and runs frames.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    // usage: Host [data folder] [frames; 0 runs until stopped]
    public static int Main(string[] args)
    {
        EngineHost.DataFolder = System.IO.Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        int nFrames = args.Length > 1 ? int.Parse(args[1]) : 0;

        HostScenes.Register();
        EngineHost.LoadScene(HostScenes.FirstScene);
        for (int i = 0; (nFrames == 0 || i < nFrames) && !EngineHost.HasQuit; i++)
        {
            EngineHost.RunFrame();
            Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
        Debug.Log("[Host] " + nFrames + " frames: scene " + CSceneMgr.Instance.m_objCurScene.szSceneName + ", " + CServerList.Instance.GetServerCount()
            + " servers, ad \"" + GameDef.gameAD + "\"");
        return 0;
    }
}
