/*
 * Runs a per-frame move of one or two IMovableObj objects toward target positions that a subclass
 * computes. TryMove drives a small state machine. The first call, or any call after NeedLocate is
 * set, asks LocateSoloPosition to fill each SoloThread's target and switches to Moving; later
 * calls hand stepping to the subclass's _TryMove until the state reaches Arrived or Failed. Each
 * SoloThread owns one object's target, last direction and readiness, and consults GetMoveType to
 * decide when it has arrived.
 */
using UnityEngine;

/// <summary>
/// 角色移动逻辑处理
/// </summary>
public abstract class CMoveSimulation
{
    public enum EM_Type
    {
        EM_Type_Null,
        EM_Type_Pair,
        EM_Type_Single,
    }

    public enum EM_Align
    {
        EM_Align_Default,
        EM_Align_Boundary,  // MidPoint
        EM_Align_WithA,     // align to obj A
        EM_Align_WithB,     // align to obj B
    }

    public enum EM_State
    {
        EM_State_Init,
        EM_State_Waiting,
        EM_State_Moving,
        EM_State_Arrived,
        EM_State_Failed
    }

    public delegate void Dlg_OnMoveOver(bool isArrive);
    /// <summary>
    /// Moves one object toward its target; IsReady true means the thread has nothing left to do.
    /// </summary>
    public class SoloThread
    {
        private IMovableObj m_movObj;
        private Vector3 m_pos = Vector3.zero;
        private Vector3 m_lastFwd = Vector3.zero;
        private bool m_isReady = true;
        private bool m_isNeedNotify = true; // 是否需要回调
        private float m_avgMoveDis = 0;     // 平均每次移动距离
        private CMoveSimulation m_rms;

        public SoloThread(CMoveSimulation rms, IMovableObj moveObj)
        {
            m_movObj = moveObj;
            m_rms = rms;
        }

        #region Setter && Getter
        public IMovableObj MoveObj
        {
            get { return m_movObj; }
            set { m_movObj = value; }
        }
        public bool NeedNotify
        {
            get { return m_isNeedNotify; }
            set { m_isNeedNotify = value; }
        }
        public bool IsReady
        {
            get { return m_isReady; }
            set { m_isReady = value; }
        }
        #endregion
        /// <summary>
        /// Clears the target, direction and step average and marks the thread ready; MoveObj and
        /// NeedNotify are kept.
        /// </summary>
        public void Reset()
        {
            m_pos = Vector3.zero;
            m_lastFwd = Vector3.zero;
            m_isReady = true;
            m_avgMoveDis = 0;
        }

        /// <summary>
        /// Only a changed target clears IsReady, so setting the same position again does not
        /// restart a finished move.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            if (m_pos != pos)
            {
                m_pos = pos;
                IsReady = false;
            }
        }

        public void NotifyMoveOver(bool isArrive)
        {
            if (NeedNotify)
            {
                MoveObj.OnObjMoveOver(isArrive);
            }
        }

        public void Move()
        {
            Vector3 wish = m_pos - MoveObj.CurrentPosition;
            // For pairs, arrival is detected as overshoot: once the direction to the target turns
            // against the last step's direction (negative dot product), the thread stops. The
            // first step always passes because m_lastFwd starts at zero. Single moves stop within
            // 1 unit of the target instead.
            if (m_rms.GetMoveType() == EM_Type.EM_Type_Pair)
            {
                if (Vector3.Dot(m_lastFwd, wish) < 0)
                {
                    m_isReady = true;
                    return;
                }
            }
            else if (m_rms.GetMoveType() == EM_Type.EM_Type_Single)
            {
                // 单人追逐逻辑
                if (wish.magnitude <= 1f)
                {
                    m_isReady = true;
                    return;
                }
            }
         
            float delta = 0f;
            // The step length is (MoveSpeed + MoveAcceLerp) scaled by frame time.
            delta = (MoveObj.MoveSpeed + MoveObj.MoveAcceLerp) * Time.deltaTime;
            // m_avgMoveDis equals the step on the first frame and afterwards the mean of the
            // previous average and the current step, so steps of 2 then 4 give 2 then 3. When the
            // remaining distance falls below it the thread is marked ready, but this frame's step
            // is still taken.
            float delta1 = m_avgMoveDis;
            m_avgMoveDis += delta;
            if (delta1.CompareTo(0) != 0)
            {
                m_avgMoveDis *= 0.5f;
            }
            if (wish.magnitude < m_avgMoveDis)
            {
                m_isReady = true;
            }
            Vector3 delta2 = wish.normalized * delta;
            MoveObj.Translate(delta2);
            m_lastFwd = wish;

        }
    }

    protected Vector2 m_offset = Vector2.zero;
    protected const float c_approachStep = 5f;  // 每帧逼近点的长度
    protected const int c_approachCounter = 200; // 逼近次数，c_approachCounter * c_approachStep = 1000,远超两角色间距离
    protected float m_approachDistance = 0f;    // 近身逼近距离

    protected EM_Align m_align;
    protected EM_State m_state;
    protected SoloThread m_soloThreadA;
    protected SoloThread m_soloThreadB;

    public CMoveSimulation(EM_Align emAlign, IMovableObj objA, IMovableObj objB, Dlg_OnMoveOver dlgA, Dlg_OnMoveOver dlgB)
    {
        m_align = emAlign;

        m_soloThreadA = new SoloThread(this, objA);
        m_soloThreadB = new SoloThread(this, objB);

        if (dlgA != null)
        {
            m_dlgOnMoveOver += dlgA;
        }
        if (dlgB != null)
        {
            m_dlgOnMoveOver += dlgB;
        }
        // Forces the first TryMove to compute targets.
        NeedLocate = true;
    }

    /// <summary>
    /// Compares the full 3D distance between the objects with a threshold and returns negative,
    /// zero or positive. The threshold is ApproachDistance when set, otherwise
    /// objA.GetThresholdDistance(objB).
    /// </summary>
    protected int TestHorizontalDistance(IMovableObj objA, IMovableObj objB)
    {
        return System.Collections.Generic.Comparer<float>.Default.Compare(
            Mathf.Abs((objA.CurrentPosition - objB.CurrentPosition).magnitude), 
            ApproachDistance == 0 ? objA.GetThresholdDistance(objB) : ApproachDistance);
    }

    public bool IsExistsObj(IMovableObj obj)
    {
        if (m_soloThreadA.MoveObj == obj || m_soloThreadB.MoveObj == obj)
        {
            return true;
        }
        return false;
    }

    public bool IsExistsAObj(IMovableObj obj)
    {
        if (m_soloThreadA.MoveObj == obj)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Arrived and Failed both stop further work, because they are the last members of EM_State.
    /// </summary>
    public void TryMove()
    {
        if (State >= EM_State.EM_State_Arrived)
            return;

        if (NeedLocate)
        {
            NeedLocate = false;
            LocateSoloPosition();
            m_state = EM_State.EM_State_Moving;
        }

        if (m_state == EM_State.EM_State_Moving)
        {
            _TryMove();
        }
    }

    #region 定位求解中间值
    protected abstract void LocateSoloPosition();
    #endregion

    #region 对象移动信息
    public SoloThread SoloA
    {
        get { return m_soloThreadA; }
    }
    public SoloThread SoloB
    {
        get { return m_soloThreadB; }
    }

    public EM_State State { get { return m_state; } set { m_state = value; } }
    public bool NeedLocate { get; set; }
    #endregion
    /// <summary>
    /// The constructor combines dlgA and dlgB into this one multicast delegate.
    /// </summary>
    public CMoveSimulation.Dlg_OnMoveOver m_dlgOnMoveOver;
    #region Setter && Getter

    /// <summary>
    /// Stores absolute values, so (-3, 4) becomes (3, 4); the subclasses choose the sign where they
    /// align to one object.
    /// </summary>
    public Vector2 Offset
    {
        private get { return m_offset; }
        set
        {
            m_offset.x = Mathf.Abs(value.x);
            m_offset.y = Mathf.Abs(value.y);
        }
    }

    /// <summary>
    /// Never stored below c_approachStep, so setting 2 stores 5. As a result, 0 remains only while
    /// the value is unset, and then TestHorizontalDistance falls back to the objects' own
    /// threshold.
    /// </summary>
    public float ApproachDistance
    {
        private get { return m_approachDistance; }
        set { m_approachDistance = Mathf.Max(c_approachStep, value); }
    }
    #endregion

    #region 实务
    public abstract EM_Type GetMoveType();
    protected abstract void _TryMove();
    #endregion
}
