/*
 * Base for UI windows that keeps a static stack of open windows and tells registered listeners
 * when a window opens or is destroyed. Awake records the window's layer, pushes it and notifies
 * listeners; Close marks it as closing, raises Closing and pops the stack top. Subclasses carry
 * out the rest of closing with CloseRoutine, TrySetClosed and TryDestroy, and OnDestroy sends the
 * closed notification. Static helpers inspect the top of the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Local;
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    using static StateManager;
    using static TutorialTriggers;

    public abstract class BaseWindow : MonoBehaviour, StateBattle.IBackButtonListener
    {
        /// <summary>
        /// Awake pushes and Close pops, so the top is the latest entry still on the stack; every
        /// static lookup below peeks here.
        /// </summary>
        public static Stack<BaseWindow> AllWindows = new Stack<BaseWindow>();
        /// <summary>
        /// A HashSet, so adding the same listener twice keeps one entry.
        /// </summary>
        private static HashSet<IWindowsStateListener> windowsStatesListeners = new HashSet<IWindowsStateListener>();

        public static bool WindowToClose = false;

        /// <summary>
        /// The window shown in front: taken by the first AnimatedWindow or Dialog that opens while
        /// it is empty, cleared when that window closes.
        /// </summary>
        public static BaseWindow Current { get; set; }

        public interface IWindowsStateListener
        {
            void NewWindowOpened(BaseWindow window);
            void WindowClosed(BaseWindow window);
        }

        /// <summary>
        /// Both start as empty delegates so they can be invoked with no subscribers.
        /// </summary>
        public UnityAction Closing = () => { };
        public UnityAction Closed = () => { };
        public virtual bool CanHideOtherWindows => true;
        public virtual bool CanOverlapOtherWindows => false;
        /// <summary>
        /// NonSerialized, so Unity does not save it and every instance starts with true.
        /// </summary>
        [NonSerialized]
        public bool SystemButtonCloseAllow = true;

        protected bool IsClosing = false;
        public int WindowLayer { get; private set; }
        public StateManager.State ClosedByState { get; private set; }

        protected virtual void Awake()
        {
            WindowLayer = gameObject.layer;
            PushWindow(this);

            InvokeForWindowsStateListeners(listener => listener.NewWindowOpened(this));
        }

        protected virtual void OnDestroy()
        {
            InvokeForWindowsStateListeners(listener => listener.WindowClosed(this));
        }

        public virtual void Close()
        {
            IsClosing = true;
            Closing();
            // PopWindow removes whatever is on top, which is this window only when it was the last
            // one opened.
            PopWindow();
        }

        protected virtual IEnumerator CloseRoutine()
        {
            yield break;
        }

        protected virtual void PushWindow(BaseWindow window)
        {
            AllWindows.Push(window);
        }

        protected virtual void PopWindow()
        {
            // The count check turns a pop on an empty stack into a no-op instead of an
            // InvalidOperationException.
            if (AllWindows.Count > 0)
            {
                AllWindows.Pop();
            }
        }

        public virtual void Clicked()
        {
            if (!SystemButtonCloseAllow)
            {
                return;
            }
            Close();
        }

        public void CloseBy(StateManager.State state)
        {
            // Stored before Close so that code run during closing can read which state closed the
            // window.
            ClosedByState = state;
            Close();
        }

        public static void AddWindowsStateListener(IWindowsStateListener listener)
        {
            windowsStatesListeners.Add(listener);
        }

        public static void RemoveWindowsStateListener(IWindowsStateListener listener)
        {
            windowsStatesListeners.Remove(listener);
        }

        protected virtual bool CanClose()
        {
            bool isInventoryTutorial = CurrentState == State.Inventory && !TutorialTriggers.IsShowed(TutorialType.Inventory);
            bool isHeroInfoTutorial = !TutorialTriggers.IsShowed(TutorialType.Hub, PlayerProgress.GameActivities.Activity.PlayerInfo)
                                   && GetComponentsInChildren<TutorialSetName>().Any(a => a.enabled);

            // Closing is refused while already closing, while the tutorial panel shows, during the
            // unseen inventory tutorial, during the unseen player-info tutorial with an enabled
            // TutorialSetName child, or while a name is being edited.
            return !IsClosing && !TutorialPanel.IsShowed && !isInventoryTutorial && !isHeroInfoTutorial && !InfoName.InEdit;
        }

        protected void InvokeForWindowsStateListeners(Action<IWindowsStateListener> action)
        {
            if (action == null)
            {
                return;
            }

            foreach (var listener in windowsStatesListeners)
            {
                // Each listener runs in its own try, so a throwing listener is logged and the rest
                // are still notified.
                try
                {
                    action(listener);
                }
                catch (Exception e)
                {
                    Debug.LogWarningF("Error while invoking windows state listener: {0}", e);
                }
            }
        }

        public static bool IsEventWindowShowing()
        {
            return AllWindows.Count > 0 && AllWindows.Peek() != null && AllWindows.Peek().GetComponent<GameEvent.EventNotificationScreen>() != null;
        }

        public static bool IsDailyBonusWindowShowing()
        {
            return AllWindows.Count > 0 && AllWindows.Peek() != null && AllWindows.Peek().GetComponent<DailyBonusDialog>() != null;
        }

        protected void TrySetClosed()
        {
            try
            {
                // Closed is nulled after it runs, so later calls return early and handlers fire
                // once; if a handler throws, the assignment is skipped and only a warning is
                // logged.
                if (Closed == null)
                    return;

                Closed();
                Closed = null;
            }
            catch (Exception e)
            {
                Debug.LogWarningF("Error while CloseRoutine Closed(): {0}", e);
            }
        }

        protected void TryDestroy()
        {
            try
            {
                // Unity's overloaded null check makes this false once the window has been
                // destroyed.
                if (this != null && gameObject != null)
                {
                    Destroy(gameObject);
                }
            }
            catch (MissingReferenceException e)
            {
                Debug.LogWarningF("MissingReferenceException: {0}", e.Message);
            }
            catch (Exception e)
            {
                Debug.LogWarningF("Error while CloseRoutine ForceDestroy(): {0}", e);
            }
        }

        public static void LogStack()
        {
            // Stack.ToArray lists the top first, so index 0 is the most recent window.
            BaseWindow[] windows = AllWindows.ToArray();

            string message = "Current windows stack (" + windows.Length + "):" + Environment.NewLine;
            for (int i = 0; i < windows.Length; i++)
            {
                string text = i + ": " + windows[i].name + Environment.NewLine;
                message += text;
            }

            Debug.LogError(message);
        }
        
        public static BaseWindow TopWindow()
        {
            // Peek on an empty Stack throws, hence the null when no window is open.
            return AllWindows.Count == 0 ? null : AllWindows.Peek();
        }
    }
}
