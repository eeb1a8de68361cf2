/*
 * Shows a single reward icon for a text-style bank offer, taking the first hero, else the first
 * item, coin pack or diamond pack, and building it into rewardSlotRoot through a BankSlotShower.
 */
using UnityEngine;

namespace UI.Bank
{
    using Game.Settings;
    using Game.Common;

    public class TextBankItem : BankItem
    {
        [Header("TextBankItem")]
        [SerializeField]
        RectTransform rewardSlotRoot;

        protected override void BuildItemsIcon(BankItemSettings info)
        {
            var newBankSlotShower = Instantiate(rewardSlotShowerPrefab);
            newBankSlotShower.CommonSettingUp(rewardSlotRoot, mainScreenRaycaster);

            if (info.HeroesConverted.Count > 0)
            {
                var hero = MultitonBehaviour<object, HeroSettings>.GetInstance(info.HeroesConverted[0]);
                newBankSlotShower.BuildHero(hero);
            }
            else if (info.Items.Count > 0)
            {
                var item = MultitonBehaviour<object, ItemSettings>.GetInstance(info.Items[0]);
                newBankSlotShower.BuildItem(item);
            }
            else if (info.CoinPacks.Count > 0)
            {
                newBankSlotShower.BuildCoinPack(info.CoinPacks[0]);
            }
            else if (info.DiamondPacks.Count > 0)
            {
                newBankSlotShower.BuildDiamondPack(info.DiamondPacks[0]);
            }
            else
            {
                // Slot packs are not among the checked lists, so an offer holding only slot packs
                // also lands here and its shower is destroyed.
                Destroy(newBankSlotShower.gameObject);
                Debug.LogWarning("[TextBankItem](BuildItemIcon): Empty text item!");
            }
        }
    }
}
