/*
 * A squad slot that is built either holding a hero or as a locked placeholder, and opens a hero
 * info window when tapped while it holds a hero. Build and BuildLocked both record the slot's
 * index, the owning collection screen and the nearest parent Canvas. GetScreenPosition later uses
 * that canvas's camera to turn the slot's world position into screen coordinates. Unlock is a
 * coroutine that clears the locked flag and then waits on the base slot's unlock, returning at
 * once if the slot is already unlocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UI.HeroInfo;

namespace UI.HeroCollection
{
	public class SquadSlotButton : SquadSlot,
		IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		[System.NonSerialized] private bool draggingStarted = false;
		[System.NonSerialized] private bool isEmpty = true;
		[System.NonSerialized] private bool isLocked = true;
		[System.NonSerialized] private int index;
		[System.NonSerialized] private HeroCollectionScreen screen;
		[System.NonSerialized] private Canvas myCanvas = null;

		//UNITY_CALLS
		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			// A tap on an empty or locked slot only logs a warning.
			if (hero == null || isLocked || isEmpty)
			{
				Debug.LogWarning("SquadSlotButton.OnPointerClick(): the slot is empty");
				return;
			}

			HeroInfoWindow window = Instantiate(WindowPrefabs.Instance.heroInfoWindowNewPrefab);

			if (window == null)
			{
				Debug.LogWarning("OnPointerClick failed : Instantiate(heroInfoWindowPrefab) returned null");
				return;
			}

			window.Build(hero, true, null, false);
		}

		//GETTERS/SETTERS
		public int Index
		{
			get { return this.index; }
		}

		public bool IsLocked
		{
			get { return isLocked; }
		}

		//PUBLIC_INTERFACE
		public void Build(HeroCollectionScreen screen, Local.HeroProgress localHero, int index)
		{
			base.Build(localHero);

			// Read after base.Build, so the flag follows whatever hero the base slot holds once it
			// is built from localHero.
			isEmpty = (hero == null);
			// A built slot is always unlocked, even when empty; taps on an empty one are still
			// rejected by the isEmpty check.
			isLocked = false;
			this.index = index;
			this.screen = screen;
			myCanvas = UIHelper.FindParent<Canvas>(gameObject);

			if (!myCanvas)
				Debug.LogError("CollectionSlotButton.Build(): could not find canvas parent");

			if (hero != null)
				SetUpBackground(hero.Settings.Class);
		}

		public void BuildLocked(HeroCollectionScreen screen, int index)
		{
			// A locked slot also counts as empty, so both the click guard and the drag guards
			// reject it.
			isEmpty = isLocked = true;
			this.index = index;
			this.screen = screen;
			myCanvas = UIHelper.FindParent<Canvas>(gameObject);

			if (!myCanvas)
				Debug.LogError("CollectionSlotButton.Build(): could not find canvas parent");

			base.BuildLocked();
		}

		public System.Collections.IEnumerator Unlock()
		{
			if (!isLocked)
				yield break;

			// Cleared before the base coroutine runs, so a second Unlock started while the first
			// is still running exits at the check above.
			isLocked = false;
			yield return StartCoroutine(base.Unlock());
		}

		public Vector2 GetScreenPosition()
		{
			// myCanvas is set only by Build or BuildLocked, so this must be called after one of
			// them.
			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(myCanvas.worldCamera, transform.position);
			return screenPos;
		}

		//EVENT_HANDLERS
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (isLocked || isEmpty || draggingStarted || !myCanvas)
				return;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (isLocked || isEmpty)
				return;

			if (!draggingStarted)
				return;

			Vector2 pos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
				myCanvas.transform as RectTransform,
				eventData.position,
				myCanvas.worldCamera, out pos);

			pos = myCanvas.transform.TransformPoint(pos);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (isLocked || isEmpty)
				return;

			if (!draggingStarted)
				return;

			Vector3 newPos = eventData.position;
		}

		//PRIVATES
		private void OnItemDropped()
		{
			draggingStarted = false;
		}
	}
}
