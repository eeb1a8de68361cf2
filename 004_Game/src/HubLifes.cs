/*
 * Shows the player's life count in one or more Text fields, plus a countdown to the next life, by
 * polling PlayerProgress every frame. When the count changes, Update rewrites the texts through
 * ChangeLifesText, fires up or down triggers on two animators and plays a sound on gains. After a
 * gain, timer refreshes pause until the first animator reports a state enter through
 * AnimatorStateEventsListener. Subclasses override ChangeLifesText and can return false to skip
 * the change handling.
 */
using System.Linq;
using Game.Common;
using Game.Settings;
using Localization;
using UI;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    public class HubLifes : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Starts at -1 and differs from the current count until ChangeLifesText records it.
        /// </summary>
        protected int lastLifes = -1;
        [SerializeField] protected Text[] lifes;
        
        /// <summary>
        /// A loss is animated only right after one of these battle result states; otherwise the
        /// second text is just synced to the first.
        /// </summary>
        protected StateManager.State[] animationAllowedStates =
        {
            StateManager.State.LosePvE,
            StateManager.State.LosePvP,
            StateManager.State.WinPvE,
            StateManager.State.WinPvP
        };
            
        [SerializeField] private Text timer;
        private string lastTimer;
        private static string ANIMATION_UP = "up";
        private static string ANIMATION_DOWN = "down";
        [SerializeField] private Animator[] animators;
        private bool blockLifesTextRefresh = false;
        
        /// <summary>
        /// Writes the same count into every text and caches it in lastLifes. Returning true tells
        /// Update to run the change handling.
        /// </summary>
        protected virtual bool ChangeLifesText()
        {
            foreach (var e in lifes)
                e.text = (lastLifes = Local.PlayerProgress.Instance.Lifes).ToString();
            return true;
        }

        protected void RefreshLifesText()
        {
            if (timer != null)
            {
                if (Local.PlayerProgress.Instance.LifesTimerStarted == null)
                {
                    Localizer.LocalizeAndShow(timer, "full");
                }
                else
                {
                    // Finds the first life tick still in the future, where tick i falls at
                    // LifesTimerStarted + LifesTimer * i seconds. For example, with LifesTimer 600
                    // started 1500 seconds ago, ticks 1 and 2 are past and tick 3 is 300 seconds
                    // ahead, so 05:00 is shown.
                    var i = 1.0;
                    while (true)
                    {
                        var wishTimeNext = ((System.DateTime)Local.PlayerProgress.Instance.LifesTimerStarted)
                            .Add(System.TimeSpan.FromSeconds(SingletonBehaviour<PlayerSettings>.Instance.LifesTimer * i));
                        var left = (wishTimeNext - GameCore.CurrentTimeUtc).Ticks;

                        var value = "00:00";
                        if (left > 0)
                        {
                            // The remaining ticks become a DateTime only to format minutes and
                            // seconds. The text is assigned only when it changed.
                            value = new System.DateTime(left).ToString("mm:ss");
                            if (lastTimer != value)
                            {
                                timer.text = lastTimer = value;
                            }
                            break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }

        private void Start()
        {
            ChangeLifesText();
            RefreshLifesText();
            
            // Only the first animator's state-enter events are subscribed; they lift the refresh
            // block set after a gain.
            var col = animators[0].GetBehaviour<AnimatorStateEventsListener>();
            col.OnStateEnterEvent += OnPanelStateUpEnter;
        }

        private void Update()
        {
            if (Local.PlayerProgress.Instance == null)
                return;
            
            var prevLifes = lastLifes;
            if (lifes != null && lastLifes != Local.PlayerProgress.Instance.Lifes && ChangeLifesText())
            {
                // down is true when the count dropped. The first animator gets the opposite
                // trigger name (a gain fires down), while the second gets the matching one.
                var down = prevLifes > Local.PlayerProgress.Instance.Lifes;

                if (!down || animationAllowedStates.Contains(StateManager.LastState))
                {
                    animators[0].SetTrigger(!down ? ANIMATION_DOWN : ANIMATION_UP);
                    // The second animator is triggered only while no window is open.
                    if (BaseWindow.AllWindows.Count == 0)
                        animators[1].SetTrigger(down ? ANIMATION_DOWN : ANIMATION_UP);
                }
                else if (lifes.Length > 1)
                {
                    lifes[1].text = lifes[0].text;
                }

                // Gains play heart_up and freeze timer refreshes until OnPanelStateUpEnter runs.
                if (!down)
                    Sounds.PlaySound("heart_up");
                
                if (!down)
                    blockLifesTextRefresh = true;
            }
            

            if (!blockLifesTextRefresh && Local.PlayerProgress.Instance.LifesTimerStarted != null)
                RefreshLifesText();
        }

        private void OnPanelStateUpEnter()
        {
            RefreshLifesText();
            blockLifesTextRefresh = false;
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Clicks are ignored during a state switch or while an event window is showing.
            if (StateManager.IsSwitching || BaseWindow.IsEventWindowShowing())
                return;

            var instance = Object.Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.notEnoughLifesDialogPrefab);
            if (instance != null)
                instance.Show();
            SoundClick.Play();
        }
    }
