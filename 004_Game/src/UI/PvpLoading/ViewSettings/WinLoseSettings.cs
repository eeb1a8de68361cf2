/*
 * Plays the win or lose animation for a PvP result, then waits in a coroutine run through
 * Coroutiner. The wait lasts until the animation is at least 40% through and the player presses
 * the primary mouse button, after which the state machine moves to the PvP reward screen. Starting
 * either animation stops any earlier wait, so only one is active. Without an animator or state
 * name, the wait goes straight to waiting for the click.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PvpLoading.ViewSettings
{
    [Serializable]
    public struct WinLoseSettings
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string stateWin;

        [SerializeField]
        private string stateLose;

        /// <summary>
        /// Held so a later Win or Lose can stop the previous wait; each struct copy keeps its own
        /// reference.
        /// </summary>
        private IEnumerator currentAnimationCoroutine;

        /// <summary>
        /// Уничтожает анимацию результата боя перед показом next window
        /// </summary>
        public void Destroy()
        {
            if (animator != null)
            {
                // Destroys the animator's whole GameObject. Win and Lose called afterwards fall
                // back to the click-only wait.
                UnityEngine.Object.Destroy(animator.gameObject);
                animator = null;
            }
        }

        /// <summary>
        /// Запускает анмиацию победы
        /// </summary>
        public void Win()
        {
            if (currentAnimationCoroutine != null)
            {
                Coroutiner.StopCoroutine(currentAnimationCoroutine);
                currentAnimationCoroutine = null;
            }
            if (animator != null && !string.IsNullOrEmpty(stateWin))
            {
                animator.Play(stateWin, 0);
                currentAnimationCoroutine = WaitForEndOfAnimation(animator, stateWin);
                Coroutiner.StartCoroutine(currentAnimationCoroutine);
            }
            else
            {
                currentAnimationCoroutine = WaitForEndOfAnimation(null, null);
                Coroutiner.StartCoroutine(currentAnimationCoroutine);
            }
        }

        /// <summary>
        /// Запускает анмиацию поражения
        /// </summary>
        public void Lose()
        {
            if (currentAnimationCoroutine != null)
            {
                Coroutiner.StopCoroutine(currentAnimationCoroutine);
                currentAnimationCoroutine = null;
            }
            if (animator != null && !string.IsNullOrEmpty(stateLose))
            {
                animator.Play(stateLose, 0);
                currentAnimationCoroutine = WaitForEndOfAnimation(animator, stateLose);
                Coroutiner.StartCoroutine(currentAnimationCoroutine);
            }
            else
            {
                currentAnimationCoroutine = WaitForEndOfAnimation(null, null);
                Coroutiner.StartCoroutine(currentAnimationCoroutine);
            }
        }

        /// <summary>
        /// The first loop runs until the given state is current on layer 0 and its normalized time
        /// reaches 0.4, for example 40% into its first pass. A null animator skips it.
        /// </summary>
        private IEnumerator WaitForEndOfAnimation(Animator animator, string state)
        {
            //Ждем в нужном стейте
            while (animator != null && (!animator.GetCurrentAnimatorStateInfo(0).IsName(state) || animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f))
            {
                yield return null;
            }
            //Ожидаем пока юзер нажмет кнопку
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            // If an old-version alert is the top window, the wait ends without changing state.
            if (BaseWindow.TopWindow() is DialogWindows.OldVersionAlertDialog)
            {
                yield break;
            }
            //Переходим на экран награды
            switch (StateManager.CurrentState)
            {
                case StateManager.State.WinPvP:
                case StateManager.State.LosePvP:
                case StateManager.State.DrawPVP:
                case StateManager.State.LoseEventPVP:
                case StateManager.State.WinEventPVP:
                    StateManager.SetState(StateManager.State.BattleRewardPvP, false);
                    break;
                default:
                    Debug.LogWarningF("Disallowed game state for BattleRewardScreen PvP showing.");
                    break;
            }
        }
    }
}
