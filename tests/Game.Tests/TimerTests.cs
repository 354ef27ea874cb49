using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TimerTests
{
    // Cooldowns come from the CoolDown table and the server's left seconds, and count down on the
    // real clock: no frame has to run. A cooldown the server reports as inactive has none left.
    [Fact]
    public void CooldownCountsDownInRealSeconds()
    {
        string strPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(strPath, "ID\tInterval\n2\t600\n", new UTF8Encoding(false));
        CTBLLoader loader = new CTBLLoader();
        loader.LoadFromFileEx(strPath);
        CCoolDownMgr.Inst.Load(loader);
        CCoolDown cd = CCoolDownMgr.Inst.Get(2);
        Assert.Equal(600, cd.m_nInterval);

        cd.Load(true, 1, 2);
        Assert.Equal(2, cd.GetLeftTime());
        Thread.Sleep(1100);
        Assert.Equal(1, cd.GetLeftTime());

        cd.Load(false, 0, 2);
        Assert.Equal(0, cd.GetLeftTime());
    }

    // The battle sky sends its first cloud one second of game time after it starts; while the game
    // is paused (timeScale 0) no game time passes, so no cloud comes.
    [Fact]
    public void FirstCloudComesAfterOneSecondOfGameTime()
    {
        GameObject objCloud = new GameObject("TimerTestsCloud");
        GameObject objSky = new GameObject("TimerTestsSky");
        GestureCameraTarget sky = objSky.AddComponent<GestureCameraTarget>();
        sky.m_tranLeftBottom = new GameObject("TimerTestsLB").transform;
        sky.m_tranRightTop = new GameObject("TimerTestsRT").transform;
        sky.m_tranRightTop.position = new Vector3(10, 5, 0);
        sky.m_objCloudAsset = new GameObject[] { objCloud };
        float fScale = Time.timeScale;
        try
        {
            Time.timeScale = 0f;
            for (int i = 0; i < 60; ++i)
            {
                EngineHost.RunFrame();
            }
            Assert.Null(GameObject.Find("TimerTestsCloud(Clone)"));

            Time.timeScale = 1f;
            for (int i = 0; i < 25; ++i)
            {
                EngineHost.RunFrame();
            }
            Assert.Null(GameObject.Find("TimerTestsCloud(Clone)"));
            for (int i = 0; i < 10; ++i)
            {
                EngineHost.RunFrame();
            }
            Assert.NotNull(GameObject.Find("TimerTestsCloud(Clone)"));
        }
        finally
        {
            Time.timeScale = fScale;
            Object.Destroy(GameObject.Find("TimerTestsCloud(Clone)"));
            Object.Destroy(objSky);
            Object.Destroy(objCloud);
            Object.Destroy(sky.m_tranLeftBottom.gameObject);
            Object.Destroy(sky.m_tranRightTop.gameObject);
        }
    }
}
