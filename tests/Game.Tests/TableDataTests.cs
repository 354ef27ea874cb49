using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TableDataTests
{
    // The start: StartUp writes Config/ServerListCfg.txt into the data folder, then CTBLInfo.Init reads every table.
    [Fact]
    public void StartLoadsEveryTable()
    {
        EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        StartUp startUp = new GameObject("StartUp").AddComponent<StartUp>();
        typeof(StartUp).GetMethod("CheckServerCfg", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(startUp, null);

        List<string> listError = new List<string>();
        Application.RegisterLogCallback(delegate(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                listError.Add(condition);
            }
        });
        CTBLInfo.Destroy();
        GlobalParam.Destroy();
        CStringContainer.Destroy();
        try
        {
            CTBLInfo.Inst.Init();
        }
        finally
        {
            Application.RegisterLogCallback(null);
        }

        Assert.Empty(listError);
        CTBLInfo.CUIPrefab home = CTBLInfo.Inst.GetUI((int)CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
        Assert.Equal("UI/Prefab/UIHome", home.strPath);
        Assert.Equal("UILayer_Stay", home.strLayer);
        Assert.Equal("203.0.113.10", CTBLInfo.Inst.GetServerInfo(0).ip);
        Assert.Equal(21, CTBLInfo.Inst.GetServerInfo(0).port);
    }

    // The login reply as the server sends it: built by name, read back by the id in its header (CTMsg.BuildFrom).
    [Fact]
    public void LoginReplyReadsBackFromItsBytes()
    {
        CTMsg reply = new CTMsg("MsgLoginRet");
        reply.SetString("DNS", "127.0.0.1");
        reply.SetInt("DNSPort", 10007);
        reply.SetInt("nSession", 77);

        CTMsg back = CTMsg.BuildFrom(reply.GetBuff());
        Assert.Equal((int)ITMsgProc.EM_TMSGDEF.EM_TMSG_LoginRet, back.GetDefID());
        Assert.Equal("127.0.0.1", back.GetString("DNS"));
        Assert.Equal(10007, back.GetInt("DNSPort"));
        Assert.Equal(77, back.GetInt("nSession"));
    }

    // CUIManager.CreateUI parses each row's Layer by name and opens it by UIIdentity; a bad cell throws there.
    [Fact]
    public void EveryWindowRowNamesALayerAndAnIdentity()
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/UIPrefabList");
        Assert.True(tbl.GetLineCount() > 0);
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            int nID;
            string strLayer;
            tbl.GetIntByName("ID", out nID);
            tbl.GetStringByName("Layer", out strLayer);
            Assert.True(Enum.IsDefined(typeof(CClientPreload_UI.UIIdentity), nID), "ID " + nID);
            Enum.Parse(typeof(CUIManager.UILayer), strLayer);
        }
    }
}
