/*
 * Drives the daily bonus button. A click raises ActivationClicked, which Awake wires to the
 * controller's ClaimDailyReward. While Locked, the label counts down to this component's own
 * openingEndTime, refreshed once a second. When the countdown runs out, the label reads --:--:--
 * and the state becomes Open. Controller state changes are only logged here.
 */
using System;
using DailyBonus;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DailyBonusBehaviour : MonoBehaviour
    {
        [SerializeField] private Button dailyBonusButton;
        [SerializeField] private Text dailyBonusButtonText;
        private long ticks;
        private DateTime openingEndTime;

        public event Action ActivationClicked = () => { };

        private float timerRefreshInterval;

        /// <summary>
        /// Locked is the enum's first member, so the countdown runs from the first frame.
        /// </summary>
        private DailyState currentState;

        public event Action<DailyBonusBehaviour> OnClick = (a) => { };

        const long DAILY_BONUS_OPENING_TIME_PERIOD = 1000 * 60 * 60 * 24;

        public enum DailyState
        {
            Locked,
            Open,
            Disconnected,
        }

        void Awake()
        {
            // Reading Instance creates the controller if none exists yet. The controller's Awake
            // has then already chosen its start state, so this subscription does not see that
            // first change.
            ActivationClicked += DailyBonusController.Instance.ClaimDailyReward;
            dailyBonusButton.onClick.AddListener(OnClaimedDailyReward);
            DailyBonusController.Instance.DailyBonusStateChanged += OnDailyBonusStateChanged;
        }

        void Update()
        {
            if (currentState == DailyState.Locked)
            {
                timerRefreshInterval -= Time.deltaTime;
                if (timerRefreshInterval <= 0)
                {
                    DateTime timeNowUtc = GameCore.CurrentTimeUtc;
                    string timeString = "--:--:--";
                    if (openingEndTime > timeNowUtc)
                    {
                        TimeSpan diffTime = openingEndTime - timeNowUtc;
                        // TotalHours is not wrapped at 24, so 27 h 5 min 9 s left shows 27:05:09.
                        timeString = string.Format("{0:D2}:{1:D2}:{2:D2}", (int) diffTime.TotalHours, diffTime.Minutes, diffTime.Seconds);
                        dailyBonusButtonText.text = timeString;
                        timerRefreshInterval = 1f;
                    }
                    else
                    {
                        dailyBonusButtonText.text = timeString;
                        currentState = DailyState.Open;
                    }
                }
            }
        }

        private void OnClaimedDailyReward()
        {
            if (ActivationClicked != null)
            {
                ActivationClicked.Invoke();
            }
        }

        public void OnDailyBonusStateChanged(DailyBonusController.DailyBonusState oldState, DailyBonusController.DailyBonusState newState)
        {
            Debug.Log("[DEBUG]DailyBonusBehavior::OnDailyBonusStateChanged - state was " + oldState  + " now is " + newState);
        }
    }
}
