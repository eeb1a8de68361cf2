// Stand-in for Unity's yield instructions (UnityEngine): YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation/ResourceRequest, which the EngineLoop's coroutine runner waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // A running coroutine: the stack of its nested enumerators and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        internal EngineLoop.WaitKind m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Waits while keepWaiting is true; the coroutine runner steps it as a nested enumerator.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    // Waits on the unscaled clock, so a time scale of zero does not hold it.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitUntil = Time.unscaledTime + time;
        }

        public override bool keepWaiting { get { return Time.unscaledTime < m_WaitUntil; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private readonly Func<bool> m_IsDone;
        private bool m_Completed;

        public AsyncOperation()
        {
        }

        internal AsyncOperation(Func<bool> isDone)
        {
            m_IsDone = isDone;
        }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public bool isDone
        {
            get
            {
                if (!m_Completed) m_Completed = m_IsDone == null || m_IsDone();
                return m_Completed;
            }
        }

        // Like Unity, a level load held back by allowSceneActivation stops at 0.9.
        public float progress
        {
            get { return isDone ? 1f : 0.9f; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_Asset;

        internal ResourceRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset { get { return m_Asset; } }
    }
}
