/*
 * Serializable wrapper around the PvP loading panel animator. Each Bool value maps to one or more
 * animator parameter changes, and SetResult jumps straight to a named state on layer 0. Only the
 * Failed case clears anything: it turns off click and start-with-search and fires the failed
 * trigger. Finded and again are only ever set to true here. Every call does nothing when no
 * animator is assigned.
 */
using System;
using UnityEngine;

namespace UI.PvpLoading.ViewSettings
{
    [Serializable]
    public struct PanelSettings
    {
        [SerializeField]
        public Animator animator;

        [SerializeField]
        private string boolClick;

        [SerializeField]
        private string boolFinded;

        [SerializeField]
        private string boolAgain;

        [SerializeField]
        private string startWithSearch;

        [SerializeField]
        private string triggerLoaded;

        [SerializeField]
        private string triggerFailed;

        [SerializeField]
        private GameObject startButton;

        [SerializeField]
        private float showAgainAnimationLength;

        [SerializeField]
        private string resultStateName;

        /// <summary>
        /// Длина анимации смены показа верхней панели на нижнюю
        /// </summary>
        public float ShowAgainAnimationLength
        {
            get { return showAgainAnimationLength; }
        }

        /// <summary>
        /// Устанавливает состояние параметра аниматора
        /// </summary>
        /// <param name="b">Параметр аниматора</param>
        public void Set(Bool b)
        {
            if (animator == null)
            {
                return;
            }
            switch (b)
            {
                // Resets a pending failed trigger, so an earlier failure cannot replay after a new
                // click.
                case Bool.Click:
                    animator.SetBool(boolClick, true);
                    animator.ResetTrigger(triggerFailed);
                    break;
                case Bool.Finded:
                    animator.SetBool(boolFinded, true);
                    break;
                case Bool.Again:
                    animator.SetBool(boolAgain, true);
                    break;
                // Loaded fires a trigger rather than setting a bool, despite the enum's name.
                case Bool.Loaded:
                    animator.SetTrigger(triggerLoaded);
                    break;
                case Bool.Failed:
                    animator.SetBool(boolClick, false);
                    animator.SetBool(startWithSearch, false);
                    animator.SetTrigger(triggerFailed);
                    break;
                case Bool.StartWithSearch:
                    animator.SetBool(startWithSearch, true);
                    break;
            }
        }

        /// <summary>
        /// Устанавливает состояние панели в конечное (результат боя)
        /// </summary>
        public void SetResult()
        {
            // Without an animator or a state name this call does nothing. Otherwise the state
            // starts on layer 0 without going through transitions.
            if (animator == null || string.IsNullOrEmpty(resultStateName))
            {
                return;
            }
            animator.Play(resultStateName, 0);
        }

        /// <summary>
        /// Параметры панели
        /// </summary>
        public enum Bool
        {
            Click,
            Finded,
            Again,
            Loaded,
            Failed,
            StartWithSearch,
        }
    }

}
