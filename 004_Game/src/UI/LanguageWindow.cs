/*
 * A language picker whose scroll list grows vertically from zero height after a delay, following
 * an animation curve. Choosing a language applies it and switches to the hub state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Localization;

namespace UI
{
	public class LanguageWindow : AnimatedWindow
	{
		[SerializeField] private ScrollRect scroll;
		[SerializeField] private AnimationCurve listAnimationCurve;
		[SerializeField] private float listAnimationDelay = .5f;
		[SerializeField] private float listAnimationTime = .5f;

		protected override void Start()
		{
			base.Start();
			scroll.transform.localScale = new Vector3(1f, 0f, 1f);
			StartCoroutine(AnimateList());
		}

		private System.Collections.IEnumerator AnimateList()
		{
			float delay = listAnimationDelay;

			while (delay > 0f)
			{
				delay -= Time.deltaTime;
				yield return null;
			}

			delay = listAnimationTime;

			while (delay > 0f)
			{
				// t rises from 0 to 1 as the remaining time falls; with a time of 0.5 and 0.125
				// left, t = 1 - 0.25 = 0.75.
				float t = delay / listAnimationTime;
				t = 1f - t;

				delay -= Time.deltaTime;
				scroll.transform.localScale = new Vector3(1, listAnimationCurve.Evaluate(t), 1);
				scroll.verticalNormalizedPosition = 1f;
				yield return null;
			}

			// The loop can end before t reaches 1, so full scale is set explicitly.
			scroll.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		public void SetLanguage(string language)
		{
			Localizer.Instance.SetLanguage(language);
			StateManager.SetState(StateManager.State.Hub, true);
		}
	}
}
