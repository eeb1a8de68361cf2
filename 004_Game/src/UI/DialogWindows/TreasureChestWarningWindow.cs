/*
 * Fills in a treasury warning dialog for a chest, with one setup method per situation. Each method
 * writes a localized title and description and sets the top and bottom chest icons. The two
 * no-internet cases use the "chest_no_inet_title_pve" title; the four space-related cases use
 * "chest_no_space_title_pve". All but one look up the icons from TreasuryController by chest id. A
 * caller instantiates the window and then calls exactly one setup method, and each call overwrites
 * every text and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UI.DialogWindows;

namespace UI.DialogWindows
{
    public class TreasureChestWarningWindow : ConfirmDialog
    {
        [SerializeField]
        protected Text title;
        [SerializeField]
        private Text description;
        [SerializeField]
        private Image iconTop;
        [SerializeField]
        private Image iconBottom;

        /// <summary>
        /// The case where the player must turn on the internet to handle the chest; the icons come
        /// from the chest id.
        /// </summary>
        public void SetUpTurnOnInternet(int chestId)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_inet_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "chest_turn_on_internet");
            iconTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            iconBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        }

        /// <summary>
        /// Same title and icons as the internet case, but it uses the "no_chest_without_internet"
        /// description.
        /// </summary>
        public void SetUpNoChestTurnOnInternet(int chestId)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_inet_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "no_chest_without_internet");
            iconTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            iconBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        }

        /// <summary>
        /// Space-related title with the "no_slot_for_chest" description; the icons come from
        /// TreasuryController for the given id.
        /// </summary>
        public void SetUpNoSlotForChest(int chestId)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_space_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "no_slot_for_chest");
            iconTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            iconBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        }

        /// <summary>
        /// Space-related title with the "no_slot_no_chest" description; the chest icons are looked
        /// up the same way.
        /// </summary>
        public void SetUpNoSlotNoChest(int chestId)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_space_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "no_slot_no_chest");
            iconTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            iconBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        }

        /// <summary>
        /// Warns that the next battle's chest will have no free slot, with the icons looked up by
        /// chest id.
        /// </summary>
        public void SetUpNoSlotForChestInNextBattle(int chestId)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_space_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "no_slot_for_chest_in_next_battle");
            iconTop.sprite = TreasuryController.Instance.GetTopSpriteOfChest(chestId);
            iconBottom.sprite = TreasuryController.Instance.GetBottomSpriteOfChest(chestId);
        }

        /// <summary>
        /// Same texts as the id-based overload, but it takes the sprites directly and skips the
        /// TreasuryController lookup, for callers that already hold the chest images.
        /// </summary>
        public void SetUpNoSlotForChestInNextBattle(Sprite top, Sprite bottom)
        {
            Localization.Localizer.LocalizeAndShow(title, "chest_no_space_title_pve");
            Localization.Localizer.LocalizeAndShow(description, "no_slot_for_chest_in_next_battle");
            iconTop.sprite = top;
            iconBottom.sprite = bottom;
        }
    }
}
