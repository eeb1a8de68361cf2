/*
 * Shows a hero's level-up comparison in a window: old and new level, previous and new health, the
 * next level-up price, and the first active-ability effect before and after. Build fills the
 * texts; the confirm button, wired in DoAwake, closes the window and then calls OnConfirm.
 */
using Local;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace UI.BattleReward.LevelUp
{
	public class HeroUpgradeWindow : SimpleWindow
	{
		[SerializeField]
		private Button confirmButton;
		[SerializeField]
		private Text levelOldText;
		[SerializeField]
		private Text levelText;
		[SerializeField]
		private Text defenceOldText;
		[SerializeField]
		private Text effectOldText;
		[SerializeField]
		private Text defenceText;
		[SerializeField]
		private Text effectText;
        [SerializeField]
        private Image effectIcon;
        [SerializeField]
        private Text levelUpCoinsLabel;
        
        private const string localizationLevel = "level";
        
        /// <summary>
        /// Defaults to an empty delegate so Confirm can call it when nobody has subscribed.
        /// </summary>
        public UnityAction OnConfirm = () => { };

		public override bool CanHideOtherWindows { get { return false; } }

		public override bool CanOverlapOtherWindows { get { return true; } }

		protected override void DoAwake()
		{
			base.DoAwake();
			confirmButton.onClick.AddListener(Confirm);
		}

		protected override bool CanHideCurrentState { get { return false; } }


		public void Build(HeroProgress hero, HeroProgress.LevelUpInfo levelUpInfo)
		{
            // The old line shows Level as stored and the new line adds one, so Level 3 gives the
            // localized word followed by 3, then by 4.
            levelOldText.text = string.Format("{0} {1}", Localization.Localizer.Instance.Localize(localizationLevel), levelUpInfo.Level);
            levelText.text = string.Format("{0} {1}", Localization.Localizer.Instance.Localize(localizationLevel), levelUpInfo.Level + 1);
			defenceOldText.text = levelUpInfo.PreviousHealth.ToString();
			defenceText.text = levelUpInfo.Health.ToString();
            levelUpCoinsLabel.text = hero.NextLevelUpPrice.ToString();

			Game.Settings.Effect effect = hero.Settings.AbilityActive.Effects.FirstOrDefault();
			if (effect != null)
			{
				effectOldText.enabled = true;
				effectText.enabled = true;
				effectIcon.enabled = true;
				// Both values pass through Mathf.Abs, so an effect value of -5 is formatted as 5.
				effectOldText.text = string.Format(effect.Formatting, Mathf.Abs(levelUpInfo.PreviousEffectValue));
				effectText.text = string.Format(effect.Formatting, Mathf.Abs(levelUpInfo.EffectValue));
				effectIcon.sprite = GameObjectsImagesUtils.LoadEffectIcon(effect.ImageFileName);
			}
			else
			{
				// Without an effect, the three effect widgets are hidden rather than cleared.
				effectOldText.enabled = false;
				effectText.enabled = false;
				effectIcon.enabled = false;
			}
		}


		public void Confirm()
		{
			Close();
			OnConfirm();
		}
	}
}
