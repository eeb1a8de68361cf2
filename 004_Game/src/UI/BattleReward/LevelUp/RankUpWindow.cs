/*
 * Fills the rank-up popup from the player's progress singleton with a title, a description, the
 * rank name and an icon for the reward set for the player's grade. Build sets the labels first and
 * then hands the player to the rank widget. The reward icon is chosen by a fixed priority: gold,
 * then gems, items, heroes and squad slots, with an empty icon as the fallback. Only the first
 * matching kind is shown, even if the reward holds several.
 */
using System.Linq;
using Game.Common;
using Game.Settings;
using Local;
using UnityEngine;
using UnityEngine.UI;

namespace UI.BattleReward.LevelUp
{
    // The UI.Rarity component hides the settings enum inside namespace UI.
    using Rarity = Game.Settings.Rarity;
    public class RankUpWindow : SimpleWindow
    {
        [SerializeField] private Text titleLabel;
        [SerializeField] private Text descrLabel;
        [SerializeField] private HubRank hubRank;
        [SerializeField] private Image coinsPackIcon;
        [SerializeField] private Image heroesSquadSlotIcon;
        [SerializeField] private Image itemIcon;
        [SerializeField] private Image gemsPackIcon;
        [SerializeField] private Image heroIcon;
        [SerializeField] private Text rewardDescr;
        [SerializeField] private Text rankName;
        [SerializeField] private GameObject rarityRoot;
        [SerializeField] private GameObject[] rarities;
        [SerializeField] private Image emptyIcon;

        public void Build()
        {
            SetUpLabels();

            hubRank.SetPlayer(PlayerProgress.Instance, false);
        }
        
        public override void PlaySound()
        {
            Sounds.PlaySound("new_rank", 0f, 0.35f, this);
        }

        private void SetUpLabels()
        {
            // The grade texts are the default. Each text here is a localization key that is passed
            // to the localizer at the end.
            string title = "new grade";
            string descr = "new grade descr";
            var p = PlayerProgress.Instance;
            var lastLevelUpInfo = p.LastLevelUpInfo;
            // True when the last level-up left the rank unchanged.
            bool rankDefault = lastLevelUpInfo.PreviousRank == p.Rank;
            bool heroesFull = p.Squad.Heroes.Length == SingletonBehaviour<SquadSettings>.Instance.MaxSquadSize;
            // The rank texts replace the grade texts only when the rank changed, the squad is
            // below its maximum size and a slot has just opened. For example, a full squad keeps
            // the grade texts even after a rank change.
            if (!rankDefault && !heroesFull && p.SlotJustOpened)
            {
                title = "new rank";
                descr = "new rank descr";
            }

            // The reward comes from the rank settings entry indexed by Grade, not by Rank, so
            // Grade must be a valid index into that list.
            Game.Settings.Reward reward = SingletonBehaviour<PlayerSettings>.Instance.Rank[p.Grade].Reward;
            // Every reward visual is hidden first, so each branch below only turns its own icon
            // back on.
            coinsPackIcon.gameObject.SetActive(false);
            gemsPackIcon.gameObject.SetActive(false);
            heroesSquadSlotIcon.gameObject.SetActive(false);
            itemIcon.gameObject.SetActive(false);
            heroIcon.gameObject.SetActive(false);
            emptyIcon.gameObject.SetActive(false);
            RaritySetEnabled(false);

            string rewardDesc;

            // A null reward and a reward with no positive amount and no non-empty list both end
            // with the empty icon and the nothing text.
            if (reward == null)
            {
                emptyIcon.gameObject.SetActive(true);
                rewardDesc = "reward nothing";
            }
            else if (reward.Gold > 0)
            {
                rewardDesc = "reward coins";
                coinsPackIcon.gameObject.SetActive(true);
            }
            else if (reward.Diamond > 0)
            {
                rewardDesc = "reward gems";
                gemsPackIcon.gameObject.SetActive(true);
            }
            else if (reward.Items != null && reward.Items.Length > 0)
            {
                rewardDesc = "reward item";

                // Only the first item is shown, with the rarity marker of that item.
                RaritySetEnabled(true, reward.Items.First().Rarity);
                itemIcon.gameObject.SetActive(true);
                itemIcon.sprite = GameObjectsImagesUtils.LoadItemImage(reward.Items.FirstOrDefault());
            }
            else if (reward.Heroes != null && reward.Heroes.Length > 0)
            {
                rewardDesc = "reward hero";

                // As with items, only the first hero and its rarity are shown.
                RaritySetEnabled(true, reward.Heroes.First().Rarity);
                heroIcon.gameObject.SetActive(true);
                heroIcon.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(reward.Heroes.FirstOrDefault(), null, GameObjectsImagesUtils.HeroImageType.Icon, false);
            }
            else if (reward.SquadSlots > 0)
            {
                rewardDesc = "reward squad slot";
                heroesSquadSlotIcon.gameObject.SetActive(true);
            }
            else
            {
                emptyIcon.gameObject.SetActive(true);
                rewardDesc = "reward nothing";
            }

            Localization.Localizer.LocalizeAndShow(titleLabel, title);
            Localization.Localizer.LocalizeAndShow(descrLabel, descr);
            Localization.Localizer.LocalizeAndShow(rewardDescr, rewardDesc);            
            // The rank name key is built from the rank number, e.g. rank 3 gives the key rank_3.
            Localization.Localizer.LocalizeAndShow(rankName, string.Format("rank_{0}", p.Rank));
        }
        
        /// <summary>
        /// When disabled, only the rarity root is hidden. When enabled, it shows the root and turns
        /// on only the child for the given rarity.
        /// </summary>
        private void RaritySetEnabled(bool enable, Rarity rarity = Rarity.Common)
        {
            if (!enable)
            {
                rarityRoot.SetActive(false);
                return;
            }
            rarityRoot.SetActive(true);
            // Every child is hidden first so that at most one marker is visible after the switch.
            var allRaritys = this.rarities;
            foreach (var r in allRaritys)
            {
                r.SetActive(false);
            }
            // The array must hold at least four entries, ordered Common, Rare, Epic, Legendary. A
            // rarity outside these four cases leaves all children hidden.
            switch (rarity)
            {
                case Rarity.Common:
                    rarities[0].SetActive(true);
                    break;
                case Rarity.Rare:
                    rarities[1].SetActive(true);
                    break;
                case Rarity.Epic:
                    rarities[2].SetActive(true);
                    break;
                case Rarity.Legendary:
                    rarities[3].SetActive(true);
                    break;
            }
        }
    }
}
