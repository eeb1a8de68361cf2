/*
 * Keeps the PvE areas as one chain ordered by each area's Next link, opens areas, and grants the
 * stars and rewards that come with completing them. Load fills the list through the base class,
 * reorders it with SortArea, then runs a one-time repair keyed by a PlayerPrefs version number.
 * Store purchases and UnlockWithHC find the area by product id and call UnlockArea. UnlockArea
 * completes the previous area through CompleteArea, which walks every area up to it, tops battles
 * up to the star target with AddStars and grants everything as one Reward. UpdateStarsForChests
 * lowers chest battles and tops completed areas back up through AddStarsToBattles.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Game;

namespace Local
{
    /// <summary>
    /// Registered with the in-app store as a buyable activity so it receives purchase results for
    /// area products; the registration moves to each new singleton instance.
    /// </summary>
    public sealed class AreaSystem :
        SystemPvE<AreaSystem, Area>,
        InApps.IStoreBuyableActivity
    {
        /// <summary>
        /// Version the one-time repair brings saved data up to; CheckAndRepairBattleCompletedStatus
        /// does its work only while the stored value is below this.
        /// </summary>
        private const int CurrentAreaSystemVersion = 1;
        private const string PrefsVersionKey = "AreaSystemVersion";

        public override void Load(params string[] jsons)
        {
            base.Load(jsons);

            // With zero areas SortArea would find no root and log a circular-dependency warning;
            // with one area there is nothing to order.
            if (elements.Count > 1)
            {
                SortArea();
            }

            // Runs after sorting because it looks areas up by their chain position.
            CheckAndRepairBattleCompletedStatus();
        }

        protected override void OnLoadComplete()
        {
            base.OnLoadComplete();

            // Открываем стартовую (нулевую) область
            {
                // Index 0 here is the first element in load order, because base.Load calls this
                // hook before AreaSystem.Load sorts the list; GetByIndex returns null when nothing
                // was loaded.
                Area area = GetByIndex(0);
                if (area != null)
                {
                    area.Open(true);
                }
            }
        }

        protected override void OnCreateNewSingleton(AreaSystem oldInstance)
        {
            base.OnCreateNewSingleton(oldInstance);

            // Moves store registration from the replaced instance to this one, so the store holds
            // the current singleton.
            InApps.Store.UnregisterBuyableActivity(oldInstance);
            InApps.Store.RegisterBuyableActivity(this);
        }

        void InApps.IStoreBuyableActivity.OnBuyStoreProductFail(string productSku)
        {
            // Do nothing
        }

        /// <summary>
        /// Only the first area whose ProductId matches the sku is unlocked; a sku matching no area
        /// does nothing.
        /// </summary>
        void InApps.IStoreBuyableActivity.OnBuyStoreProductSuccess(string productSku)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                Area area = elements[i];
                if (area.ProductId == productSku)
                {
                    // Read before UnlockArea so the analytics event is sent only when the purchase
                    // opened a closed area.
                    bool areaIsOpened = area.IsOpenedArea;

                    UnlockArea(area);
                    // Tutorial triggers are set even when the area was already open.
                    SetTutorialTriggers();

                    if (!areaIsOpened)
                    {
                        GameAnalyticsTracker.OpenAreaPvE(GetIndex(area), true);
                    }

                    break;
                }
            }
        }

        // [!] Appears to be duplicated to IStoreBuyableActivity.OnBuyStoreProductSuccess
        public void UnlockWithHC(string productSku)
        {
            // replace iterator with loop to reduce GC allocation
            for (int i = 0; i < elements.Count; i++)
            {
                Area area = elements[i];

                if (area.ProductId == productSku)
                {
                    bool areaIsOpened = area.IsOpenedArea;

                    UnlockArea(area);
                    SetTutorialTriggers();

                    if (!areaIsOpened)
                    {
                        GameAnalyticsTracker.OpenAreaPvE(GetIndex(area), true);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Called after every purchased or HC unlock, whether or not the area was already open.
        /// </summary>
        private static void SetTutorialTriggers()
        {
            PlayerProgress.SetSomeTutorialTriggers();
            TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.FirstItem);
            TutorialTriggers.SetTriggerIfNeeded(TutorialTriggers.TutorialType.PvP);
            TutorialHeroes.SetTriggerIfNeeded(TutorialHeroes.TutorialType.SecondSlot);
        }

        #region REPAIR_BATTLE_COMPLETED_STATUS

        /// <summary>
        /// One-time repair of saved progress: if the first battle up to the last opened area is
        /// marked completed but holds zero stars, an area is re-completed with takeReward false so
        /// its battles get stars. It records version 1 afterwards even when nothing needed repair.
        /// </summary>
        private void CheckAndRepairBattleCompletedStatus()
        {
            // A missing key reads as 0, so saves made before the version key go through the check
            // once.
            int areaSystemVersion = Match3.PlayerPrefs.GetInt(PrefsVersionKey, 0);
            if (areaSystemVersion >= CurrentAreaSystemVersion)
            {
                return;
            }

            // Returns -1 when even area 0 is closed; GetByIndex(-1) then returns null and the
            // repair is skipped.
            int lastOpenedAreaIndex = GetLastOpenedAreaIndex();
            Area lastOpenedArea = GetByIndex(lastOpenedAreaIndex);

            if (lastOpenedArea != null)
            {
                // Battles from every opened non-tutorial area up to and including the last opened
                // one, in chain order.
                List<BattleInfo> battles = GetBattles(true, lastOpenedArea);

                Area repairArea = null;
                if (lastOpenedArea.IsCompletedArea)
                {
                    repairArea = lastOpenedArea;
                }
                else
                {
                    // If the last opened area is not completed, the area before it is repaired
                    // instead; Mathf.Max keeps the index at 0 when the last opened area is the
                    // first. Example: last opened index 3, incomplete, gives repair index 2.
                    repairArea = GetByIndex(Mathf.Max(0, lastOpenedAreaIndex - 1));
                }

                // battles[0] is the first battle of the earliest non-tutorial area; completed with
                // zero stars is the state this repair targets.
                if (repairArea != null && battles.Count > 0 && battles[0].IsCompleted && battles[0].Stars <= 0)
                {
                    CompleteArea(repairArea, battles, true, false);
                }
            }

            // Written even when no repair was made, so the check does not repeat.
            Match3.PlayerPrefs.SetInt(PrefsVersionKey, 1);
        }

        #endregion

        #region STARS_FOR_CHEST

        /// <summary>
        /// Opens an area by completing the one before it: CompleteArea opens each walked area's
        /// Next, and after SortArea the previous area's Next is this one. Null or already-open
        /// areas are ignored; the area at index 0 has no previous area, so nothing is opened for it
        /// here.
        /// </summary>
        public void UnlockArea(Area areaToUnlock)
        {
            if (areaToUnlock == null || areaToUnlock.IsOpenedArea)
            {
                return;
            }

            // GetIndex - 1 is -1 for the first area or an area not in the list, and GetByIndex
            // then returns null.
            Area prevArea = GetByIndex(GetIndex(areaToUnlock) - 1);
            if (prevArea != null)
            {
                // false takes battles from all areas regardless of open state, stopping after
                // prevArea.
                List<BattleInfo> battles = GetBattles(false, prevArea);
                // checkToComplete false stars every battle up to prevArea even if never fought,
                // and takeReward true pays each battle's reward.
                CompleteArea(prevArea, battles, false, true);
            }

            // Clears the remembered last battle after the unlock.
            StateAdventure.LastBattleInfo = null;
        }

        /// <summary>
        /// Completes every area up to areaToComplete: opens each walked area's Next, sets battle
        /// stars by reward type, tops stars up to areaToComplete's StarsCountToComplete and grants
        /// all gathered rewards as one Reward. Area totals from GetTotalReward are added for every
        /// walked area whatever takeReward is; takeReward decides whether battle rewards are added
        /// and is passed to CompleteWithStars. checkToComplete limits the star step to battles
        /// already completed.
        /// </summary>
        private void CompleteArea(Area areaToComplete, List<BattleInfo> battles, bool checkToComplete, bool takeReward)
        {
            int gold = 0;
            int diamond = 0;
            int glory = 0;
            List<Game.Settings.HeroSettings> heroes = new List<Game.Settings.HeroSettings>();
            List<Game.Settings.ItemSettings> items = new List<Game.Settings.ItemSettings>();

            List<Game.Settings.HeroSettings> tmpHeroesList = null;
            // Walks areas in chain order and stops after areaToComplete, so later areas are
            // neither opened nor paid.
            for (int areaIndex = 0; areaIndex < Count; areaIndex++)
            {
                Area area = GetByIndex(areaIndex);

                if (area != null)
                {
                    if (area.Next != null)
                    {
                        // Opening the Next of each walked area is what opens the area that follows
                        // areaToComplete.
                        area.Next.Open(false);
                    }

                    Reward areaReward = area.GetTotalReward(true);
                    gold += areaReward.Gold;
                    diamond += areaReward.Diamond;
                    glory += areaReward.Glory;

                    tmpHeroesList = new List<Game.Settings.HeroSettings>(areaReward.HeroesConverted);
                    for (var i = 0; i < tmpHeroesList.Count; i++)
                        heroes.Add(tmpHeroesList[i]);

                    for (int i = 0; i < areaReward.Items.Length; i++)
                        items.Add(areaReward.Items[i]);
                }

                if (areaToComplete == area)
                {
                    break;
                }
            }

            for (int i = 0; i < battles.Count; i++)
            {
                BattleInfo battle = battles[i];
                // In repair mode, battles not yet completed keep their stars here.
                if (checkToComplete && !battle.IsCompleted)
                    continue;

                // Star rule by reward type: a chest battle whose chest is not taken gets MaxStars
                // - 1 (2 when MaxStars is 3), and one whose chest is taken keeps its stars. Hero
                // or item battles get full stars; all others get at least 1 and keep a higher
                // count.
                if (battle.SearchChestInReward() != null)
                {
                    if (!battle.ChestTaken)
                    {
                        battle.CompleteWithStars(battle.MaxStars - 1, takeReward);
                    }

                }

                else if (battle.SearchHeroInReward() != null || battle.SearchItemInReward() != null)
                {
                    battle.CompleteWithStars(battle.MaxStars, takeReward);
                }

                else
                {
                    battle.CompleteWithStars(Mathf.Max(battle.Stars, 1), takeReward);
                }

                // The battle reward is added even for a chest battle whose stars were left
                // unchanged.
                if (takeReward)
                {
                    Reward battleReward = battle.GetReward();

                    gold += battleReward.Gold;
                    diamond += battleReward.Diamond;
                    glory += battleReward.Glory;

                    tmpHeroesList = new List<Game.Settings.HeroSettings>(battleReward.HeroesConverted);
                    for (var j = 0; j < tmpHeroesList.Count; j++)
                        heroes.Add(tmpHeroesList[j]);

                    for (int j = 0; j < battleReward.Items.Length; j++)
                        items.Add(battleReward.Items[j]);
                }
            }

            // Only battles in the list count toward the target, and in UnlockArea that list spans
            // every area up to prevArea while the target is prevArea's own.
            int starsCount = battles.Aggregate(0, (sum, battle) => sum + battle.Stars);
            int targetCount = areaToComplete.StarsCountToComplete;

            // Example: target 12 with 10 stars and a non-chest battle at 1 of 3 stars adds 2
            // there, so the second pass finds the target met and does nothing.
            if (starsCount < targetCount)
            {
                // сначала без боёв с сундуками
                AddStars(
                    false, battles, takeReward,
                    ref gold, ref diamond, ref glory, heroes, items, ref starsCount, targetCount
                );
            }

            if (starsCount < targetCount)
            {
                // затем, при необходимости, включая бои с сундуками
                AddStars(
                    true, battles, takeReward,
                    ref gold, ref diamond, ref glory, heroes, items, ref starsCount, targetCount
                );
            }

            // Constructor order is gold, glory, 0, diamond, items, heroes and an empty chest
            // array, so no chest is granted here.
            Reward totalBattlesReward = new Reward(
                    gold, glory, 0, diamond, items.ToArray(), heroes.ToArray(), new Game.Settings.TreasureChestSettings[0]
                );
            // One grant covers area totals, battle rewards and those added by AddStars through the
            // ref totals and shared lists.
            PlayerProgress.Instance.TakeReward(totalBattlesReward);

            GameAnalyticsTracker.ObtainGameRewardFromPlace(totalBattlesReward, GameAnalyticsTracker.ObtainPlace.PvE, 0);
        }

        /// <summary>
        /// Raises stars on battles in list order until starsCount reaches targetStarsCount, writing
        /// the new count back through ref. When takeReward is set, each touched battle's reward is
        /// appended to the caller's running totals; nothing is granted here. Battles are not
        /// filtered by IsCompleted.
        /// </summary>
        private static void AddStars(
                bool includeBattlesWithChests, List<BattleInfo> battles, bool takeReward,
                ref int gold, ref int diamond, ref int glory,
                List<Game.Settings.HeroSettings> heroes, List<Game.Settings.ItemSettings> items,
                ref int starsCount, int targetStarsCount)
        {
            List<Game.Settings.HeroSettings> tmpHeroesList = null;

            for (int i = 0; i < battles.Count && starsCount < targetStarsCount; i++)
            {
                BattleInfo battle = battles[i];
                // In the first pass chest battles are skipped; in the second every battle
                // qualifies.
                if (battle.SearchChestInReward() != null && !includeBattlesWithChests)
                {
                    continue;
                }

                if (battle.Stars >= battle.MaxStars)
                {
                    continue;
                }

                // Adds only what both the remaining gap and the battle's free stars allow.
                // Example: target 10, count 7, battle at 1 of 3 gets min(3, 2) = 2, ending at 3
                // stars with count 9.
                int starsToAdd = Mathf.Min(targetStarsCount - starsCount, battle.MaxStars - battle.Stars);
                starsCount += starsToAdd;

                // Increase stars to battles and give reward
                battle.CompleteWithStars(battle.Stars + starsToAdd, takeReward);

                if (takeReward)
                {
                    Reward battleReward = battle.GetReward();

                    gold += battleReward.Gold;
                    diamond += battleReward.Diamond;
                    glory += battleReward.Glory;

                    tmpHeroesList = new List<Game.Settings.HeroSettings>(battleReward.HeroesConverted);
                    for (var j = 0; j < tmpHeroesList.Count; j++)
                        heroes.Add(tmpHeroesList[j]);

                    for (int j = 0; j < battleReward.Items.Length; j++)
                        items.Add(battleReward.Items[j]);
                }
            }
        }

        /// <summary>
        /// Index of the last area in the unbroken run of opened areas from the start; the scan
        /// stops at the first closed one. Returns Count - 1 when all are open and -1 when area 0 is
        /// closed; null entries are skipped but still counted.
        /// </summary>
        private int GetLastOpenedAreaIndex()
        {
            int i = 0;
            for (i = 0; i < Count; i++)
            {
                Area area = GetByIndex(i);

                if (area == null)
                {
                    continue;
                }

                if (!area.IsOpenedArea)
                {
                    break;
                }
            }

            return i - 1;
        }

        // Получает все бои в перечислении. Можно выбрать только бои в открытых или во всех локациях
        private List<BattleInfo> GetBattles(bool onlyInOpenedAreas, Area lastArea)
        {
            // Battles are collected in chain order from each area's point at index 0.
            List<BattleInfo> result = new List<BattleInfo>();
            for (int i = 0; i < Count; i++)
            {
                Area area = GetByIndex(i);

                // Null areas and tutorial areas contribute no battles.
                if (area == null || area.IsTutorial)
                {
                    continue;
                }

                if (onlyInOpenedAreas && !area.IsOpenedArea)
                {
                    // Выходим, т.к. последующие локации ещё не открыты
                    break;
                }

                // Работа с точками сильно предполагает, что опорная точка всегда в позиции 0
                Area.InstancePoint areaPoint = area.GetPointByIndex(0);
                if (areaPoint == null)
                {
                    continue;
                }

                // Null battle slots are left out, so list positions need not match instance
                // indices.
                for (int j = 0; j < areaPoint.Instance.Count; j++)
                {
                    BattleInfo battle = areaPoint.Instance.GetBattleInfo(j);
                    if (battle == null)
                    {
                        continue;
                    }

                    result.Add(battle);
                }

                // lastArea's battles are included before the scan stops; a null lastArea lets the
                // scan run to the end or to the first closed area.
                if (area == lastArea)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reorders elements so each area's Next is the element after it. The root is the first
        /// area no other area names as Next; its chain is then pulled forward by swaps. Example:
        /// [C, A, B] with A→B→C: A is the root, the swap gives [A, C, B], following A.Next swaps B
        /// into slot 1 giving [A, B, C], C is already at 2, and C.Next null ends the walk.
        /// </summary>
        private void SortArea()
        {
            int count = elements.Count;
            int rootIndex = -1;
            for (int a = 0; a < count; a++)
            {
                Area area = elements[a];

                bool rootFound = false;
                for (int b = 0; b < count; b++)
                {
                    if (a == b)
                    {
                        continue;
                    }

                    // ReferenceEquals compares identity, so Next must point at the loaded objects
                    // themselves.
                    if (ReferenceEquals(elements[b].Next, area))
                    {
                        rootFound = true;
                        break;
                    }
                }

                if (!rootFound)
                {
                    rootIndex = a;
                    break;
                }
            }

            // Every area is some area's Next, so no start exists; both collections are replaced
            // with empty ones.
            if (rootIndex < 0)
            {
                Debug.LogWarning(typeof(AreaSystem).Name + ".elements have a circular dependency");
                elements = new List<Area>();
                idToElement = new Dictionary<object, Area>();
                return;
            }

            SwapArea(rootIndex, 0);
            Area next = elements[0];
            int index = 1;
            // IndexOf returns -1 for a null Next, ending the walk; a Next pointing back to the
            // root at index 0 also ends it.
            int tempIndex = elements.IndexOf(next.Next);
            while (tempIndex > 0)
            {
                SwapArea(index, tempIndex);
                next = elements[index++];
                tempIndex = elements.IndexOf(next.Next);
            }

            // Areas not reached from the root are cut from the list, leaving only the chain.
            if (index < count)
            {
                Debug.LogWarning(typeof(AreaSystem).Name + " - " + (count - index) + " elements are not connected to other");
                elements.RemoveRange(index, elements.Count - index);
            }
        }

        /// <summary>
        /// Swaps two list slots; equal indices are left untouched.
        /// </summary>
        private void SwapArea(int id1, int id2)
        {
            if (id1 == id2)
            {
                return;
            }

            Area temp = elements[id1];
            elements[id1] = elements[id2];
            elements[id2] = temp;
        }

        #endregion

        #region Stars rebalance
        /// <summary>
        /// Walks opened areas in order, stopping at the first closed one, and calls UpdateStars(2)
        /// on full-star chest battles whose chest is not taken. Areas that were completed are then
        /// brought back to their star target, first through completed battles with no chest, big
        /// coins, hero or item, then through battles with big coins, hero or item. Chest battles
        /// never get stars back here, so an area can stay below target.
        /// </summary>
        public void UpdateStarsForChests()
        {
            for (int areaIndex = 0; areaIndex < Count; areaIndex++)
            {
                Area area = GetByIndex(areaIndex);

                if (!area.IsOpenedArea)
                {
                    break;
                }

                // Read before stars are lowered, so an area completed before the change is topped
                // back up even if lowering drops it under target.
                bool wasCompleted = area.IsCompletedArea;

                // Работа с точками сильно предполагает, что опорная точка всегда в позиции 0
                Area.InstancePoint areaPoint = area.GetPointByIndex(0);
                if (areaPoint == null)
                {
                    continue;
                }

                int requiredStars = area.StarsCountToComplete;
                for (int pointIndex = 0; pointIndex < areaPoint.Instance.Count; pointIndex++)
                {
                    BattleInfo battle = areaPoint.Instance.GetBattleInfo(pointIndex);

                    if (battle == null)
                    {
                        continue;
                    }

                    // Not a chest battle
                    if (battle.SearchChestInReward() == null || battle.Stars != battle.MaxStars || battle.ChestTaken)
                    {
                        continue;
                    }

                    Debug.Log("New treasure chest reward in battle " + battle.Id + ". Battle stars reduced");

                    battle.UpdateStars(2); // New reward
                }

                // Area was not completed, no need to update stars
                if (!wasCompleted)
                {
                    continue;
                }

                IEnumerable<BattleInfo> battles = area.GetBattles();
                int starsInBattles = battles.Aggregate(0, (sum, battle) => sum + battle.Stars);

                // Area still has enough stars, no need to update stars
                if (starsInBattles >= requiredStars)
                {
                    continue;
                }

                // First pass: only completed battles with no chest, big coins, hero or item in
                // their reward.
                battles = area.GetBattles().Where(battle => battle.IsCompleted && battle.SearchChestInReward() == null
                                                && battle.SearchBigCoinsInReward() <= 0 && battle.SearchHeroInReward() == null && battle.SearchItemInReward() == null);

                int tempStarsCount = starsInBattles;
                // Each pass grants its own Reward inside AddStarsToBattles, so an area short of
                // stars can cause two grants and two analytics events.
                starsInBattles = AddStarsToBattles(battles.ToArray(), starsInBattles, requiredStars);

                Debug.Log("After config update and chest battles stars reducing in area " + area.Id + " we have " + tempStarsCount + " stars that less than needed: "
                            + requiredStars + ". Added " + (starsInBattles - tempStarsCount) + " stars  to battles with no reward.");

                if (starsInBattles >= requiredStars)
                {
                    continue;
                }

                // Second pass: battles with big coins, hero or item rewards, completed or not;
                // chest battles stay excluded.
                battles = area.GetBattles().Where(battle => battle.SearchBigCoinsInReward() > 0 || battle.SearchHeroInReward() != null || battle.SearchItemInReward() != null);

                tempStarsCount = starsInBattles;
                starsInBattles = AddStarsToBattles(battles.ToArray(), starsInBattles, requiredStars);

                Debug.Log("After config update and chest battles stars reducing in area " + area.Id + " we have " + tempStarsCount + " stars that less than needed: "
                            + requiredStars + ". Added " + (starsInBattles - tempStarsCount) + " stars  to battles with rewards.");
            }
        }

        // Adds stars to battles of the given array and gives rewards. Returns the new number of stars.
        private static int AddStarsToBattles(BattleInfo[] battles, int starsCount, int targetStarsCount)
        {
            int gold = 0;
            int diamond = 0;
            int glory = 0;
            List<Game.Settings.HeroSettings> tmpCollection = null;
            List<Game.Settings.HeroSettings> heroes = new List<Game.Settings.HeroSettings>();
            List<Game.Settings.ItemSettings> items = new List<Game.Settings.ItemSettings>();

            // Same top-up as AddStars, but rewards are always taken and are granted here as one
            // Reward.
            for (int i = 0; i < battles.Length && starsCount < targetStarsCount; i++)
            {
                BattleInfo battle = battles[i];

                if (battle.Stars >= battle.MaxStars)
                {
                    continue;
                }

                // Example: target 9, count 8, battle at 0 of 3 gets min(1, 3) = 1 star.
                int starsToAdd = Mathf.Min(targetStarsCount - starsCount, battle.MaxStars - battle.Stars);
                starsCount += starsToAdd;

                // Increase stars to battles and give reward
                battle.CompleteWithStars(battle.Stars + starsToAdd, true);

                Reward battleReward = battle.GetReward();

                gold += battleReward.Gold;
                diamond += battleReward.Diamond;
                glory += battleReward.Glory;

                tmpCollection = new List<Game.Settings.HeroSettings>(battleReward.HeroesConverted);
                for (var j = 0; j < tmpCollection.Count; j++)
                    heroes.Add(tmpCollection[j]);

                for (int j = 0; j < battleReward.Items.Length; j++)
                    items.Add(battleReward.Items[j]);
            }

            // Granted and reported even when no battle changed, with zero totals and empty arrays.
            Reward reward = new Reward(gold, glory, 0, diamond, items.ToArray(), heroes.ToArray(), new Game.Settings.TreasureChestSettings[0]);
            PlayerProgress.Instance.TakeReward(reward);

            GameAnalyticsTracker.ObtainGameRewardFromPlace(reward, GameAnalyticsTracker.ObtainPlace.PvE, 0);

            return starsCount;
        }
        #endregion
    }
}
