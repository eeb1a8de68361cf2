/*
 * Shows a selection effect on a cell: the prefab is instantiated as a child and hidden at once.
 * Show waits the given delay, activates the object, restarts every child animator, then hides it
 * again after the super-rune selection duration.
 */
using System.Collections;
using Elsarex.Framework;
using UnityEngine;

namespace Battle.Visual
{
	public class FieldCellSelectionVisual : MonoCached
	{
		[SerializeField] private Transform selectionPrefab;

		private Transform selection;
		private Animator[] animators;

		public float ShowDuration
		{
			get
			{
				return RuneAnimationSettings.Instance.SuperRuneSettings.SelectionDuration;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			selection = Instantiate(selectionPrefab);
			selection.parent = transform;
			selection.localPosition = Vector3.zero;
			selection.localScale = Vector3.one;
			selection.localRotation = Quaternion.identity;
			animators = gameObject.GetComponentsInChildren<Animator>(true);
			Hide();
		}

		public void Show(float delayInSeconds = 0f)
		{
			// The coroutine runs on FieldVisual because this object is inactive while hidden, and
			// an inactive object cannot start coroutines.
			FieldVisual.Instance.StartCoroutine(PlayShowAndHideWithDelay(delayInSeconds, ShowDuration));
		}

		IEnumerator PlayShowAndHideWithDelay(float delay, float showDuration)
		{
			// Counts down in frame time, so a delay of zero or less activates on the first step
			// without yielding.
			while (delay > 0)
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			gameObject.SetActive(true);
			foreach (var animator in animators)
			{
				animator.SetInteger("anim", 1);
				animator.Play("null", 0);
			}
			delay = showDuration;
			while (delay > 0)
			{
				delay -= Time.deltaTime;
				yield return null;
			}
			Hide();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
