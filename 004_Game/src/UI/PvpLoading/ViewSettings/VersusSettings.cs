/*
 * Serializable holder for the versus animation. Show fires the configured trigger when an animator
 * is assigned, and AnimationLength gives callers the configured duration in seconds to wait on.
 */
using System;
using UnityEngine;

namespace UI.PvpLoading.ViewSettings
{
    [Serializable]
    public struct VersusSettings
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string triggerShow;

        [SerializeField]
        private float animationLength;

        /// <summary>
        /// Длина анимации в сек
        /// </summary>
        public float AnimationLength
        {
            get { return animationLength; }
        }

        /// <summary>
        /// Запускает анимацию
        /// </summary>
        public void Show()
        {
            if (animator != null)
            {
                animator.SetTrigger(triggerShow);
            }
        }
    }
}
