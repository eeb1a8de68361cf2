// Stand-in for Unity's player loop (UnityEngine): the frame loop the start program runs (Start, Update, coroutines, LateUpdate, end-of-frame, Destroy), and the bookkeeping behind MonoBehaviour messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Coroutine,
            Operation
        }

        private struct PendingDestroy
        {
            public Object Target;
            public float Time;
        }

        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
        }

        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
        private static bool s_InitializeMethodsRun;
        private static bool s_InEndOfFrame;

        // When true, Run sleeps so that each frame lasts Time.captureDeltaTime of wall time
        // (for a program talking to real servers); when false frames run back to back.
        public static bool RealTime { get; set; }

        // ---------- the loop ----------

        // One frame: advance Time, Start for new behaviours, Update, due Invokes, coroutines,
        // LateUpdate, end-of-frame coroutines, the Destroys that are due, then Input's one-frame states cleared.
        public static void Frame()
        {
            if (!s_InitializeMethodsRun)
            {
                s_InitializeMethodsRun = true;
                RunInitializeOnLoadMethods();
            }

            Time.AdvanceFrame();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_EnableDelivered || mb.m_Started) continue;
                mb.m_Started = true;
                IEnumerator routine = Send(mb, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine, "Start");
            }

            CallUpdate("Update");
            RunInvokes();
            StepCoroutines();
            CallUpdate("LateUpdate");

            s_InEndOfFrame = true;
            try
            {
                StepCoroutines();
            }
            finally
            {
                s_InEndOfFrame = false;
            }

            RunDestroys();
            Input.EndFrame();
        }

        // Runs frames until maxFrames have run or Application.Quit was called; returns the frames run.
        public static int Run(int maxFrames)
        {
            int frames = 0;
            double target = 0;
            Stopwatch clock = Stopwatch.StartNew();
            while (frames < maxFrames && !Application.s_QuitRequested)
            {
                Frame();
                frames++;
                if (RealTime)
                {
                    target += Time.captureDeltaTime;
                    double wait = target - clock.Elapsed.TotalSeconds;
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            return frames;
        }

        // For tests: destroys every object, drops coroutines, Invokes and Destroys, and resets Time, Input,
        // the quit flag and the loaded level.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllSnapshot())
            {
                if (go.m_Transform == null || go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            foreach (GameObject go in GameObject.AllSnapshot())
            {
                DestroyNow(go);
            }
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Invokes.Clear();
            s_InitializeMethodsRun = false;
            s_InEndOfFrame = false;
            Time.ResetClock();
            Application.ResetState();
            Input.ResetState();
        }

        private static void CallUpdate(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_EnableDelivered && mb.m_Started) Send(mb, message);
            }
        }

        private static void RunInitializeOnLoadMethods()
        {
            Assembly self = typeof(EngineLoop).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                bool uses = assembly == self;
                if (!uses)
                {
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        if (reference.Name == self.GetName().Name) uses = true;
                    }
                }
                if (!uses) continue;

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null) continue;
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.GetParameters().Length != 0 || method.ContainsGenericParameters) continue;
                        if (!method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) continue;
                        try
                        {
                            method.Invoke(null, null);
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        // ---------- messages ----------

        internal static void Register(MonoBehaviour behaviour)
        {
            s_Behaviours.Add(behaviour);
        }

        // Calls the named message (private, protected or public, declared on the behaviour's class or
        // a base class below MonoBehaviour); an exception it throws is logged, as Unity does.
        internal static object Send(MonoBehaviour target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + "|" + message + "|" + parameterCount;
            MethodInfo found;
            lock (s_Messages)
            {
                if (s_Messages.TryGetValue(key, out found)) return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && !method.ContainsGenericParameters && method.GetParameters().Length == parameterCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            lock (s_Messages)
            {
                s_Messages[key] = found;
            }
            return found;
        }

        // Sends a message to the active behaviours of a GameObject and its children.
        internal static void SendToHierarchy(GameObject go, string message)
        {
            foreach (Component c in go.ComponentsSnapshot())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && mb.m_EnableDelivered) Send(mb, message);
            }
            foreach (Transform child in go.m_Transform.ChildrenSnapshot())
            {
                SendToHierarchy(child.gameObject, message);
            }
        }

        // Brings the behaviours of go and its children in line with their active state:
        // Awake and OnEnable when they become active, OnDisable (and their coroutines stopped) when not.
        internal static void SyncActiveState(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.ComponentsSnapshot())
            {
                if (go.m_Destroyed) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) SyncBehaviour(mb);
            }
            if (go.m_Destroyed || go.m_Transform == null) return;
            foreach (Transform child in go.m_Transform.ChildrenSnapshot())
            {
                if (child.m_Parent == go.m_Transform) SyncActiveState(child.gameObject);
            }
        }

        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_BeingDestroyed) return;
            if (mb.m_GameObject.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Send(mb, "Awake");
                    if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
                }
                if (mb.enabled && !mb.m_EnableDelivered)
                {
                    mb.m_EnableDelivered = true;
                    Send(mb, "OnEnable");
                }
                else if (!mb.enabled && mb.m_EnableDelivered)
                {
                    mb.m_EnableDelivered = false;
                    Send(mb, "OnDisable");
                }
            }
            else
            {
                if (mb.m_EnableDelivered)
                {
                    mb.m_EnableDelivered = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb, co => true);
            }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == (object)owner && !co.m_Done && match(co)) Finish(co);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (IsReady(co)) Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        private static bool IsReady(Coroutine co)
        {
            if (co.m_Wait == WaitKind.EndOfFrame) return s_InEndOfFrame && Time.frameCount >= co.m_WaitFrame;
            if (s_InEndOfFrame) return false;
            switch (co.m_Wait)
            {
                case WaitKind.Seconds:
                    return Time.frameCount >= co.m_WaitFrame && Time.time >= co.m_WaitUntil;
                case WaitKind.Coroutine:
                    return co.m_WaitCoroutine.m_Done;
                case WaitKind.Operation:
                    return co.m_WaitOperation.isDone;
                default:
                    return Time.frameCount >= co.m_WaitFrame;
            }
        }

        // Runs the coroutine up to its next yield. A yielded IEnumerator runs nested at once;
        // anything else sets what the coroutine waits for.
        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    ResumeWaiters(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                SetWait(co, yielded);
                return;
            }
        }

        // Coroutines that yielded the finished one go on at once, in the same frame.
        private static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.m_Done && co.m_Wait == WaitKind.Coroutine && co.m_WaitCoroutine == finished
                    && !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    Advance(co);
                }
            }
        }

        private static void SetWait(Coroutine co, object yielded)
        {
            co.m_WaitFrame = Time.frameCount + 1;
            co.m_WaitCoroutine = null;
            co.m_WaitOperation = null;

            WaitForSeconds seconds = yielded as WaitForSeconds;
            Coroutine other = yielded as Coroutine;
            AsyncOperation operation = yielded as AsyncOperation;
            if (seconds != null)
            {
                co.m_Wait = WaitKind.Seconds;
                co.m_WaitUntil = Time.time + seconds.m_Seconds;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                co.m_Wait = WaitKind.EndOfFrame;
                co.m_WaitFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (other != null && other != co)
            {
                co.m_Wait = WaitKind.Coroutine;
                co.m_WaitCoroutine = other;
            }
            else if (operation != null)
            {
                co.m_Wait = WaitKind.Operation;
                co.m_WaitOperation = operation;
            }
            else
            {
                co.m_Wait = WaitKind.NextFrame;
            }
        }

        // ---------- Invoke ----------

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (invoke.Time > Time.time || !s_Invokes.Remove(invoke)) continue;
                if (!invoke.Owner.m_Destroyed) Send(invoke.Owner, invoke.Method);
            }
        }

        // ---------- Destroy ----------

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_Destroys.Add(new PendingDestroy { Target = target, Time = delay > 0f ? Time.time + delay : float.NegativeInfinity });
        }

        private static void RunDestroys()
        {
            float now = Time.time;
            List<PendingDestroy> due = s_Destroys.FindAll(d => d.Time <= now);
            s_Destroys.RemoveAll(d => d.Time <= now);
            foreach (PendingDestroy d in due)
            {
                DestroyNow(d.Target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null) return;

            GameObject go = target as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (target is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + target.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            Component component = target as Component;
            if (component != null)
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null) DestroyBehaviour(mb);
                if (component.m_GameObject != null) component.m_GameObject.RemoveComponent(component);
            }
            target.m_Destroyed = true;
        }

        private static readonly HashSet<GameObject> s_Destroying = new HashSet<GameObject>();

        private static void DestroyGameObject(GameObject go)
        {
            if (!s_Destroying.Add(go)) return;
            try
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.ComponentsSnapshot())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_Destroyed && mb.m_EnableDelivered)
                        {
                            mb.m_EnableDelivered = false;
                            Send(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.ComponentsSnapshot())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_Destroyed) DestroyBehaviour(mb);
                    }
                }
                Transform t = go.m_Transform;
                if (t != null && t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                    t.m_Parent = null;
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                    GameObject.Unregister(g);
                }
            }
            finally
            {
                s_Destroying.Remove(go);
            }
        }

        private static void DestroyBehaviour(MonoBehaviour mb)
        {
            if (mb.m_BeingDestroyed) return;
            mb.m_BeingDestroyed = true;
            if (mb.m_EnableDelivered)
            {
                mb.m_EnableDelivered = false;
                Send(mb, "OnDisable");
            }
            if (mb.m_Awoken) Send(mb, "OnDestroy");
            StopCoroutines(mb, co => true);
            CancelInvokes(mb, null);
            s_Behaviours.Remove(mb);
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            if (go.m_Transform == null) return;
            foreach (Transform child in go.m_Transform.ChildrenSnapshot())
            {
                Collect(child.gameObject, all);
            }
        }
    }
}
