/*
 * Keeps one registry of UI windows (CUIBase), each found by its UIIdentity, and drives their
 * creation, visibility, depth order, deletion and load bookkeeping. CreateUI loads a prefab
 * synchronously from Resources, registers the window and sends its first visibility through
 * SetUIVisiable. SetUIVisiable adds the window to, or removes it from, its layer's shown list and
 * recomputes its UILayerContral depth from the layer's base or from the window shown just before
 * it. Move-layer windows are also kept in m_listUIDepthData_LayerMove, whose last entry counts as
 * the top; a press on the UI camera raises the pressed window there, and the close helpers walk
 * this list. Update merges queued CLoadTask entries and folds duplicate requests for one identity
 * into a single task, and OnLoadComplete registers windows loaded through those tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CUIManager
{
    /// <summary>
    /// Layers in the order GetDepthToDepthAspect walks them; UILayer_Max only bounds that loop and
    /// has neither a depth base nor a window dictionary.
    /// </summary>
    public enum UILayer : int
    {
        UILayer_Null = 0,
        UILayer_Stay,
        UILayer_Move,
        UILayer_Tip,
        UILayer_Help,
        UILayer_Top,
        UILayer_Other,
        UILayer_Load,
        UILayer_Max,
    }

    /// <summary>
    /// Bit flags read from a window's layer flag: Repellent makes a newly shown Move window hide
    /// the Move window shown before it, and TryCloseMoveLayer_Single skips windows that carry
    /// Exclusive.
    /// </summary>
    public enum UIMoveLayerFlag : int
    {
        UIMoveLayerFlag_Null            = 0,
        UIMoveLayerFlag_Repellent       = 1 << 0,
        UIMoveLayerFlag_Exclusive       = 1 << 1,
    }
        
    private static CUIManager m_Instance;
    protected bool m_bUIInput = false;
    protected Camera m_objUICamera;
    /// <summary>
    /// Main registry, used by every identity lookup and by SetScale and ChgLevel; CreateUI adds
    /// with Dictionary.Add, which throws on an identity already present, while OnLoadComplete
    /// checks first and only warns.
    /// </summary>
    protected Dictionary<CClientPreload_UI.UIIdentity, CUIBase> m_mUIBase_UIIdentity = new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>();
    /// <summary>
    /// Reverse lookup from the MonoBehaviour that GetComponent returns on the window's root object;
    /// filled only by OnLoadComplete and emptied by DeleteUI.
    /// </summary>
    protected Dictionary<MonoBehaviour, CUIBase> m_mUIBase_MonoBehaviour = new Dictionary<MonoBehaviour, CUIBase>();
    /// <summary>
    /// Per-layer window dictionaries, created in the constructor for every layer except Null and
    /// Max, so GetLayer returns null for those two.
    /// </summary>
    protected Dictionary<UILayer, Dictionary<CClientPreload_UI.UIIdentity, CUIBase>> m_mUILayer = new Dictionary<UILayer, Dictionary<CClientPreload_UI.UIIdentity, CUIBase>>();
    /// <summary>
    /// Base depth of each layer: the first window shown on a layer starts here, and
    /// GetDepthToDepthAspect subtracts these values in layer order.
    /// </summary>
    protected Dictionary<UILayer, int> m_mUIDepthAspect = new Dictionary<UILayer, int>();
    /// <summary>
    /// Move-layer windows in stacking order; ToTopMoveLayerDepthAspect treats the last entry as the
    /// top, and TryCloseMoveLayer_Single examines it first.
    /// </summary>
    protected List<CDepthData> m_listUIDepthData_LayerMove = new List<CDepthData>();
    /// <summary>
    /// Step placed between layers in GetDepthToDepthAspect and between Move windows in
    /// ToTopMoveLayerDepthAspect, where it is cast to int, giving 1.
    /// </summary>
    protected float m_fUIDepthAspectOffset = 1;

    protected List<CLoadTask> m_listLoadTask = new List<CLoadTask>();
    /// <summary>
    /// Update moves every entry of this list into m_listLoadTask before processing, so a task
    /// queued here waits until the next Update call at most.
    /// </summary>
    protected List<CLoadTask> m_listLoadTask_Delay = new List<CLoadTask>();

    // 显示的UI
    protected Dictionary<UILayer, List<CUIBase>> m_mapShow = new Dictionary<UILayer, List<CUIBase>>();

    /// <summary>
    /// Null (-4000) and Other (-3500) sit lowest; the rest rise from Stay (-3000) to Load (-200),
    /// so windows on later entries get larger depths.
    /// </summary>
    private CUIManager()
    {
        m_mUIDepthAspect.Add(UILayer.UILayer_Null, -4000);
        m_mUIDepthAspect.Add(UILayer.UILayer_Other, -3500);
        m_mUIDepthAspect.Add(UILayer.UILayer_Stay, -3000);
        m_mUIDepthAspect.Add(UILayer.UILayer_Move, -2750);
        m_mUIDepthAspect.Add(UILayer.UILayer_Tip, -800);
        m_mUIDepthAspect.Add(UILayer.UILayer_Help, -550);
        m_mUIDepthAspect.Add(UILayer.UILayer_Top, -350);
        m_mUIDepthAspect.Add(UILayer.UILayer_Load, -200);

        m_mUILayer.Add(UILayer.UILayer_Stay, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Move, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Tip, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Help, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Top, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Other, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
        m_mUILayer.Add(UILayer.UILayer_Load, new Dictionary<CClientPreload_UI.UIIdentity, CUIBase>());
    }
        
    /// <summary>
    /// Created lazily on first access; after Destroy, the next access builds a new manager with
    /// empty registries.
    /// </summary>
    public static CUIManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CUIManager();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// Gives every registered window the same scale, skipping null entries.
    /// </summary>
    public void SetScale(float fScale)
    {
        foreach (var kvp in m_mUIBase_UIIdentity)
        {
            CUIBase objCUIBase = kvp.Value;
            if (objCUIBase != null)
            {
                objCUIBase.Scale = fScale;
            }
        }
    }
        
    public void SetUICamera( Camera objUICamera)
    {
        m_objUICamera = objUICamera;
    }

    /// <summary>
    /// Logs a warning instead of throwing when the identity is not registered.
    /// </summary>
    public void SetUIVisiable(CClientPreload_UI.UIIdentity emUIIdentity, bool bVisiable, bool chgAni = true)
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if (objCUIBase == null)
        {
            Debug.LogWarning( "SetUIVisiable emUIIdentity = " + emUIIdentity.ToString() + " bVisiable = " + bVisiable.ToString());
            return;
        }

        SetUIVisiable(objCUIBase, bVisiable, false, chgAni);
    }

    /// <summary>
    /// Returns early when the window already has the requested state, unless this is its first
    /// change, so the first call after creation always runs the depth bookkeeping and callbacks.
    /// </summary>
    public void SetUIVisiable(CUIBase objCUIBase, bool bVisiable, bool bOnLoadComplete, bool chgAni = true)
    {
        if (objCUIBase.GetVisiable() == bVisiable && !objCUIBase.GetIsFirstChangeVisiable())
        {
            return;
        }

        // Depth is set before SetVisible, so the window is shown at its new depth.
        if (bVisiable)
        {
            AddToDepthAspect(objCUIBase);
        }
        else
        {
            DelFromDepthAspect(objCUIBase);
        }
                            
        objCUIBase.SetVisible(bVisiable, chgAni);

        {
            // Components that implement IMonoUIBase hear of the change after CUIBase.SetVisible
            // has run.
            IMonoUIBase objIMonoUIBase = objCUIBase.GetObj().GetComponent<IMonoUIBase>();
            if (objIMonoUIBase != null)
            {
                objIMonoUIBase.OnVisibleChange(bVisiable);
            }
        }
    }

    /// <summary>
    /// Toggles visibility with animation; an unregistered identity changes nothing.
    /// </summary>
    public void ChangeUIVisiable(CClientPreload_UI.UIIdentity emUIIdentity)
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if (objCUIBase != null)
        {
            SetUIVisiable(emUIIdentity, !objCUIBase.GetVisiable(), true);
        }
    }

    public bool IsUIVisible(CClientPreload_UI.UIIdentity emUIIdentity)
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if (objCUIBase != null)
        {
            return objCUIBase.GetVisiable();
        }
        return false;
    }

    public Camera GetUICamera()
    {
        return m_objUICamera;
    }

    public void SetUIInput(bool bUse)
    {
        m_bUIInput = bUse;
    }

    public bool GetUIInput()
    {
        return m_bUIInput;
    }

    public CUIBase GetUI(CClientPreload_UI.UIIdentity emUIIdentity)
    {
        CUIBase objLayer;
        if (m_mUIBase_UIIdentity.TryGetValue(emUIIdentity, out objLayer))
        {
            return objLayer;
        }
        return null;
    }

    /// <summary>
    /// Only windows registered through OnLoadComplete are found here, because CreateUI does not add
    /// to this map.
    /// </summary>
    public CUIBase GetUI(MonoBehaviour objMono)
    {
        CUIBase objObj;
        if (m_mUIBase_MonoBehaviour.TryGetValue(objMono, out objObj))
        {
            return objObj;
        }
        return null;
    }

    /// <summary>
    /// Returns null for UILayer_Null and UILayer_Max, which have no dictionary.
    /// </summary>
    public Dictionary<CClientPreload_UI.UIIdentity,CUIBase> GetLayer(UILayer emLayer)
    {
        Dictionary<CClientPreload_UI.UIIdentity, CUIBase> objLayer;
        if (m_mUILayer.TryGetValue(emLayer, out objLayer))
        {
            return objLayer;
        }
        return null;
    }

    /// <summary>
    /// Null when the identity is not registered; otherwise whatever GetComponent finds on the
    /// window object, which can also be null.
    /// </summary>
    public T GetUIScript<T>(CClientPreload_UI.UIIdentity emUIIdentity) where T : MonoBehaviour
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if (objCUIBase != null)
        {
            return objCUIBase.GetObj().GetComponent<T>();
        }
        return null;
    }

    /// <summary>
    /// Linear scan comparing each registered window's GameObject with the root's; null when no
    /// registered window owns that root.
    /// </summary>
    protected CUIBase GetUIBase(UIRoot root)
    {
        foreach (var kvp in m_mUIBase_UIIdentity)
        {
            CUIBase objCUIBase = kvp.Value;
            if (objCUIBase.GetObj() == root.gameObject)
            {
                return objCUIBase;
            }
        }
        return null;
    }

    public float GetDepthAspectOffset()
    {
        return m_fUIDepthAspectOffset;
    }

    /// <summary>
    /// Counts down from the UI camera's far clip plane: each layer below emLayer subtracts its base
    /// plus twice the offset, and emLayer itself subtracts one more offset. For UILayer_Move with
    /// offset 1 and far plane F, Stay gives F - 1 + 3000 - 1 = F + 2998, then Move subtracts 1 and
    /// stops at F + 2997. SetUICamera must have been called first.
    /// </summary>
    public float GetDepthToDepthAspect( UILayer emLayer)
    {
        float fValue = 0;

        // 加自身数值
        fValue += GetUICamera().farClipPlane;

        // 添加其它层数值
        for ( int nLayer = (int)UILayer.UILayer_Null; nLayer < (int)UILayer.UILayer_Max; ++nLayer)
        {
            // Null is skipped, so counting starts at Stay.
            if ( nLayer > (int)UILayer.UILayer_Null )
            {
                fValue -= m_fUIDepthAspectOffset;
                if (nLayer < (int)emLayer)
                {
                    fValue -= GetDepthAspect((UILayer)nLayer);
                    fValue -= m_fUIDepthAspectOffset;
                }
                else if (nLayer == (int)emLayer)
                {
                    break;
                }
            }
        }

        return fValue;
    }

    /// <summary>
    /// Returns 0 for a layer without a base; only UILayer_Max lacks one.
    /// </summary>
    public int GetDepthAspect( UILayer emLayer )
    {
        int nValue = 0;
        if (m_mUIDepthAspect.TryGetValue(emLayer, out nValue))
        {
            return nValue;
        }
        return 0;
    }

    /// <summary>
    /// Appends the window to its layer's shown list and moves its UILayerContral depth while
    /// keeping its offset Depth - MinDepth. The first window on a layer starts at the layer base:
    /// on Stay, Depth 5 and MinDepth 2 give -3000 + 3 = -2997. A later window starts just past the
    /// previous one: a previous MaxDepth of -2990 with Depth 10 and MinDepth 10 gives -2990 + 0 + 1
    /// = -2989. The window must carry a UILayerContral.
    /// </summary>
    protected void AddToDepthAspect(CUIBase objCUIBase)
    {
        UILayerContral objUILayerContral = objCUIBase.GetObj().GetComponent<UILayerContral>();
        UILayer objLayer = objCUIBase.GetUILayer();

        if (!m_mapShow.ContainsKey(objLayer))
            m_mapShow.Add(objLayer, new List<CUIBase>());

        var list = m_mapShow[objLayer];
        int offset = list.Count;
        if (offset > 0)
        {
            bool exc = true;
            // A repellent Move window hides the previous Move window instead. That call removes
            // the previous window from this same list, and the new window keeps its current Depth.
            if (objLayer == UILayer.UILayer_Move && CComFunc.HasFlag(objCUIBase.GetLayerFlag(), (int)UIMoveLayerFlag.UIMoveLayerFlag_Repellent))
            {
                var preCUIBase = list[offset - 1];
                if (preCUIBase != null)
                {
                    SetUIVisiable(preCUIBase, false, false);
                }

                exc = false;
            }

            if (exc)
            {
                var preCUIBase = list[offset - 1];
                var pre = preCUIBase.GetObj().GetComponent<UILayerContral>();
                objUILayerContral.Depth = pre.MaxDepth + (objUILayerContral.Depth - objUILayerContral.MinDepth) + 1;
            }
        }
        else
        {
            objUILayerContral.Depth = GetDepthAspect(objLayer) + (objUILayerContral.Depth - objUILayerContral.MinDepth);
        }

        // The list is kept in show order, so its last entry is the one the next window stacks on.
        list.Add(objCUIBase);
    }

    /// <summary>
    /// Removes the first entry whose GameObject has the same instance ID; unknown windows and empty
    /// layers are ignored.
    /// </summary>
    protected void DelFromDepthAspect(CUIBase objCUIBase)
    {
        List<CUIBase> list = null;
        if (m_mapShow.TryGetValue(objCUIBase.GetUILayer(), out list))
        {
            if (list.Count == 0)
                return;

            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].GetObj().GetInstanceID() == objCUIBase.GetObj().GetInstanceID())
                {
                    list.RemoveAt(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Raises a pressed Move-layer window: every other tracked Move window's Depth drops by the
    /// offset (1), the pressed one is set to -1, and its entry moves to the end of the list.
    /// Presses on other layers change nothing, nor do presses on roots no registered window owns or
    /// presses while nothing is tracked. Pressing the window already on top returns at once.
    /// </summary>
    protected void ToTopMoveLayerDepthAspect(UIRoot objDestRoot)
    {
        // 空白点击
        if (m_listUIDepthData_LayerMove.Count <= 0)
        {
            return;
        }

        CUIBase objDestCUIBase = GetUIBase(objDestRoot);
        if (objDestCUIBase == null)
        {
            return;
        }

        switch (objDestCUIBase.GetUILayer())
        {
            case UILayer.UILayer_Stay:
            case UILayer.UILayer_Tip:
            case UILayer.UILayer_Help:
            case UILayer.UILayer_Top:
            case UILayer.UILayer_Other:
            case UILayer.UILayer_Load:
                {
                }
                break;
            case UILayer.UILayer_Move:
                {
                    if (objDestCUIBase == m_listUIDepthData_LayerMove[m_listUIDepthData_LayerMove.Count-1].objCUIBase)
                    {
                        return;
                    }

                    float fDest = GetDepthToDepthAspect(objDestCUIBase.GetUILayer());
                    int nDest = -1;
                    CDepthData objCDepthDataTop = null;
                    for( int i = 0; i < m_listUIDepthData_LayerMove.Count; ++i)
                    {
                        if (objDestCUIBase == m_listUIDepthData_LayerMove[i].objCUIBase)
                        {
                            nDest = i;
                            objCDepthDataTop = m_listUIDepthData_LayerMove[i];
                        }
                        else
                        {
                            UIRoot objRoot = m_listUIDepthData_LayerMove[i].objCUIBase.GetObj().GetComponent<UIRoot>();
                            UILayerContral objUILayerContral = objRoot.GetComponent<UILayerContral>();
                            objUILayerContral.Depth -= (int)m_fUIDepthAspectOffset;
                        }
                    }
                    
                    // Only a window found in the tracked list is raised and moved to the end.
                    if ( nDest >= 0 && nDest < m_listUIDepthData_LayerMove.Count)
                    {

                        UIRoot objRoot = objDestCUIBase.GetObj().GetComponent<UIRoot>();
                        UILayerContral objUILayerContral = objRoot.GetComponent<UILayerContral>();
                        objUILayerContral.Depth = -(int)m_fUIDepthAspectOffset;
                        m_listUIDepthData_LayerMove.RemoveAt(nDest);
                        m_listUIDepthData_LayerMove.Add(objCDepthDataTop);
                    }
                }
                break;
            case UILayer.UILayer_Null:
                {
                }
                break;
            default:
                {
                    // Reached for UILayer_Max or any value outside the named layers.
                    Debug.LogError("CUIManager ToTopDepthAspect : " + objDestCUIBase.GetUILayer().ToString() + " -> " + objDestCUIBase.GetObj().name);
                }
                break;
        }
    }

    /// <summary>
    /// Acts only on presses seen by CWorld's UI camera over an object; the nearest UIRoot above the
    /// pressed object decides which window to raise.
    /// </summary>
    protected void ProcMouseInput(UICamera.MouseOrTouch pointer,bool bPressed)
    {
        if (pointer.pressedCam == CWorld.Instance.GetUICamera())
        {
            if (pointer.current != null)
            {
                if(bPressed)
                {
                    // 点击事件
                    UIRoot objRoot = NGUITools.FindInParents<UIRoot>(pointer.current);
                    ToTopMoveLayerDepthAspect(objRoot);
                }
            }
        }
    }

    /// <summary>
    /// Hides the most recently stacked Move window that lacks the Exclusive flag and returns true,
    /// closing at most one window per call. Returns false when the list is empty or every entry is
    /// exclusive.
    /// </summary>
    public bool TryCloseMoveLayer_Single()
    {
        // 按先后顺序关闭, 弹出的对话框不需要关闭
        if (m_listUIDepthData_LayerMove.Count > 0)
        {
            for (int i = m_listUIDepthData_LayerMove.Count - 1; i >= 0; --i)
            {
                int nFlag = m_listUIDepthData_LayerMove[i].objCUIBase.GetLayerFlag();
                if (!CComFunc.HasFlag(nFlag, (int)UIMoveLayerFlag.UIMoveLayerFlag_Exclusive))
                {
                    SetUIVisiable(m_listUIDepthData_LayerMove[i].objCUIBase, false, false);
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Hides every tracked Move window, exclusive ones included, by calling CUIBase.SetVisible
    /// directly, so neither the shown lists nor IMonoUIBase are touched; the tracking list is then
    /// emptied. Returns false only when nothing was tracked.
    /// </summary>
    public bool TryCloseMoveLayer_Whole()
    {
        // 按先后顺序关闭, 弹出的对话框不需要关闭
        if (m_listUIDepthData_LayerMove.Count > 0)
        {
            for (int i = 0; i < m_listUIDepthData_LayerMove.Count; ++i)
            {
                CUIBase objCUIBase = m_listUIDepthData_LayerMove[i].objCUIBase;
                objCUIBase.SetVisible(false, true);
            }

            m_listUIDepthData_LayerMove.Clear();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Identities are gathered first because DeleteUI removes entries from m_mUIBase_UIIdentity,
    /// and removing them inside the foreach would make the enumerator throw.
    /// </summary>
    public void ChgLevel()
    {
        Stack<CClientPreload_UI.UIIdentity> objStack = new Stack<CClientPreload_UI.UIIdentity>();

        foreach (var kvp in m_mUIBase_UIIdentity)
        {
            if ( kvp.Value.GetChgLvDestory() )
            {
                objStack.Push(kvp.Key);
            }
        }

        while (objStack.Count != 0)
        {
            DeleteUI(objStack.Pop());
        }
    }

    /// <summary>
    /// Unregisters and destroys one window. Returns early for an unknown identity or for a window
    /// whose GameObject is already destroyed, which Unity's object bool check reports as false.
    /// </summary>
    public void DeleteUI( CClientPreload_UI.UIIdentity emUIIdentity)
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if ( objCUIBase == null)
        {
            return;
        }

        if (!objCUIBase.GetObj())
        {
            return;
        }

        DelFromDepthAspect(objCUIBase);
        XTLoadMgr.Inst.Destroy(objCUIBase.GetObj());
        Dictionary<CClientPreload_UI.UIIdentity, CUIBase> objLayer = GetLayer(objCUIBase.GetUILayer());
        if (objLayer != null)
        {
            objLayer.Remove(emUIIdentity);
        }
        m_mUIBase_UIIdentity.Remove(emUIIdentity);
        m_mUIBase_MonoBehaviour.Remove(objCUIBase.GetObj().GetComponent<MonoBehaviour>());

        // Move windows also leave the stacking list; only the first entry with this identity is
        // removed.
        if (objCUIBase.GetUILayer() == UILayer.UILayer_Move)
        {
            CDepthData objCDepthData = null;
            foreach (CDepthData depthdata in m_listUIDepthData_LayerMove)
            {
                if (depthdata.objCUIBase.GetUIIdentity() == emUIIdentity)
                {
                    objCDepthData = depthdata;
                    break;
                }
            }

            if (objCDepthData != null)
            {
                m_listUIDepthData_LayerMove.Remove(objCDepthData);
            }
        }
    }

    /// <summary>
    /// Each call merges in delayed tasks, examines every unfinished task, then removes the tasks
    /// that were already done, so a task finished during this pass is removed on the next call.
    /// </summary>
    public void Update()
    {
        {
            if (m_listLoadTask_Delay.Count > 0)
            {
                foreach (var cLoadTask in m_listLoadTask_Delay)
                {
                    m_listLoadTask.Add(cLoadTask);
                }
                m_listLoadTask_Delay.Clear();
            }

            if (m_listLoadTask.Count <= 0)
            {
                return;
            }

            List<CLoadTask> listFinish = new List<CLoadTask>();
            foreach (var cLoadTask in m_listLoadTask)
            {
                if (!cLoadTask.GetDone())
                {
                    // A single-instance request whose window is already registered applies its
                    // first visibility, runs the caller's callback with the existing object and
                    // finishes the task.
                    if (!cLoadTask.bCreateMulti)
                    {
                        CUIBase objCUIBase = GetUI(cLoadTask.objReq.GetUIIdentity());
                        if (objCUIBase != null)
                        {
                            SetUIVisiable(objCUIBase.GetUIIdentity(), objCUIBase.GetFirstVisiable());
                            if (cLoadTask.objReq.GetLoadCompleteDelegate() != null)
                            {
                                cLoadTask.objReq.GetLoadCompleteDelegate()(objCUIBase.GetObj(), cLoadTask.objReq.GetData());
                            }
                            cLoadTask.bReq = true;
                            cLoadTask.SetDone(true, false);
                        }
                        else
                        {
                            // Not registered yet: the first task in the list with the same
                            // identity and instance mode owns the load. A later duplicate hands
                            // its callback and data to the owner's listTask, which OnLoadComplete
                            // replays, and finishes at once if the owner already has; the owner
                            // finds itself first and just stops searching.
                            bool bCombine = false;
                            bool bIsDone = false;
                            foreach (var destTask in m_listLoadTask)
                            {
                                if (destTask.objReq.GetUIIdentity() == cLoadTask.objReq.GetUIIdentity() && destTask.bCreateMulti == cLoadTask.bCreateMulti)
                                {
                                    if (destTask != cLoadTask)
                                    {
                                        if (destTask.listTask == null)
                                        {
                                            destTask.listTask = new List<CReqTask>();
                                        }
                                        CReqTask objCReqTask = new CReqTask();
                                        objCReqTask.load = cLoadTask.objReq.GetLoadCompleteDelegate();
                                        objCReqTask.data = cLoadTask.objReq.GetData();
                                        destTask.listTask.Add(objCReqTask);

                                        bCombine = true;
                                        bIsDone = destTask.GetDone();
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            if (bCombine)
                            {
                                if (bIsDone)
                                {
                                    cLoadTask.SetDone(true, false);
                                }
                            }

                            cLoadTask.bReq = true;
                        }
                    }
                    else
                    {
                        // 多实例
                        cLoadTask.bReq = true;
                    }
                }
                else
                {
                    listFinish.Add(cLoadTask);
                }
            }

            // Removal waits until after the loop because changing m_listLoadTask inside its
            // foreach would throw.
            foreach (var cLoadTask in listFinish)
            {
                m_listLoadTask.Remove(cLoadTask);
            }
        }
    }

    /// <summary>
    /// Returns null when the resource is missing or is not a GameObject.
    /// </summary>
    private GameObject LoadUI(string strPath)
    {
        return Resources.Load(strPath) as GameObject;
    }

    /// <summary>
    /// Load callback for tasks: data must be the CLoadTask and obj the loaded GameObject.
    /// Single-instance tasks register the window in all three maps, call CUIBase.OnLoadComplete and
    /// then run every callback merged in by Update; a second arrival for a registered identity is
    /// logged and left unfinished. Multi-instance objects are not registered: their first UIAnchor
    /// gets the UI camera, they survive scene loads, and the request's own callback runs.
    /// </summary>
    private void OnLoadComplete( UnityEngine.Object obj, object data)
    {
        GameObject objGameObject = obj as GameObject;
        CLoadTask objCLoadTask = data as CLoadTask;
        UIRoot objRoot = objGameObject.GetComponent<UIRoot>();

        if (!objCLoadTask.bCreateMulti)
        {
            // 加入管理队列
            CUIBase objCUIBase;
            if (m_mUIBase_UIIdentity.TryGetValue(objCLoadTask.objReq.GetUIIdentity(), out objCUIBase) )
            {
                Debug.LogWarning("CUIManager OnLoadComplete 单实例多次创建!!!" + objCLoadTask.objReq.GetUIIdentity());
                return;
            }

            m_mUIBase_UIIdentity.Add(objCLoadTask.objReq.GetUIIdentity(), objCLoadTask.objReq);
            m_mUIBase_MonoBehaviour.Add(objGameObject.GetComponent<MonoBehaviour>(), objCLoadTask.objReq);
            Dictionary<CClientPreload_UI.UIIdentity, CUIBase> objLayer = GetLayer(objCLoadTask.objReq.GetUILayer());
            if (objLayer != null)
            {
                objLayer.Add(objCLoadTask.objReq.GetUIIdentity(), objCLoadTask.objReq);
            }
            objCLoadTask.objReq.OnLoadComplete(objGameObject);

            if (objCLoadTask.listTask != null)
            {
                foreach (var cReqTask in objCLoadTask.listTask)
                {
                    if (cReqTask.load != null)
                    {
                        cReqTask.load(obj, cReqTask.data);
                    }
                }
            }

            // SetDone with bJam true also logs a warning naming this identity.
            objCLoadTask.SetDone(true, true);
        }
        else
        {
            if (objRoot != null)
            {

                // Inactive children are searched too; only the first anchor found gets the camera.
                UIAnchor[] arrUIAnchor = objGameObject.GetComponentsInChildren<UIAnchor>(true);
                if (arrUIAnchor != null)
                {
                    if (arrUIAnchor.Length > 0)
                    {
                        if (arrUIAnchor[0] != null)
                        {
                            arrUIAnchor[0].uiCamera = Instance.GetUICamera();
                        }
                    }
                }
            }

            UnityEngine.Object.DontDestroyOnLoad(objGameObject);
            if ( objCLoadTask.objReq.GetLoadCompleteDelegate() != null)
            {
                objCLoadTask.objReq.GetLoadCompleteDelegate()(obj, objCLoadTask.objReq.GetData());
            }
            else
            {
                Debug.LogWarning("objCLoadTask.objReq.GetLoadComplateDelegate() == null -> " + objGameObject.ToString());
            }
            objCLoadTask.SetDone(true, true);
        }
    }

    /// <summary>
    /// Entry of the Move stacking list; only objCUIBase is read in this class.
    /// </summary>
    public class CDepthData
    {
        public float fValue;
        public float fSize;
        public CUIBase objCUIBase;
    }
    /// <summary>
    /// A duplicate request's callback and data, replayed by OnLoadComplete once the owning task's
    /// window has loaded.
    /// </summary>
    public class CReqTask
    {
        public XTLoadTask.OnComplate load;
        public object data;
    }
    /// <summary>
    /// One queued load request; Update sets bReq once it has examined the task, and bDone is read
    /// and written only through GetDone and SetDone.
    /// </summary>
    public class CLoadTask
    {
        public bool bCreateMulti;
        public bool bChgLvDestroy;
        public CUIBase objReq;
        public List<CReqTask> listTask;
        public bool bReq;
        bool bDone;
        public bool GetDone()
        {
            return bDone;
        }

        /// <summary>
        /// Logs a warning each time a task is finished with bJam true, as OnLoadComplete does.
        /// </summary>
        public void SetDone(bool bDone, bool bJam)
        {
            this.bDone = bDone;

            if (bDone && bJam)
            {
                Debug.LogWarning("Try - SetJamAll ->" + objReq.GetUIIdentity().ToString());
            };
        }
    }

    /// <summary>
    /// Synchronous creation: loads and instantiates the prefab and hands it to a new CUIBase; a
    /// missing prefab is logged and nothing is registered. Otherwise the window goes into the
    /// identity map only, then gets its first visibility, IMonoUIBase.OnLoadComplete,
    /// CStringContainer text on every UILabel including inactive ones, and last the caller's
    /// callback, so the callback sees a fully set-up window.
    /// </summary>
    public void CreateUI(CClientPreload_UI.UIIdentity emUIIdentity, UILayer emUILayer, int nFlag, string strPath, bool bVisiable, XTLoadTask.OnComplate load, object data, bool bCreateMulti, bool bChgLvDestroy = false)
    {
        CUIBase objNewReq = new CUIBase(emUIIdentity, emUILayer, nFlag, strPath, bVisiable, load, data, bChgLvDestroy);
        GameObject obj = Resources.Load(strPath) as GameObject;
        if (obj != null)
        {
            objNewReq.OnLoadComplete(GameObject.Instantiate(obj) as GameObject);
        }
        else
        {
            Debug.Log(strPath + "  Load   NULL");
            return;
        }

        // Throws ArgumentException if the identity is already registered.
        m_mUIBase_UIIdentity.Add(emUIIdentity, objNewReq);
        SetUIVisiable(objNewReq, bVisiable, true);

        IMonoUIBase objIMonoUIBase = objNewReq.GetObj().GetComponent<IMonoUIBase>();
        if (objIMonoUIBase != null)
        {
            objIMonoUIBase.OnLoadComplete(data);
        }

        // 设置文字
        UILabel[] arrUILabel = objNewReq.GetObj().GetComponentsInChildren<UILabel>(true);
        foreach (UILabel objUILabel in arrUILabel)
        {
            CStringContainer.Instance.SetUIStringContent(objUILabel);
        }

        if (load != null)
        {
            load(objNewReq.GetObj(), data);
        }
    }

    /// <summary>
    /// Layer, flag and prefab path come from the CTBLInfo row for this identity. strLayer must
    /// spell an enum member name such as UILayer_Move, or Enum.Parse throws; a missing row is
    /// logged and nothing is created.
    /// </summary>
    public void CreateUI(CClientPreload_UI.UIIdentity emUIIdentity, bool bFristVisiable, XTLoadTask.OnComplate load, object data, bool bCreateMulti = false, bool bChgLvDestroy = false)
    {
        CTBLInfo.CUIPrefab objCUIPrefab = CTBLInfo.Inst.GetUI((int)emUIIdentity);
        if (objCUIPrefab != null)
        {
            UILayer layer = (UILayer)Enum.Parse(typeof(UILayer), objCUIPrefab.strLayer);
            CreateUI(emUIIdentity, layer, objCUIPrefab.nLayerFlag, objCUIPrefab.strPath, bFristVisiable, load, data, bCreateMulti, bChgLvDestroy);
        }
        else
        {
            Debug.LogError("CUIManager CreateUI " + emUIIdentity.ToString() + " TBLInfo 无法找到");
        }

    }

    /// <summary>
    /// Creates and shows the window when absent; otherwise shows it and calls the callback
    /// directly, so the callback runs in both cases.
    /// </summary>
    public void EnforceOpenUI(CClientPreload_UI.UIIdentity emUIIdentity, XTLoadTask.OnComplate load = null, object data = null, bool bCreateMulti = false)
    {
        CUIBase objCUIBase = GetUI(emUIIdentity);
        if (objCUIBase == null)
        {
            Debug.Log("Create UI " + emUIIdentity.ToString());
            CreateUI(emUIIdentity, true, load, data, bCreateMulti);
        }
        else
        {
            SetUIVisiable(emUIIdentity, true, true);

            if (load != null)
            {
                load(objCUIBase.GetObj(), data);
            }
        }
    }

    /// <summary>
    /// If creation fails, GetUI returns null and the GetObj call throws NullReferenceException.
    /// </summary>
    public TComponent EnforceOpenUI<TComponent>(CClientPreload_UI.UIIdentity emUIIdentity, XTLoadTask.OnComplate load = null
                    , object data = null, bool bCreateMulti = false) where TComponent:UnityEngine.Component
    {
        EnforceOpenUI( emUIIdentity, load, data, bCreateMulti);
        return GetUI(emUIIdentity).GetObj().GetComponent<TComponent>();
    }

    /// <summary>
    /// Hides every shown window on the layer without animation and empties the shown list; it calls
    /// CUIBase.SetVisible directly, so IMonoUIBase is not notified and the Move tracking list is
    /// unchanged.
    /// </summary>
    public void CloseLayer(UILayer layer)
    {
        List<CUIBase> list = null;
        if (m_mapShow.TryGetValue(layer, out list))
        {
            foreach (var cui in list)
            {
                cui.SetVisible(false, false);
            }
            m_mapShow[layer].Clear();
        }
    }
}
