using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PrefabTests
{
    // Every prefab resource reads into an asset whose references all bind, and instantiates (held inactive, so that no
    // script wakes) without an error in the log.
    [Fact]
    public void EveryPrefabResourceLoadsAndInstantiates()
    {
        string strRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        List<string> listError = new List<string>();
        Application.RegisterLogCallback(delegate(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                listError.Add(condition);
            }
        });
        foreach (string strFile in Directory.GetFiles(strRoot, "*.prefab", SearchOption.AllDirectories))
        {
            string strPath = strFile.Substring(strRoot.Length + 1, strFile.Length - strRoot.Length - 8).Replace('\\', '/');
            GameObject asset = Resources.Load(strPath, typeof(GameObject)) as GameObject;
            Assert.True(asset != null, strPath);
            bool bActive = asset.activeSelf;
            asset.SetActive(false);
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.Instantiate(asset));
            asset.SetActive(bActive);
        }
        Application.RegisterLogCallback(null);
        Assert.Empty(listError);
    }

    // Every window that the UIPrefabList table names, by id, has its prefab resource for CUIManager to open.
    [Fact]
    public void EveryListedWindowHasItsPrefab()
    {
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromFile("config/tbl/UIPrefabList");
        Assert.True(loader.GetLineCount() > 0);
        for (int i = 0; i < loader.GetLineCount(); i++)
        {
            string strPath;
            loader.GoToLineByIndex(i);
            loader.GetStringByName("Path", out strPath);
            Assert.True(Resources.Load(strPath) != null, strPath);
        }
    }
}
