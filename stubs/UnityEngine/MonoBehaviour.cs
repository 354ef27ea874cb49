// Stands in for the engine's MonoBehaviour with its coroutines and invokes, and the things a coroutine may wait for.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's MonoBehaviour, this stub has no IsInvoking and no static print method.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwake;
        internal bool m_bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo mi = EngineHost.FindMethod(GetType(), methodName, 0);
            IEnumerator routine = mi == null ? null : EngineHost.Invoke(this, mi, null) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvoke(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_strName;
        internal bool m_bDone;
        internal object m_wait;
        internal int m_nFrame;
        internal float m_fUntil;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;

        public WaitForSeconds(float seconds)
        {
            m_fSeconds = seconds;
        }
    }

    /// <summary>
    /// Only isDone and progress are exposed here, and neither can be set from outside; Unity's
    /// AsyncOperation also has allowSceneActivation and priority.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_bDone;
        internal float m_fProgress;

        public bool isDone { get { return m_bDone; } }
        public float progress { get { return m_fProgress; } }
    }
}
