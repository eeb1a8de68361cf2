/*
 * Runs iterator-based routines one step at a time, driven from outside. Each Coroutiner keeps its
 * own list of routines and registers itself in a static list, and the static Update and EndOfFrame
 * calls step every registered instance. Update advances routines in the normal state, and
 * EndOfFrame advances those whose last yield was WaitForEndOfFrame. A yielded IEnumerator runs as
 * a nested routine until it finishes. Finished, failed or aborted routines are dropped during the
 * next matching pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = Match3.Debug;


namespace Match3.Game.Utils
{
    public class Coroutiner
    {
        private static Coroutiner globalCoroutiner = null;
        /// <summary>
        /// The constructor adds every instance here, including Global, and the static Update and
        /// EndOfFrame walk this list.
        /// </summary>
        private static LinkedList<Coroutiner> allCoroutiners = new LinkedList<Coroutiner>();
        /// <summary>
        /// Wraps one started routine. The bottom of routineStack is the routine given to Start, and
        /// each yielded IEnumerator is pushed above it so the innermost one is stepped first.
        /// </summary>
        private class Coroutine
        {
            public enum State
            {
                Normal,
                WaitForEndOfFrame
            }
            public Coroutine(IEnumerator routine)
            {
                routineStack.Push(Routine = routine);
            }
            public IEnumerator Routine { get; private set; }
            public State CurrentState { get; private set; }

            /// <summary>
            /// Steps only the top of the stack. It returns false when the routine was aborted, when
            /// the outermost routine ends, or when a step throws (the exception is logged), and
            /// false tells the owner to drop it. A finished nested routine is popped without
            /// stepping its parent, so the parent continues on the next step.
            /// </summary>
            public bool MoveNext()
            {
                if (Routine != null && routineStack.Count > 0)
                {
                    IEnumerator r = routineStack.Peek();

                    try
                    {
                        if (r.MoveNext())
                        {
                            // Yielding WaitForEndOfFrame moves the routine to the end-of-frame
                            // pass, and any other yield, including null, returns it to the normal
                            // pass.
                            if (r.Current is WaitForEndOfFrame)
                            {
                                CurrentState = State.WaitForEndOfFrame;
                            }
                            else
                            {
                                CurrentState = State.Normal;

                                if (r.Current is IEnumerator)
                                {
                                    routineStack.Push(r.Current as IEnumerator);
                                }
                            }

                            return true;
                        }
                        else
                        {
                            routineStack.Pop();

                            return routineStack.Count > 0;
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.LogErrorF(exception.ToString());

                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Only clears Routine. The wrapper stays in the owner's list until the next pass for
            /// its current state sees MoveNext return false.
            /// </summary>
            public void Abort()
            {
                Routine = null;
            }

            private Stack<IEnumerator> routineStack = new Stack<IEnumerator>();
        }

        private LinkedList<Coroutine> coroutines = new LinkedList<Coroutine>();
        private Dictionary<IEnumerator, Coroutine> toCoroutine = new Dictionary<IEnumerator, Coroutine>();

        static Coroutiner()
        {
            globalCoroutiner = new Coroutiner();
        }

        public Coroutiner()
        {
            allCoroutiners.AddLast(this);
        }
        public static Coroutiner Global
        {
            get
            {
                return globalCoroutiner;
            }
        }
        ~Coroutiner()
        {
            allCoroutiners.Remove(this);
        }
        public static void Update()
        {
            foreach (Coroutiner coroutiner in allCoroutiners)
            {
                coroutiner.Update(Coroutine.State.Normal);
            }
        }
        public static void EndOfFrame()
        {
            foreach (Coroutiner coroutiner in allCoroutiners)
            {
                coroutiner.Update(Coroutine.State.WaitForEndOfFrame);
            }
        }
        public void Start(IEnumerator routine)
        {
            // Null or already-running routines are ignored. The first step happens on the next
            // matching pass, not here.
            if (routine == null || toCoroutine.ContainsKey(routine)) return;

            Coroutine coroutine = new Coroutine(routine);

            toCoroutine.Add(routine, coroutine);
            coroutines.AddLast(coroutine);
        }
        public void Abort(IEnumerator routine)
        {
            if (routine == null) return;

            Coroutine coroutine;

            if (toCoroutine.TryGetValue(routine, out coroutine))
            {
                // The map entry is removed at once, so the same enumerator can be started again
                // before the aborted wrapper leaves the list.
                toCoroutine.Remove(routine);

                coroutine.Abort();
            }
        }
        public void AbortAll()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine != null)
                {
                    if (coroutine.Routine != null && toCoroutine.ContainsKey(coroutine.Routine))
                    {
                        toCoroutine.Remove(coroutine.Routine);
                    }

                    coroutine.Abort();
                }
            }
        }
        private void Update(Coroutine.State state)
        {
            // next is read before stepping, so removing the current node keeps the walk going. A
            // routine started while the last node is being stepped waits until the next pass.
            for (LinkedListNode<Coroutine> node = coroutines.First, next; node != null; node = next)
            {
                next = node.Next;

                Coroutine coroutine = node.Value;

                if (coroutine.CurrentState == state)
                {
                    bool hasRoutine = coroutine.MoveNext();

                    if (!hasRoutine)
                    {
                        if (coroutine.Routine != null) toCoroutine.Remove(coroutine.Routine);

                        try
                        {
                            coroutines.Remove(node);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }
}
