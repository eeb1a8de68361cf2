/*
 * A window describing one equipment item: localized title and description, a value line and type
 * label for the item's type, an optional lock overlay, and the item's slot image. Build logs an
 * error and changes nothing when it is given no item.
 */
using Game.Settings;
using Local;
using Localization;
using UI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroInfo
{
	public class EquipmentItemWindow: SimpleWindow
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text typeText;
		[SerializeField] private Text valueText;
		[SerializeField] private Text descriptionText;
		[SerializeField] private EquipmentSlot slot;
		[SerializeField] private RectTransform lockPanel;

		public void Build(ItemProgress item, bool isLocked)
		{
		    if (item == null)
		    {
		        Debug.LogError("Build failed : Argument 'item' is null");
		        return;
		    }

			Localizer.LocalizeAndShow(titleText, item.Settings.ItemName);
			Localizer.LocalizeAndShow(descriptionText, item.Settings.Description);

			SetItemValueText(item);

			if(lockPanel != null)
			{
				lockPanel.gameObject.SetActive(isLocked);
			}

			// The slot is built with forceBuildEmpty set, and its icon is then forced visible.
			slot.Build(item.Settings, isLocked, -1, true);
            slot.SetIconActive(true);
		}

        private void SetItemValueText(ItemProgress item)
        {
            // Armor, Weapon and Special each use their own localization key with the current
            // value. Any other type gets plain, unlocalized text.
            switch (item.Settings.Type)
            {
                case ItemSettings.ItemType.Armor:
                    {
                        Localizer.LocalizeAndShow(valueText, "def item", item.CurrentValue);
                        Localizer.LocalizeAndShow(typeText, "armor");
                    }
                    break;

                case ItemSettings.ItemType.Weapon:
                    {
                        Localizer.LocalizeAndShow(valueText, "dmg item", item.CurrentValue);
                        Localizer.LocalizeAndShow(typeText, "weapon");
                    }
                    break;

                case ItemSettings.ItemType.Special:
                    {
                        Localizer.LocalizeAndShow(valueText, "spc item", item.CurrentValue);
                        Localizer.LocalizeAndShow(typeText, "special");
                    }
                    break;

                default:
                    valueText.text = "Unknown value " + item.CurrentValue;
                    typeText.text = item.Settings.Type.ToString();
                    break;
            }
        }
	}
}
