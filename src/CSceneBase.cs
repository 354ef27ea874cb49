// Scene script that CSceneMgr drives; a scene starts once its preload is marked complete. The
// base marks it at once, a subclass that preloads overrides OnScenePrefLoad and marks it itself.
public class CSceneBase : IBaseMain
{
    public string szSceneName;
    private bool m_bPrefLoadComplete = false;

    public override void OnScenePrefLoad()
    {
        SetPrefLoadComplelte();
    }

    public bool IsPrefLoadComplete()
    {
        return m_bPrefLoadComplete;
    }

    protected void SetPrefLoadComplelte()
    {
        m_bPrefLoadComplete = true;
    }
}
