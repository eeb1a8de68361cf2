/*
 * Shows one rarity marker by hiding every crystal and background image, then enabling the pair at
 * the index for the given rarity. Common through Legendary map to 0 to 3, and any other value maps
 * to 4. Index 4 shows nothing unless the arrays have a fifth entry.
 */
using Game.Settings;
using Elsarex.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class Rarity : MonoCached
    {
        [SerializeField]
        private Image[] crystalSprites;

        [SerializeField]
        private Image[] backgrounds;

        public void Build(Game.Settings.Rarity level)
        {
            DisableAll();
            var index = GetRarityIndex(level);
            // Indexes past the end of either array are skipped. Crystal entries are used without a
            // null check, while backgrounds are checked.
            if (index < crystalSprites.Length)
            {
                crystalSprites[index].gameObject.SetActive(true);
            }
            if (index < backgrounds.Length && backgrounds[index] != null)
            {
                backgrounds[index].gameObject.SetActive(true);
            }
        }

        public static int GetRarityIndex(Game.Settings.Rarity rarity)
        {
            switch (rarity)
            {
                case Game.Settings.Rarity.Common:
                    return 0;
                case Game.Settings.Rarity.Rare:
                    return 1;
                case Game.Settings.Rarity.Epic:
                    return 2;
                case Game.Settings.Rarity.Legendary:
                    return 3;
            }
            // Fallback for any rarity outside the four listed cases.
            return 4;
        }

        /// <summary>
        /// Спрятвывает всё
        /// </summary>
        public void DisableAll()
        {
            for (int i = 0; i < crystalSprites.Length; i++)
            {
                crystalSprites[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < backgrounds.Length; i++)
            {
                if (backgrounds[i] != null)
                {
                    backgrounds[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
