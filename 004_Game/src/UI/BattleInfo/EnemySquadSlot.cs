/*
 * Fills one squad slot in the battle info window from a hero's progress, or switches to an empty
 * panel when there is no hero. When a hero exists, the slot gets the base slot's data, a class
 * background, a full icon fitted into a 190 by 300 frame, the localized hero name and a one-based
 * level.
 */
using UI.HeroCollection;

using UnityEngine;
using UnityEngine.UI;

using globe = global::Localization;

namespace UI.BattleInfo
{
    public class EnemySquadSlot : BaseHeroSlot
    {
        [SerializeField]
        private RectTransform heroPanel = null;
        [SerializeField]
        private RectTransform noHeroPanel = null;

        [SerializeField]
        private Text name = null;

        [SerializeField]
        private Text level = null;

        private static readonly Vector2 FRAME_SIZE = new Vector2(190, 300);

        public void Build(Local.HeroProgress localHero)
        {
            // Player has less heroes than the enemy squad
            if (localHero == null)
            {
                heroPanel.gameObject.SetActive(false);
                noHeroPanel.gameObject.SetActive(true);
                return;
            }

            base.Build(localHero.Settings, localHero);

            heroPanel.gameObject.SetActive(true);
            noHeroPanel.gameObject.SetActive(false);

            SetUpBackground(localHero.Settings.Class);

            // The icon is resized only when a full icon was actually set.
            if (SetUpFullIcon(localHero.Settings))
            {
                UIHelper.FitImageToSize(heroIcon, FRAME_SIZE);
            }

            globe.Localizer.LocalizeAndShow(name, localHero.Settings.ItemName);

            // Levels are stored from zero, so level 0 is shown as "1".
            if (level != null)
                level.text = (localHero.CurrentLevel + 1).ToString();
        }
    }
}
