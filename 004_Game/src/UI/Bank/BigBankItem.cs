/*
 * Fills the reward row of a multi-slot bank offer. BuildItemsIcon first hides every plus sign,
 * empty-slot marker and slot root, then walks info.ItemsPriority and, for each reward of the
 * listed type, instantiates a BankSlotShower into the next slot root through CommonSettingUp and
 * the matching Build method. A shared counter tracks the next free slot, and once all rewards are
 * placed it decides how many plus signs sit between rewards and which trailing empty-slot markers
 * show.
 */
using Game.Settings;
using Game.Common;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Bank
{
    public class BigBankItem : BankItem
    {
        [Header("BigBankItem")]
        [SerializeField]
        List<GameObject> pluses = new List<GameObject>();
        [SerializeField]
        List<GameObject> emptySlots = new List<GameObject>();
        /// <summary>
        /// Filled in order; there must be at least as many roots as rewards across all listed
        /// types, or the indexing below throws ArgumentOutOfRangeException.
        /// </summary>
        [SerializeField]
        List<Transform> rewardSlotsRoot = new List<Transform>();

        protected override void BuildItemsIcon(BankItemSettings info)
        {
            BankSlotShower newBankSlotShower = null;
            int iterator = 0;

            // Everything is hidden first so a rebuild starts from a blank row and only the slots
            // used below come back on.
            pluses.ForEach(plus => plus.SetActive(false));
            emptySlots.ForEach(slot => slot.SetActive(false));
            rewardSlotsRoot.ForEach(slot => slot.gameObject.SetActive(false));

            // Types missing from ItemsPriority are skipped, and a type listed twice has its
            // rewards placed twice.
            foreach (var type in info.ItemsPriority)
            {
                switch (type)
                {
                    case BankItemType.Heroes:
                        foreach (var hero in info.HeroesConverted)
                        {
                            // Heroes and items are resolved to their settings through the multiton
                            // lookup, while packs are passed to the shower as they are.
                            var item = MultitonBehaviour<object, HeroSettings>.GetInstance(hero);
                            newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
                            rewardSlotsRoot[iterator].gameObject.SetActive(true);
                            newBankSlotShower.CommonSettingUp(rewardSlotsRoot[iterator], mainScreenRaycaster);
                            newBankSlotShower.BuildHero(item);
                            iterator++;
                        }
                        break;
                    case BankItemType.Items:
                        foreach (var item in info.Items)
                        {
                            var baseItem = MultitonBehaviour<object, ItemSettings>.GetInstance(item);
                            newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
                            rewardSlotsRoot[iterator].gameObject.SetActive(true);
                            newBankSlotShower.CommonSettingUp(rewardSlotsRoot[iterator], mainScreenRaycaster);
                            newBankSlotShower.BuildItem(baseItem);
                            iterator++;
                        }
                        break;
                    case BankItemType.CoinPacks:
                        foreach (var coinPack in info.CoinPacks)
                        {
                            newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
                            rewardSlotsRoot[iterator].gameObject.SetActive(true);
                            newBankSlotShower.CommonSettingUp(rewardSlotsRoot[iterator], mainScreenRaycaster);
                            newBankSlotShower.BuildCoinPack(coinPack);
                            iterator++;
                        }
                        break;
                    case BankItemType.DiamondPacks:
                        foreach (var diamondPack in info.DiamondPacks)
                        {
                            newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
                            rewardSlotsRoot[iterator].gameObject.SetActive(true);
                            newBankSlotShower.CommonSettingUp(rewardSlotsRoot[iterator], mainScreenRaycaster);
                            newBankSlotShower.BuildDiamondPack(diamondPack);
                            iterator++;
                        }
                        break;
                    case BankItemType.Slots:
                        foreach (var slotPack in info.SlotPacks)
                        {
                            newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
                            rewardSlotsRoot[iterator].gameObject.SetActive(true);
                            newBankSlotShower.CommonSettingUp(rewardSlotsRoot[iterator], mainScreenRaycaster);
                            newBankSlotShower.BuildSlotPack(slotPack);
                            iterator++;
                        }
                        break;
                }
            }
            // One plus goes between each pair of neighbours: with 3 rewards i runs 0 and 1, and
            // with 0 rewards the bound is -1 so none show.
            for (int i = 0; i < iterator - 1; i++)
            {
                pluses[i].SetActive(true);
            }
            // Markers fill the unused positions: with 3 rewards and 5 markers, emptySlots[3] and
            // emptySlots[4] are shown.
            for (int i = iterator; i < emptySlots.Count; i++)
            {
                emptySlots[i].SetActive(true);
            }
        }
    }
}
