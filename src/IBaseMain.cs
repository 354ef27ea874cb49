/*
 * Base for per-scene main objects, giving empty overridable hooks for the scene lifecycle; only
 * the leave hook does work by default.
 */
using UnityEngine;


public abstract class IBaseMain
{
    public virtual void OnSceneAwake()
    {

    }

    public virtual void OnScenePrefLoad()
    {

    }

    public virtual void OnSceneStart()
    {

    }

    public virtual void OnSceneUpdate()
    {

    }

    public virtual void OnSceneLateUpdate()
    {

    }

    /// <summary>
    /// An override that skips the base call also skips both ChgLevel notifications.
    /// </summary>
    public virtual void OnSceneLeave()
    {
        CUIManager.Instance.ChgLevel();
        XTLoadMgr.Inst.ChgLevel();
    }

    protected IBaseMain()
    {
    }
}
