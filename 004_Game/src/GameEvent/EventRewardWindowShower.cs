/*
 * Shows a game event's rewards one window at a time, either right after a given screen closes or
 * immediately. StartRewardsShowing splits the rewards into three queues: gold packs, items and
 * heroes owned by the player. ShowNextReward is the hub of the chain. It serves gold first, then
 * items, then an optional action before heroes, then heroes as either a hero window or a soul
 * window. Every window's close handler calls ShowNextReward again, and when all queues are empty
 * it runs onFinish and destroys its own GameObject. Animation triggers are set one frame late
 * through PassFrame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Settings;
using Local;
using Localization;
using UnityEngine;
using UI;
using UI.BattleReward.LevelUp;
using UI.DialogWindows;
using UI.HeroInfo;
using UI.Inventory;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using Reward = Local.Reward;

namespace GameEvent
{
    public class EventRewardWindowShower : MonoBehaviour
    {
        /// <summary>
        /// Pause in seconds before each item or hero window; gold windows open without it.
        /// </summary>
        [SerializeField] 
        private float delayBetweenWindows = 0.2f;
        [SerializeField] 
        private string heroRecvAnimationTrigger;
        [SerializeField] 
        private string itemRecvAnimationTrigger;
        [SerializeField] 
        private string heroSoulRecvAnimationTrigger;
        /// <summary>
        /// Starts as an empty delegate but is replaced by whatever ShowRewardsOnClosing receives,
        /// so it can become null; ShowNextReward checks for that.
        /// </summary>
        private System.Action onFinish = delegate() {};
        private List<HeroProgress> heroesToShow  = new List<HeroProgress>();
        private List<ItemProgress> itemsToShow  = new List<ItemProgress>();
        private List<int> coinpacksToShow = new List<int>();
        private HeroInfoWindow heroInfoWindow;
        private LevelUpWindow heroLevelUpWindow;
        private const string localizationTagGold = "give gold";

        /// <summary>
        /// Set only when a run has both items and heroes, and cleared the first time it is
        /// consumed, so the before-hero action can run at most once per run.
        /// </summary>
        private bool needShowAnimationBeforeHeroReward = false;
        private System.Action beforeHeroRewardAction;
        
        /// <summary>
        /// With a screen, showing waits for that screen's Closing event so reward windows do not
        /// overlap it; with a null screen the chain starts at once. The callback is stored before
        /// either path so the end of the chain can use it.
        /// </summary>
        public void ShowRewardsOnClosing(BaseWindow screen, IEnumerable<Reward> rewards, System.Action onFinish)
        {
            this.onFinish = onFinish;
            if (screen != null)
            {
                screen.Closing += new UnityAction(() => StartRewardsShowing(rewards));
            }
            else
            {
                StartRewardsShowing(rewards);
            }
        }

        private void StartRewardsShowing(IEnumerable<Reward> rewards)
        {
            Debug.LogWarningF("(4)Event rewards start receiving.");
            // Clears leftovers so only the rewards passed here are shown.
            heroesToShow.Clear();
            itemsToShow.Clear();
            coinpacksToShow.Clear();
            foreach (Reward reward in rewards)
            {
                foreach (HeroSettings heroSet in reward.HeroesConverted)
                {
                    // Heroes are shown from the player's own progress; a reward hero that the
                    // player does not have is silently skipped.
                    HeroProgress hero = PlayerProgress.Instance.GetPlayersHeroById(heroSet.Id);
                    if (hero != null)
                    {
                        heroesToShow.Add(hero);
                    }
                }
                foreach (ItemSettings item in reward.Items)
                {
                    itemsToShow.Add(new ItemProgress(item));
                }
                // A gold amount of zero or less produces no window.
                if (reward.Gold > 0)
                {
                    coinpacksToShow.Add(reward.Gold);
                }
            }

            // Example: rewards of 100 gold, two items and one hero are shown as the 100 gold pack,
            // item one, item two, then the before-hero action if set, then the hero.
            needShowAnimationBeforeHeroReward = itemsToShow.Count > 0 && heroesToShow.Count > 0;
            
            ShowNextReward();
        }

        /// <summary>
        /// Called for the first reward and by every window close. Each branch shows at most one
        /// window and returns. The chain continues only when that window's close handler calls back
        /// here.
        /// </summary>
        public void ShowNextReward()
        {
            if (coinpacksToShow.Count > 0)
            {
                // Gold packs are shown without delay and take priority over everything else.
                ShowCoinPackReceiving();
                return;
            }
            if (itemsToShow.Count > 0)
            {
                StartCoroutine(Delay(delayBetweenWindows, new System.Action(ShowItemReceiving)));
                return;
            }

            // If no action was registered, the flag is still cleared and the chain falls through
            // to heroes in the same call.
            if (needShowAnimationBeforeHeroReward)
            {
                needShowAnimationBeforeHeroReward = false;
                if (beforeHeroRewardAction != null)
                {
                    // The chain returns here, so the action itself has to resume it by calling
                    // ShowNextReward.
                    beforeHeroRewardAction();
                    return;
                }
            }
            if (heroesToShow.Count > 0)
            {
                System.Action action = null;
                // Decides whether this hero arrives as a soul item or as a hero window; the first
                // queued hero is checked.
                if (PlayerProgress.Instance.IsNextHeroConvertToSoul(heroesToShow[0].Settings, false))
                {
                    action = new System.Action(ShowSoulReceiving);
                }
                else
                {
                    action = new System.Action(ShowHeroReceiving);
                }
                StartCoroutine(Delay(delayBetweenWindows, action));
                return;
            }
            Debug.LogWarningF("(5)Event rewards start receiving.");
            if (onFinish != null)
            {
                onFinish();
            }
            // Ends the chain by removing this shower.
            Destroy(gameObject);
        }

        private void ShowHeroReceiving()
        {
            Debug.LogWarningF("-Event rewards hero receiving.");
            if (heroesToShow.Count == 0)
            {
                ShowNextReward();
                return;
            }
            heroInfoWindow = Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.heroInfoWindowNewPrefab);
            Sounds.PlaySound("recieve_items_stretched", 0, 0.35f);
            // The hero stays at the head of the queue while its window is open. OnHeroInfoShow
            // reads it there, and OnHeroInfoClose removes it.
            var hero = heroesToShow[0];
            heroInfoWindow.Build(hero, false, hero.LastLevelUpInfo, false);
            heroInfoWindow.SetUpReceivingState(Localizer.Instance.Localize("ok"));

            heroInfoWindow.Shown += OnHeroInfoShow;
            heroInfoWindow.Closed += new UnityAction(OnHeroInfoClose);
            var heroInfoWindowAnimator = heroInfoWindow.GetComponent<Animator>();

            // The receive animation is triggered after the end of the frame, once the instantiated
            // window has been set up.
            StartCoroutine(PassFrame(() =>
            {
                heroInfoWindowAnimator.SetTrigger(heroRecvAnimationTrigger);
            }));
        }
        
        private void OnHeroInfoShow()
        {
            if (heroesToShow.Count == 0)
            {
                ShowNextReward();
                return;
            }
            var hero = heroesToShow[0];
            // The experience animation plays only when the hero has level-up info whose previous
            // level is below the current level.
            if (hero != null && hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.PreviousLevel < hero.CurrentLevel)
            {
                heroInfoWindow.HeroPortrait.PlayExpAnimation(true);
                heroInfoWindow.HeroPortrait.AnimationFinished += OnExpAnimationFinished;
            }
        }

        private void OnHeroInfoClose()
        {
            // A level-up window opened from the experience animation is closed together with the
            // hero window.
            if (heroLevelUpWindow != null)
            {
                heroLevelUpWindow.Close();
            }
            if (heroesToShow.Count != 0)
            {
                heroesToShow.RemoveAt(0);
            }
            ShowNextReward();
        }

        private void OnExpAnimationFinished(HeroProgress hero)
        {
            // Unsubscribes first so the level-up window opens once per animation.
            heroInfoWindow.HeroPortrait.AnimationFinished -= OnExpAnimationFinished;
            heroLevelUpWindow = Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.levelUpWindowPrefab);
            
            if (heroLevelUpWindow == null)
            {
                Debug.LogWarning("OpenLevelUpWindow failed : Instantiate(levelUpWindowPrefab) returned null");
                return;
            }
            heroLevelUpWindow.Build(hero, hero.LastLevelUpInfo);

            // When the level-up window closes, the portrait is rebuilt from the hero's current
            // progress, replacing the animated state.
            heroLevelUpWindow.Closed += new UnityAction(() => heroInfoWindow.HeroPortrait.BuildActualHeroProgress(hero));
        }

        private void ShowItemReceiving()
        {
            Debug.LogWarningF("-Event rewards item receiving.");
            if (itemsToShow.Count == 0)
            {
                ShowNextReward();
                return;
            }
            InventoryItemInfoWindow itemInfoWindow = Instantiate(
                    AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.inventoryItemInfoWindow);

            Sounds.PlaySound("recieve_items_stretched", 0, 0.35f);
            itemInfoWindow.Build(itemsToShow[0].Settings, itemsToShow[0]);
            // The item leaves the queue as soon as its window exists, so the next ShowNextReward
            // moves on to the next item.
            itemsToShow.RemoveAt(0);

            itemInfoWindow.Closed += new UnityAction(ShowNextReward);

            StartCoroutine(PassFrame(() => SetTrigger(itemInfoWindow)));
        }

        /// <summary>
        /// Guards against a window that was destroyed before the end of the frame (Unity null) or
        /// that has no Animator.
        /// </summary>
        private void SetTrigger(Component itemInfoWindow)
        {
            if (itemInfoWindow == null)
            {
                return;
            }
            
            var itemInfoWindowAnimator = itemInfoWindow.GetComponent<Animator>();
            
            if (itemInfoWindowAnimator == null)
            {
                return;
            }
            
            itemInfoWindowAnimator.SetTrigger(itemRecvAnimationTrigger);
        }
        
        private void ShowSoulReceiving()
        {
            Debug.LogWarningF("-Event rewards soul receiving.");
            if (heroesToShow.Count == 0)
            {
                ShowNextReward();
                return;
            }
            HeroProgress hero = heroesToShow[0];
            // Unlike the hero window path, the hero is dequeued before the window is shown, and
            // closing just continues the chain.
            heroesToShow.RemoveAt(0);

            InventoryItemInfoWindow itemInfoWindow = Instantiate(
                AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.inventoryItemInfoWindow);

            Sounds.PlaySound("recieve_items_stretched", 0, 0.35f);

            // The soul item shown is the first soul-type item whose rarity matches the hero's
            // rarity.
            var item = ItemSettings.AllInstances.FirstOrDefault(
                        i => i.Type == ItemSettings.ItemType.Soul && i.Rarity == hero.Settings.Rarity);

            if (item == null)
            {
                return;
            }
            
            itemInfoWindow.Build(item, new ItemProgress(item), hero);

            itemInfoWindow.Closed += new UnityAction(ShowNextReward);
            
            var itemInfoWindowAnimator = itemInfoWindow.GetComponent<Animator>();
            StartCoroutine(PassFrame(() =>
            {
                itemInfoWindowAnimator.SetTrigger(heroSoulRecvAnimationTrigger);
            }));
        }

        private void ShowCoinPackReceiving()
        {
            Debug.LogWarningF("-Event rewards coin pack receiving.");
            if (coinpacksToShow.Count == 0)
            {
                ShowNextReward();
                return;
            }

            var coinpackWindow = Instantiate(AbstractSingletonBehaviour<WindowPrefabs, WindowPrefabs>.Instance.universalRewardWindow);
            // ShowNextReward is passed for both callbacks, so either way the window ends, the
            // chain moves on.
            coinpackWindow.Show(coinpacksToShow[0], new UnityAction(ShowNextReward), new UnityAction(ShowNextReward), localizationTagGold);
            coinpacksToShow.RemoveAt(0);
        }

        IEnumerator PassFrame(System.Action act)
        {
            yield return new WaitForEndOfFrame();
            act();
        } 

        /// <summary>
        /// Runs the action after the delay only while this component is enabled and its GameObject
        /// is active; otherwise the action is dropped and the chain does not continue from here.
        /// </summary>
        IEnumerator Delay(float delay, System.Action act)
        {
            yield return new WaitForSeconds(delay);
            if (!enabled || !gameObject.activeSelf)
            {
                Debug.LogError("return");
                yield break;
            }
            act();
        }

        /// <summary>
        /// Registers what runs once between the last item and the first hero; it only takes effect
        /// if set before the chain reaches that point.
        /// </summary>
        public void SetBeforeHeroRewardAction(System.Action action)
        {
            beforeHeroRewardAction = action;
        }
    }
}
