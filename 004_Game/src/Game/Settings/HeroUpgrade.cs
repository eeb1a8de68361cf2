/*
 * Singleton behaviour with hero rarity upgrade tables, jagged arrays whose row is a hero's base
 * rarity index and whose column counts steps above it. The two lookups get both indices from
 * HeroProgress.GetBaseRarityIndex and UI.Rarity.GetRarityIndex and return 0 when either is
 * negative; CanUpgrade checks the UpgradeTo link instead.
 */
using Game.Common;
using UnityEngine;
using Local;

namespace Game.Settings
{
    public class HeroUpgrade : SingletonBehaviour<HeroUpgrade>
    {
        private int [][] heroRarityUpgradeSoulTargets = new int[][]
        {
            // rarity base
            new int[] {  1, 2, 3, 4 },

            // rarity uncommon
            new int[] { 5, 6, 7 },

            // rarity common
            new int[] { 8, 9 },

            // rarity rare
            new int[] { 10 }
        };
        public int[][] HeroRarityUpgradeSoulTargets { get { return heroRarityUpgradeSoulTargets; } }

        private int [][] heroRarityUpgradeCosts = new int[][]
        {
            // rarity base
            new int[] { 100, 200, 300, 400 },

            // rarity uncommon
            new int[] { 500, 600, 700 },

            // rarity common
            new int[] { 800, 900 },

            // rarity rare
            new int[] { 1000 }
        };
        public int[][] HeroRarityUpgradeCosts { get { return heroRarityUpgradeCosts; } }

        private int[] playerLevelsToUpgrade = new int[] { 1, 2, 3, 4 };
        public int[] PlayerLevelsToUpgrade { get { return playerLevelsToUpgrade; } }

        public int GetHeroRarityUpgradeSoulTarget(HeroSettings hero)
        {
            var basedRarityIndex = HeroProgress.GetBaseRarityIndex(hero);
            var currentRarityIndex = UI.Rarity.GetRarityIndex(hero.Rarity) - basedRarityIndex;

            return basedRarityIndex < 0 || currentRarityIndex < 0 ? 0 : heroRarityUpgradeSoulTargets[basedRarityIndex][currentRarityIndex];
        }

        public int GetHeroRarityUpgradeCost(HeroSettings hero)
        {
            var basedRarityIndex = HeroProgress.GetBaseRarityIndex(hero);
            // The extra -1 makes the cost column trail the soul-target column by one: for base
            // index 0 and current index 2 the soul target is 3 and the cost is 200, and a hero
            // still at its base rarity costs 0.
            var currentRarityIndex = UI.Rarity.GetRarityIndex(hero.Rarity) - 1 - basedRarityIndex;

            return basedRarityIndex < 0 || currentRarityIndex < 0 ? 0 : heroRarityUpgradeCosts[basedRarityIndex][currentRarityIndex];
        }

        public bool CanUpgrade(HeroSettings hero)
        {
            if (hero == null) return false;
            var upgradeTo = HeroSettings.GetInstance(hero.UpgradeTo);
            // False for a null hero, a missing target and a target that is the hero itself.
            return upgradeTo != null && upgradeTo != hero;
        }
    }
}
