/*
 * Keeps a list of running move simulations, each linking two movable objects as a single or a pair
 * move, and drives them every frame. AddTask, AddSingleTask and AddPairTask call the Create
 * helpers. These scan existing tasks through the Check methods to reuse, refuse or replace a task
 * before appending a new one. Update calls TryMove on each running task and moves those that have
 * arrived or failed into the aborted list. It then fires their callbacks and NotifyMoveOver on the
 * participants and clears that list. BreakMoving and BreakPair only mark tasks Failed, so their
 * notification comes on the following Update.
 */
using UnityEngine;
using System.Collections.Generic;

// 移动管理器 
public class CMoveSimMgr
{
    /// <summary>
    /// Result of CheckSingleObj and CheckPairObj: NotExists when the task does not block a new one,
    /// ExistsEach when both objects are already in the task, ExistsAny when only one is and it
    /// conflicts.
    /// </summary>
    public enum EM_CheckObjRet
    {
        EM_CheckObjRet_NotExists,
        EM_CheckObjRet_ExistsEach,
        EM_CheckObjRet_ExistsAny
    }

    // 正在进行的
    private List<CMoveSimulation> m_lstRMS = new List<CMoveSimulation>();
    // 已中断的
    private List<CMoveSimulation> m_lstAbortedRMS = new List<CMoveSimulation>();
    /// <summary>
    /// Lock object held by AddTask, AddSingleTask, AddPairTask, BreakMoving and BreakPair while
    /// they scan and change m_lstRMS.
    /// </summary>
    private object m_syncObj = new object();

	private CMoveSimMgr(){}

    private static CMoveSimMgr s_instance = null;
    /// <summary>
    /// Lazily creates the shared manager on first call; after Release the next call builds a new
    /// one with empty lists.
    /// </summary>
    public static CMoveSimMgr Inst()
    {
        if (s_instance == null)
        {
            s_instance = new CMoveSimMgr();
        }
        return s_instance;
    }

    /// <summary>
    /// Drops the shared instance, and with it both task lists, without notifying any task still
    /// pending.
    /// </summary>
    public static void Release()
    {
        s_instance = null;
    }

    /// <summary>
    /// Empties both lists without calling any callback or NotifyMoveOver, so pending tasks are
    /// dropped without notice.
    /// </summary>
    public void CleanUp()
    {
        m_lstRMS.Clear();
        m_lstAbortedRMS.Clear();
    }

    public void Update()
    {
        CMoveSimulation rms;
        // Walks backwards so RemoveAt(i) never shifts an unvisited task: with [t0,t1,t2] and t1
        // finishing, t2 has already been visited and t0 keeps index 0.
        int nCount = m_lstRMS.Count;
        // 检测各个模拟移动
        for (int i = nCount - 1; i >= 0; --i )
        {
            // TryMove runs before the state test, so a task that arrives or fails during this call
            // is finished in the same Update; Arrived and every state declared after it count as
            // finished.
            rms = m_lstRMS[i];
            // 尝试进行移动
            rms.TryMove();
            // 如果已经被终止
            if (rms.State >= CMoveSimulation.EM_State.EM_State_Arrived)
            {
                // A task failed by CheckSingleObj with relocate is already in the aborted list, so
                // this test stops it from being notified twice.
                if (!m_lstAbortedRMS.Contains(rms))
                {
                    m_lstAbortedRMS.Add(rms);
                }
                m_lstRMS.RemoveAt(i);
            }
        }

        // 处理已中断的
        if (m_lstAbortedRMS.Count != 0)
        {
            for (int i = m_lstAbortedRMS.Count - 1; i >= 0; --i )
            {
                rms = m_lstAbortedRMS[i];

                // 是否成功
                bool bArrived = rms.State == CMoveSimulation.EM_State.EM_State_Arrived? true : false;
                // 处理回调函数
                if (rms.m_dlgOnMoveOver != null)
                {
                    rms.m_dlgOnMoveOver(bArrived);
                }

                // SoloA is notified for every task, SoloB only for pair tasks.
                rms.SoloA.NotifyMoveOver(bArrived);
                if (rms.GetMoveType() == CMoveSimulation.EM_Type.EM_Type_Pair)
                {
                    rms.SoloB.NotifyMoveOver(bArrived);
                }
                else if (rms.GetMoveType() == CMoveSimulation.EM_Type.EM_Type_Single)
                {
                }
            }  // for (int i = m_lstAbortedRMS.Count - 1; i >= 0; --i )

            // 清空已中断的
            m_lstAbortedRMS.Clear();

        }  // if (m_lstAbortedRMS.Count != 0)
    }    

    /// <summary>
    /// 检测单人任务
    /// </summary>
    /// <param name="rms"></param>
    /// <param name="obj"></param>
    /// <param name="tagObj"></param>
    /// <param name="relocate"></param>
    /// <returns></returns>
    public CMoveSimMgr.EM_CheckObjRet CheckSingleObj(CSingleMoveSimulation rms, IMovableObj obj, IMovableObj tagObj, bool relocate)
    {
        // 是否已存在该对象
        bool bExists = rms.IsExistsObj(obj);
        // Example: if the task reports A present and C absent, calling with obj A and tagObj C
        // gives ExistsAny because A is SoloA's object. Calling with obj C and tagObj A gives
        // NotExists because C is not SoloA's object.
        bool bTagExists = rms.IsExistsObj(tagObj);


        if (bExists && bTagExists)
        {
            return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsEach;
        }
        else if (bExists || bTagExists)
        {
            // 如果是针对当前对象进行操作
            if (obj == rms.SoloA.MoveObj)
            {
                // 如果是再次发起重定位，清除原始的任务，使用新建的任务
                if (relocate)
                {
                    // With relocate, the old task is marked Failed with SoloA's NeedNotify cleared
                    // and queued straight into the aborted list; it is still in m_lstRMS and
                    // leaves it on the next Update.
                    rms.SoloA.NeedNotify = false;
                    rms.State = CMoveSimulation.EM_State.EM_State_Failed;
                    m_lstAbortedRMS.Add(rms);
                }
                return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsAny;
            }
        }

        // Also reached when only one object is present but obj is not SoloA's object, so such a
        // task does not block a new single task.
        return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_NotExists;
    }

    public bool CheckForceSingleObj(CMoveSimulation rms, IMovableObj obj, bool relocate)
    {
        // Matches a task of either type when IsExistsObj reports obj in it.
        return rms.IsExistsObj(obj);
    }

    /// <summary>
    /// 检测强制单人任务
    /// </summary>
    /// <param name="rms"></param>
    /// <param name="obj"></param>
    /// <param name="relocate"></param>
    /// <returns></returns>
    public bool CheckForceSingleAObj(CMoveSimulation rms, IMovableObj obj, bool relocate)
    {
        // Same test as CheckForceSingleObj, but through IsExistsAObj.
        return rms.IsExistsAObj(obj);
    }

    /// <summary>
    /// 检测双人任务
    /// </summary>
    /// <param name="rms"></param>
    /// <param name="obj"></param>
    /// <param name="tagObj"></param>
    /// <returns></returns>
    public CMoveSimMgr.EM_CheckObjRet CheckPairObj(CPairMoveSimulation rms, IMovableObj obj, IMovableObj tagObj)
    {
        // 是否已存在该对象
        bool bExists = rms.IsExistsObj(obj);
        bool bTagExists = rms.IsExistsObj(tagObj);

        // ExistsEach lets CreatePair reuse this task; ExistsAny, when an object is SoloA's or
        // SoloB's, makes CreatePair refuse a new pair.
        if (bExists && bTagExists)
        {
            return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsEach;
        }
        else if(bExists || bTagExists)
        {
            // 如果是针对当前对象进行操作
            if (obj == rms.SoloA.MoveObj || tagObj == rms.SoloA.MoveObj)
            {
                // 再次发起双人任务，直接返回
                return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsAny;
            }
            else if (obj == rms.SoloB.MoveObj || tagObj == rms.SoloB.MoveObj)
            {
                // 再次发起双人任务，直接返回
                return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsAny;
            }
        }

        // Reached when one object is reported present yet matches neither participant's MoveObj.
        return CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_NotExists;
    }

    /// <summary>
    /// 得到单人移动任务
    /// </summary>
    /// <param name="objA"></param>
    /// <param name="objB"></param>
    /// <returns></returns>
    public CSingleMoveSimulation GetSingleTask(IMovableObj objA, IMovableObj objB)
    {
        if (objA == objB)
        {
            return null;
        }

        // Searches only running tasks in insertion order and returns the first single task that
        // reports both objects; the order of objA and objB does not matter.
        foreach (CMoveSimulation rms in m_lstRMS)
        {
            if (rms.GetMoveType() != CMoveSimulation.EM_Type.EM_Type_Single)
            {
                continue;
            }

            if (rms.IsExistsObj(objA) && rms.IsExistsObj(objB))
            {
                return rms as CSingleMoveSimulation;
            }
        }
        return null;
    }

    /// <summary>
    /// 得到双人移动任务
    /// </summary>
    /// <param name="objA"></param>
    /// <param name="objB"></param>
    /// <returns></returns>
    public CPairMoveSimulation GetPairTask(IMovableObj objA, IMovableObj objB)
    {
        if (objA == objB)
        {
            return null;
        }

        // Same search as GetSingleTask, limited to pair tasks.
        foreach (CMoveSimulation rms in m_lstRMS)
        {
            if (rms.GetMoveType() != CMoveSimulation.EM_Type.EM_Type_Pair)
            {
                continue;
            }

            if (rms.IsExistsObj(objA) && rms.IsExistsObj(objB))
            {
                return rms as CPairMoveSimulation;
            }
        }
        return null;
    }

    public CMoveSimulation.EM_Type AddTask(IMovableObj obj, IMovableObj tagObj, bool relocateSingle, CMoveSimulation.Dlg_OnMoveOver dlg = null, CMoveSimulation.Dlg_OnMoveOver dlgTag = null)
    {
        CMoveSimulation task = null;
        // CreatePair returns an existing pair for the same two objects or a new pair, and gives
        // null only when one object is already in another pair task; only then is a single task
        // tried.
        if (obj == tagObj)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        lock (m_syncObj)
        {
            // 1. 尝试创建双人移动任务
            task = CreatePair(CMoveSimulation.EM_Align.EM_Align_Default, obj, tagObj, dlg, dlgTag);
            if (task == null)
            {
                task = CreateSingle(CMoveSimulation.EM_Align.EM_Align_Default, obj, tagObj, relocateSingle, dlg);
            }  // if (task == null)
        }  // lock (m_syncObj)
        // EM_Type_Null means no task was created or reused: either the objects were identical or
        // both creators refused.
        if (task == null)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        return task.GetMoveType();
    }

    public CMoveSimulation.EM_Type AddSingleTask(IMovableObj obj, IMovableObj tagObj, bool relocateSingle, CMoveSimulation.Dlg_OnMoveOver dlg = null, CMoveSimulation.Dlg_OnMoveOver dlgTag = null,
        CMoveSimulation.EM_Align emAlign = CMoveSimulation.EM_Align.EM_Align_Default, float approachDistance = 0, float offsetX = 0, float offsetY = 0)
    {
        CMoveSimulation task = null;
        if (obj == tagObj)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        lock (m_syncObj)
        {
            task = CreateSingle(emAlign, obj, tagObj, relocateSingle, dlg);
        }
        if (task == null)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        // Applied after the lock is released; CreateSingle only returns newly created tasks, so
        // these values go to the new task.
        task.ApproachDistance = approachDistance;
        task.Offset = new Vector2(offsetX, offsetY);
        return task.GetMoveType();
    }

    public CMoveSimulation.EM_Type AddPairTask(IMovableObj obj, IMovableObj tagObj, CMoveSimulation.Dlg_OnMoveOver dlg = null, CMoveSimulation.Dlg_OnMoveOver dlgTag = null,
        CMoveSimulation.EM_Align emAlign = CMoveSimulation.EM_Align.EM_Align_Default, float approachDistance = 0, float offsetX = 0, float offsetY = 0)
    {
        CMoveSimulation task = null;
        if (obj == tagObj)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        lock (m_syncObj)
        {
            task = CreatePair(emAlign, obj, tagObj, dlg);
        }
        if (task == null)
            return CMoveSimulation.EM_Type.EM_Type_Null;
        // If CreatePair returned an existing pair for these objects, these assignments change that
        // running task's approach distance and offset.
        task.ApproachDistance = approachDistance;
        task.Offset = new Vector2(offsetX, offsetY);
        return task.GetMoveType();
    }

    // 尝试创建个双人移动任务
    private CPairMoveSimulation CreatePair(CMoveSimulation.EM_Align emAlign, IMovableObj obj, IMovableObj tagObj, CMoveSimulation.Dlg_OnMoveOver dlg = null, CMoveSimulation.Dlg_OnMoveOver dlgTag = null)
    {
        CPairMoveSimulation rms = null;
        // Scans pair tasks newest first; the first task that reports a conflict decides the
        // outcome, so an older matching task is never reached.
        for (int i = m_lstRMS.Count - 1; i >= 0; --i )
        {
            CMoveSimulation crms = m_lstRMS[i];

            if (crms.GetMoveType() != CMoveSimulation.EM_Type.EM_Type_Pair)
            {
                continue;
            }

            // 进行检测
            CMoveSimMgr.EM_CheckObjRet emCheckRet = CheckPairObj(crms as CPairMoveSimulation, obj, tagObj);
            if (emCheckRet == CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsEach)
            {
                // Both objects are already in this pair, so it is returned as is; the given
                // alignment and callbacks are not applied to it.
                return crms as CPairMoveSimulation;
            }
            else if (emCheckRet == CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsAny)
            {
                return null;
            }
        }

        // 缓存当前的双人移动任务
        rms = new CPairMoveSimulation(emAlign, obj, tagObj, dlg, dlgTag);
        // Appended at the end, so it is the first task seen by the next backward scan.
        m_lstRMS.Add(rms);
        return rms;
    }

    // 尝试创建个单人移动任务
    private CSingleMoveSimulation CreateSingle(CMoveSimulation.EM_Align emAlign, IMovableObj obj, IMovableObj tagObj, bool relocate, CMoveSimulation.Dlg_OnMoveOver dlg = null)
    {
        CSingleMoveSimulation rms = null;
        // Only single tasks are checked, so a pair task involving the same objects does not block
        // a single task.
        for (int i = m_lstRMS.Count - 1; i >= 0; --i )
        {
            CMoveSimulation crms = m_lstRMS[i];

            if (crms.GetMoveType() != CMoveSimulation.EM_Type.EM_Type_Single)
            {
                continue;
            }

            // 进行检测
            CMoveSimMgr.EM_CheckObjRet emCheckRet = CheckSingleObj(crms as CSingleMoveSimulation, obj, tagObj, relocate);
            if (emCheckRet == CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsEach)
            {
                // A single task already covering both objects does not stop creation; the scan
                // continues and another task for the same objects is appended.
                continue;
            }
            else if (emCheckRet == CMoveSimMgr.EM_CheckObjRet.EM_CheckObjRet_ExistsAny && !relocate)
            {
                // Without relocate, any one-sided conflict refuses the request. With relocate,
                // CheckSingleObj has already failed that old task and the scan goes on, so several
                // old tasks can be failed before the new one is added.
                return null;
            }
        }

        // 缓存当前的单人移动任务
        rms = new CSingleMoveSimulation(emAlign, obj, tagObj, dlg);
        m_lstRMS.Add(rms);
        return rms;
    }

    public CSingleMoveSimulation CreateForceSingle(IMovableObj obj, IMovableObj tagObj, bool relocate, CMoveSimulation.Dlg_OnMoveOver dlg = null)
    {
        CSingleMoveSimulation rms = null;
        // Unlike CreateSingle, takes no lock and tests tasks of both types; it refuses when any
        // running task reports obj, and tagObj is not checked.
        for (int i = m_lstRMS.Count - 1; i >= 0; --i)
        {
            CMoveSimulation crms = m_lstRMS[i];
            // 进行检测
            if (CheckForceSingleObj(crms, obj, relocate))
            {
                return null;
            }
        }
        // 缓存当前的单人移动任务
        rms = new CSingleMoveSimulation(CMoveSimulation.EM_Align.EM_Align_Default, obj, tagObj, dlg);
        m_lstRMS.Add(rms);

        return rms;
    }

    // bSingle : 尝试中断以objA为主动共的单人移动
    public CMoveSimulation BreakMoving(IMovableObj obj, bool bSingle = false)
    {
        CMoveSimulation rsm = null;

        lock (m_syncObj)
        {
            // Every matching task not yet Arrived is marked Failed, including tasks already
            // failed. The scan is backwards, so the returned task is the earliest-added match:
            // with matches at indices 0 and 2, index 0 is returned.
            for (int i = m_lstRMS.Count - 1; i >= 0; --i)
            {
                CMoveSimulation cRms = m_lstRMS[i];

                // bSingle switches the membership test to IsExistsAObj.
                if (bSingle)
                {
                    // 如果该对象为主动共，出发的单人移动任务，置为中断状态
                    if (cRms.IsExistsAObj(obj) && cRms.State != CMoveSimulation.EM_State.EM_State_Arrived)
                    {
                        rsm = cRms;
                        cRms.State = CMoveSimulation.EM_State.EM_State_Failed;
                    }
                }
                else
                {
                    if (cRms.IsExistsObj(obj) && cRms.State != CMoveSimulation.EM_State.EM_State_Arrived)
                    {
                        rsm = cRms;
                        cRms.State = CMoveSimulation.EM_State.EM_State_Failed;
                    }
                }
            }
        }

        // Null when nothing matched; failed tasks are removed and notified by the next Update.
        return rsm;
    }

    // 中断双人移动任务
    public void BreakPair(IMovableObj objA, IMovableObj objB)
    {
        lock (m_syncObj)
        {
            for (int i = m_lstRMS.Count - 1; i >= 0; --i)
            {
                CMoveSimulation cRms = m_lstRMS[i];

                // Stops at the first match from the end, so only the most recently added
                // unfinished task holding both objects is failed, whatever its type.
                if (cRms.IsExistsObj(objA) && cRms.IsExistsObj(objB) && cRms.State != CMoveSimulation.EM_State.EM_State_Arrived)
                {
                    cRms.State = CMoveSimulation.EM_State.EM_State_Failed;
                    break;
                }
            }
        }
    }
}
