/*
 * Sends a daily-bonus claim to the player progress layer and turns the answer into a list the UI
 * can display. ActivateDailyBonus refuses while the state manager is switching, while the loading
 * screen is up, or while a previous claim is unanswered. Otherwise it raises ActivationStart and
 * sends the request. The failure callback raises ActivationFailed and may show the no-connection
 * window. The success callback applies the reward, builds one DailyBonusObjectInfo per granted
 * object, and raises ActivationSucceded with the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Common;
using Localization;
using Local;
using UI;
using UI.DialogWindows;
using UnityEngine.Events;

namespace UI.DailyBonus
{
    public class DailyBonusNetwork
    {
        public event Action ActivationStart = () => { };
        public event Action ActivationFailed = () => { };
        public event Action<List<DailyBonusObjectInfo>> ActivationSucceded = (a) => { };
        /// <summary>
        /// True from the moment a request is sent until a callback clears it, so a double tap
        /// cannot send two claims.
        /// </summary>
        private bool isPrevRequestNotFinished;

        /// <summary>
        /// Returns false when blocked and true when the request went out; the result arrives later
        /// through the callbacks.
        /// </summary>
        public bool ActivateDailyBonus()
        {
            if (StateManager.IsSwitching)
            {
                UnityEngine.Debug.LogWarning("DailyBonusActivateButton.OnPointerClick() blocked by StateManager switching");
                return false;
            }

            if (LoadingScreen.IsShowed)
            {
                UnityEngine.Debug.LogWarning("DailyBonusActivateButton.OnPointerClick() blocked by LoadingScreen");
                return false;
            }

            if (isPrevRequestNotFinished)
            {
                return false;
            }
            // Set before the call, so a callback that runs synchronously still finds the flag and
            // clears it.
            isPrevRequestNotFinished = true;
            ConnectionLostInfoWindow.CloseActiveNoConnectionWindow();
            ActivationStart();
            PlayerProgress.Instance.TryUsingDailyBonus(OnReceiveSucceeded, OnReceiveFailed);
            return true;
        }

        void OnReceiveFailed(Local.DailyBonus.ResultType status)
        {
            ActivationFailed();
            // Only InternalError opens the no-connection window, and not during a state switch.
            // Other failure statuses just raise the event and log.
            if (status == Local.DailyBonus.ResultType.InternalError)
            {
                if (!StateManager.IsSwitching)
                {
                    ConnectionLostInfoWindow noConnection = UnityEngine.GameObject
                        .Instantiate(WindowPrefabs.Instance.noConnectionWindowPrefab);
                    noConnection.ShowNoConnection();
                }
                isPrevRequestNotFinished = false;
            }
            else
            {
                isPrevRequestNotFinished = false;
            }
            UnityEngine.Debug.LogWarning("Receiving items failed: " + status);
        }

        void OnReceiveSucceeded(Reward reward)
        {
            ConnectionLostInfoWindow.CloseActiveNoConnectionWindow();
            if (SystemWaitWindow.Instance.IsShowed)
            {
                SystemWaitWindow.Instance.Hide(false);
            }
            // The reward is applied to progress before the display list is built.
            PlayerProgress.Instance.TakeReward(reward);
            List<DailyBonusObjectInfo> rewards = new List<DailyBonusObjectInfo>();
            // Each hero id is first mapped to the player's current rarity variant, then to its
            // settings. Select is lazy, so these lookups run as the foreach enumerates.
            IEnumerable<Game.Settings.HeroSettings> heroSettingsToAdd = reward.Heroes.
                Select(i => PlayerProgress.Instance.GetCurrentRarityHeroId(i.Id)).
                Select(i => MultitonBehaviour<object, Game.Settings.HeroSettings>.GetInstance(i));
            
            foreach (var rewardheroBaseInfo in heroSettingsToAdd)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.Hero, rewardheroBaseInfo, null, null, 0, 0, 0, "heroes/" + rewardheroBaseInfo.StartImageName));
            }
            IEnumerable<Game.Settings.ItemSettings> itemsToAdd = reward.Items.
                Select(i => MultitonBehaviour<object, Game.Settings.ItemSettings>.GetInstance(i.Id));
            foreach (var item in itemsToAdd)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.Item, null, item, null, 0, 0, 0, "items/" + item.ImageFileName));
            }
            IEnumerable<Game.Settings.TreasureChestSettings> chestsToAdd = reward.TreasureChests.
                Select(i => MultitonBehaviour<object, Game.Settings.TreasureChestSettings>.GetInstance(i.Id));
            foreach (var chest in chestsToAdd)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.TreasureChest, null, null, chest, 0, 0, 0, string.Empty));
            }
            // Currencies get an entry only when positive. Entries come in the order heroes, items,
            // chests, gold, glory, diamond. For example, one item plus 50 gold and 0 glory gives
            // [Item, Gold].
            if (reward.Gold > 0)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.Gold, null, null, null, reward.Gold, 0, 0, string.Empty));
            }
            if (reward.Glory > 0)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.Glory, null, null, null, 0, reward.Glory, 0, string.Empty));
            }
            if (reward.Diamond > 0)
            {
                rewards.Add(new DailyBonusObjectInfo(DailyBonusObjectType.Diamond, null, null, null, 0, 0, reward.Diamond, string.Empty));
            }
            // Cleared before the event, so a handler may start another claim at once.
            isPrevRequestNotFinished = false;
            ActivationSucceded(rewards);
        }

        void OnWarningClosed()
        {
            isPrevRequestNotFinished = false;
            ActivationFailed();
        }
    }
}
