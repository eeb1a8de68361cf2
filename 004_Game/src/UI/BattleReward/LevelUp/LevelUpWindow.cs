/*
 * Fills a level-up popup for one hero with its name, new level, old and new health, and the first
 * active-ability effect before and after. The particle prefab is spawned once in DoAwake. The hero
 * portrait is instantiated on the first Build and reused by later calls. Build falls back to the
 * hero's stored level-up record when none is passed. It plays the portrait's experience animation
 * only when that stored record shows a level gain. The window may overlap other windows.
 */
using System.Linq;
using Game.Common;
using Game.Settings;
using Local;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.UI;


namespace UI.BattleReward.LevelUp
{
    public class LevelUpWindow : SimpleWindow
    {
        [SerializeField] private GameObject particesPrefab;

        [SerializeField] private Transform particesTransform;

        #region info

        [SerializeField] private HeroPortrait portraitPrefab;
        [SerializeField] private RectTransform portraitRoot;

        [SerializeField] private Text heroNameText;
        [SerializeField] private Text levelText;

        [SerializeField] private Text defenceOldText;
        [SerializeField] private Text effectOldText;
        [SerializeField] private Text defenceText;
        [SerializeField] private Text effectText;
        [SerializeField] private Image effectIcon;
        private HeroPortrait portrait;

        #endregion

        public override bool CanOverlapOtherWindows
        {
            get { return true; }
        }

        protected override void DoAwake()
        {
            base.DoAwake();

            UIHelper.CreateAligned(particesPrefab, particesTransform);
        }

        public override void PlaySound()
        {
            Sounds.PlaySound("level_up", 0f, 0.35f, this);
        }

        public void Build(HeroProgress hero, HeroProgress.LevelUpInfo levelUpInfo)
        {
            // Precondition: at least one of these must be non-null, since fields of levelUpInfo
            // are read below without a check.
            levelUpInfo = levelUpInfo ?? hero.LastLevelUpInfo;

            // The portrait is created once per window and refilled with new data on each Build.
            if (portrait == null)
            {
                portrait = Instantiate(portraitPrefab);

                portrait.selfTransform.SetParent(portraitRoot, false);
                portrait.selfTransform.localPosition = Vector3.zero;

                // Copying the window's layer onto the portrait and every descendant makes the
                // portrait render on the same layer as the window.
                SetLayer(portrait.selfTransform, gameObject.layer);
            }

            Localization.Localizer.LocalizeAndShow(heroNameText, hero.Settings.ItemName);

            portrait.BuildLevelUpInfo(hero, levelUpInfo, false);

            // This check reads the hero's stored record even when a different levelUpInfo was
            // passed in.
            if (hero.LastLevelUpInfo != null && hero.LastLevelUpInfo.PreviousLevel < hero.CurrentLevel)
            {
                portrait.PlayExpAnimation(false);
            }

            // The level is displayed plus one, e.g. a stored Level of 4 is shown as 5.
            levelText.text = (levelUpInfo.Level + 1).ToString();

            defenceOldText.text = levelUpInfo.PreviousHealth.ToString();
            defenceText.text = levelUpInfo.Health.ToString();
            var effect = hero.Settings.AbilityActive.Effects.FirstOrDefault();
            if (effect != null)
            {
                effectOldText.enabled = true;
                effectText.enabled = true;
                effectIcon.enabled = true;
                // Effect values are shown without sign, so a stored -15 is formatted through the
                // effect's format string as 15.
                effectOldText.text = string.Format(effect.Formatting, Mathf.Abs(levelUpInfo.PreviousEffectValue));
                effectText.text = string.Format(effect.Formatting, Mathf.Abs(levelUpInfo.EffectValue));
                effectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
            }
            else
            {
                effectOldText.enabled = false;
                effectText.enabled = false;
                effectIcon.enabled = false;
            }
        }

        /// <summary>
        /// Recursively assigns the layer to the transform and all its descendants, depth first.
        /// </summary>
        private void SetLayer(Transform parent, int layer)
        {
            parent.gameObject.layer = layer;
            foreach (Transform child in parent)
            {
                SetLayer(child, layer);
            }
        }
    }
}
