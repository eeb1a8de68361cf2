/*
 * Hero collection slot that opens a hero info window on click, shows tint, check-mark and lock
 * overlays, and can be built for an owned hero or a locked one. Awake records the original alpha
 * of each overlay image in colors and hides the images. SetActive then sets alpha and activity
 * instantly before the slot is first built. After that it runs a half-second fade coroutine per
 * overlay and restarts it on every change. Unlocking a hero in the info window creates progress
 * for it and adds that to the player's hero list.
 */
using Elsarex.Framework;
using Local;
using Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UI.HeroInfo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.HeroCollection
{
	public class CollectionSlotButton : HeroSlot, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		/// <summary>
		/// True only for an available, unused, unlocked hero; it gates dragging.
		/// </summary>
		[NonSerialized] private bool isEnabled = false;
		[NonSerialized] private bool isLocked = false;

		[NonSerialized] private bool draggingStarted;
		[NonSerialized] private HeroCollectionScreen screen;
		[NonSerialized] private Canvas myCanvas;
		[SerializeField] private Image toner;
		[SerializeField] private Image checkMark;
		[SerializeField] private GameObject unlockParticesPrefab;
		[SerializeField] private Transform unlockParticesTransform;
		[SerializeField] private RectTransform lockPanel;
		[SerializeField] private Text nameLabel;

		/// <summary>
		/// The alpha each overlay image had when Awake collected it; an overlay that is shown fades
		/// back to this value.
		/// </summary>
		private Dictionary<Image, float> colors = new Dictionary<Image, float>();
		/// <summary>
		/// The running fade for each overlay object, so a new request can stop it.
		/// </summary>
		private Dictionary<GameObject, IEnumerator> animations = new Dictionary<GameObject, IEnumerator>();
		/// <summary>
		/// False until the first Build or BuildLocked finishes, so set-up changes apply instantly
		/// instead of fading.
		/// </summary>
		private bool builded = false;

		public void OnPointerClick (PointerEventData eventData)
		{
			// A slot that was never built has no screen and ignores clicks.
			if (screen == null)
			{
				return;
			}

			HeroInfoWindow window = Instantiate (WindowPrefabs.Instance.heroInfoWindowNewPrefab);
			if (window == null)
			{
				Debug.LogWarning ("CollectionSlotButton.OnPointerClick() failed : Instantiate(heroInfoWindowPrefab) returned null");
				return;
			}

			// The unlock handler replaces hero with new progress; the slot's lock overlay is left
			// as it is.
			if (isLocked)
			{
			    window.BuildLocked(baseHero, true);
                window.HeroUnlocked += (unlockedHero) =>
			    {
			        hero = new HeroProgress(unlockedHero);
                    PlayerProgress.Instance.AllHeroes.Add(hero);
			    };
			}
			else
			{
				window.Build (hero, true, null, false);
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			if (toner != null)
			{
				// Awake runs before any Build, so colors is filled before SetActive reads it.
				// Showing an image that was not collected here would fail the colors lookup.
				collectColors(toner.gameObject);
			}
			if (checkMark != null)
			{
				collectColors(checkMark.gameObject);
			}
			if (lockPanel != null)
			{
				collectColors(lockPanel.gameObject);
			}
		}

	    public Game.Settings.HeroSettings BaseHero { get { return baseHero; } }

        public void Build(HeroCollectionScreen screen, HeroProgress localHero, bool available, bool alreadyUsed)
		{
			myCanvas = UIHelper.FindParent<Canvas>(gameObject);
			if (!myCanvas)
			{
				Debug.LogError("CollectionSlotButton.Build(): could not find canvas parent");
			}
			
			this.screen = screen;
			// Example: available true and alreadyUsed true give a disabled slot with the check
			// mark and no tint. Available false gives the tint and no dragging.
			this.isEnabled = available && !alreadyUsed;
            isLocked = false;
            base.Build(localHero);
			// Hidden before the null check, so a locked slot rebuilt with no hero still loses its
			// lock overlay.
			if (lockPanel != null)
			{
				SetActive(lockPanel.gameObject, false);
			}

			// A null hero leaves the slot tinted and disabled, with no icon, name or background.
			if (localHero == null)
			{
				isEnabled = false;
				if (toner != null)
				{
					SetActive(toner.gameObject, true);
				}
				Debug.LogError("Build failed : argument localHero is null");
				return;
			}
			
			if (toner != null)
			{
				SetActive(toner.gameObject, !available);
			}
			if (checkMark != null)
			{
				SetActive(checkMark.gameObject, alreadyUsed);
			}
			SetUpSmallIcon (localHero.Settings);

			SetUpBackground(localHero.Settings.Class);
			SetName(localHero.Settings);

			builded = true;
		}
		/// <summary>
		/// GetComponentsInChildren also returns the object's own images, so ContainsKey keeps each
		/// image once. All collected images are then hidden at zero alpha.
		/// </summary>
		private void collectColors(GameObject obj)
		{
			foreach (var image in obj.GetComponents<Image>())
			{
				if (colors.ContainsKey(image) == false)
				{
					colors.Add(image,image.color.a);
				}
			}
			
			foreach (var image in obj.GetComponentsInChildren<Image>(true))
			{
				if (colors.ContainsKey(image) == false)
				{
					colors.Add(image,image.color.a);
				}
			}
			HideImages(obj);
		}
		
		private void HideImages(GameObject obj)
		{
			foreach (var image in obj.GetComponentsInChildren<Image>(true))
			{
				var c = image.color;
				c.a = 0f;
				image.color = c;
				// The root's own GameObject is deactivated too if it carries an Image.
				image.gameObject.SetActive(false);
			}
		}

		private void SetActive(GameObject obj, bool active)
		{
			// Before the first build, each image's object is switched on or off at once, with
			// alpha 0 or its recorded value.
			if (builded == false) 
			{
				foreach (var image in obj.GetComponentsInChildren<Image>(true))
				{
					image.gameObject.SetActive(active);
					
					var color = image.color;
					color.a = !active ? 0f : colors[image];
					image.color = color;
				}
			} 
			else
			{
				// After the first build, any running fade on the same object is stopped and
				// replaced, so the last requested state wins.
				var routine = SetActiveAnimation(obj, active);
				if (animations.ContainsKey(obj))
				{
					StopCoroutine(animations[obj]);
					animations[obj] = routine;
				}
				else
				{
					animations.Add(obj, routine);
				}
				StartCoroutine(routine);
			}
		}

		private IEnumerator SetActiveAnimation(GameObject obj, bool active)
		{
			var animated = new Dictionary<Image, float>();

			foreach (var image in obj.GetComponentsInChildren<Image>(true))
			{
				// All images are switched on first, even for a fade-out, so the fade can be seen;
				// each starts from its current alpha.
				image.gameObject.SetActive(true);
				animated.Add(image, image.color.a);
			}

			var time = 0.5f;
			// Counts down 0.5 s of unscaled time, so pause and slow motion do not stretch it. The
			// fraction (0.5 - time) / 0.5 rises from 0 toward 1; with 0.2 s left it is 0.6.
			while ((time -= Time.unscaledDeltaTime) > 0f)
			{
				foreach (var image in animated)
				{
					var color = image.Key.color;
					color.a = Mathf.LerpClamp (image.Value, !active ? 0f : colors[image.Key], (0.5f - time) / 0.5f);
					image.Key.color = color;
				}
				yield return null;
			}

			// The loop can end short of 1, so the final alphas are written exactly here.
			foreach (var image in animated)
			{
				var color = image.Key.color;
				color.a = !active ? 0f : colors[image.Key];
				image.Key.color = color;
			}

			yield return new WaitForUnscaledSeconds(1f);
			
			// Only a fade-out switches the objects off, after the extra wait. The entry is then
			// removed, so the next request starts fresh.
			if (!active)
			{
				HideImages(obj);
			}

			animations.Remove (obj);
		}

		public void SetName(Game.Settings.HeroSettings baseHero)
		{
			if (nameLabel != null && baseHero != null)
			{
				Localization.Localizer.LocalizeAndShow(nameLabel, baseHero.ItemName);
			}
		}

		public void BuildLocked(HeroCollectionScreen screen, HeroProgress localHero)
		{
			isLocked = true;
			isEnabled = false;
			// Build clears isLocked and hides the lock panel, so both are set again after it.
			Build(screen, localHero, false, false);
			isLocked = true;
			if (lockPanel != null)
			{
				SetActive(lockPanel.gameObject, true);
			}
			builded = true;
		}

		/// <summary>
		/// For a hero the player does not own: with no progress, it builds from settings, shows the
		/// base level, and clicks open the locked window.
		/// </summary>
		public void BuildLocked(HeroCollectionScreen screen, Game.Settings.HeroSettings baseHero)
		{
			isLocked = true;
			isEnabled = false;

			// Set here directly because this path does not go through the progress-based Build.
			this.screen = screen;
			myCanvas = UIHelper.FindParent<Canvas>(gameObject);
			levelText.text = baseHero.BaseLevel.ToString();

			if (lockPanel != null)
			{
				SetActive(lockPanel.gameObject, true);
			}
			if (toner != null)
			{
				SetActive(toner.gameObject, false);
			}
			if (checkMark != null)
			{
				SetActive(checkMark.gameObject, false);
			}

			// HeroSlot's override of Build writes "1" over the level, so it is set again after
			// it.
			Build(baseHero, null);
			levelText.text = baseHero.BaseLevel.ToString();
			SetUpSmallIcon(baseHero);

			builded = true;
		}

		public IEnumerator Unlock()
		{
			// Needs progress, such as the progress-based BuildLocked or the unlock handler in
			// OnPointerClick provides; a slot built from settings alone has none until then.
			if (hero == null)
			{
				Debug.LogError("Unlock failed : argument local hero is null");
				yield break;
			}

			isLocked = false;
			isEnabled = true;

			if (lockPanel != null)
			{
				SetActive(lockPanel.gameObject, false);
			}

			// The particles are destroyed after 5 s, but the coroutine yields only 2 s, so the
			// caller resumes while they still play.
			if (unlockParticesPrefab != null && transform != null)
			{
				var animation = UIHelper.CreateAligned(unlockParticesPrefab, transform);
				animation.transform.position = transform.position;

				Destroy(animation, 5f);

				yield return new WaitForSeconds(2f);

			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// A drag starts only on an enabled slot under a canvas. Only OnItemDropped clears
			// draggingStarted, and until it runs, new drags are refused.
			if (!isEnabled || draggingStarted || !myCanvas)
			{
				return;
			}
			draggingStarted = true;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!isEnabled || !draggingStarted || !myCanvas)
			{
				return;
			}
			Vector2 position;
			// Converts the pointer into canvas-local coordinates through the canvas camera, then
			// back into world space.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, eventData.position, myCanvas.worldCamera, out position);
			position = myCanvas.transform.TransformPoint(position);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (!isEnabled || !draggingStarted)
			{
				return;
			}
			Vector3 position = eventData.position;
		}

		private void OnItemDropped()
		{
			draggingStarted = false;
		}
	}
}
