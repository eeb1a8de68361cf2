/*
 * A base window that first decides in Awake whether it may appear at all. If so, DoAwake wires its
 * close buttons, camera, open sound, button blocker and sorting order. When a window that can hide
 * others is pushed, every open window, and the current game state when allowed, moves onto
 * INVISIBLE_LAYER. Popping restores the windows from BaseWindow's AllWindows list, which all these
 * steps share. Closing disables the close buttons, plays a sound and the scale_out animation, and
 * after CloseDelay marks the window closed and destroys it. Subclasses extend DoAwake, since Awake
 * is sealed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Game.Common;

namespace UI
{
    [RequireComponent(typeof(Animator))]
    public class SimpleWindow : BaseWindow
    {
        [SerializeField]
        protected Button[] closeButtons;

        /// <summary>
        /// Shared by all windows. It starts at 1 and is overwritten with the TransparentFX layer
        /// index each time a window passes CanShow in Awake.
        /// </summary>
        public static int INVISIBLE_LAYER = 1;

        /// <summary>
        /// Seconds CloseRoutine waits before destroying the window, which gives scale_out time to
        /// play.
        /// </summary>
        protected float CloseDelay = 0.2f;

        private BackgroundStub toner;

        /// <summary>
        /// Holds the GameObjects of the close buttons. InitBlocker fills it and BlockGui toggles
        /// it, and it stays null until InitBlocker runs.
        /// </summary>
        protected HashSet<GameObject> ButtonsToBlock;

        public virtual bool IsOverlayCanvas => false;

        /// <summary>
        /// Battle and Portal are never moved to the invisible layer. For those states PushWindow
        /// falls back to a flat transparent toner.
        /// </summary>
        private static bool IsCurrentStateHidable =>
            StateManager.CurrentState != StateManager.State.Battle &&
            StateManager.CurrentState != StateManager.State.Portal;

        protected virtual bool CanHideCurrentState => true;

        private bool isCurrentStateHidden =>
            StateManager.Current.gameObject.layer == INVISIBLE_LAYER;

        /// <summary>
        /// Looks up the child BackgroundStub once and caches it. Gives null when the gameObject is
        /// already gone.
        /// </summary>
        protected BackgroundStub Toner => toner ??
            (toner = gameObject ? GetComponentInChildren<BackgroundStub>() : null);

        protected sealed override void Awake()
        {
            // A window that may not show destroys itself before base Awake or any setup runs.
            if (!CanShow())
            {
                TryDestroy();
                return;
            }
            INVISIBLE_LAYER = LayerMask.NameToLayer("TransparentFX");
            DoAwake();
        }
        
        protected virtual void DoAwake()
        {
            // BaseWindow's Awake runs here, and only after CanShow has passed.
            base.Awake();
            foreach (var button in closeButtons)
            {
                button.onClick.AddListener(Close);
            }

            var canvas = GetComponent<Canvas>();
            if (!IsOverlayCanvas)
            {
                // Overlay canvases need no camera; every other canvas gets one through UIHelper.
                UIHelper.SetCamera(canvas);
            }
            PlaySound();
            InitBlocker();
            // Only windows that may overlap push their sorting order above the others.
            if (CanOverlapOtherWindows)
            {
                FixSortingOrder();
            }
        }

        protected bool CanShow()
        {
            // Refuses during a state switch, and while WindowToClose is set.
            if (StateManager.IsSwitching)
            {
                return false;
            }
            
            if (WindowToClose)
            {
                return false;
            }

            if (!CanOverlapOtherWindows)
            {
                // A non-overlapping window refuses if any window is already listed. For example,
                // with one open window Count is 1 and the new window destroys itself.
                if (AllWindows.Count > 0)
                {
                    Debug.Log("Window " + name + " didn't show due to its overlap settings!");
                    return false;
                }
            }
            else
            {
                var blockingWindows = AllWindows
                    .Where(win => win != null && win != this) // Itself, doesn't block.
                    .Where(IsWindowBlocking);
                // The first blocking window found makes this one refuse.
                foreach (var blockingWin in blockingWindows)
                {
                    Debug.Log("Blocking window " + blockingWin + " found. Closing current.");
                    return false;
                }
            }
            return true;
        }

        protected virtual void InitBlocker()
        {
            ButtonsToBlock = new HashSet<GameObject>();
            foreach (var button in closeButtons)
            {
                ButtonsToBlock.Add(button.gameObject);
            }
        }

        public override void Close()
        {
            if (!CanClose())
            {
                return;
            }

            // The close buttons are disabled first so they cannot call Close again during the
            // delay.
            BlockGui();
            base.Close();
            Sounds.PlaySound("window_close");
            PlayCloseWindowAnimation();
            Coroutiner.StartCoroutine(CloseRoutine());
        }

        protected override IEnumerator CloseRoutine()
        {
            yield return new WaitForSeconds(CloseDelay);
            
            // Runs after CloseDelay, so scale_out has been playing before the window is marked
            // closed and destroyed.
            TrySetClosed();
            TryDestroy();
        }

        protected override void PushWindow(BaseWindow window)
        {
            // Only a window that can hide others starts the hiding. The existing windows are
            // hidden before the base pushes the new one.
            if (window.CanHideOtherWindows)
            {
                HideWindows();
                if (IsCurrentStateHidable && CanHideCurrentState)
                {
                    HideCurrentState();
                }
                else if (Toner != null)
                {
                    Toner.IsEnabled = true;
                    Toner.IsFlatTransparent = true;
                }
            }
            base.PushWindow(window);
        }

        protected override void PopWindow()
        {
            base.PopWindow();
            // Windows are restored only if any remain. The state is shown again whenever it is
            // hidable and this window allows hiding it.
            if (AllWindows.Count > 0)
            {
                RestoreWindows();
            }

            if (IsCurrentStateHidable && CanHideCurrentState)
            {
                ShowCurrentState();
            }
        }

        private static void HideWindows()
        {
            foreach (var window in AllWindows)
            {
                if (window == null) continue;
                // Each window and all of its nested canvases, inactive ones included, move to the
                // invisible layer.
                window.gameObject.layer = INVISIBLE_LAYER;
                var canvases = window.gameObject.GetComponentsInChildren<Canvas>(true);
                foreach (var canvas in canvases)
                {
                    canvas.gameObject.layer = INVISIBLE_LAYER;
                }
            }
        }

        private static void RestoreWindows()
        {
            if (AllWindows.Count <= 0) return;
            var windows = AllWindows.ToArray();
            var nonNullWindows = windows.Where(window => window != null);
            foreach (var window in nonNullWindows)
            {
                // Each window returns to its own WindowLayer rather than a shared layer.
                window.gameObject.layer = window.WindowLayer;
                var canvases = window.GetComponentsInChildren<Canvas>(true);
                foreach (var canvas in canvases)
                {
                    canvas.gameObject.layer = window.WindowLayer;
                }

                // Stops after the first restored window that can hide others, so windows after it
                // in AllWindows stay invisible.
                if (window.CanHideOtherWindows)
                {
                    break;
                }
            }
        }

        protected void HideCurrentState()
        {
            if (StateManager.Current == null)
            {
                return;
            }
            // Skips re-layering when the state is already on INVISIBLE_LAYER, but still switches
            // the toner to a non-flat background.
            if (!isCurrentStateHidden)
            {
                StateManager.Current.gameObject.layer = INVISIBLE_LAYER;
                var canvases = StateManager.Current.gameObject.GetComponentsInChildren<Canvas>(true);
                foreach (var canvas in canvases)
                {
                    canvas.gameObject.layer = INVISIBLE_LAYER;
                }
            }
            
            if (Toner != null)
            {
                Toner.IsEnabled = true;
                Toner.IsFlatTransparent = false;
            }
        }

        private void ShowCurrentState()
        {
            // The state and its canvases return to the state's own StateLayer.
            StateManager.Current.gameObject.layer = StateManager.Current.StateLayer;
            var canvases = StateManager.Current.gameObject.GetComponentsInChildren<Canvas>(true);
            foreach (var canvas in canvases)
            {
                canvas.gameObject.layer = StateManager.Current.StateLayer;
            }
            // Unity's equality makes this false once the window is destroyed, so the toner is
            // skipped in that case.
            if (this != null && Toner != null)
            {
                Toner.IsEnabled = false;
            }
        }

        protected void PlayCloseWindowAnimation()
        {
            if (this == null)
            {
                return;
            }
            var anim = GetComponent<Animator>();
            if (!anim || !anim.enabled || anim.runtimeAnimatorController == null)
            {
                return;
            }
            // Clears triggers that were set but not yet consumed, so none of them can start a
            // transition after scale_out begins.
            foreach (var animParam in anim.parameters.Where(animParam => animParam.type == AnimatorControllerParameterType.Trigger))
            {
                anim.ResetTrigger(animParam.name);
            }
            anim.Play("scale_out");
        }
        public int CanvasSortingLayer
        {
            get
            {
                var canvas = GetComponent<Canvas>();
                // A window with no Canvas reports 0.
                return canvas != null ? canvas.sortingOrder : 0;
            }
        }

        public void OverrideWindowSortingOrder(int sortingOrder)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = sortingOrder;
            }
            else
            {
                Debug.LogWarningF("Cannot override sortingOrder of window {0} because canvas not found.", this);
            }
        }

        public virtual void BlockGui(bool block = true)
        {
            // Does nothing until InitBlocker has run.
            if (ButtonsToBlock == null)
            {
                return;
            }
            foreach (var button in ButtonsToBlock)
            {
                // Passing true disables each close button; false enables it again.
                DisableUI.SetEnabled(button, !block);
            }
        }

        public virtual void PlaySound()
        {
            Sounds.PlaySound("window_open");
        }
        
        private void FixSortingOrder()
        {
            // Starts at -1 so any order of 0 or more counts. For example, other windows at 5 and
            // 12 give this window 13, with overrideSorting turned on so that value applies.
            var highestSortingOrder = -1;
            foreach (var win in AllWindows)
            {
                if (win == null || win == this) continue;
                var canvas = win.GetComponent<Canvas>();
                if (canvas == null) continue;
                if (canvas.sortingOrder <= highestSortingOrder) continue;
                highestSortingOrder = canvas.sortingOrder;
            }

            if (highestSortingOrder < 0)
            {
                // No window with valid canvas found
                return;
            }

            highestSortingOrder++;
            var thisCanvas = GetComponent<Canvas>();
            if (thisCanvas == null)
            {
                return;
            }
            thisCanvas.overrideSorting = true;
            thisCanvas.sortingOrder = highestSortingOrder;
            Debug.Log("Window " + name + " now overlaps other windows with sorting order " + highestSortingOrder);
        }

        private bool IsWindowBlocking(BaseWindow win)
        {
            if (win == null)
            {
                return false;
            }
            var canvas = win.GetComponent<Canvas>();
            // A window blocks if it is an OldVersionAlertDialog or a BlockingWindow, or if its
            // canvas sorts above 30000. For example, an order of 30001 blocks and 30000 does not.
            return win is OldVersionAlertDialog
                || win is BlockingWindow
                || (canvas != null && canvas.sortingOrder > 30000);
        }
    }
}
