/*
 * Tints every frame image with a hero class's color from a static table that the static
 * constructor fills once; classes not in the table get opaque white.
 */
using Elsarex.Framework;
using Match3.Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public class SlotColorFrame : MonoCached
	{
        private static readonly Color32 DefaultColor = new Color32(255, 255, 255, 255); 
        /// <summary>
        /// Both the field initializer and the static constructor create the dictionary; the
        /// constructor's dictionary is the one that is kept.
        /// </summary>
        private static Dictionary<HeroClass, Color32> colors = new Dictionary<HeroClass, Color32>();
        static SlotColorFrame()
        {
            colors = new Dictionary<HeroClass, Color32>();
            // Adding a class twice would throw inside the static constructor, which would leave
            // the type unusable.
            colors.Add(HeroClass.Warrior, new Color32(255, 192, 0, 255));
            colors.Add(HeroClass.Berserk, new Color32(204, 23, 23, 255));
            colors.Add(HeroClass.Ranger, new Color32(123, 194, 86, 255));
            colors.Add(HeroClass.Thief, new Color32(165, 22, 220, 255));
            colors.Add(HeroClass.Wizard, new Color32(51, 187, 206, 255));
        }

		[SerializeField] private Image[] frameSprites;

		public void Build(HeroClass heroClass)
		{
			Color32 result = DefaultColor;
			// On a miss TryGetValue sets the result to default, transparent black, not
			// DefaultColor, so unlisted classes are set back to DefaultColor.
			if (!colors.TryGetValue(heroClass, out result))
				result = DefaultColor;

		    for (int i = 0; i < frameSprites.Length; i++)
		    {
                frameSprites[i].color = result;
		    }
		}
	}
}
