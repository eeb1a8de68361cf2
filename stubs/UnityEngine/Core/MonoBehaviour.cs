// Stand-in for Unity's MonoBehaviour (UnityEngine): a script component whose messages (Awake, OnEnable, Start, Update, ...) the EngineLoop calls by reflection, with coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableDelivered;
        internal bool m_BeingDestroyed;

        internal override void OnCloned()
        {
            m_BeingDestroyed = false;
            m_Awoken = false;
            m_Started = false;
            m_EnableDelivered = false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (Type type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType)) continue;
                    int count = method.GetParameters().Length;
                    if (count > 1 || (count == 1) != (value != null)) continue;
                    IEnumerator routine;
                    try
                    {
                        routine = (IEnumerator)method.Invoke(this, count == 0 ? null : new[] { value });
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException ?? e;
                    }
                    return EngineLoop.StartCoroutine(this, routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, co => co.m_Root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, co => co == routine);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, co => co.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, co => true);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.ScheduleInvoke(this, methodName, time);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
