using UnityEngine;
using Xunit;

[Collection("Engine")]
public class EngineDrivenTests
{
    // CUITweenPos.Begin moves its object from where it stands to the target in Update, frame by frame over the
    // duration, lands exactly on the target and calls its callback once.
    [Fact]
    public void TweenPosReachesTargetOverFrames()
    {
        GameObject go = new GameObject("Tweened");
        go.transform.localPosition = new Vector3(0f, 30f, 0f);
        int nFinished = 0;
        CUITweenPos.Begin(go, new Vector3(60f, -30f, 0f), 0.5f, delegate() { nFinished++; });

        for (int i = 0; i < 5; i++)
        {
            EngineHost.RunFrame();
        }
        float fPart = 5 * EngineHost.FrameTime / 0.5f;
        Assert.InRange(go.transform.localPosition.x, 60f * fPart - 0.01f, 60f * fPart + 0.01f);
        Assert.Equal(0, nFinished);

        for (int i = 0; i < 20; i++)
        {
            EngineHost.RunFrame();
        }
        Assert.Equal(new Vector3(60f, -30f, 0f), go.transform.localPosition);
        Assert.Equal(1, nFinished);
        Object.Destroy(go);
    }
}
