// The scenes that the engine would load from its build, made of the objects and inspector values the scripts expect.
using System.Collections.Generic;
using UnityEngine;

public static class HostScenes
{
    public const string FirstScene = "Boot";
    // "Main"'s isNet: 1 plays against the game server, else offline
    public static int IsNet = 1;

    public static void Register()
    {
        EngineHost.RegisterScene(FirstScene, BuildBoot);
        EngineHost.RegisterScene("Start", BuildStart);
        EngineHost.RegisterScene("SG_Login", BuildLogin);
        EngineHost.RegisterScene("SG_CreateChar", delegate() { Place("Scene/UICreateChar", "UICreateChar", true); });
        EngineHost.RegisterScene("SG_GMTool", delegate() { Place("Scene/UIGMTool", "UIGMTool", true); });
        EngineHost.RegisterScene("SG_Home", delegate() { });
        EngineHost.RegisterScene("BattleTest", delegate() { Place("Scene/ObjParent", "ObjParent", true); });
    }

    static void BuildBoot()
    {
        GameObject objCamera = new GameObject("UI Camera");
        objCamera.AddComponent<Camera>();
        UICamera uiCamera = objCamera.AddComponent<UICamera>();

        GameObject objStartUp = new GameObject("StartUp");
        objStartUp.AddComponent<StartUp>().GlobalCamera = uiCamera;
    }

    // A scene object made from its prefab resource, under the name that the scene gives it.
    static GameObject Place(string strResource, string strName, bool bActive)
    {
        GameObject obj = (GameObject)Object.Instantiate(Resources.Load(strResource, typeof(GameObject)));
        obj.name = strName;
        obj.SetActive(bActive);
        return obj;
    }

    // The login window, and the advert box that the scene holds hidden (LoginTest shows it only when it is found active).
    static void BuildLogin()
    {
        Place("Scene/UIistar", "UIistar", true);
        Place("UI/Prefab/UIAd", "UIADTip", false);
    }

    static void BuildStart()
    {
        Camera battleCamera = Place("Scene/BattleCamera", "Battle Camera", true).GetComponent<Camera>();

        GameObject objMain = new GameObject("Main");
        CMNGlobalUpdate update = objMain.AddComponent<CMNGlobalUpdate>();
        update.GlobalBattleCamera = battleCamera;
        update.m_listSceneName = new List<string>(new string[] { "SG_Login", "SG_Home", "BattleTest", "SG_CreateChar", "SG_GMTool" });
        update.m_listSceneScript = new List<string>(new string[] { "LoginTest", "CSGHome", "BattleTest", "", "" });
        update.isNet = IsNet;

        GameObject objAudio = new GameObject("AudioSystem");
        objAudio.tag = "AudioSystem";
    }
}
