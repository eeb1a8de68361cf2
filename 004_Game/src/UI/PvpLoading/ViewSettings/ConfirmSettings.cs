/*
 * Serializable view state for the PvP confirm panel. It drives one animator through show, search,
 * timer and hide triggers, starts the ready-to-fight countdown, and enables the confirm and skip
 * buttons. It also switches between two text fields for localized status messages. Because it is a
 * struct, setting IsSkipped, IsFirstSearch or EnemySearchTimeout on a copy does not change the
 * stored instance. Set(Trigger.Search) reads EnemySearchTimeout, so that value must be assigned
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.Settings;
using Localization;
using Local;

namespace UI.PvpLoading.ViewSettings
{
    [Serializable]
    public struct ConfirmSettings
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string triggerShow;

        [SerializeField]
        private string triggerSearch;

        [SerializeField]
        private string triggerTimer;

        [SerializeField]
        private string triggerHide;

        [SerializeField]
        private ReadyToFightTimer timer;

        [SerializeField]
        private GameObject confirmButton;

        [SerializeField]
        private GameObject skipButton;

        [SerializeField]
        private float hideAnimationLength;

        [SerializeField]
        private Text text;

        [SerializeField]
        private Text textStart;

        [SerializeField]
        private string localizationTagNotFound;

        [SerializeField]
        private string localizationTagSearching;

        [SerializeField]
        private string localizationTagNoConnection;

        [SerializeField]
        private string localizationTagDuringTimer;

        [SerializeField]
        private string localizationTagWaitingForEnemy;

        [SerializeField]
        private string localizationTagEnemyRefused;

        /// <summary>
        /// These flags are not serialized, so they start as false.
        /// </summary>
        private bool isSkipped;

        private bool isFirstSearch;

        /// <summary>
        /// Длительность анимации скрытия окна
        /// </summary>
        public float HideAnimationLength
        {
            get { return hideAnimationLength; }
        }

        /// <summary>
        /// Первый ли это поиска за бой
        /// </summary>
        public bool IsFirstSearch
        {
            get { return isFirstSearch; }

            set { isFirstSearch = value; }
        }

        /// <summary>
        /// Было ли нажато Skip
        /// </summary>
        public bool IsSkipped
        {
            get { return isSkipped; }

            set { isSkipped = value; }
        }

        /// <summary>
        /// Время до конца поиска
        /// </summary>
        public float EnemySearchTimeout { get; set; }

        /// <summary>
        /// Each case except Hide resets the other triggers before setting its own, so a trigger
        /// left pending by an earlier call cannot fire the wrong transition. Without an animator
        /// the whole call does nothing, including starting the timer.
        /// </summary>
        public void Set(Trigger trigger)
        {
            if (animator == null)
            {
                return;
            }
            switch (trigger)
            {
                case Trigger.Show:
                    animator.ResetTrigger(triggerSearch);
                    animator.ResetTrigger(triggerHide);
                    animator.SetTrigger(triggerShow);
                    break;
                case Trigger.Search:
                    if (timer != null)
                    {
                        // Counts down from EnemySearchTimeout. If it is left at 0, StartTimer's
                        // rounding plus one extra second gives roughly a one-second countdown.
                        timer.StartTimer(EnemySearchTimeout);
                    }
                    animator.ResetTrigger(triggerShow);
                    animator.ResetTrigger(triggerSearch);
                    animator.ResetTrigger(triggerHide);
                    animator.SetTrigger(triggerSearch);
                    break;
                case Trigger.Timer:
                    animator.ResetTrigger(triggerSearch);
                    animator.ResetTrigger(triggerShow);
                    animator.ResetTrigger(triggerHide);
                    animator.SetTrigger(triggerTimer);
                    if (timer != null)
                    {
                        // Uses the server's pair wait time and then switches the text to the
                        // during-timer message; neither happens without a timer.
                        timer.StartTimer(SingletonBehaviour<ServerSettings>.Instance.PairWaitTime);
                        SetDuringTimerText();
                    }
                    break;
                case Trigger.Hide:
                    animator.SetTrigger(triggerHide);
                    break;
            }
        }

        /// <summary>
        /// Включает/выключает кнопки
        /// </summary>
        /// <param name="enabled">Включить/выключить</param>
        public void SetButtonsEnabled(bool enabled)
        {
            DisableUI.SetEnabled(confirmButton, enabled);
            // Skip stays disabled when gold is below the skip cost, for example 40 gold against a
            // cost of 50, even when enabled is true.
            DisableUI.SetEnabled(skipButton, enabled && !(PlayerProgress.Instance.Gold < SingletonBehaviour<PlayerSettings>.Instance.PvpSkipEnemyCost));
        }

        /// <summary>
        /// Отключает кнопку Skip
        /// </summary>
        public void DisableSkipButton()
        {
            DisableUI.SetEnabled(skipButton, false);
        }

        /// <summary>
        /// Устанавливает локализованный текст по тегу
        /// </summary>
        /// <param name="tag">Тег локализации</param>
        /// <param name="isWideText">Длинный ли текст</param>
        public void SetTextLocalized(string tag, bool isWideText = false)
        {
            // Exactly one of the two text fields ends up visible: short messages go to text and
            // wide ones go to textStart. A missing field is simply skipped.
            if(!isWideText)
            {
                if(textStart != null)
                {
                    textStart.gameObject.SetActive(false);
                }
                if(text != null)
                {
                    text.gameObject.SetActive(true);
                    text.text = Localizer.Instance.Localize(tag);
                }
            }
            else
            {
                if(textStart != null)
                {
                    textStart.gameObject.SetActive(true);
                    textStart.text = Localizer.Instance.Localize(tag);
                }
                if(text != null)
                {
                    text.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Устанавливает стандартный текст (после входа)
        /// </summary>
        public void SetStartText()
        {
            // The start text is the only message here that goes to the wide field.
            SetTextLocalized("pvp descr", true);
        }

        /// <summary>
        /// Устанавливает текст, что не удалось найти соперника
        /// </summary>
        public void SetNotFoundText()
        {
            SetTextLocalized(localizationTagNotFound);
        }

        /// <summary>
        /// Устанавливает текст, что нет возможности присоединиться к бою из-за нестабильного интернета
        /// </summary>
        public void SetNoConnectionText()
        {
            // This setter and the next two do nothing without the short text field.
            // SetNotFoundText and SetDuringTimerText still run in that case and hide textStart.
            if (text != null)
            {
                SetTextLocalized(localizationTagNoConnection);
            }
        }

        /// <summary>
        /// Устанавливает текст, что игра ищет соперника
        /// </summary>
        public void SetSearchingText()
        {
            if (text != null)
            {
                SetTextLocalized(localizationTagSearching);
            }
        }

        /// <summary>
        /// Устанавливает текст, что соперник отказался от боя
        /// </summary>
        public void SetEnemyRefusedText()
        {
            if (text != null)
            {
                SetTextLocalized(localizationTagEnemyRefused);
            }
        }

        /// <summary>
        /// Устанавливает текст, что таймер запущен и нужно нажать Ready to fight
        /// </summary>
        public void SetDuringTimerText()
        {
            SetTextLocalized(localizationTagDuringTimer);
        }

        /// <summary>
        /// Устанавливает текст, что игрок ждет соперника
        /// </summary>
        public void SetWaitingForEnemy()
        {
            // Both buttons are disabled before the message changes.
            SetButtonsEnabled(false);
            SetTextLocalized(localizationTagWaitingForEnemy);
        }

        /// <summary>
        /// Триггеры нового состояния панели
        /// </summary>
        public enum Trigger
        {
            Show,
            Search,
            Timer,
            Hide,
        }
    }
}
