/*
 * Static helpers that turn an item into effect text and an icon. SetItemEffectInfo fills a label
 * and an icon from the item's type or first effect, and the other two helpers read the minimum or
 * maximum item value from the settings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Inventory
{
	public class ItemUtility
	{
		public static void SetItemEffectInfo(Image effectIcon, Text valueText, Local.ItemProgress item)
		{
			// The icon stays hidden unless an icon file name is found below; a null item returns
			// here with the old text still shown.
			effectIcon.enabled = false;
			valueText.enabled = true;

			if (item == null)
			{
				return;
			}

			string fileName = null;

			switch (item.Settings.Type)
			{
				case Game.Settings.ItemSettings.ItemType.Weapon:
					fileName = "WeaponDamage";
					valueText.text = string.Format("+{0}", item.CurrentValue);
					break;
				case Game.Settings.ItemSettings.ItemType.Armor:
					fileName  = "HealthAdd";
					valueText.text = string.Format("+{0}", item.CurrentValue);
					break;
				default:
					// Items other than weapons and armor show their first effect: the formula's
					// integer value is passed through ModifyValue, and its absolute value is
					// formatted with the effect's format string.
					var effect = item.Settings.Effects.FirstOrDefault();
					var value = 0;
					if (effect != null)
					{
						fileName = effect.ImageFileName;
						var formula = effect.ValueFormula;
						value = Mathf.Abs(effect.ModifyValue((formula != null) ? FormulaManager.GetFormula(formula, null, null, null, null, item).ValueInt : 0));
					}

					// When the item has no effects, value stays 0, so "--" is shown and the null
					// effect is never read.
					valueText.text = value != 0 ? string.Format(effect.Formatting, value) : "--";
					break;
			}

			if (fileName != null)
			{
				effectIcon.enabled = true;
				effectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(fileName);
			}
		}

		public static string GetItemEffectValueString(Local.ItemProgress item, bool min)
		{
			if (item == null)
			{
				return "--";
			}

			var format = "+{0}";
			// Falls back to "+{0}" when the settings have no effect list or it is empty.
			var effect = item.Settings.Effects == null ? null : item.Settings.Effects.FirstOrDefault();
			if (effect != null)
			{
				format = effect.Formatting;
			}

			return string.Format(format, min ? item.Settings.ItemValue.min : item.Settings.ItemValue.max);
		}

		public static int GetItemEffectValue(Local.ItemProgress item, bool min)
		{
			if (item == null)
			{
				return 0;
			}

			return min ? item.Settings.ItemValue.min : item.Settings.ItemValue.max;
		}
	}
}
