/*
 * Dialog that rerolls the effect value of one equipment item, paid for by a rewarded ad (the
 * confirm button) or by gold. Build fills the window from an ItemProgress. A reforge request goes
 * to PlayerProgress.ReforgeItem: its success callback runs ShowReforgeAnimation, and its failure
 * callback releases the GUI. While the animation plays, the window refuses to close, and a tap
 * sets skipAnimation, which cuts the waits short and sends stop triggers. On close, the window
 * reports either the reforged item or a cancel through the two public callbacks.
 */
using Game.Settings;
using System;
using System.Collections;
using System.Linq;
using UI.DialogWindows;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI.Reforge
{
	// The UI.Rarity component hides the settings enum inside namespace UI.
	using Rarity = Game.Settings.Rarity;
	public class ReforgeEquipmentWindow : UI.DialogWindows.ConfirmDialog
	{
		/// <summary>
		/// Target size for the item icon, passed to UIHelper.FitImageToSize in Build.
		/// </summary>
		private static readonly Vector2 FRAME_SIZE = new Vector2(380, 380); // Размер слота

		[SerializeField]
		private float beforeReforgeAnimationTime = 3f;

		[SerializeField]
		private float afterReforgeAnimationTime = 3f;

		/// <summary>
		/// Seconds waited after a successful reforge before the connect trigger fires. After that,
		/// beforeReforgeAnimationTime and afterReforgeAnimationTime are waited as one sum.
		/// </summary>
		[SerializeField]
		private float fakeReforgeCycleTime = 1f;

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private Image effectIcon;

		[SerializeField]
		private Text effectValueText;

		[SerializeField]
		private Text effectNewValueText;

		[SerializeField]
		private Button confirmForCoins;

		[SerializeField]
		private Text priceText;

		[SerializeField]
		private Inventory.EquipmentSlot slot;

		[SerializeField]
		private Text coinsTotalText;

		[SerializeField]
		private Image[] rarityFrames;

		[SerializeField]
		private Animator[] reforgeDiffAnimators;

		[SerializeField]
		private Text reforgeDiffText;

		[SerializeField]
		private Text maximumText;

		[SerializeField]
		private GameObject storeButtonGameObject;

		[SerializeField]
		private Text reforgeIntervalText;

		private Local.ItemProgress item;
		/// <summary>
		/// Set only by OnReforgeSucceeded. OnClose uses it to choose between ClosedAndReforgedItem
		/// and ClosedAndCancelled.
		/// </summary>
		private Local.ItemProgress newItem;

		/// <summary>
		/// The empty default delegates let OnClose invoke both callbacks without null checks.
		/// </summary>
		public UnityEngine.Events.UnityAction<Local.ItemProgress> ClosedAndReforgedItem =
			(Local.ItemProgress a) => { };
		public UnityEngine.Events.UnityAction ClosedAndCancelled =
			() => { };

		private const string ANIM_TRIGGER_REFORGE_START = "start";
		private const string ANIM_TRIGGER_REFORGE_CONNECTION_OK = "connect";
		private const string ANIM_TRIGGER_REFORGE_CONNECTION_FAIL = "noconnect";
		private const string ANIM_TRIGGER_REFORGE_CONNECTION_STOP = "stop";

		private Animator[] animatorsList;
		/// <summary>
		/// Effect value before the reforge, used to compute the signed difference shown afterwards.
		/// </summary>
		private int lastDamageValue;

		public void Build(Local.ItemProgress currentItem)
		{
			// A null item blocks the GUI and leaves the window unfilled.
			if (currentItem == null)
			{
				Debug.LogError("ReforgeEquipmentWindow.Build() failed : Argument 'item' is null");
				BlockGui(true);
				return;
			}

			Localization.Localizer.LocalizeAndShow(titleText, "reforge title");

			item = currentItem;

			// An exception here is logged and skips the rest of this block, but the interval text
			// below is still set.
			try
			{
				SetUpEffectInfo(item);
				lastDamageValue = item.CurrentValue;
				Localization.Localizer.LocalizeAndShow(nameText, currentItem.Settings.ItemName);

				if (priceText != null)
				{
					priceText.text = currentItem.Settings.CostOfReforge.ToString();
				}

				if (coinsTotalText != null)
				{
					coinsTotalText.text = Local.PlayerProgress.Instance.Gold.ToString();
				}

				foreach (var frame in rarityFrames)
				{
					frame.gameObject.SetActive(false);
				}

				// Maps rarity to an index into rarityFrames: Common 0, Rare 1, Epic 2, Legendary
				// 3, and anything else 0. An index past the end of the array shows no frame.
				int rarity = 0;
				switch (currentItem.Settings.Rarity)
				{
					case Rarity.Common:
						rarity = 0;
						break;
					case Rarity.Rare:
						rarity = 1;
						break;
					case Rarity.Epic:
						rarity = 2;
						break;
					case Rarity.Legendary:
						rarity = 3;
						break;
					default:
						rarity = 0;
						break;
				}

				if (rarity < rarityFrames.Length)
				{
					rarityFrames[rarity].gameObject.SetActive(true);
				}

				slot.Build(currentItem.Settings, false);

				if (slot.itemIcon.sprite)
				{
					UIHelper.FitImageToSize(slot.itemIcon, FRAME_SIZE);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("ReforgeEquipmentWindow.Build(): " + e.ToString());
			}
			if (reforgeIntervalText != null)
			{
				// The true and false arguments select the minimum and maximum effect-value strings
				// for the possible-result text.
				var minValueString = UI.Inventory.ItemUtility.GetItemEffectValueString(item, true);
				var maxValueString = UI.Inventory.ItemUtility.GetItemEffectValueString(item, false);
				Localization.Localizer.LocalizeAndShow(reforgeIntervalText, "reforgedescr_possible_result2", minValueString, maxValueString);
			}
		}

		public override void Close()
		{
			// Sets skipAnimation and sends the stop trigger before closing. CanClose still refuses
			// while isPlaying is true.
			SkipAnimation();
			base.Close();
		}

		protected override bool CanClose()
		{
			return !isPlaying && base.CanClose();
		}

		private void OnClose()
		{
			if (newItem != null)
			{
				ClosedAndReforgedItem(newItem);
			}
			else
			{
				ClosedAndCancelled ();
			}
		}

		// Use this for initialization
		new protected void Start()
		{
			Localization.Localizer.LocalizeAndShow(confirmButton.GetComponentInChildren<Text>(), "restore_by_ad");

			// Caches every child animator, including inactive ones, for the trigger helpers below.
			animatorsList = gameObject.GetComponentsInChildren<Animator>(true);

			ButtonsToBlock.Add(storeButtonGameObject);
			ButtonsToBlock.Add(confirmButton.gameObject);
			ButtonsToBlock.Add(confirmForCoins.gameObject);

			if (confirmForCoins != null) {
				confirmForCoins.onClick.AddListener (ReforgeByCoins);
			}

			// Removing OnClose before adding it keeps a single OnClose entry in Closed.
			Closed = (UnityEngine.Events.UnityAction)System.Delegate.Remove (Closed, new UnityEngine.Events.UnityAction (OnClose));
			Closed = (UnityEngine.Events.UnityAction)System.Delegate.Combine (Closed, new UnityEngine.Events.UnityAction (OnClose));

			// The touch-tracking coroutine runs on Coroutiner rather than on this object, so
			// OnDestroy has to stop it explicitly.
			checkAuthorize = TrackButtonsClick();
			Coroutiner.StartCoroutine(checkAuthorize);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (checkAuthorize != null)
			{
				Coroutiner.StopCoroutine(checkAuthorize);
				checkAuthorize = null;
			}
		}

		/// <summary>
		/// An inactive or disabled animator counts as having no such parameter, so the trigger
		/// helpers skip it.
		/// </summary>
		private bool HasParameterOfType(Animator self, string name, AnimatorControllerParameterType type)
		{
			if (self == null || !self.isActiveAndEnabled)
			{
				return false;
			}
			var list = self.parameters;
			return list.Any((currParam) => {
				return currParam.type == type && currParam.name == name;
			});
		}


		private void PlayAnimation(string triggerName)
		{
			var WithTriggerList = from i in animatorsList where HasParameterOfType(i, triggerName, AnimatorControllerParameterType.Trigger) select i;
			foreach (var animator in WithTriggerList)
			{
				animator.SetTrigger(triggerName);
			}
		}

		/// <summary>
		/// Matches animators by GameObject name. SkipAnimationExceptNumbers uses this to stop
		/// everything except the number animators.
		/// </summary>
		private void PlayAnimationExcept(string triggerName, string[] except)
		{
			var WithTriggerList = from i in animatorsList where HasParameterOfType(i, triggerName, AnimatorControllerParameterType.Trigger) select i;
			foreach (var animator in WithTriggerList)
			{
				var hasExcept = except.Any(e => e.Equals(animator.name));

				if (!hasExcept)
				{
					animator.SetTrigger(triggerName);
				}
			}
		}

		private void PlayAnimationOnlyFor(string triggerName, string[] only)
		{
			var WithTriggerList = from i in animatorsList where HasParameterOfType(i, triggerName, AnimatorControllerParameterType.Trigger) select i;
			foreach (var animator in WithTriggerList)
			{
				var canPlay = only.Any(e => e.Equals(animator.name));

				if (canPlay)
				{
					animator.SetTrigger(triggerName);
				}
			}
		}

		/// <summary>
		/// Returns true if any animator named in animators is in one of states on layer 0, compared
		/// by short name hash.
		/// </summary>
		private bool IsPlayingAnimation(string[] animators, string[] states)
		{
			foreach (var animator in animatorsList)
			{
				var exists = animators.Any(e => e.Equals(animator.name));
				if (!exists)
				{
					continue;
				}

				var hasState = states.Any(state =>
				{
					var hash = Animator.StringToHash(state);
					return hash.Equals(animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
				});
				if (hasState)
				{
					return true;
				}
			}

			return false;
		}

		private void SetUpEffectInfo(Local.ItemProgress item)
		{
			UI.Inventory.ItemUtility.SetItemEffectInfo(effectIcon, effectValueText, item);
		}

		private bool isPlaying;

		protected override void OnConfirmClick()
		{
			if (isPlaying)
			{
				Debug.LogWarning("ReforgeEquipmentWindow.OnReforgeClick(): an animation is in progress.");
				return;
			}

			if (item == null)
			{
				Debug.LogError("ReforgeEquipmentWindow.OnReforgeClick(): initialize the window");
				return;
			}

			base.OnConfirmClick();
			// The GUI stays blocked until OnReforgeComplete releases it, either through
			// ShowReforgeAnimation or through OnReforgeFailed.
			BlockGui(true);

			Ads.AdsController.Instance.ShowRewardedVideo((bool result) =>
			{
				if (result)
				{
					ReforgeAndPlayAnimations(false);
					GameAnalyticsTracker.WatchRewardAd(GameAnalyticsTracker.WatchAdReward.FreeReforge, GameAnalyticsTracker.WatchAdStatus.Success);
					if (item != null && item.Settings != null)
					{
						GameAnalyticsTracker.ReforgeItem(item.Settings.Id, false);
					}
				}
				else
				{
					// A failed or unavailable ad releases the GUI and offers a gold payment
					// instead; that option calls ReforgeByCoins.
					OnReforgeFailed(false);

					Ads.AdsController.Instance.ShowNoAdsWindow(new Ads.AdsController.NoAdsWindowConfig()
					{
						AlternativeButtonLocKey = "no_ads_btn_reforge",
						AlternativeDescriptionLocKey = "no_ads_descr_reforge",
						AlternativeIcon = Ads.AdsController.NoAdsWindowConfig.AlternativeIcons.Gold,
						AlternativePriceValue = item.Settings.CostOfReforge.ToString(),
						AlternativeType = Ads.AdsController.NoAdsWindowConfig.AlternativeTypes.Gold,
						OnAlternativeClick = ReforgeByCoins
					});
				}
			}
			);
		}

		private void ReforgeByCoins()
		{
			if (isPlaying)
			{
				Debug.LogWarning("ReforgeEquipmentWindow.OnReforgeClick(): an animation is in progress.");
				return;
			}

			if (item == null)
			{
				Debug.LogError("ReforgeEquipmentWindow.OnReforgeClick(): initialize the window");
				return;
			}

			// With too little gold, the coin-pack dialog opens and the method stops here. Nothing
			// is reforged and the GUI is not blocked.
			if (Local.PlayerProgress.Instance.Gold < item.Settings.CostOfReforge)
			{
				BuyCoinPackDialog.ShowForExpansiveAction(item.Settings.CostOfReforge, (isOK) =>
				{
				}, BuyCoinPackDialog.ShowType.Other);
				return;
			}

			BlockGui(true);
			ReforgeAndPlayAnimations(true);
			if (item != null && item.Settings != null)
			{
				GameAnalyticsTracker.ReforgeItem(item.Settings.Id, true);
			}
		}

		private SoundLoop currentSound;
		private IEnumerator checkAuthorize;

		private void ReforgeAndPlayAnimations(bool forGold)
		{
			// When a skip is pending, the start trigger and looping sound are left out. Any
			// earlier sound loop is ended first, so only one loop plays.
			if (!skipAnimation)
			{
				PlayAnimation(ANIM_TRIGGER_REFORGE_START);
				if (currentSound != null)
				{
					currentSound.End(false);
					currentSound = null;
				}
				currentSound = new SoundLoop("reforge/start", "reforge/loop", "reforge/end", 0.5f);
				currentSound.Start();
			}

			Local.PlayerProgress.Instance.ReforgeItem(item, forGold, OnReforgeSucceeded, OnReforgeFailed);
		}

		private void OnReforgeSucceeded(Local.ItemProgress newItem)
		{
			this.newItem = newItem;
			StartCoroutine(ShowReforgeAnimation(newItem));
		}

		private bool skipAnimation;

		private IEnumerator ShowReforgeAnimation(Local.ItemProgress newItem)
		{
			isPlaying = true;

			if (!skipAnimation)
			{
				// Signed gain over the old value. For example, a gain of 5 shows "+5" and a loss
				// of 3 shows "-3".
				var diff = newItem.CurrentValue - lastDamageValue;
				reforgeDiffText.text = diff > 0 ? ("+" + diff) : diff.ToString();
                int min = UI.Inventory.ItemUtility.GetItemEffectValue(newItem, true);
			    int max = UI.Inventory.ItemUtility.GetItemEffectValue(newItem, false);
			    float luckCoef = SingletonBehaviour<Game.Settings.ReforgeSettings>.Instance != null ? SingletonBehaviour<Game.Settings.ReforgeSettings>.Instance.LuckCoef : 0.1f;
                // Luck means the gain is at least (max − min) × LuckCoef, rounded, with 0.1 used
                // when no ReforgeSettings exists. For example, min 10, max 30 and coef 0.1 give a
                // threshold of 2. Reaching max shows the maximum text instead of the luck text.
                bool luck = ((max > min) && ((Mathf.RoundToInt((max - min) * luckCoef)) <= diff ));
                if (diff > 0 && (luck || newItem.CurrentValue == max))
				{
					var localKey = newItem.CurrentValue == max ? "reforgedescr_maximum" : "reforgedescr_luck";
                    maximumText.text = Localization.Localizer.Instance.Localize(localKey).ToUpper();
				}
				else
				{
					maximumText.text = string.Empty;
				}

				// The positive flag selects the green or red number animation on each diff
				// animator.
				for (int i = 0; i < reforgeDiffAnimators.Length; i++)
				{
					reforgeDiffAnimators[i].SetBool("positive", diff > 0);
				}
			}

			// Each wait loop counts down by frame time and exits at once when skipAnimation
			// becomes true.
			float time = fakeReforgeCycleTime;
			while (time > 0 && !skipAnimation) {
				time -= Time.deltaTime;
				yield return null;
			}


			if (!skipAnimation)
			{
				PlayAnimation(ANIM_TRIGGER_REFORGE_CONNECTION_OK);
				UI.Inventory.ItemUtility.SetItemEffectInfo(effectIcon, effectNewValueText, item);
				if (currentSound != null)
				{
					currentSound.End(true);
				}
			}

			time = beforeReforgeAnimationTime + afterReforgeAnimationTime;
			while (time > 0 && !skipAnimation)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			// Rebuilding with the new item makes its value the baseline for the next reforge.
			if (newItem != null)
			{
				Build(newItem);
			}

			OnReforgeComplete();

			isPlaying = false;
		}

		private void OnReforgeFailed(bool needRetry)
		{
			OnReforgeComplete();
			if (currentSound != null)
			{
				currentSound.End(false);
			}
		}

		private void OnReforgeComplete()
		{
			Coroutiner.StartCoroutine(WaitAndBlock());
		}

		private IEnumerator WaitAndBlock()
		{
			// After a skip, the GUI stays blocked for half a second longer. skipAnimation is reset
			// only here, so the next reforge plays in full.
			var time = skipAnimation ? 0.5f : 0;
			yield return new WaitForSeconds(time);

			BlockGui(false);
			skipAnimation = false;
		}

		private void SkipAnimation()
		{
			skipAnimation = true;
			PlayAnimation(ANIM_TRIGGER_REFORGE_CONNECTION_STOP);
		}

		private void SkipAnimationExceptNumbers()
		{
			GameAnalyticsTracker.SkipAnimation(GameAnalyticsTracker.SkipAnimationType.Reforge);
			skipAnimation = true;

			// Names of the number and maximum animators, which keep playing through the skip, and
			// the states of the number animations.
			var triggers = new string[] { "CifrRed", "CifrGreen", "Maximum" };
			var states = new string[] { "cifr_red", "cifr_green" };

			PlayAnimationExcept(ANIM_TRIGGER_REFORGE_CONNECTION_STOP, triggers);

			// If no number animation is playing yet, those animators get the connect trigger so
			// the result value still appears.
			var isCifrPlaying = IsPlayingAnimation(triggers, states);
			if (!isCifrPlaying)
			{
				PlayAnimationOnlyFor(ANIM_TRIGGER_REFORGE_CONNECTION_OK, triggers);
			}
		}

		private void SkipAnimationByTouch()
		{
			if (isPlaying)
			{
				var eventSys = UnityEngine.EventSystems.EventSystem.current;
				if (eventSys != null)
				{
					SkipAnimationExceptNumbers();
				}
			}
		}

		/// <summary>
		/// While the animation plays, a click skips it instead of running the base click behaviour.
		/// </summary>
		public override void Clicked()
		{
			if (isPlaying)
			{
				SkipAnimationByTouch();
				return;
			}

			base.Clicked();
		}

		private IEnumerator TrackButtonsClick()
		{
			while (true)
			{
				if (skipAnimation)
				{
					yield return null;
				}

				// A first touch beginning in any frame counts as a skip request.
				// SkipAnimationByTouch ignores it unless isPlaying is true.
				var isUpKey = Input.touchCount > 0 && Input.GetTouch(0).phase.Equals(TouchPhase.Began);

				if (isUpKey)
				{
					SkipAnimationByTouch();
				}

				yield return null;
			}
		}
	}
}
