/*
 * Drives the large hero portrait: icon, rarity marker, class background and flag, level,
 * experience bar, health and effect texts, plus animated experience and soul gains. A Build method
 * stores the hero and draws the static state; PlayExpAnimation or PlaySoulAddAnimation then load
 * start and end values into shared fields, and Update interpolates them each frame until the
 * duration runs out, then raises AnimationFinished with the hero. The Play methods read the stored
 * hero, so a Build call must come first.
 */
using Game.Settings;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Elsarex.Framework;

using Local;

namespace UI.HeroInfo
{
	public class HeroPortrait : MonoCached
	{
		private float expAnimationLength = 1f;

		[SerializeField]
		private Image heroIcon;

		[SerializeField]
		private Slider progressBar;
        
        [SerializeField]
        public Slider soulProgressBar;

		[SerializeField]
		private Text levelText;

		[SerializeField]
		private Text heroXpText;

		[SerializeField]
		private Text health;

		[SerializeField]
		private Text effect;

		[SerializeField]
		private List<GameObject> rarityIndicators = new List<GameObject>();

		[SerializeField]
		private List<ClassGameObject> classBackgrounds = new List<ClassGameObject>();

		[SerializeField]
		private List<ClassGameObject> classFlags = new List<ClassGameObject>();
        
        [SerializeField]
        private GameObject animatedExpAddingPrefab;

		[SerializeField]
		private List<GameObject> lockedObjects = new List<GameObject>();

		/// <summary>
		/// Raised with the hero when either tween ends; the empty default lets Update call it with
		/// no subscribers.
		/// </summary>
		public Action<HeroProgress> AnimationFinished = (a) => { };

		private int actualLevel = 1;

		public static readonly Vector2 FRAME_SIZE = new Vector2(451, 482);
		private static readonly Vector3 BACKGROUND_SCALE = new Vector3(1.0f, 0.95f, 1.0f);

		private static readonly float EXP_ANIM_TIME = 1.5f;
		private int oldExp;
		private int newExp;
		private int targetExp;
		private int oldLevel;
		private int newLevel;

		private int oldHealth;
		private int newHealth;
		private int oldEffect;
		private int newEffect;

		private string effectFormatting;

		private float animTime;
		private bool isAnimating;
		private bool isSoulAnimating;
		private HeroProgress hero;
		/// <summary>
		/// Set only by BuildLevelUpInfo; the other builds leave it as it was. When null,
		/// PlayExpAnimation and Update fall back to hero.LastLevelUpInfo.
		/// </summary>
		private HeroProgress.LevelUpInfo LevelUpInfo;

		/// <summary>
		/// Loads the hero's start-battle image for its type and level and fits it into FRAME_SIZE;
		/// a missing sprite logs an error and skips the fit.
		/// </summary>
		public static void SetUpIcon(Image heroIconToSetUp, HeroSettings baseHero, HeroProgress localHero)
		{
			if (heroIconToSetUp != null)
			{
				heroIconToSetUp.sprite = GameObjectsImagesUtils.LoadHeroImageByTypeAndLevel(baseHero, localHero, GameObjectsImagesUtils.HeroImageType.StartBattle);
				if (heroIconToSetUp.sprite == null)
				{
					Debug.LogError("Build failed : Sprite resource not found");
					return;
				}
				
				UIHelper.FitImageToSize(heroIconToSetUp,FRAME_SIZE);
			}
		}

		public void BuildActualHeroProgress(HeroProgress hero)
		{
			CommonBuild(hero);
			SetUpHealthAndExpInfo(null, hero, null, false);
		}


		public void BuildLevelUpInfo(HeroProgress hero, HeroProgress.LevelUpInfo levelUpInfo, bool isStatic)
		{
			CommonBuild(hero);
			LevelUpInfo = levelUpInfo;
			SetUpHealthAndExpInfo(null, hero, levelUpInfo, isStatic);
		}


		private void CommonBuild(HeroProgress hero)
		{
			if (hero == null)
			{
				return;
			}

			this.hero = hero;
			SetLocked(false);
			SetUpIcon(heroIcon, hero.Settings, hero);

			SetUpRarity(hero.Settings.Rarity);
			SetUpFlagAndBackground(hero.Settings.Class);
		}


		/// <summary>
		/// Sets up a hero that is not yet owned from its settings; the experience area shows zero
		/// over a target computed from a fresh HeroProgress.
		/// </summary>
		public void BuildLocked(HeroSettings hero, HeroProgress localHero)
		{
			this.hero = localHero;
			SetLocked(true);
			SetUpIcon(heroIcon, hero, localHero);
			SetUpRarity(hero.Rarity);
			SetUpHealthAndExpInfo(hero, null, null, false);

			SetUpFlagAndBackground(hero.Class);
		}
        
        public void PlaySoulAddAnimation(bool withExpPopup)
		{
			isSoulAnimating = true;
			animTime = 0f;
			
            // The gain is one soul: with 10 souls, oldExp is 9, newExp is 10, and the popup reads
            // "+1".
            oldExp = hero.CurrentSoulCount - 1;
			newExp = hero.CurrentSoulCount;
			targetExp = HeroProgress.GetUpgradeTarget(hero.Settings);
			// A soul leaves health and effect as they are.
			oldHealth = newHealth = hero.Defense + hero.ArmorDefense + hero.ThingDefense;
			oldEffect = newEffect = hero.AbilityFirstEffectValue;
			
			effectFormatting = hero.Settings.AbilityActive.Effects.FirstOrDefault().Formatting;

			// The tween is halved when the gain reaches the target from a nonzero start: target 10
			// with 10 souls gives oldExp 9 and 0.75 seconds instead of 1.5.
			expAnimationLength = (oldExp > 0 && newExp >= targetExp) ? (EXP_ANIM_TIME / 2) : EXP_ANIM_TIME;

			if (withExpPopup == true)
			{
				GameObject expPopup = Instantiate(animatedExpAddingPrefab);
				expPopup.transform.SetParent(soulProgressBar.transform, true);
				expPopup.transform.localPosition = Vector2.zero;
				expPopup.transform.localScale = Vector2.zero;

				var texts = expPopup.GetComponentsInChildren<Text>();
				// The prefab needs at least two Text children: the first shows the gain and the
				// second is hidden.
				texts[0].text = string.Format("+{0}", newExp - oldExp);
				texts[1].enabled = false;

				Animator popupAnimator = expPopup.GetComponent<Animator>();
				if (popupAnimator != null)
				{
					popupAnimator.Play("uronInvert");
				}
				
				// The popup destroys itself after one second; the SoulsSlider, if present,
				// animates from the previous soul count.
				Destroy(expPopup, 1);
                
                var soulsSlider = soulProgressBar.GetComponent<SoulsSlider>();
				if(soulsSlider != null) 
                {
                    soulsSlider.Animate(oldExp);
                }
			}			
		}

		public void PlayExpAnimation(bool withExpPopup)
		{
			isAnimating = true;
			animTime = 0f;

			HeroProgress.LevelUpInfo info = LevelUpInfo == null ? hero.LastLevelUpInfo : LevelUpInfo;

			oldExp = info.PreviousExperience;
			// This works out to PreviousTargetExperience, so the first segment fills the bar: from
			// 30/50 it runs 30 to 50.
			newExp = oldExp + (info.PreviousTargetExperience - info.PreviousExperience);
			targetExp = info.PreviousTargetExperience;

			oldLevel = info.PreviousLevel;
			newLevel = info.Level;

			oldHealth = info.PreviousHealth;
			newHealth = hero.Defense + hero.ArmorDefense + hero.ThingDefense;

			oldEffect = info.PreviousEffectValue;
			newEffect = hero.AbilityFirstEffectValue;

			effectFormatting = hero.Settings.AbilityActive.Effects.FirstOrDefault().Formatting;

			// With oldExp 30 reaching target 50 the segment runs 0.75 seconds; starting from zero
			// it runs the full 1.5.
			expAnimationLength = (oldExp > 0 && newExp >= targetExp)? (EXP_ANIM_TIME / 2): EXP_ANIM_TIME;

			if (withExpPopup == true)
			{
				GameObject expPopup = Instantiate(animatedExpAddingPrefab);
				expPopup.transform.SetParent(progressBar.transform, true);
				expPopup.transform.localPosition = Vector2.zero;
				expPopup.transform.localScale = Vector2.zero;

				Text text = expPopup.GetComponentInChildren<Text>();
				text.text = string.Format("+{0}", newExp - oldExp);

				Destroy(expPopup, 5);
			}			
		}


		public GameObject GetRarityIndicator(Game.Settings.Rarity rarity)
		{
			//Log2(n) = Log(n) / Log(2)
			int indexInRarity = (int)Mathf.Log((float)rarity, 2);

			return rarityIndicators[indexInRarity];
		}


		/// <summary>
		/// With disableOther false, indicators already on stay on and this one is added to them.
		/// </summary>
		public void SetUpRarity(Game.Settings.Rarity rarity, bool disableOther = true)
		{
			if (rarityIndicators == null) { return; }

			if (disableOther == true)
			{
				foreach (var r in rarityIndicators)
				{
					if (r != null)
					{
						r.SetActive(false);
					}
				}
			}

			var current = GetRarityIndicator(rarity);
			if (current != null)
			{
				current.SetActive(true);
			}
		}


		void Update()
		{
			if (isAnimating)
			{
				animTime += Time.deltaTime;
				var normalizedTime = animTime / expAnimationLength;
				// Adding 0.1 before flooring keeps float error from dropping a step, so a lerp
				// result of 49.9999 shows as 50 rather than 49.
				const float rounding = 0.1f;

				float exp = Mathf.Floor(Mathf.Lerp(oldExp, newExp, normalizedTime) + rounding);

				// While animTime is within the duration, normalizedTime is at most 1 and the bar,
				// health and effect texts are interpolated.
				if (animTime.CompareTo(expAnimationLength) <= 0)
				{
					SetProgress(exp);
					if (health != null)
					{
						float h = Mathf.Floor(Mathf.Lerp(oldHealth, newHealth, normalizedTime) + rounding);
						health.text = h.ToString();
					}

					if (effect != null)
					{
						float e = Mathf.Floor(Mathf.Lerp(oldEffect, newEffect, normalizedTime) + rounding);
						effect.text = string.Format(effectFormatting, Mathf.Abs(e));
					}
				}
				else
				{
					// At the end of a segment with a level gained and some experience left over, a
					// second half-length segment runs from 0 to the new level's experience and the
					// level text advances.
					if (oldLevel < newLevel && hero.NormalizedExpirience > 0.001f)
					{
						isAnimating = true;
						animTime = 0f;
						
						oldExp = 0;
						HeroProgress.LevelUpInfo info = LevelUpInfo == null ? hero.LastLevelUpInfo : LevelUpInfo;
						newExp = info.Experience;
						targetExp = info.TargetExperience;
						expAnimationLength = (EXP_ANIM_TIME / 2);
						
						oldLevel++;
						levelText.text = (info.Level + 1).ToString();
					}
					else
					{
						
						// Otherwise the final state is drawn: from the hero itself when no
						// level-up info was given or the bar is empty, else by setting the bar to
						// newExp.
						if (LevelUpInfo == null || hero.NormalizedExpirience < 0.001f)
						{
							SetUpHealthAndExpInfo(hero.Settings, hero, null, false);
						}
						else
						{
							SetProgress(newExp);
						}

						
						isAnimating = false;
						AnimationFinished(hero);
					}
				}
			}
            
            // The soul tween shares animTime and expAnimationLength with the experience tween and
            // only rewrites the health and effect texts, which PlaySoulAddAnimation set to equal
            // start and end values.
            if (isSoulAnimating)
			{
				animTime += Time.deltaTime;
				var normalizedTime = animTime / expAnimationLength;
				const float rounding = 0.1f;

				if (animTime.CompareTo(expAnimationLength) <= 0)
				{
					if (health != null)
					{
						float h = Mathf.Floor(Mathf.Lerp(oldHealth, newHealth, normalizedTime) + rounding);
						health.text = h.ToString();
					}

					if (effect != null)
					{
						float e = Mathf.Floor(Mathf.Lerp(oldEffect, newEffect, normalizedTime) + rounding);
						effect.text = string.Format(effectFormatting, Mathf.Abs(e));
					}
				}
				else
				{
					isSoulAnimating = false;
					AnimationFinished(hero);
				}
			}
		}


		private void SetProgress(float exp)
		{
			// exp is a float, so the division is fractional: 25 over a target of 50 gives 0.5.
			progressBar.normalizedValue = exp / targetExp;
			if (actualLevel == hero.Settings.MaxLevel)
			{
				Localization.Localizer.LocalizeAndShow(heroXpText, "full lvl");
			}
			else
			{
				heroXpText.text = string.Format("{0}/{1}", exp, targetExp);
			}
		}

		/// <summary>
		/// Picks one of three layouts: current progress from hero when there is no level-up info,
		/// the hero is at level 0 or it has no last level-up; a before or after view from
		/// levelUpInfo, chosen by isStatic; or, with hero null, a zero-experience view from
		/// heroBase. Levels are stored zero-based and shown plus one.
		/// </summary>
		public void SetUpHealthAndExpInfo(HeroSettings heroBase, HeroProgress hero, HeroProgress.LevelUpInfo levelUpInfo, bool isStatic)
		{
			if (heroXpText == null)
			{
				return;
			}

			if (hero != null)
			{
					if (levelUpInfo == null || hero.CurrentLevel == 0 || hero.LastLevelUpInfo == null)
					{
						progressBar.normalizedValue = hero.NormalizedExpirience;
						levelText.text = (hero.CurrentLevel + 1).ToString();
						actualLevel = hero.CurrentLevel;

						// At max level the text becomes the localized full-level label and the bar
						// is emptied.
						if (actualLevel == hero.Settings.MaxLevel)
						{
							Localization.Localizer.LocalizeAndShow(heroXpText, "full lvl");
							progressBar.value = 0.0f;
						}
						else
						{
							heroXpText.text = string.Format("{0}/{1}", hero.Expirience, hero.TargetExp);
						}
					}
					else
					{
						levelText.text = (levelUpInfo.PreviousLevel + 1).ToString();
						actualLevel = levelUpInfo.PreviousLevel;
						if (actualLevel == hero.Settings.MaxLevel)
						{
							Localization.Localizer.LocalizeAndShow(heroXpText, "full lvl");
							progressBar.value = 0.0f;
						}
						else if (isStatic == false)
						{
							heroXpText.text = string.Format("{0}/{1}", levelUpInfo.PreviousExperience, levelUpInfo.PreviousTargetExperience);
							progressBar.normalizedValue = (float)levelUpInfo.PreviousExperience / (float)levelUpInfo.PreviousTargetExperience;

						}
						else
						{
							// The static view shows the state after the level-up, with a target of
							// zero or less treated as max level.
							levelText.text = (levelUpInfo.Level + 1).ToString();
							if (levelUpInfo.TargetExperience <= 0)
							{
								Localization.Localizer.LocalizeAndShow(heroXpText, "full lvl");
								progressBar.value = 0;
							}
							else
							{
								heroXpText.text = string.Format("{0}/{1}", levelUpInfo.Experience, levelUpInfo.TargetExperience);
								progressBar.normalizedValue = (float)levelUpInfo.Experience / (float)levelUpInfo.TargetExperience;
							}
						}
					}
			}
			else
			{
				progressBar.value = 0;

				var targetExp = new HeroProgress(heroBase, PlayerProgress.Instance).TargetExp;
				heroXpText.text = string.Format("{0}/{1}", 0, targetExp);
				levelText.text = "1";
			}
		}

		/// <summary>
		/// Each background and flag is shown only when its Class equals the hero's class; null
		/// entries are skipped.
		/// </summary>
		private void SetUpFlagAndBackground(Match3.Common.HeroClass @class)
		{
			foreach (var bg in classBackgrounds)
			{
				if (bg != null)
				{
					bg.gameObject.SetActive(bg.Class == @class);
				}
			}

			foreach (var flag in classFlags)
			{
				if (flag != null)
				{
					flag.gameObject.SetActive(flag.Class == @class);
				}
			}
		}


		private void SetLocked(bool locked)
		{
			foreach (var elem in lockedObjects)
			{
				if (elem != null)
				{
					elem.SetActive(!locked);
				}
			}
		}
	}
}
